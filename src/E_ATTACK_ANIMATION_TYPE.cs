/// <summary>
/// Which attack animation a weapon plays.
/// </summary>
public enum E_ATTACK_ANIMATION_TYPE
{
    SHOOT,
    MELEE
}
