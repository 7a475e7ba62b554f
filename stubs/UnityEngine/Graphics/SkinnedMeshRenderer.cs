// Stand-in for Unity: UnityEngine.SkinnedMeshRenderer (a Renderer; its localBounds is the Renderer's).
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
    }
}
