// Stand-in for Unity: UnityEngine.QualitySettings (stored values; nothing is rendered).
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static float shadowDistance { get; set; } = 150f;
    }
}
