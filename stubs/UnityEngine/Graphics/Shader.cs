// Stand-in for Unity: UnityEngine.Shader (global shader settings are inert; Find gives a named placeholder so the
// host can make materials with new Material(Shader.Find(name))).
namespace UnityEngine
{
    public class Shader : Object
    {
        public static int globalMaximumLOD { get; set; } = int.MaxValue;

        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }

        public static void SetGlobalFloat(string name, float value)
        {
        }

        public static void SetGlobalMatrix(string name, Matrix4x4 value)
        {
        }
    }
}
