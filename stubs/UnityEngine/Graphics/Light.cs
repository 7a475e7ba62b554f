// Stand-in for Unity: UnityEngine.Light (lights nothing; holds its per-layer shadow cull distances).
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public float[] layerShadowCullDistances = new float[32];
    }
}
