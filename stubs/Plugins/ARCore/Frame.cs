// Stand-in for GoogleARCore: Frame on a device without AR (a raycast never hits).
namespace GoogleARCore
{
    public static class Frame
    {
        public static bool Raycast(float x, float y, TrackableHitFlags filter, out TrackableHit hitResult)
        {
            hitResult = default(TrackableHit);
            return false;
        }
    }
}
