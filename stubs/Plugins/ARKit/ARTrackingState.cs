// Stand-in for the Unity ARKit plugin: ARTrackingState.
namespace UnityEngine.XR.iOS
{
    public enum ARTrackingState
    {
        ARTrackingStateNotAvailable
    }
}
