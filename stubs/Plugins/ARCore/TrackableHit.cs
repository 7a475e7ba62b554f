// Stand-in for GoogleARCore: TrackableHit (the result of Frame.Raycast).
using UnityEngine;

namespace GoogleARCore
{
    public struct TrackableHit
    {
        public Pose Pose { get; private set; }

        public Trackable Trackable { get; private set; }
    }
}
