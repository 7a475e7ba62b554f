// Stand-in for the Unity ARKit plugin: ARPoint (a viewport point for hit tests).
namespace UnityEngine.XR.iOS
{
    public struct ARPoint
    {
        public double x;
        public double y;
    }
}
