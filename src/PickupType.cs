/// <summary>
/// Effect of a spinning Pickup, sent as an int in the ApplyPickup RPC.
/// </summary>
public enum PickupType
{
    HEALTH,
    AMMO
}
