using UnityEngine;

/// <summary>
/// The loaded map's footstep data: its level and its default surface (set by Arena).
/// </summary>
public class FootstepZone : MonoBehaviour
{
    public static SurfaceType defaultSurface;
    public static Level level;
}
