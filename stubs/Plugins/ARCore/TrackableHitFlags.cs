// Stand-in for GoogleARCore: TrackableHitFlags.
using System;

namespace GoogleARCore
{
    [Flags]
    public enum TrackableHitFlags
    {
        PlaneWithinPolygon = 1,
        Default = PlaneWithinPolygon
    }
}
