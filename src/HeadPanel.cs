/*
 * Fills a scrolling head picker with one entry per prefab head entry while the panel is enabled,
 * and clears it when disabled. OnEnable runs Populate as a Job, which builds entries a couple per
 * frame behind a loading cover and then scrolls to the saved head. Depopulate kills an unfinished
 * job and destroys the built entries, so a later enable builds the list again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HeadPanel : MonoBehaviour {
    [SerializeField]
    private Transform entryParent;
    [SerializeField]
    private HeadPanelEntry entryProto;
    [SerializeField]
    private Button dismissButton;
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private Image loadingBar;
    [SerializeField]
    private GameObject loadingCover;

    bool populated;
    int totalIndices;

    Job populateJob;

    void Awake() {
        // The prototype stays inactive and is only cloned, so it never shows as an entry itself.
        entryProto.gameObject.SetActive(false);
    }

    void OnEnable() {
        if(!populated) {
            if(populateJob != null) {
                populateJob.Kill();
            }
            populateJob = new Job(Populate(), true);
        }
    }

    void OnDisable() {
        Depopulate();
    }

    IEnumerator Populate() {
        loadingCover.SetActive(true);
        loadingBar.fillAmount = 0f;
        dismissButton.enabled = false;
        var headEntries = PrefabFactory.Instance.headEntries;
        int selectedIndex = 0;

        this.totalIndices = headEntries.Length;
        for(int i = 0; i < headEntries.Length; i++) {
            HeadPanelEntry entry = GameObject.Instantiate(entryProto, entryParent);
            entry.gameObject.SetActive(true);
            entry.Populate(headEntries[i].id, i);

            if(string.Equals(Head.SelectedHeadId(), headEntries[i].id)) {
                selectedIndex = i;
            }

            // Progress is measured against the last index, e.g. with 5 heads i=2 gives 2/4 = 0.5,
            // and the last entry gives 1.
            loadingBar.fillAmount = (float)i / (headEntries.Length - 1);

            // Yields after even indices, so roughly two entries are built per frame.
            if(i % 2 == 0) {
                yield return null;
            }
        }
        yield return null;
        this.ScrollToIndex(selectedIndex);
        yield return null;
        loadingCover.SetActive(false);
        dismissButton.enabled = true;

        this.populated = true;
    }

    public void ScrollToIndex(int index) {
        // can't have this be 0 or 1.
        if(index <= 1) {
            scrollRect.horizontalNormalizedPosition = 0f;
        } else if(index >= totalIndices - 2) {
            scrollRect.horizontalNormalizedPosition = 1f;
        } else {
            // Inner indices 2..totalIndices-3 map onto 0..1, e.g. with 10 heads index 5 gives
            // InverseLerp(2, 7, 5) = 0.6, while index 8 or 9 takes the branch above and gives 1.
            scrollRect.horizontalNormalizedPosition = Mathf.Lerp(0f, 1f, Mathf.InverseLerp(2f, totalIndices - 3, index));
        }
        // Zeroing velocity stops leftover scroll inertia from moving away from the set position.
        scrollRect.velocity = Vector2.zero;
    }

    public void Depopulate() {
        // A populate still running is stopped too, with the entries it has made so far.
        if(populated || populateJob != null) {
            if(populateJob != null) {
                populateJob.Kill();
            }
            populateJob = null;
            foreach(Transform child in entryParent) {
                // The prototype is kept so the next Populate can clone it.
                if(child != entryProto.transform && child != entryParent) {
                    Destroy(child.gameObject);
                }
            }
            this.populated = false;
        }
    }

    public float HorizontalNormalizedPosition() {
        return this.scrollRect.horizontalNormalizedPosition;
    }
}
