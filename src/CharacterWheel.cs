using System.Collections;
using UnityEngine;

/// <summary>
/// The character carousel: one slot per head of the catalogue, turned to face the selected
/// character. Store purchases and the Instagram prize unlock characters through it.
/// </summary>
public class CharacterWheel : MonoBehaviour
{
    [SerializeField]
    private Transform wheel;
    [SerializeField]
    private float snapTime = 0.5f;
    // The character that following on Instagram unlocks.
    [SerializeField]
    private string instaPrizeHeadId;

    public static CharacterWheel Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Turns the wheel to the saved character, then puts that character on the stand.
    /// </summary>
    public IEnumerator SnapToSelectedCharacter()
    {
        PrefabFactory.PrefabEntry[] entries = PrefabFactory.Instance.headEntries;
        string selected = Head.SelectedHeadId();
        int index = System.Array.FindIndex(entries, e => e.id == selected);
        Quaternion from = wheel.localRotation;
        Quaternion to = Quaternion.Euler(0f, -360f * index / entries.Length, 0f);
        for (float t = 0f; t < snapTime; t += Time.deltaTime)
        {
            wheel.localRotation = Quaternion.Slerp(from, to, t / snapTime);
            yield return null;
        }
        wheel.localRotation = to;
        SoldierStand.Instance().Repopulate();
    }

    /// <summary>
    /// Unlocks every character sold by that product: its own product or a pack holding it.
    /// </summary>
    public void ProcessIAP(string productId)
    {
        foreach (PrefabFactory.PrefabEntry e in PrefabFactory.Instance.headEntries)
        {
            if (System.Array.IndexOf(e.gameObject.GetComponent<Head>().productIds, productId) >= 0)
            {
                Clothing.UnlockId(e.id);
            }
        }
    }

    public void ProcessInstaUnlock()
    {
        Clothing.UnlockId(instaPrizeHeadId);
    }
}
