// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// Opens a costume box and shows the prize.
/// </summary>
public class LootBoxMenuController : MonoBehaviour
{
    public void Open(int prizeType, bool b) { throw new System.NotImplementedException("SKELETON"); }
}
