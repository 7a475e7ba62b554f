/*
 * Shows the equipped clothing combo in a slot and, while a pickup is being compared, that pickup's
 * thumbnail, rarity colour and stat markers. Populate plays the equip sound, flashes the slot and
 * takes the thumbnail from the first part whose prefab has a Clothing component; it also stores
 * the descriptor that SetComparison compares against. SetComparison changes every child animator's
 * "Active" flag only when moving between no comparison and some comparison. SelectComparedClothing
 * sends a pickup request to the master client only for the pickup currently being compared. Update
 * fades the flash out.
 */
using UnityEngine;

public class ClothingSlot : MonoBehaviour {
    
    [SerializeField]
    private UnityEngine.UI.Image selectedThumbnail;
    private GameObject contents;
    [HideInInspector]
    public ClothingPickup currentComparisonPickup;
    private GameObject contents_comparison;
    [SerializeField]
    private UnityEngine.UI.Image comparisonThumbnail;
    [SerializeField]
    private RectTransform centerTransform;
    [SerializeField]
    private RectTransform clothingParentTransform;
    [SerializeField]
    private RectTransform scalerTransform;
    [SerializeField]
    private RectTransform leftLimit;
    [SerializeField]
    private RectTransform rightLimit;
    [SerializeField]
    private RectTransform bottomLimit;
    [SerializeField]
    private RectTransform topLimit;
    [SerializeField]
    private Color[] rarityColors;
    [SerializeField]
    private UnityEngine.UI.Image backgroundImage;
    [SerializeField]
    private RectTransform comparisonCenterTransform;
    [SerializeField]
    private RectTransform comparisonClothingParentTransform;
    [SerializeField]
    private RectTransform comparisonScalerTransform;
    [SerializeField]
    private RectTransform comparisonLeftLimit;
    [SerializeField]
    private RectTransform comparisonRightLimit;
    [SerializeField]
    private RectTransform comparisonBottomLimit;
    [SerializeField]
    private RectTransform comparisonTopLimit;
    [SerializeField]
    private UnityEngine.UI.Image comparisonBackgroundImage;
    [SerializeField]
    private UnityEngine.UI.Image[] armorStatImages;
    [SerializeField]
    private UnityEngine.UI.Image[] speedStatImages;
    [SerializeField]
    private UnityEngine.UI.Image[] visibilityStatImages;
    [SerializeField]
    private UnityEngine.UI.Image[] capacityStatImages;
    [SerializeField]
    private UnityEngine.UI.Image[] healthStatImages;
    [SerializeField]
    private UnityEngine.UI.Image[] grenadeStatImages;
    [SerializeField]
    private UnityEngine.CanvasGroup flash;
    [SerializeField]
    private Animator radialAnimator;
    /// <summary>
    /// Set by Populate; while it is null, stat comparisons use 0 as the old value.
    /// </summary>
    private Clothing.ClothingComboDescriptor currentDescriptor;

    /// <summary>
    /// Cached once in Awake; GetComponentsInChildren also picks up an Animator on this object
    /// itself.
    /// </summary>
    private Animator[] animators;

    private void Awake() {
        this.animators = this.GetComponentsInChildren<Animator>();
    }

    public void Populate(Clothing.ClothingComboDescriptor withDescriptor) {
        // A null or empty combo is ignored and the slot keeps what it showed before.
        if(withDescriptor == null || withDescriptor.clothingParts.Length == 0) {
            return;
        }

        if(this.radialAnimator != null) {
            // The radial animator is cleared only while layer 0 is in its "RadialFull" state.
            if(this.radialAnimator.GetCurrentAnimatorStateInfo(0).IsName("RadialFull")) {
                this.radialAnimator.SetTrigger("Clear");
            }
        }

        this.backgroundImage.gameObject.SetActive(true);

        // The flash starts fully opaque here and Update fades it back to zero.
        this.flash.alpha = 1f;

        SoundManager.PlaySound2D(GameSound.Gameplay_Equip_Clothing, 1f);

        if(this.contents != null) {
            ObjectPoolManager.DestroyPooled(this.contents.gameObject);
        }

        for(int i = 0; i < withDescriptor.clothingParts.Length; i++) {
            var descriptor = withDescriptor.clothingParts[i];
            var managedClothing = PrefabFactory.Instance.CreateClothingPrefab(descriptor.id);
            var clothing = managedClothing.GetComponent<Clothing>();

            if(clothing != null) {

                this.selectedThumbnail.sprite = clothing.thumbnailImg;
                this.selectedThumbnail.color = Color.white;
                // The prefab is used only for its thumbnail and goes straight back to the pool,
                // and the loop stops at the first part with a Clothing component.
                ObjectPoolManager.DestroyPooled(clothing.gameObject);
                break;
            }
        }

        // A rarity outside the colour table leaves the background colour unchanged.
        if(((int)withDescriptor.rarity) < this.rarityColors.Length) {
            this.backgroundImage.color = this.rarityColors[(int)withDescriptor.rarity];
        }

        Util.SetLayerRecursively(this.clothingParentTransform.gameObject, LayerMask.NameToLayer("UI"));
        this.currentDescriptor = withDescriptor;
    }

