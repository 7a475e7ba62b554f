/// <summary>
/// Match and economy tuning that a server could override. Until then the values below apply;
/// drop rates are relative weights within each group.
/// </summary>
[System.Serializable]
public class ServerSideSettings
{
    private static ServerSideSettings current = new ServerSideSettings();

    // Loot type of an area drop: weapons / clothing / consumables.
    public float weaponDropRate = 4f;
    public float clothingDropRate = 3f;
    public float consumableDropRate = 3f;

    // Extra drops scattered over the map: how many, their rarity and their type.
    public int extra_numDrops = 30;
    public float extra_commonDropRate = 6f;
    public float extra_uncommonDropRate = 3f;
    public float extra_rareDropRate = 1f;
    public float extra_weaponDropRate = 4f;
    public float extra_clothingDropRate = 3f;
    public float extra_consumableDropRate = 3f;

    // Consumables: ammo / health, and the ammo kind.
    public float ammoDropRate = 2f;
    public float healthDropRate = 1f;
    public float smgDropRate = 1f;
    public float shotgunDropRate = 1f;
    public float rifleDropRate = 1f;

    // Damage multipliers per weapon type (MELEE, LIGHT, MEDIUM, HEAVY).
    public float pistolDamageMultiplier = 1f;
    public float smgDamageMultiplier = 1f;
    public float shotgunDamageMultiplier = 1f;
    public float rifleDamageMultiplier = 1f;

    // Seconds from joining a room to the match start.
    public float offlineMatchmakingLength = 10f;
    public float onlineMatchmakingLength = 30f;

    public int maxAiPlayers = 9;

    // Matchmaking and recovery switches.
    public bool allowTeamBasedModes = true;
    public bool doJoinPrompts = true;
    public bool closeFullRooms = true;
    public bool resurrect = true;
    public bool safeResurrect = true;
    public bool closeOnResurrect = false;
    public bool forceSpawns = true;
    public bool safeForceSpawns = true;
    public bool masterLootRecovery = true;
    public bool otherLootRecovery = true;
    public bool safeLootRecovery = true;
    public bool lootSetupRecovery = true;
    public bool lootSetupRecovery_onJoin = true;

    public bool allowSharing = true;
    public bool usePopupAds = false;

    // Item ids that are never handed out.
    public string[] itemBlacklist = new string[0];

    public static ServerSideSettings CurrentSettings()
    {
        return current;
    }

    /// <summary>
    /// Bots that may fill a match on the given map (a Level as int).
    /// </summary>
    public int MaxAiPlayers(int mapId)
    {
        return maxAiPlayers;
    }

    public bool AllowSharing()
    {
        return allowSharing;
    }

    public bool UsePopupAds()
    {
        return usePopupAds;
    }
}
