// Stand-in for the Unity ARKit plugin: ARHitTestResultType.
namespace UnityEngine.XR.iOS
{
    public enum ARHitTestResultType : long
    {
        ARHitTestResultTypeExistingPlaneUsingExtent = 1 << 3
    }
}
