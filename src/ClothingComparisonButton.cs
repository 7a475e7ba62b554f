/*
 * Drives a button that swaps in a compared pickup for a ClothingSlot found among its parents.
 * OnPress records the slot's current comparison pickup, fires the "Press" animator trigger and,
 * when a local networked player exists, sends the PickupOtherAnim RPC to all Photon targets.
 * SelectComparedClothing then clears the Active flags and passes the recorded pickup to the slot.
 * Hide and Show switch every child Image's GameObject, and isHidden makes repeated calls do
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClothingComparisonButton : MonoBehaviour
{
    private ClothingPickup comparedPickup;
    [SerializeField] private GameObject selectionFill;

    private Animator radialFill;
    private Image[] _images;

    private ClothingSlot _clothingSlot;

    private void Awake()
    {
        radialFill = selectionFill.GetComponentInChildren<Animator>();
        Hide();
    }

    public void OnPress()
    {
        var clothingSlot = GetComponentInParent<ClothingSlot>();
        if (clothingSlot != null)
        {
            // Captured at press time, so a later change to the slot's comparison pickup does not
            // change what SelectComparedClothing selects.
            comparedPickup = clothingSlot.currentComparisonPickup;
        }
        GetComponent<Animator>().SetTrigger("Press");
        if(NetworkedPlayer.myPlayer != null)
        {
            NetworkedPlayer.myPlayer.photonView.RPC("PickupOtherAnim", PhotonTargets.All);
        }
    }

    public void SelectComparedClothing()
    {
        GetComponent<Animator>().SetBool("Active", false);
        radialFill.SetBool("Active", false);

        var clothingSlot = GetComponentInParent<ClothingSlot>();
        if (clothingSlot != null)
        {
            clothingSlot.SelectComparedClothing(comparedPickup);
        }
    }

    public void Deactivate()
    {
    }

    private Image[] images
    {
        // Includes inactive children, so Show can find the images that Hide has turned off.
        get { return _images == null ? _images = GetComponentsInChildren<Image>(true) : _images; }
    }

    private ClothingSlot clothingSlot
    {
        get
        {
            return _clothingSlot == null ? _clothingSlot = GetComponentInParent<ClothingSlot>() : _clothingSlot;
        }
    }

    private bool isHidden = false;
    public void Hide()
    {
        if (isHidden)
        {
            return;
        }
        foreach (var img in images)
        {
            img.gameObject.SetActive(false);
        }
        isHidden = true;
    }

    public void Show()
    {
        if (!isHidden)
        {
            return;
        }
        foreach (var img in images)            
        {
            img.gameObject.SetActive(true);
        }
        isHidden = false;
        
    }
}
