// Stand-in for Unity: UnityEngine.Collider (base of the colliders that Physics queries; world shape as AABB or sphere).
namespace UnityEngine
{
    public abstract class Collider : Component
    {
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger { get; set; }

        // Unity's rule: the Rigidbody on this GameObject or the nearest parent.
        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }

        public Bounds bounds
        {
            get
            {
                Shape s = GetShape();
                return new Bounds((s.Min + s.Max) * 0.5f, s.Max - s.Min);
            }
        }

        internal abstract Shape GetShape();

        // World shape used by the queries: an exact sphere, or else an axis-aligned box.
        internal struct Shape
        {
            public bool IsSphere;
            public Vector3 Center;
            public float Radius;
            public Vector3 Min;
            public Vector3 Max;

            public static Shape Ball(Vector3 center, float radius)
            {
                Vector3 r = new Vector3(radius, radius, radius);
                return new Shape { IsSphere = true, Center = center, Radius = radius, Min = center - r, Max = center + r };
            }

            // The axis-aligned box enclosing a box of these half extents turned by rot.
            public static Shape Box(Vector3 center, Vector3 half, Quaternion rot)
            {
                Vector3 ax = rot * new Vector3(half.x, 0f, 0f);
                Vector3 ay = rot * new Vector3(0f, half.y, 0f);
                Vector3 az = rot * new Vector3(0f, 0f, half.z);
                Vector3 e = new Vector3(
                    System.Math.Abs(ax.x) + System.Math.Abs(ay.x) + System.Math.Abs(az.x),
                    System.Math.Abs(ax.y) + System.Math.Abs(ay.y) + System.Math.Abs(az.y),
                    System.Math.Abs(ax.z) + System.Math.Abs(ay.z) + System.Math.Abs(az.z));
                return new Shape { Center = center, Min = center - e, Max = center + e };
            }
        }
    }
}
