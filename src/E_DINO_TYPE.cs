/// <summary>
/// Rideable dinosaur kinds. NONE means no kind is available; OLD is a retired kind.
/// </summary>
public enum E_DINO_TYPE
{
    NONE,
    OLD,
    RAPTOR,
    TRI,
    REX
}
