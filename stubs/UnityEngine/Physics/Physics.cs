// Stand-in for Unity: UnityEngine.Physics (queries over the live colliders' world shapes; trigger enter/exit each frame).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = ~0;

        // Pairs told to ignore each other, and the trigger pairs overlapping at the last step (in the order found).
        private static readonly HashSet<long> s_Ignored = new HashSet<long>();
        private static List<Contact> s_Contacts = new List<Contact>();
        private static HashSet<long> s_ContactKeys = new HashSet<long>();

        static Physics()
        {
            Engine.OnReset += Reset;
        }

        private static void Reset()
        {
            s_Ignored.Clear();
            s_Contacts.Clear();
            s_ContactKeys.Clear();
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            long key = Key(collider1, collider2);
            if (ignore)
            {
                s_Ignored.Add(key);
            }
            else
            {
                s_Ignored.Remove(key);
            }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (RaycastHit h in CastAll(origin, direction, maxDistance, layerMask, queryTriggerInteraction))
            {
                if (!found || h.distance < hitInfo.distance)
                {
                    hitInfo = h;
                    found = true;
                }
            }
            return found;
        }

        // Hits come back nearest first.
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = new List<RaycastHit>(CastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction));
            // The sort by distance goes beyond Unity, whose RaycastNonAlloc returns its hits in no
            // set order.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++)
            {
                results[i] = hits[i];
            }
            return n;
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 d = end - start;
            return Raycast(start, d, d.magnitude, layerMask, queryTriggerInteraction);
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Collider.Shape ball = Collider.Shape.Ball(position, radius);
            int n = 0;
            foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
            {
                if (n == results.Length)
                {
                    break;
                }
                // A rotated box collider counts here by its enclosing axis-aligned box, so the
                // sphere can overlap one that Unity's exact test would not report.
                if (Overlap(ball, c.GetShape()))
                {
                    results[n++] = c;
                }
            }
            return n;
        }

        // The query box is taken as the axis-aligned box that encloses it.
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // A rotated query box and every box collider are both widened to axis-aligned boxes,
            // so this can return colliders that Unity's exact oriented-box test would not.
            Collider.Shape box = Collider.Shape.Box(center, halfExtents, orientation);
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
            {
                if (Overlap(box, c.GetShape()))
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        // Called by the frame loop before Update: sends OnTriggerEnter/OnTriggerExit for trigger pairs that
        // started or stopped overlapping (a pair counts when one side is a trigger and one side has a Rigidbody).
        internal static void Step()
        {
            // Only trigger enter and exit are sent in this stub; Unity also sends OnTriggerStay
            // each physics step and OnCollision messages for solid pairs, which nothing here
            // produces.
            List<Body> bodies = new List<Body>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.enabled && c.gameObject.activeInHierarchy)
                {
                    bodies.Add(new Body { Collider = c, Rigidbody = c.attachedRigidbody, Shape = c.GetShape() });
                }
            }

            List<Contact> contacts = new List<Contact>();
            HashSet<long> keys = new HashSet<long>();
            for (int i = 0; i < bodies.Count; i++)
            {
                Body a = bodies[i];
                if (a.Rigidbody == null)
                {
                    continue;
                }
                for (int j = 0; j < bodies.Count; j++)
                {
                    Body b = bodies[j];
                    bool bMoves = b.Rigidbody != null;
                    if (j == i || (bMoves && j < i) || (!a.Collider.isTrigger && !b.Collider.isTrigger) || (bMoves && a.Rigidbody == b.Rigidbody))
                    {
                        continue;
                    }
                    long key = Key(a.Collider, b.Collider);
                    if (!s_Ignored.Contains(key) && Overlap(a.Shape, b.Shape) && keys.Add(key))
                    {
                        contacts.Add(new Contact(a, b, key));
                    }
                }
            }

            List<Contact> previous = s_Contacts;
            HashSet<long> previousKeys = s_ContactKeys;
            s_Contacts = contacts;
            s_ContactKeys = keys;
            foreach (Contact p in previous)
            {
                if (!keys.Contains(p.Key))
                {
                    p.Send("OnTriggerExit");
                }
            }
            foreach (Contact p in contacts)
            {
                if (!previousKeys.Contains(p.Key))
                {
                    p.Send("OnTriggerEnter");
                }
            }
        }

        private static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction q)
        {
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0
                    && !(c.isTrigger && q == QueryTriggerInteraction.Ignore))
                {
                    yield return c;
                }
            }
        }

        // Every collider the ray enters within maxDistance; one that contains the origin is not hit (as in Unity).
        private static IEnumerable<RaycastHit> CastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            float len = direction.magnitude;
            if (len == 0f)
            {
                yield break;
            }
            Vector3 d = direction / len;
            foreach (Collider c in Candidates(layerMask, q))
            {
                float t;
                Vector3 normal;
                Collider.Shape s = c.GetShape();
                // Box colliders are hit as their world axis-aligned bounds, so a rotated box may
                // be hit where Unity's exact shape is missed, and its normal always lies along a
                // world axis.
                if ((s.IsSphere ? RaySphere(origin, d, s.Center, s.Radius, out t, out normal) : RayBox(origin, d, s.Min, s.Max, out t, out normal)) && t <= maxDistance)
                {
                    yield return new RaycastHit { point = origin + d * t, normal = normal, distance = t, collider = c };
                }
            }
        }

        private static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d);
            float cc = Vector3.Dot(m, m) - r * r;
            float disc = b * b - cc;
            if (cc <= 0f || b > 0f || disc < 0f)
            {
                return false;
            }
            t = -b - (float)Math.Sqrt(disc);
            normal = (o + d * t - c) / r;
            return true;
        }

        private static bool RayBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t, out Vector3 normal)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            normal = Vector3.zero;
            bool ok = Slab(o.x, d.x, min.x, max.x, new Vector3(1f, 0f, 0f), ref tmin, ref tmax, ref normal)
                && Slab(o.y, d.y, min.y, max.y, new Vector3(0f, 1f, 0f), ref tmin, ref tmax, ref normal)
                && Slab(o.z, d.z, min.z, max.z, new Vector3(0f, 0f, 1f), ref tmin, ref tmax, ref normal);
            t = tmin;
            return ok && tmin >= 0f;
        }

        private static bool Slab(float o, float d, float lo, float hi, Vector3 axis, ref float tmin, ref float tmax, ref Vector3 normal)
        {
            if (d == 0f)
            {
                return o >= lo && o <= hi;
            }
            float t1 = (lo - o) / d, t2 = (hi - o) / d;
            Vector3 n = -axis;
            if (t1 > t2)
            {
                float tmp = t1;
                t1 = t2;
                t2 = tmp;
                n = axis;
            }
            if (t1 > tmin)
            {
                tmin = t1;
                normal = n;
            }
            tmax = Math.Min(tmax, t2);
            return tmin <= tmax;
        }

        private static bool Overlap(Collider.Shape a, Collider.Shape b)
        {
            if (a.IsSphere && b.IsSphere)
            {
                float r = a.Radius + b.Radius;
                return (a.Center - b.Center).sqrMagnitude <= r * r;
            }
            if (a.IsSphere || b.IsSphere)
            {
                Collider.Shape ball = a.IsSphere ? a : b, box = a.IsSphere ? b : a;
                Vector3 p = ball.Center;
                Vector3 q = new Vector3(Clamp(p.x, box.Min.x, box.Max.x), Clamp(p.y, box.Min.y, box.Max.y), Clamp(p.z, box.Min.z, box.Max.z));
                return (p - q).sqrMagnitude <= ball.Radius * ball.Radius;
            }
            return a.Min.x <= b.Max.x && b.Min.x <= a.Max.x && a.Min.y <= b.Max.y && b.Min.y <= a.Max.y && a.Min.z <= b.Max.z && b.Min.z <= a.Max.z;
        }

        private static float Clamp(float v, float lo, float hi)
        {
            return v < lo ? lo : (v > hi ? hi : v);
        }

        private static long Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            if (x > y)
            {
                int tmp = x;
                x = y;
                y = tmp;
            }
            return ((long)x << 32) | (uint)y;
        }

        private struct Body
        {
            public Collider Collider;
            public Rigidbody Rigidbody;
            public Collider.Shape Shape;
        }

        // A reporting pair, with the GameObjects that receive its messages (each collider's, and its Rigidbody's when that differs).
        private sealed class Contact
        {
            public readonly long Key;
            private readonly Collider m_A, m_B;
            private readonly GameObject[] m_ToA, m_ToB;

            public Contact(Body a, Body b, long key)
            {
                Key = key;
                m_A = a.Collider;
                m_B = b.Collider;
                m_ToA = Receivers(a);
                m_ToB = Receivers(b);
            }

            private static GameObject[] Receivers(Body body)
            {
                GameObject own = body.Collider.gameObject;
                if (body.Rigidbody == null || body.Rigidbody.gameObject == own)
                {
                    return new[] { own };
                }
                return new[] { own, body.Rigidbody.gameObject };
            }

            public void Send(string message)
            {
                foreach (GameObject go in m_ToA)
                {
                    if (go != null)
                    {
                        go.SendMessage(message, m_B, SendMessageOptions.DontRequireReceiver);
                    }
                }
                foreach (GameObject go in m_ToB)
                {
                    if (go != null)
                    {
                        go.SendMessage(message, m_A, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }
    }
}
