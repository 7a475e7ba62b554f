// Stand-in for Unity: UnityEngine.AI.NavMeshDataInstance (handle returned by NavMesh.AddNavMeshData; inert).
namespace UnityEngine.AI
{
    public struct NavMeshDataInstance
    {
    }
}
