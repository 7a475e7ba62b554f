using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Renders the player's best-ranked loadout as a picture. Its children (the snapshot camera, the
/// stand and the rank text) are shown only while a picture is being made; the camera's
/// OnPostRender hands the finished frame to ProcessSnapshot, which keeps it as the capture to share.
/// </summary>
public class HighScoreSnapshot : Snapshot
{
    // Best rank recorded; 0 or less means none yet.
    public static int highestRank;

    private static HighScoreSnapshot _instance;

    [SerializeField] private Transform bodyParent;
    // The snapshot camera's render target.
    [SerializeField] private RenderTexture target;
    [SerializeField] private Text rankText;

    // The best-ranked loadout, kept by SaveInfo; headId stays null until one is saved.
    private string headId;
    private Clothing.ClothingComboDescriptor[] clothing;
    private Weapon.WeaponDescriptor[] guns;

    public static HighScoreSnapshot Instance()
    {
        return _instance;
    }

    // The best rank and its loadout are kept for this run of the game only.
    void Awake()
    {
        _instance = this;
        highestRank = 0;
        CollectContents();
        HideContents();
    }

    public void SaveInfo(string headId, Clothing.ClothingComboDescriptor[] clothing, Weapon.WeaponDescriptor[] guns, int rank)
    {
        this.headId = headId;
        this.clothing = clothing;
        this.guns = guns;
        highestRank = rank;
    }

    public void MakeSnapshot(string headId, Clothing.ClothingComboDescriptor[] clothing, Weapon.WeaponDescriptor[] guns, int rank)
    {
        Pose(bodyParent, rankText, headId, clothing, guns, rank);
        ShowContents();
    }

    /// <summary>
    /// Pictures the best-ranked loadout saved so far; nothing happens before one is saved.
    /// </summary>
    public void MakeHighestSnapshot()
    {
        if (headId != null)
        {
            MakeSnapshot(headId, clothing, guns, highestRank);
        }
    }

    public void ProcessSnapshot()
    {
        Capture(target);
        HideContents();
    }

    /// <summary>
    /// Keeps the rendered frame as the picture the share button shares.
    /// </summary>
    internal static void Capture(RenderTexture target)
    {
        CaptureManager.SaveCapture(target);
        CaptureManager.CapturedGood();
    }

    /// <summary>
    /// Replaces the character on the stand with one wearing the loadout, the rank beside it (0 for
    /// a match not finished shows none). The first gun is the one held.
    /// </summary>
    internal static void Pose(Transform bodyParent, Text rankText, string headId, Clothing.ClothingComboDescriptor[] clothing, Weapon.WeaponDescriptor[] guns, int rank)
    {
        foreach (Clothing worn in bodyParent.GetComponentsInChildren<Clothing>(true))
        {
            worn.Recycle();
        }
        foreach (Transform t in bodyParent)
        {
            Destroy(t.gameObject);
        }
        rankText.text = rank > 0 ? Util.OrdinalSuffix(rank) : "";

        Head head = Head.Create(headId);
        if (head == null)
        {
            return;
        }
        Body body = head.CreateBody();
        body.transform.SetParent(bodyParent);
        body.transform.localScale = Vector3.one;
        body.transform.localPosition = Vector3.zero;
        body.transform.localRotation = Quaternion.identity;
        body.RigHead(head);
        foreach (Clothing.ClothingComboDescriptor combo in clothing ?? new Clothing.ClothingComboDescriptor[0])
        {
            if (combo == null || combo.clothingParts == null)
            {
                continue;
            }
            foreach (Clothing.ClothingDescriptor part in combo.clothingParts)
            {
                body.RigClothing(PrefabFactory.Instance.CreateClothingPrefab(part.id).GetComponent<Clothing>(), true, false);
            }
        }
        if (guns != null && guns.Length > 0 && guns[0] != null)
        {
            body.RigWeapon(Weapon.CreateFromDescriptor(guns[0]));
        }
    }
}
