/// <summary>
/// Rideable dinosaur kinds. NONE means no kind is available.
/// </summary>
public enum E_DINO_TYPE
{
    NONE,
    RAPTOR,
    TRI,
    REX
}