    public void SetComparison(ClothingPickup forPickup) {
        // Clearing deactivates the animators only if a comparison was showing.
        if(forPickup == null) {
            if(this.currentComparisonPickup != null) {
                foreach(Animator a in this.animators) {
                    a.SetBool("Active", false);
                }
            }
        } else {

            // An empty pickup returns early, so currentComparisonPickup keeps its old value.
            if(forPickup.descriptor == null || forPickup.descriptor.clothingParts.Length == 0) {
                return;
            }

            if(this.currentComparisonPickup == null) {
                foreach(Animator a in this.animators) {
                    a.SetBool("Active", true);
                }
            }
            this.PurgeComparisonContents();

            for(int i = 0; i < forPickup.descriptor.clothingParts.Length; i++) {
                var descriptor = forPickup.descriptor.clothingParts[i];
                var managedClothing = PrefabFactory.Instance.CreateClothingPrefab(descriptor.id);
                var clothing = managedClothing.GetComponent<Clothing>();

                if(clothing != null) {
                    this.comparisonThumbnail.sprite = clothing.thumbnailImg;
                    this.comparisonThumbnail.color = Color.white;

                    ObjectPoolManager.DestroyPooled(clothing.gameObject);
                    break;
                }
            }

            Util.SetLayerRecursively(this.comparisonClothingParentTransform.gameObject, LayerMask.NameToLayer("UI"));
            if(((int)forPickup.descriptor.rarity) < this.rarityColors.Length) {
                this.comparisonBackgroundImage.color = this.rarityColors[(int)forPickup.descriptor.rarity];
            }

            // Only armour and speed are compared here; with no equipped combo the old value is 0,
            // so any positive stat shows as better.
            this.SetStatVisual(this.armorStatImages, this.currentDescriptor != null? this.currentDescriptor.armorStat : 0f, forPickup.descriptor.armorStat);
            this.SetStatVisual(this.speedStatImages, this.currentDescriptor != null? this.currentDescriptor.speedStat : 0f, forPickup.descriptor.speedStat);
        }
        this.currentComparisonPickup = forPickup;
    }

    public void PurgeComparisonContents() {
        if(this.contents_comparison != null) {
            ObjectPoolManager.DestroyPooled(this.contents_comparison.gameObject);
        }
    }

    /// <summary>
    /// Expects exactly three images, used as better, worse and equal, and enables only one of them;
    /// for an old value of 2 and a new value of 3, only image 0 shows. Arrays of any other length
    /// are left untouched.
    /// </summary>
    private void SetStatVisual(UnityEngine.UI.Image[] withImages, float oldStat, float newStat) {
        if(withImages.Length != 3) {
            return;
        }

        if(newStat > oldStat) {
            Util.LogFormat("Setting stats for {0} BETTER", this.name);
            withImages[0].enabled = true;
            withImages[1].enabled = false;
            withImages[2].enabled = false;
        } else if(newStat < oldStat) {
            Util.LogFormat("Setting stats for {0} WORSE", this.name);
            withImages[0].enabled = false;
            withImages[1].enabled = true;
            withImages[2].enabled = false;
        } else {
            Util.LogFormat("Setting stats for {0} EQUAL", this.name);
            withImages[0].enabled = false;
            withImages[1].enabled = false;
            withImages[2].enabled = true;
        }
    }

    public void SelectComparedClothing(ClothingPickup referencePickup) {
        // The request is sent only when the given pickup is the very object being compared and a
        // local player exists; the master client receives the local player's view id.
        if(this.currentComparisonPickup != null && this.currentComparisonPickup == referencePickup && NetworkedPlayer.myPlayer != null ) {
            this.currentComparisonPickup.photonView.RPC("PickUp", PhotonTargets.MasterClient, NetworkedPlayer.myPlayer.photonView.viewID);
        }
    }

    private void Update() {
        // Each frame the alpha is multiplied by 1 − 5·deltaTime; at 60 fps that is about 0.917 per
        // frame, so it falls below 0.1 after about 27 frames.
        if(this.flash.alpha != 0f) {
            this.flash.alpha = Mathf.Lerp(this.flash.alpha, 0f, 5f * Time.deltaTime);
        }
    }
}
