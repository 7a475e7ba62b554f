// Stand-in for the Unity ARKit plugin: ARKitWorldTrackingSessionConfiguration (a struct, copied before it is changed).
namespace UnityEngine.XR.iOS
{
    public struct ARKitWorldTrackingSessionConfiguration
    {
        public ARWorldMap worldMap;
    }
}
