/*
 * Fills a scrolling grid with one entry per clothing id of clothingType, building the entries over
 * several frames behind a loading cover. OnEnable starts Populate as a Job unless the panel is
 * already populated. OnDisable calls Depopulate, which stops any running job and destroys the
 * built entries, so each enable after a disable rebuilds the list.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class ClothingPanel : MonoBehaviour
{
    [SerializeField] public          Clothing.Type   clothingType;
    [SerializeField] private Transform entryParent;
    [SerializeField] private ClothingPanelEntry entryProto;
    [SerializeField] private Button dismissButton;
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private Image loadingBar;
    [SerializeField] private GameObject loadingCover;
    [SerializeField] private Transform removeButton;
    
    private bool populated;
    private int totalIndices;
    private Job populateJob;

    private void Awake()
    {
    
        // The prototype stays in the hierarchy as a hidden template, and Populate activates each
        // clone on its own.
        entryProto.gameObject.SetActive(false);
    }
    
    public void OnEnable()
    {
        if(!populated)
        {
            if(populateJob != null)
            {
                // A job left from an earlier enable is stopped before a new one starts.
                populateJob.Kill();
            }
            populateJob = new Job(Populate(), true);
        }
    }

    public void OnDisable()
    {
        Depopulate();
    }

    private IEnumerator Populate()
    {
        loadingCover.SetActive(true);
        loadingBar.fillAmount = 0f;
        // Dismissal stays disabled until the whole list is built.
        dismissButton.enabled = false;

        var ids = PrefabFactory.Instance.AllClothingIds(clothingType);
        totalIndices = ids.Count;
        for (int i = 0; i < ids.Count; i++)
        {
            var entry = Instantiate(entryProto, entryParent);
            entry.gameObject.SetActive(true);
            entry.Populate(ids[i], i);

            // With 4 ids the bar reads 0.25, 0.5, 0.75 and 1.0 as each entry is made.
            loadingBar.fillAmount = (float)(i + 1) / ids.Count;

            // Every second entry waits a frame, spreading the model building over frames.
            if (i % 2 == 0)
            {
                yield return null;
            }
        }

        // A frame for the layout before scrolling to the top.
        yield return null;
        ScrollToIndex(0);
        yield return null;

        loadingCover.SetActive(false);
        dismissButton.enabled = true;
        populated = true;
    }
    
    // There are 3 entries per row. So, for example, index 0, 1, and 2
    // are all in the same row.
    public void ScrollToIndex(int index)
    {
        // Example with 10 entries: index 4 becomes 5, row 1, totalRows 4. Since 1 is below 10 / 3
        // = 3, it lerps from 0.75 to 0.25 at InverseLerp(1, 2, 1) = 0, giving 0.75. Index 8
        // becomes 9, row 3, and goes to 0, the bottom.
        index += 1;
        
        int row = index / 3;
        int totalRows = Mathf.CeilToInt(totalIndices / 3f);
        if (row <= 0)
        {
            scrollRect.verticalNormalizedPosition = 1f;
        }
        else if (row  >= totalIndices / 3)
        {
            scrollRect.verticalNormalizedPosition = 0f;
        }
        else
        {
            scrollRect.verticalNormalizedPosition = Mathf.Lerp(1 - (1f / totalRows), 1f / totalRows, Mathf.InverseLerp(1, totalRows - 2, row));
        }
        // Zeroing velocity stops inertia from moving the list after the jump.
        scrollRect.velocity = Vector2.zero;
    }

    public void Depopulate()
    {
        // A populate still running is stopped too, with the entries it has made so far.
        if(populated || populateJob != null)
        {
            if(populateJob != null)
            {
                populateJob.Kill();
            }
            populateJob = null;
            // Only entries are destroyed. The template and the remove button stay for the next
            // populate.
            foreach(Transform t in entryParent)
            {
                if (t != entryProto.transform && t != entryParent && t != removeButton)
                {
                    Destroy(t.gameObject);
                }
            }
            populated = false;
        }
    }

    public float HorizontalNormalizedPosition()
    {
        return scrollRect.horizontalNormalizedPosition;
    }
}
