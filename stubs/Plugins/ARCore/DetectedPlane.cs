// Stand-in for GoogleARCore: DetectedPlane.
namespace GoogleARCore
{
    public class DetectedPlane : Trackable
    {
        internal DetectedPlane()
        {
        }
    }
}
