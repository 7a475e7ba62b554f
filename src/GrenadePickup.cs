/// <summary>
/// A grenade lying in the world. The game never creates one and the grenade slot never takes one
/// (GrenadeSlot.SelectComparedGrenadePickup does nothing), so it adds nothing to WorldPickup.
/// </summary>
public class GrenadePickup : WorldPickup
{
}
