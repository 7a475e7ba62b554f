/*
 * Runs one grenade HUD slot's animators. Populate reacts to a new grenade count, SetComparison
 * switches the Active flag on the child animators as a pickup enters or leaves comparison, and
 * UseGrenade drives the cooldown animator. currentComparisonPickup is shared with
 * GrenadePickupComparisonButton, which reads it on press and passes it back when selecting.
 */
using UnityEngine;

public class GrenadeSlot : MonoBehaviour {
    [SerializeField]
    private Animator radialAnimator;
    [SerializeField]
    private Animator cooldownAnimator;
    private Animator[] animators;
    private int lastCount;

    [HideInInspector]
    public GrenadePickup currentComparisonPickup;

    private void Awake() {
        // Collected once, so animators added under the slot after Awake are not switched by
        // SetComparison.
        animators = GetComponentsInChildren<Animator>();
    }

    public void Populate(int count) {
        if (radialAnimator != null) {
            if (radialAnimator.GetCurrentAnimatorStateInfo(0).IsName("RadialFull")) {
                radialAnimator.SetTrigger("Clear");
            }
        }

        // The sound plays only when the count rises above zero: lastCount 1 to count 2 plays it,
        // while 2 to 1 or 0 to 0 does not.
        if(count > 0 && count > lastCount) {
            SoundManager.PlaySound2D(GameSound.Gameplay_Equip_Weapon);
        }
        lastCount = count;
    }
    public void SetComparison(GrenadePickup forPickup) {
        if(forPickup == null) {
            // Animators are cleared only when a comparison was showing.
            if(currentComparisonPickup != null) {
                foreach(Animator animator in this.animators) {
                    animator.SetBool("Active", false);
                }
            }
        } else {
            foreach(Animator animator in this.animators) {
                if(!animator.GetBool("Active")) {
                    animator.SetBool("Active", true);
                }
            }
        }

        this.currentComparisonPickup = forPickup;
    }
    public void SelectComparedGrenadePickup(GrenadePickup referencePickup) {
        if(this.currentComparisonPickup != null && this.currentComparisonPickup == referencePickup) {
            if(NetworkedPlayer.myPlayer != null) {
            }
        }
    }
    public void UseGrenade() {
        bool hasEnoughGrenades = false;
        if(hasEnoughGrenades) {
            cooldownAnimator.SetTrigger("Press");
        } else {
            // Error is triggered only from the idle cooldown state, so other cooldown states are
            // not interrupted, while the error sound plays either way.
            if(cooldownAnimator.GetCurrentAnimatorStateInfo(0).IsName("CooldownIdle")) {
                cooldownAnimator.SetTrigger("Error");
            }
            SoundManager.PlaySound2D(GameSound.Menu_Error);
        }
    }
}
