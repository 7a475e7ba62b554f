// Stand-in for Unity: UnityEngine.TextureFormat (the formats the game names).
namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        ARGB32 = 5,
    }
}
