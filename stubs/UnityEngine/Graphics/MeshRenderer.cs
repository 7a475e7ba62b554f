// Stand-in for Unity: UnityEngine.MeshRenderer (a Renderer; nothing of its own is used).
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
