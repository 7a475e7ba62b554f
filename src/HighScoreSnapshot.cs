// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// Renders the player's best-ranked loadout as a picture.
/// </summary>
public class HighScoreSnapshot : Snapshot
{
    // Best rank recorded; 0 or less means none yet.
    public static int highestRank;

    public static HighScoreSnapshot Instance() { throw new System.NotImplementedException("SKELETON"); }

    public void SaveInfo(string headId, Clothing.ClothingComboDescriptor[] clothing, Weapon.WeaponDescriptor[] guns, int rank) { throw new System.NotImplementedException("SKELETON"); }

    public void MakeSnapshot(string headId, Clothing.ClothingComboDescriptor[] clothing, Weapon.WeaponDescriptor[] guns, int rank) { throw new System.NotImplementedException("SKELETON"); }

    public void MakeHighestSnapshot() { throw new System.NotImplementedException("SKELETON"); }

    public void ProcessSnapshot() { throw new System.NotImplementedException("SKELETON"); }
}
