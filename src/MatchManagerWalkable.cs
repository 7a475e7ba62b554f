using UnityEngine;

/// <summary>
/// MatchManager: the free-for-all game type and walkable drop positions for subclasses.
/// </summary>
public partial class MatchManager
{
    // The game type in which every player fights alone.
    public const GameType GAME_TYPE_ALL_VS_ALL = GameType.SOLO;

    /// <summary>
    /// Arena's walkable position for a normalized map position; human picks the human-only
    /// navigation area instead of the small-creature one.
    /// </summary>
    protected Vector3 NormalizedPositionToWalkablePosition(Vector2 normalizedPosition, out Vector2 walkableNormalizedPosition, bool human)
    {
        return Arena.Current().NormalizedPositionToWalkablePosition(normalizedPosition, out walkableNormalizedPosition, human ? E_NAV_GROUP.HUMAN : E_NAV_GROUP.SMALL);
    }
}
