/// <summary>
/// The menu screens, one per Menu subclass; COUNT means no menu is open.
/// </summary>
public enum MenuType
{
    START,              // MenuStart
    CHARACTER,          // MenuCharacter
    FRIENDS,            // MenuJoin
    SP_LEVEL_SELECT,    // MenuLevelSelectSP
    MP_JOIN,            // MenuLevelSelectMP; MenuSwitchButton starts matchmaking for it instead
    MP_MATCH_OVER,      // MenuMatchOverMP
    AR_SETUP,           // MenuArSetup
    COUNT
}
