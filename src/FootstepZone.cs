// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// A trigger area that sets the footstep surface; outside every zone the map's default applies.
/// </summary>
public class FootstepZone : MonoBehaviour
{
    public static SurfaceType defaultSurface;
    public static Level level;
}
