// Stand-in for the Unity ARKit plugin: ARTrackingStateReason.
namespace UnityEngine.XR.iOS
{
    public enum ARTrackingStateReason
    {
        ARTrackingStateReasonNone
    }
}
