// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// Ammunition of one weapon type lying in the world; players take it by touching it.
/// </summary>
public class AmmoPickup : WorldPickup
{
    public static AmmoPickup Create(Weapon.Type ammoType, bool hidden) { throw new System.NotImplementedException("SKELETON"); }

    public void Crate(int crateId, Vector3 position) { throw new System.NotImplementedException("SKELETON"); }

    [PunRPC]
    public void PickUp(int pickerViewId) { throw new System.NotImplementedException("SKELETON"); }
}
