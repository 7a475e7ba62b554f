/// <summary>
/// How a player died; sent as an int. Types at or before DASH_DEATH show "AI" as the victim.
/// </summary>
public enum KillType
{
    DASH_DEATH,
    GUN,
    MELEE,
    GRENADE,
    DINO,
    ZONE
}
