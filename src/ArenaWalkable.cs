using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Arena: walkable positions and pickup respawns.
/// </summary>
public partial class Arena
{
    /// <summary>
    /// The walkable world position nearest the normalized map position, and that position's
    /// corrected normalized coordinates.
    /// </summary>
    public Vector3 NormalizedPositionToWalkablePosition(Vector2 normalizedPosition, out Vector2 walkableNormalizedPosition, E_NAV_GROUP navGroup = E_NAV_GROUP.SMALL)
    {
        // Offsets around a spawn basis may leave the map, so the point is kept inside it first.
        Vector3 position = NormalizedPositionToWorldPosition(new Vector2(Mathf.Clamp01(normalizedPosition.x), Mathf.Clamp01(normalizedPosition.y)));

        NavMeshHit hit;
        if (NavMeshHandler.SamplePosition(position, out hit, float.PositiveInfinity, navGroup))
        {
            position = hit.position;
        }

        walkableNormalizedPosition = WorldPositionToNormalizedPosition(position);
        return position;
    }

    /// <summary>
    /// A spinning Pickup was used: the master client puts a new one of the same kind somewhere
    /// walkable, so their number stays the same.
    /// </summary>
    [PunRPC]
    protected void SpawnNewPickup()
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        // The used pickup is still alive here (its Destroy lands at the end of the frame).
        Pickup[] pickups = FindObjectsOfType<Pickup>();
        string prefabPath = pickups.Length > 0 ? pickups[Random.Range(0, pickups.Length)].prefabPath : null;
        if (string.IsNullOrEmpty(prefabPath))
        {
            return;
        }

        Vector2 point;
        Vector3 position = NormalizedPositionToWalkablePosition(new Vector2(Random.value, Random.value), out point, E_NAV_GROUP.SMALL) + Vector3.up * 0.5f;
        PhotonNetwork.InstantiateSceneObject(prefabPath, position, Quaternion.identity, 0, new object[0]);
    }
}
