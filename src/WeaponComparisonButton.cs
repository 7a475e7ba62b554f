/*
 * Drives the button that swaps the held weapon for the pickup being compared in the enclosing
 * WeaponSlot. OnPress records that pickup and starts the animations. SelectComparedWeapon later
 * hands the recorded pickup to the slot. Hide and Show toggle every child Image together.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponComparisonButton : MonoBehaviour
{
    private WeaponPickup comparedPickup;

    [SerializeField]
    private GameObject selectionFill;
    private Animator radialFill;

    /// <summary>
    /// Needs selectionFill assigned in the inspector. The button starts hidden.
    /// </summary>
    private void Awake()
    {
        radialFill = selectionFill.GetComponentInChildren<Animator>();
        Hide();
    }

    /// <summary>
    /// Stores the pickup at press time, so a later change to the slot's comparison pickup doesn't
    /// alter what SelectComparedWeapon selects.
    /// </summary>
    public void OnPress()
    {
        WeaponSlot weaponSlot = GetComponentInParent<WeaponSlot>();
        if (weaponSlot != null)
        {
            comparedPickup = weaponSlot.currentComparisonPickup;
        }

        GetComponent<Animator>().SetTrigger("Press");

        if (NetworkedPlayer.myPlayer != null)
        {
            NetworkedPlayer.myPlayer.photonView.RPC("PickupGunAnim", PhotonTargets.All);
        }
    }

    /// <summary>
    /// Clears both Active flags before selecting, then passes the stored pickup, which is null if
    /// OnPress never found a slot.
    /// </summary>
    public void SelectComparedWeapon()
    {
        GetComponent<Animator>().SetBool("Active", false);
        radialFill.SetBool("Active", false);

        WeaponSlot weaponSlot = GetComponentInParent<WeaponSlot>();
        if (weaponSlot != null)
        {
            weaponSlot.SelectComparedWeapon(comparedPickup);
        }
    }

    public void Deactivate()
    {
    }

    private Image[] _images;

    private Image[] images
    {
        get
        {
            if (_images == null)
            {
                _images = GetComponentsInChildren<Image>(true);
            }
            return _images;
        }
    }

    private WeaponSlot _weaponSlot;

    private WeaponSlot weaponSlot
    {
        get
        {
            if (_weaponSlot == null) {
                _weaponSlot = GetComponentInParent<WeaponSlot>();
            }
            return _weaponSlot;
        }
    }

    /// <summary>
    /// Starts false, so the Hide call in Awake runs, and the guards stop repeated Hide or Show
    /// calls from walking the images again.
    /// </summary>
    private bool isHidden;

    public void Hide()
    {
        if (isHidden) return;

        foreach (Image image in images)
        {
            image.gameObject.SetActive(false);
        }

        isHidden = true;
    }

    public void Show()
    {
        if (!isHidden) return;

        foreach (Image image in images)
        {
            image.gameObject.SetActive(true);
        }

        isHidden = false;
    }
}
