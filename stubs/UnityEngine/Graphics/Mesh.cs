// Stand-in for Unity: UnityEngine.Mesh (no geometry; holds its bounds).
namespace UnityEngine
{
    public class Mesh : Object
    {
        public Bounds bounds;
    }
}
