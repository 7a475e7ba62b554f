using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Renders a shareable picture of the match result (the loadout and the rank), the way
/// HighScoreSnapshot does, and shares the last picture made when the share button is pressed.
/// </summary>
public class ShareSnapshot : Snapshot
{
    // Shares that unlock the SHARE_SOCIAL items; SharesCount shows the count against this.
    public const int SHARES_TO_UNLOCK = 5;

    private static ShareSnapshot _instance;

    [SerializeField] private Transform bodyParent;
    // The snapshot camera's render target.
    [SerializeField] private RenderTexture target;
    [SerializeField] private Text rankText;

    public static ShareSnapshot Instance()
    {
        return _instance;
    }

    void Awake()
    {
        _instance = this;
        CollectContents();
        HideContents();
    }

    public void MakeSnapshot(string headId, Clothing.ClothingComboDescriptor[] clothingDescriptors, Weapon.WeaponDescriptor[] gunDescriptors, int rank)
    {
        HighScoreSnapshot.Pose(bodyParent, rankText, headId, clothingDescriptors, gunDescriptors, rank);
        ShowContents();
    }

    public void ProcessSnapshot()
    {
        HighScoreSnapshot.Capture(target);
        HideContents();
    }

    /// <summary>
    /// Hands the last picture to the share sheet and counts the share; the fifth unlocks the
    /// SHARE_SOCIAL items. Without a picture since the last match started nothing is shared.
    /// </summary>
    public void Share()
    {
        if (!CaptureManager.HasGoodCapture())
        {
            return;
        }
        EasyMobile.Sharing.ShareTexture2D(CaptureManager.LastCapture(), "snapshot.png", "");
        int shares = PlayerPrefs.GetInt("numShares", 0) + 1;
        PlayerPrefs.SetInt("numShares", shares);
        if (shares == SHARES_TO_UNLOCK)
        {
            foreach (PrefabFactory.PrefabEntry entry in PrefabFactory.Instance.clothingEntries)
            {
                if (entry.gameObject.GetComponent<Clothing>().unlockType == Clothing.UnlockType.SHARE_SOCIAL)
                {
                    Clothing.UnlockId(entry.id);
                }
            }
        }
        PlayerPrefs.Save();
        foreach (SharesCount count in FindObjectsOfType<SharesCount>())
        {
            count.UpdateText();
        }
    }
}
