// Stand-in for the Unity ARKit plugin: UnityARCamera (what the frame events would carry).
namespace UnityEngine.XR.iOS
{
    public struct UnityARCamera
    {
        public UnityARMatrix4x4 worldTransform;
        public ARTrackingState trackingState;
        public ARTrackingStateReason trackingReason;
        public ARWorldMappingStatus worldMappingStatus;
    }
}
