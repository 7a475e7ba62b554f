using UnityEngine;

/// <summary>
/// A character head; its id is the character's id. A head is unlocked when its id's PlayerPrefs
/// flag is 1 (crate, purchase or prize), or from the start when it is a starter head.
/// </summary>
public class Head : BodyPart
{
    [SerializeField]
    private string id;
    // Chooses the male or female body.
    [SerializeField]
    private bool male = true;
    [SerializeField]
    private bool unlockedAtStart;
    // The store products that unlock this character (its own product and the packs holding it).
    public string[] productIds = new string[0];
    [SerializeField]
    private GameObject normalLook;
    [SerializeField]
    private GameObject shootingLook;

    /// <summary>
    /// Null for an unknown id.
    /// </summary>
    public static Head Create(string headId)
    {
        if (!IsKnownId(headId))
        {
            return null;
        }
        return PrefabFactory.Instance.CreateHeadPrefab(headId).GetComponent<Head>();
    }

    /// <summary>
    /// The saved choice; the first head of the catalogue when none (or an unknown one) is saved.
    /// </summary>
    public static string SelectedHeadId()
    {
        string id = PlayerPrefs.GetString("selectedHead", string.Empty);
        return IsKnownId(id) ? id : PrefabFactory.Instance.headEntries[0].id;
    }

    private static bool IsKnownId(string headId)
    {
        foreach (PrefabFactory.PrefabEntry e in PrefabFactory.Instance.headEntries)
        {
            if (string.Equals(e.id, headId))
            {
                return true;
            }
        }
        return false;
    }

    public string Id()
    {
        return id;
    }

    public bool IsUnlocked()
    {
        return unlockedAtStart || Clothing.IsIdUnlocked(id);
    }

    public Body CreateBody()
    {
        return PrefabFactory.Instance.CreateBodyPrefab(male).GetComponent<Body>();
    }

    public void ShowShootingHead()
    {
        ShowLook(true);
    }

    public void ShowNormalHead()
    {
        ShowLook(false);
    }

    private void ShowLook(bool shooting)
    {
        if (normalLook != null)
        {
            normalLook.SetActive(!shooting);
        }
        if (shootingLook != null)
        {
            shootingLook.SetActive(shooting);
        }
    }
}
