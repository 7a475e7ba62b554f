// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// The UI of one mission slot.
/// </summary>
public class MissionSlot : MonoBehaviour
{
    // The mission slot index this UI shows.
    public int slot;

    public void Populate(MissionsManager.Mission mission) { throw new System.NotImplementedException("SKELETON"); }

    public void UpdateTimer() { throw new System.NotImplementedException("SKELETON"); }
}
