/// <summary>
/// Maps; the int value travels as the room property "map". COUNT means none chosen yet.
/// </summary>
public enum Level
{
    MAP1,
    MAP2,
    MAP3,
    MAP4,
    AR,
    TUTORIAL,
    COUNT
}
