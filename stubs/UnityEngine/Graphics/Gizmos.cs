// Stand-in for Unity: UnityEngine.Gizmos (editor drawing; inert).
namespace UnityEngine
{
    public static class Gizmos
    {
        /// <summary>
        /// Starts as default(Color), not white as in Unity, and tints nothing here.
        /// </summary>
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale)
        {
        }
    }
}
