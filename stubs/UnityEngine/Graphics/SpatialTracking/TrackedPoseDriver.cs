// Stand-in for Unity: UnityEngine.SpatialTracking.TrackedPoseDriver (declaration only; no device pose exists).
namespace UnityEngine.SpatialTracking
{
    public class TrackedPoseDriver : MonoBehaviour
    {
    }
}
