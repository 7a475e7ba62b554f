// Stand-in for the Unity ARKit plugin: ARWorldMappingStatus.
namespace UnityEngine.XR.iOS
{
    public enum ARWorldMappingStatus
    {
        ARWorldMappingStatusNotAvailable,
        ARWorldMappingStatusExtending,
        ARWorldMappingStatusMapped
    }
}
