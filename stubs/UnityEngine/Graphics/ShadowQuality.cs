// Stand-in for Unity: UnityEngine.ShadowQuality.
namespace UnityEngine
{
    public enum ShadowQuality
    {
        Disable,
        HardOnly,
        All,
    }
}
