// Stand-in for GoogleARCore: TrackableHitFlags.
using System;

namespace GoogleARCore
{
    [Flags]
    public enum TrackableHitFlags
    {
        None = 0,
        PlaneWithinPolygon = 1,
        Default = PlaneWithinPolygon
    }
}
