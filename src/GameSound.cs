/// <summary>
/// Every sound the code plays; SoundManager maps each one to a clip.
/// </summary>
public enum GameSound
{
    Menu_Back,
    Menu_Forward,
    Menu_Switch,
    Menu_Error,
    Menu_Coin_ChaChing,
    Menu_GemCollect,
    Menu_DailyBoxReset,
    Menu_DailyPrize,
    Menu_Results_First,
    Menu_Results_Regular,
    Menu_TitleShotgunBang,
    Menu_TitleSound,
    Menu_gunLoad,
    Menu_gunshot,
    PerkSelect_Other,
    PerkSelect_Ratchet,
    Gameplay_DryFire,
    Gameplay_Equip_Clothing,
    Gameplay_Equip_Weapon,
    Gameplay_Grenade_Bounce,
    Gameplay_MatchEnd,
    Gameplay_ParachuteClose,
    Gameplay_Water_Splash,
    Tutorial_LongBeep,
    Tutorial_ShortBeep
}
