// Stand-in for Unity: UnityEngine.BoxCollider (center/size in local space; queried as its world axis-aligned bounds).
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

        internal override Shape GetShape()
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            Vector3 half = new Vector3(size.x * s.x, size.y * s.y, size.z * s.z) * 0.5f;
            return Shape.Box(t.TransformPoint(center), half, t.rotation);
        }
    }
}
