// Stand-in for Unity: UnityEngine.Rigidbody (stored values; no simulation). Its presence makes trigger pairs report.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }

        public void AddForce(Vector3 force)
        {
        }
    }
}
