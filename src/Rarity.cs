/// <summary>
/// Item rarity, lowest first; used as an array index. COUNT means any rarity.
/// </summary>
public enum Rarity
{
    COMMON,
    UNCOMMON,
    RARE,
    COUNT
}
