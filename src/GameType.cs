/// <summary>
/// Match modes; the int value travels as the room property "gameType" and indexes per-mode
/// arrays, so SOLO, DUO and SQUAD come first.
/// </summary>
public enum GameType
{
    SOLO,
    DUO,
    SQUAD,
    AR,
    Classic,
    COUNT       // no particular game type
}
