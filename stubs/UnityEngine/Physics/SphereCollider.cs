// Stand-in for Unity: UnityEngine.SphereCollider (center/radius; the radius scales by the largest lossy scale axis).
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Shape GetShape()
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            float k = System.Math.Max(System.Math.Abs(s.x), System.Math.Max(System.Math.Abs(s.y), System.Math.Abs(s.z)));
            return Shape.Ball(t.TransformPoint(center), radius * k);
        }
    }
}
