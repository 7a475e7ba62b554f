// Stand-in for Unity: UnityEngine.MeshFilter (holds its mesh).
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }
}
