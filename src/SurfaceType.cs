/// <summary>
/// Ground surfaces that pick the footstep sound.
/// </summary>
public enum SurfaceType
{
    GRASS,
    DIRT,
    STONE,
    WOOD,
    METAL,
    WATER
}
