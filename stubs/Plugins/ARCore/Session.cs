// Stand-in for GoogleARCore: Session on a device without AR (it never tracks and finds no trackables).
using System.Collections.Generic;

namespace GoogleARCore
{
    public static class Session
    {
        public static SessionStatus Status
        {
            get { return SessionStatus.NotTracking; }
        }

        public static void GetTrackables<T>(List<T> trackables, TrackableQueryFilter filter = TrackableQueryFilter.All) where T : Trackable
        {
            trackables.Clear();
        }
    }
}
