// Stand-in for Unity: UnityEngine.AI.NavMeshData (a baked navmesh asset): the box round its walkable area, which the
// host's scene sets as Unity's editor bakes it.
namespace UnityEngine.AI
{
    public sealed class NavMeshData : Object
    {
        public Bounds sourceBounds { get; set; }
    }
}
