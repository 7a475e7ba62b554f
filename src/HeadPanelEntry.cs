/*
 * Shows one head in the picker. Populate builds and places the head model, marks it locked or
 * unlocked and selects it if it is the saved choice. Update hides the contents of entries scrolled
 * well outside the view. Pressing an unlocked entry saves its id as the selected head, asks the
 * soldier stand to repopulate, closes the panel and deselects the other entries before selecting
 * this one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HeadPanelEntry : MonoBehaviour {
    [SerializeField]
    private Transform headModelParent;
    [SerializeField]
    private GameObject lockObject;
    [SerializeField]
    private Text lockText;
    [SerializeField]
    private HeadPanel headPanel;
    [SerializeField]
    private GameObject selectedImage;
    [SerializeField]
    private RectTransform scrollRect;
    [SerializeField]
    private GameObject contents;
    [SerializeField]
    private Image mainImage;

    bool locked;
    string id = string.Empty;
    int index;

    float lastX;
    bool shouldShow;

    void Update() {
        // Visibility is rechecked only when the world x has moved.
        if(this.lastX != this.transform.position.x) {
            // Shown while within 0.6 of the view's width from its pivot in local space, e.g. a
            // width of 1000 shows entries up to 600 units to either side.
            shouldShow = Mathf.Abs(scrollRect.InverseTransformPoint(this.transform.position).x) <= scrollRect.rect.width * 0.6f;
            if(shouldShow != contents.activeSelf) {
                contents.SetActive(shouldShow);
                mainImage.enabled = shouldShow;
            }
            this.lastX = this.transform.position.x;
        }
    }

    public void Populate(string headId, int index) {
        this.index = index;

        Head head = Head.Create(headId);
        if(head == null) {
            // An id with no head removes the entry entirely.
            Destroy(this.gameObject);
            return;
        }
        head.transform.SetParent(headModelParent);
        head.transform.localPosition = Vector3.zero;
        head.transform.localRotation = Quaternion.Euler(0f, 15f, 0f);
        head.transform.localScale = Vector3.one;

        // Covers every mesh renderer under the entry, the new head model included.
        MeshRenderer[] renderers = this.GetComponentsInChildren<MeshRenderer>();
        foreach(var renderer in renderers) {
            renderer.receiveShadows = false;
            renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }

        Util.SetLayerRecursively(head.gameObject, LayerMask.NameToLayer("UI"));
        if(head.IsUnlocked()) {
            lockObject.SetActive(false);
            locked = false;
        } else {
            lockObject.SetActive(true);
            locked = true;
        }

        this.id = headId;
        if(string.Equals(Head.SelectedHeadId(), headId)) {
            this.Select();
            // The coroutine applies the shooting head again one frame later.
            StartCoroutine(switchHead(true));
        } else {
            this.Deselect();
        }
    }

    public void OnButtonPressed() {
        // The id stays empty until Populate reaches its end, so a press before that is handled
        // like a locked entry.
        if(!locked && !string.IsNullOrEmpty(id)) {
            PlayerPrefs.SetString("selectedHead", id);

            // repopulate the soldier on the stand.
            SoldierStand.Instance().Repopulate();
            SoundManager.PlaySound2D(GameSound.PerkSelect_Other);
            
            // Panel is disabled before the loop, so the loop takes inactive entries too.
            headPanel.gameObject.SetActive(false);
            // deselect all the others
            foreach(HeadPanelEntry entry in headPanel.GetComponentsInChildren<HeadPanelEntry>(true)) {
                entry.Deselect();
            }
            this.Select();
        } else {
            SoundManager.PlaySound2D(GameSound.Menu_Error);
            InfoAnimController.Instance().ShowInfo("Open Costume Boxes to unlock");
        }
    }

    public void Select() {
        selectedImage.SetActive(true);
        this.SwitchHead(true);
        // Scrolls the panel so the selected entry is in view, using the index given to Populate.
        this.headPanel.ScrollToIndex(this.index);
    }

    public void Deselect() {
        selectedImage.SetActive(false);
        this.SwitchHead(false);
    }

    private void SwitchHead(bool shooting) {
        // Uses the first Head under the entry, and with no head nothing changes.
        Head head = GetComponentInChildren<Head>();
        if(head != null) {
            if(shooting) {
                head.ShowShootingHead();
            } else {
                head.ShowNormalHead();
            }
        }
    }

    IEnumerator switchHead(bool shooting) {
        // Waits one frame before looking up the head.
        yield return null;
        Head head = GetComponentInChildren<Head>();
        if(head != null) {
            if(shooting) {
                head.ShowShootingHead();
            } else {
                head.ShowNormalHead();
            }
        }
    }
}
