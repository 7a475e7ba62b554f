// Stand-in for the Unity ARKit plugin: UnityARCameraManager (holds the session configuration).
namespace UnityEngine.XR.iOS
{
    public class UnityARCameraManager : MonoBehaviour
    {
        public ARKitWorldTrackingSessionConfiguration sessionConfiguration
        {
            get { return new ARKitWorldTrackingSessionConfiguration(); }
        }
    }
}
