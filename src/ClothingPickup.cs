// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// A piece of clothing (armour) lying in the world.
/// </summary>
public class ClothingPickup : WorldPickup
{
    public Clothing.ClothingComboDescriptor descriptor;

    /// <summary>
    /// Rarity.COUNT and Clothing.Type.COUNT mean any.
    /// </summary>
    public static ClothingPickup CreateRandom(Rarity rarity, Clothing.Type type) { throw new System.NotImplementedException("SKELETON"); }

    [PunRPC]
    public void PickUp(int pickerViewId) { throw new System.NotImplementedException("SKELETON"); }
}
