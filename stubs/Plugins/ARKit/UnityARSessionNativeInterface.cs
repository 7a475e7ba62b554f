// Stand-in for the Unity ARKit plugin: UnityARSessionNativeInterface on a device without AR
// (the session exists, hit tests find nothing, there is no world map, no frame event is ever raised).
using System;
using System.Collections.Generic;

namespace UnityEngine.XR.iOS
{
    public class UnityARSessionNativeInterface
    {
        public delegate void ARFrameUpdate(UnityARCamera camera);
        public delegate void ARSessionTrackingChanged(UnityARCamera camera);

        private static readonly UnityARSessionNativeInterface session = new UnityARSessionNativeInterface();

        public static event ARFrameUpdate ARFrameUpdatedEvent;
        public static event ARSessionTrackingChanged ARSessionTrackingChangedEvent;

        public static bool ARSessionShouldAttemptRelocalization { get; set; }

        public static UnityARSessionNativeInterface GetARSessionNativeInterface()
        {
            return session;
        }

        public void RunWithConfigAndOptions(ARKitWorldTrackingSessionConfiguration config, UnityARSessionRunOption runOptions)
        {
        }

        public List<ARHitTestResult> HitTest(ARPoint point, ARHitTestResultType types)
        {
            return new List<ARHitTestResult>();
        }

        public void GetCurrentWorldMapAsync(Action<ARWorldMap> onComplete)
        {
            onComplete(null);
        }
    }
}
