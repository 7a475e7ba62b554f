// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// Arena: walkable positions and pickup respawns.
/// </summary>
public partial class Arena
{
    /// <summary>
    /// The walkable world position nearest the normalized map position, and that position's
    /// corrected normalized coordinates.
    /// </summary>
    public Vector3 NormalizedPositionToWalkablePosition(Vector2 normalizedPosition, out Vector2 walkableNormalizedPosition, E_NAV_GROUP navGroup = E_NAV_GROUP.SMALL) { throw new System.NotImplementedException("SKELETON"); }

    [PunRPC]
    protected void SpawnNewPickup() { throw new System.NotImplementedException("SKELETON"); }
}
