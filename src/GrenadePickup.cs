// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// A grenade lying in the world.
/// </summary>
public class GrenadePickup : WorldPickup
{
    [PunRPC]
    public void PickUp(int pickerViewId) { throw new System.NotImplementedException("SKELETON"); }
}
