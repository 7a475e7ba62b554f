/*
 * Drives the button for a compared grenade pickup. OnPress plays the fill and press animations,
 * stores the parent GrenadeSlot's current comparison pickup and asks every client to play the
 * pickup animation. SelectComparedGrenadePickup later clears both animators' Active flags and
 * hands the stored pickup back to the slot.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GrenadePickupComparisonButton : MonoBehaviour {
    private GrenadePickup comparedPickup;
    [SerializeField]
    private GameObject selectionFill;
    [SerializeField]
    private Image fullAmmo;
    private Animator radialFill;
    private void Awake() {
        radialFill = selectionFill.GetComponentInChildren<Animator>();
        fullAmmo.enabled = false;
    }
    public void OnPress() {
        radialFill.SetTrigger("Fill");
        GrenadeSlot slot = GetComponentInParent<GrenadeSlot>();
        if(slot != null) {
            // Captured at press time, so the later selection refers to the pickup compared then,
            // even if the slot's comparison changes in between.
            this.comparedPickup = slot.currentComparisonPickup;
        }
        GetComponent<Animator>().SetTrigger("Press");

        if(NetworkedPlayer.myPlayer != null) {
            // PhotonTargets.All runs PickupGunAnim on every client, this one included.
            NetworkedPlayer.myPlayer.photonView.RPC("PickupGunAnim", PhotonTargets.All);
        }
    }
    public void SelectComparedGrenadePickup() {
        GetComponent<Animator>().SetBool("Active", false);
        radialFill.SetBool("Active", false);
        GrenadeSlot slot = GetComponentInParent<GrenadeSlot>();
        if(slot != null) {
            slot.SelectComparedGrenadePickup(this.comparedPickup);
        }
    }
    public void Deactivate() {
    
    }
    private IEnumerator Flicker(Image flickerImg) {
        flickerImg.enabled = true;
        yield return Util.WaitForSeconds(0.2f, 0.1f);
        flickerImg.enabled = false;
    }
}
