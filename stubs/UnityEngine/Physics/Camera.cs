// Stand-in for Unity: UnityEngine.Camera (draws nothing; Camera.main and exact screen/viewport/world projections from its transform).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private static Camera s_Main;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public Color backgroundColor { get; set; }
        /// <summary>
        /// Identity by default and after ResetCullingMatrix in this stub, unlike Unity, where it is
        /// the projection matrix times the world-to-camera matrix.
        /// </summary>
        public Matrix4x4 cullingMatrix { get; set; } = Matrix4x4.identity;

        // The first live enabled camera tagged MainCamera, else the first live enabled camera, else the first live camera.
        public static Camera main
        {
            get
            {
                if (s_Main != null && s_Main.isActiveAndEnabled && s_Main.gameObject.tag == "MainCamera")
                {
                    return s_Main;
                }
                // The fallback to untagged cameras is this stub's own; Unity's Camera.main gives
                // null when no enabled camera is tagged MainCamera.
                Camera firstEnabled = null, first = null;
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (first == null)
                    {
                        first = c;
                    }
                    if (!c.isActiveAndEnabled)
                    {
                        continue;
                    }
                    if (c.gameObject.tag == "MainCamera")
                    {
                        s_Main = c;
                        return c;
                    }
                    if (firstEnabled == null)
                    {
                        firstEnabled = c;
                    }
                }
                return firstEnabled != null ? firstEnabled : first;
            }
        }

        public Rect pixelRect
        {
            get
            {
                float w = Screen.width, h = Screen.height;
                Rect r = rect;
                return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
            }
        }

        /// <summary>
        /// Read-only and always derived from pixelRect in this stub, while Unity also lets aspect
        /// be set.
        /// </summary>
        public float aspect
        {
            get
            {
                Rect p = pixelRect;
                return p.height == 0f ? 1f : p.width / p.height;
            }
        }

        public void ResetCullingMatrix()
        {
            cullingMatrix = Matrix4x4.identity;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(l.z);
            return new Vector3(0.5f + 0.5f * l.x / (h * aspect), 0.5f + 0.5f * l.y / h, l.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect p = pixelRect;
            return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
        }

        // position.z is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 v = ScreenToViewportPoint(position);
            float h = HalfHeight(position.z);
            Vector3 local = new Vector3((2f * v.x - 1f) * h * aspect, (2f * v.y - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }

        // From the point on the near clip plane, away from the camera (along forward when orthographic).
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 direction = orthographic ? transform.rotation * new Vector3(0f, 0f, 1f) : origin - transform.position;
            return new Ray(origin, direction);
        }

        // Half the view height at depth z.
        private float HalfHeight(float z)
        {
            return orthographic ? orthographicSize : z * (float)System.Math.Tan(fieldOfView * 0.5f * System.Math.PI / 180.0);
        }
    }
}
