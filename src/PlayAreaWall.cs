// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// The shrinking play zone: the current zone (outside it players are hurt) and the next, safe
/// zone it shrinks to.
/// </summary>
public class PlayAreaWall : MonoBehaviour
{
    public static bool playZoneActive;
    public static Vector3 playZoneCenter;
    public static float playZoneRadius;
    public static bool safeZoneActive;
    public static Vector3 safeZoneCenter;
    public static float safeZoneRadius;

    public static bool IsInArea(Vector3 position, bool safeZoneOnly = false) { throw new System.NotImplementedException("SKELETON"); }

    public static Vector3 ClosestInside(Vector3 position, bool safeZoneOnly) { throw new System.NotImplementedException("SKELETON"); }

    /// <summary>
    /// False when a point must not be drawn in AR mode (off the visible table).
    /// </summary>
    public static bool ArCullTest(Vector3 position) { throw new System.NotImplementedException("SKELETON"); }
}
