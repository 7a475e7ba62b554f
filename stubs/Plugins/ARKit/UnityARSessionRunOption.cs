// Stand-in for the Unity ARKit plugin: UnityARSessionRunOption.
namespace UnityEngine.XR.iOS
{
    [System.Flags]
    public enum UnityARSessionRunOption
    {
        ARSessionRunOptionResetTracking = 1,
        ARSessionRunOptionRemoveExistingAnchors = 2
    }
}
