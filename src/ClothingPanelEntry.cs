/*
 * Builds one menu tile for a clothing item. Populate resolves the id through the prefab factory,
 * clones the item's world model under a chain of transforms, centres it on the tile by its
 * renderer bounds, then scales and rotates it and sets the lock overlays and rarity colours. An id
 * that yields no prefab or model destroys the tile itself. Update hides the tile's visuals when it
 * scrolls far from the scroll area's centre, rechecking only after the tile has moved.
 * OnButtonPressed deselects every entry under the panel before selecting this one, and Unlock
 * re-runs Populate so the tile shows its new state.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Represents an entry in the clothing panel in the main menu.
/// </summary>
public class ClothingPanelEntry : MonoBehaviour {
    [SerializeField]
    private GameObject lockObject;
    [SerializeField]
    private UnityEngine.UI.Text lockText;
    [SerializeField]
    private ClothingPanel clothingPanel;
    [SerializeField]
    private GameObject selectedImage;
    [SerializeField]
    private RectTransform scrollRect;
    [SerializeField]
    private GameObject contents;
    [SerializeField]
    private UnityEngine.UI.Image mainImage;
    [SerializeField]
    private RectTransform centerTransform;
    [SerializeField]
    private RectTransform clothingParentTransform;
    [SerializeField]
    private RectTransform scalerTransform;
    [SerializeField]
    private float scalingFactor = 1.0f;
    [SerializeField]
    private RectTransform leftLimit;
    [SerializeField]
    private RectTransform rightLimit;
    [SerializeField]
    private RectTransform bottomLimit;
    [SerializeField]
    private RectTransform topLimit;
    [SerializeField]
    private Vector3 itemRotation;
    [SerializeField]
    private UnityEngine.UI.Image rarityBackground;
    [SerializeField]
    private UnityEngine.UI.Image rarityForeground;
    [SerializeField]
    private Color[] rarityColors;
    [SerializeField]
    private GameObject locked_facebook;
    [SerializeField]
    private GameObject locked_twitter;
    [SerializeField]
    private GameObject locked_rate;
    [SerializeField]
    private GameObject locked_youtube;
    [SerializeField]
    private GameObject locked_share;
    [SerializeField]
    private GameObject border;

    /// <summary>
    /// Found once by Populate, which searches lockObject's children for one named "LockIcon"; it
    /// stays null if none exists, and every use checks for that.
    /// </summary>
    private UnityEngine.UI.Image lockIconImage;
    /// <summary>
    /// Stays empty until Populate reaches its end; OnButtonPressed treats an empty id the same as a
    /// locked entry.
    /// </summary>
    public string id = string.Empty;
    private Clothing.UnlockType unlockType;
    private Clothing.Type type;
    private bool locked;
    /// <summary>
    /// Stored by Populate and handed back to the panel's ScrollToIndex when this entry is selected.
    /// </summary>
    private int index;

    /// <summary>
    /// World Y at which visibility was last evaluated; starts at 0, so the first frame at any Y
    /// further than 0.1 from it runs a check.
    /// </summary>
    private float lastY;
    private bool shouldShow;

    private void Update() {
        // Visibility is recomputed only after the tile moves more than 0.1 world units vertically,
        // so a list that is not scrolling does no work each frame.
        if(Mathf.Abs(this.lastY - this.transform.position.y) > 0.1f) {
            // The tile counts as visible while its position lies within 0.7 of the scroll rect's
            // height from the rect's local origin; for a rect 1000 units tall, tiles more than 700
            // units above or below it are hidden.
            this.shouldShow = Mathf.Abs(scrollRect.InverseTransformPoint(this.transform.position).y) <= scrollRect.rect.height * 0.7f;
            // The active state of contents stands as the record of the current state, so the four
            // objects are toggled only when visibility changes.
            if(this.shouldShow != this.contents.activeSelf) {
                this.contents.SetActive(this.shouldShow);
                this.mainImage.enabled = this.shouldShow;
                this.centerTransform.gameObject.SetActive(this.shouldShow);
                this.border.SetActive(this.shouldShow);
            }
            // lastY moves only when a check ran, so drifts below 0.1 add up until together they
            // pass the threshold.
            this.lastY = this.transform.position.y;
        }
    }

    public void Populate(string clothingId, int index) {
        // The lookup runs only until a lock icon is found, then the cached image is reused on
        // later rebuilds.
        if(this.lockIconImage == null) {
            var children = this.lockObject.GetComponentsInChildren<Transform>();
            foreach(var child in children) {
                if(string.Equals(child.name, "LockIcon")) {
                    this.lockIconImage = child.GetComponent<UnityEngine.UI.Image>();
                    break;
                }
            }
        }
        this.index = index;
        GameObject clothingPrefab = PrefabFactory.Instance.CreateClothingPrefab(clothingId);

        // An id the factory cannot build destroys this whole entry, so callers must not keep using
        // it after Populate.
        if(clothingPrefab == null) {
            // invalid clothing id
            Destroy(this.gameObject);
            return;
        }
        var clothing = clothingPrefab.GetComponent<Clothing>();

        if(clothing == null || clothing.worldModel == null) {
            // invalid clothing id
            ObjectPoolManager.DestroyPooled(clothingPrefab);
            Destroy(this.gameObject);
            return;
        }

        // A rebuild replaces the display model made by the previous Populate.
        foreach(Transform oldModel in this.clothingParentTransform) {
            Destroy(oldModel.gameObject);
        }

        // The shown model is a separate instance of worldModel, which lets the pooled clothing
        // object be recycled at the end of Populate.
        var displayModel = Instantiate(clothing.worldModel);

        // The scaler is reset under centerTransform and the parent moved beside it, so the model
        // is measured without scale or rotation left over from a previous Populate.
        this.scalerTransform.SetParent(this.centerTransform);
        this.scalerTransform.localScale = Vector3.one;
        this.scalerTransform.localPosition = Vector3.zero;
        this.scalerTransform.localRotation = Quaternion.identity;

        this.clothingParentTransform.SetParent(this.centerTransform.parent);
        this.clothingParentTransform.localPosition = Vector3.zero;

        displayModel.transform.SetParent(this.clothingParentTransform);
        displayModel.transform.localPosition = Vector3.zero;
        displayModel.transform.localRotation = Quaternion.identity;
        displayModel.transform.localScale = Vector3.one;

        // The bounds start from the first active renderer rather than the default box at the
        // origin, which Encapsulate would otherwise stretch to include the origin; with no active
        // renderer the bounds stay a zero-size box at the origin.
        Bounds bounds = new Bounds();
        bool firstMesh = true;

        foreach(MeshRenderer meshRenderer in displayModel.GetComponentsInChildren<MeshRenderer>()) {

            // activeSelf checks only the renderer's own object, not whether its parents are
            // active.
            if(!meshRenderer.gameObject.activeSelf) {
                continue;
            }

            if(firstMesh) {
                bounds = meshRenderer.bounds;
                firstMesh = false;
            } else {
                bounds.Encapsulate(meshRenderer.bounds);
            }
        }

        // The parent is shifted by the gap between the tile centre and the model's visual centre;
        // with the centre at (0,0,0) and bounds centred at (0,0.5,0), the parent moves down 0.5 so
        // the model's middle sits on the tile.
        Vector3 centerDiff = this.centerTransform.position - bounds.center;
        this.clothingParentTransform.position = this.clothingParentTransform.position + centerDiff;

        // Reparenting keeps the world position, so the later scale and rotation pivot on the
        // scaler at the tile centre and the model stays centred.
        this.clothingParentTransform.SetParent(this.scalerTransform, true);
        this.scalerTransform.localScale = Vector3.one * this.scalingFactor;

        // get rid of any shadows
        foreach(MeshRenderer meshRenderer in this.GetComponentsInChildren<MeshRenderer>()) {
            meshRenderer.receiveShadows = false;
            meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }

        Util.SetLayerRecursively(displayModel.gameObject, LayerMask.NameToLayer("UI"));

        if(clothing.IsUnlocked()) {
            this.lockObject.SetActive(false);
            this.locked = false;

        } else {
            this.lockObject.SetActive(true);
            this.locked = true;

            // Every overlay and the lock icon are hidden first, so only the one matching the
            // current unlock type ends up shown, even on a rebuild.
            if(this.locked_facebook != null) {
                this.locked_facebook.SetActive(false);
            }

            if(this.locked_rate != null) {
                this.locked_rate.SetActive(false);
            }

            if(this.locked_share != null) {
                this.locked_share.SetActive(false);
            }

            if(this.locked_twitter != null) {
                this.locked_twitter.SetActive(false);
            }

            if(this.locked_youtube != null) {
                this.locked_youtube.SetActive(false);
            }

            if(this.lockIconImage != null) {
                this.lockIconImage.gameObject.SetActive(false);
            }

            switch(clothing.unlockType) {
                case Clothing.UnlockType.FACEBOOK_LIKE:
                    if(this.locked_facebook != null) {
                        this.locked_facebook.SetActive(true);
                    }
                    break;
                case Clothing.UnlockType.TWITTER_FOLLOW:
                    if(this.locked_twitter != null) {
                        this.locked_twitter.SetActive(true);
                    }
                    break;
                case Clothing.UnlockType.RATE_US:
                    if(this.locked_rate != null) {
                        this.locked_rate.SetActive(true);
                    }
                    break;
                case Clothing.UnlockType.YOUTUBE_SUBSCRIBE:
                    if(this.locked_youtube != null) {
                        this.locked_youtube.SetActive(true);
                    }
                    break;
                case Clothing.UnlockType.SHARE_SOCIAL:
                    if(this.locked_share != null) {
                        this.locked_share.SetActive(true);
                    }
                    break;
                // Loot box items and any unlock type not listed above fall back to the generic
                // lock icon.
                case Clothing.UnlockType.LOOTBOX:
                default:
                    if(this.lockIconImage != null) {
                        this.lockIconImage.gameObject.SetActive(true);
                    }
                    break;
            }
        }

        this.id = clothingId;
        this.type = clothing.type;
        this.unlockType = clothing.unlockType;
        // A rebuilt entry always starts deselected, including after Unlock.
        this.Deselect();

        // A rarity outside the colour table leaves the previous colours in place.
        if(((int)clothing.rarity) < this.rarityColors.Length) {
            this.rarityBackground.color = this.rarityColors[(int)clothing.rarity];
            this.rarityForeground.color = this.rarityColors[(int)clothing.rarity];
        }

        // Items not unlocked through loot boxes override the rarity colour with one fixed colour.
        if(this.unlockType != Clothing.UnlockType.LOOTBOX) {
            this.rarityBackground.color = new Color32(255, 224, 178, 255);
            this.rarityForeground.color = new Color32(255, 224, 178, 255);
        }

        // Rotation is applied only after centring, which was measured at identity rotation, and it
        // turns the model about the tile centre.
        this.scalerTransform.localRotation = Quaternion.Euler(this.itemRotation);

        // Only the pooled clothing object is recycled; the display model stays as a child of this
        // entry.
        clothing.Recycle();
    }

    public void OnButtonPressed() {
        // Locked entries blink their lock instead of being selected.
        if(!this.locked && !string.IsNullOrEmpty(this.id)) {
            SoundManager.PlaySound2D(GameSound.Menu_Switch, 1f);
            // Every entry under the panel is deselected, so at most one selection marker shows
            // after a press.
            foreach(ClothingPanelEntry entry in this.clothingPanel.GetComponentsInChildren<ClothingPanelEntry>()) {
                entry.Deselect();
            }
            this.Select();
        } else {
            SoundManager.PlaySound2D(GameSound.Menu_Error, 1f);
            StartCoroutine(BlinkLockIcon());
            // Only loot box items show the text hint; other locked types get just the sound and
            // the blink.
            if(this.unlockType == Clothing.UnlockType.LOOTBOX) {
                InfoAnimController.Instance().ShowInfo("Open Costume Boxes to unlock");
            }
        }
    }

    /// <summary>
    /// Tints the lock icon red for a short wait, then back to white; with no lock icon it does
    /// nothing.
    /// </summary>
    IEnumerator BlinkLockIcon() {
        if(this.lockIconImage != null) {
            this.lockIconImage.color = new Color32(255, 150, 150, 255);
            yield return Util.WaitForSeconds(0.1f, 0.1f);
            this.lockIconImage.color = Color.white;
        }
    }

    public void Select() {
        this.selectedImage.SetActive(true);
        // Selecting also asks the panel to scroll to the index saved by Populate.
        this.clothingPanel.ScrollToIndex(this.index);
    }

    public void Deselect() {
        this.selectedImage.SetActive(false);
    }

    /// <summary>
    /// The id is unlocked first, then the entry is rebuilt so the lock overlay and colours show the
    /// new state; each rebuild replaces the display model with a new one.
    /// </summary>
    public void Unlock() {
        Clothing.UnlockId(this.id);
        this.Populate(this.id, this.index);
    }
}
