// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// Renders a shareable picture of the match result.
/// </summary>
public class ShareSnapshot : Snapshot
{
    public static ShareSnapshot Instance() { throw new System.NotImplementedException("SKELETON"); }

    public void MakeSnapshot(string headId, Clothing.ClothingComboDescriptor[] clothingDescriptors, Weapon.WeaponDescriptor[] gunDescriptors, int rank) { throw new System.NotImplementedException("SKELETON"); }

    public void ProcessSnapshot() { throw new System.NotImplementedException("SKELETON"); }
}
