// Stand-in for the Unity ARKit plugin: UnityARMatrix4x4.
namespace UnityEngine.XR.iOS
{
    public struct UnityARMatrix4x4
    {
        public Vector4 column3;
    }
}
