/// <summary>
/// What a mission counts. Missions are saved as JSON with this as an int, so the order stays fixed.
/// </summary>
public enum MissionGoal
{
    KILLS,
    PISTOL_KILLS,
    SMG_KILLS,
    SHOTGUN_KILLS,
    RIFLE_KILLS,
    GRENADE_KILLS,
    HEALS,
    WIN_ONLINE,
    WIN_EASY,
    WIN_MEDIUM,
    WIN_HARD,
    WIN_PRO,
    GEAR_SCORE,
    XP,
    EQUIP_RARE,
    EQUIP_SMG,
    EQUIP_SHOTGUN,
    EQUIP_RIFLE,
    COINS,
    EQUIP_HEAD,
    EQUIP_FACE,
    EQUIP_CHEST,
    EQUIP_LEGS,
    EQUIP_FEET,
    EQUIP_BACKPACK,
    EQUIP_HEALTH,
    EQUIP_GRENADE,
    OPEN_LOOT,
    EQUIP_PISTOL,
    PLAY_TUTORIAL
}
