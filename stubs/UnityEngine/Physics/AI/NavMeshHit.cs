// Stand-in for Unity: UnityEngine.AI.NavMeshHit (result of NavMesh.SamplePosition/Raycast).
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }
}
