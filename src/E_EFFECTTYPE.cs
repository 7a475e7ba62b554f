/// <summary>
/// Shot and impact effects; NONE is the standard hitscan tracer. Sent as an int.
/// </summary>
public enum E_EFFECTTYPE
{
    NONE,
    BULLET_LONG,
    BULLET_SHORT,
    PROJECTILE_LASERSHORT,
    MELEE_IMP_BLUNT
}
