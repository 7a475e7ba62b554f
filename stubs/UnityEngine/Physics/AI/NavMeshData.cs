// Stand-in for Unity: UnityEngine.AI.NavMeshData (a baked navmesh asset; carries nothing here).
namespace UnityEngine.AI
{
    public sealed class NavMeshData : Object
    {
    }
}
