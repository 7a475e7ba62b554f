// Stand-in for the Unity ARKit plugin: ARHitTestResult.
namespace UnityEngine.XR.iOS
{
    public struct ARHitTestResult
    {
        public Matrix4x4 worldTransform;
    }
}
