// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// A weapon lying in the world.
/// </summary>
public class WeaponPickup : WorldPickup
{
    public Weapon.WeaponDescriptor gunDescriptor;

    public static WeaponPickup CreateRandom(Rarity rarity, Weapon.Type type = Weapon.Type.NONE) { throw new System.NotImplementedException("SKELETON"); }

    public static WeaponPickup CreateRandomForArMode(Rarity rarity) { throw new System.NotImplementedException("SKELETON"); }

    public static WeaponPickup CreateDefault() { throw new System.NotImplementedException("SKELETON"); }

    public static WeaponPickup CreateLight() { throw new System.NotImplementedException("SKELETON"); }

    public static WeaponPickup CreateFromDescriptor(Weapon.WeaponDescriptor descriptor) { throw new System.NotImplementedException("SKELETON"); }

    public Weapon.Type GetGunType() { throw new System.NotImplementedException("SKELETON"); }

    [PunRPC]
    public void PickUp(int pickerViewId) { throw new System.NotImplementedException("SKELETON"); }
}
