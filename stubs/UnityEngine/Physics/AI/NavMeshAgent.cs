// Stand-in for Unity: UnityEngine.AI.NavMeshAgent, moving straight toward its destination on the flat NavMesh plane.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        private Vector3 m_Next;
        private Vector3 m_Destination;
        private Vector3 m_Velocity;
        private bool m_OnMesh;
        private bool m_HasPath;

        public float speed { get; set; } = 3.5f;
        public float radius { get; set; } = 0.5f;
        public int areaMask { get; set; } = NavMesh.AllAreas;
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;

        public bool isOnNavMesh
        {
            get { return m_OnMesh && isActiveAndEnabled; }
        }

        /// <summary>
        /// Always false in this stub, which has no off-mesh links; Unity's agent reports true while
        /// it crosses one.
        /// </summary>
        public bool isOnOffMeshLink
        {
            get { return false; }
        }

        /// <summary>
        /// Always PathComplete in this stub, unlike Unity, which reports PathPartial or PathInvalid
        /// when the destination cannot be fully reached.
        /// </summary>
        public NavMeshPathStatus pathStatus
        {
            get { return NavMeshPathStatus.PathComplete; }
        }

        // The simulated position; with updatePosition false the transform is left to the caller.
        public Vector3 nextPosition
        {
            get { return m_Next; }
            set { m_Next = NavMesh.OnPlane(value); }
        }

        public Vector3 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        public Vector3 destination
        {
            get { return m_Destination; }
            set { SetDestination(value); }
        }

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh)
            {
                return false;
            }
            m_Destination = NavMesh.OnPlane(target);
            m_HasPath = true;
            return true;
        }

        public void ResetPath()
        {
            m_HasPath = false;
            m_Velocity = Vector3.zero;
        }

        public bool Warp(Vector3 newPosition)
        {
            if (!isActiveAndEnabled)
            {
                return false;
            }
            m_Next = NavMesh.OnPlane(newPosition);
            m_OnMesh = true;
            m_HasPath = false;
            m_Velocity = Vector3.zero;
            if (updatePosition)
            {
                transform.position = m_Next;
            }
            return true;
        }

        private void OnEnable()
        {
            m_Next = NavMesh.OnPlane(transform.position);
            m_OnMesh = true;
            m_HasPath = false;
        }

        private void OnDisable()
        {
            m_OnMesh = false;
            m_HasPath = false;
            m_Velocity = Vector3.zero;
        }

        private void Update()
        {
            float dt = Time.deltaTime;
            Vector3 pos = updatePosition ? NavMesh.OnPlane(transform.position) : m_Next;
            m_Velocity = Vector3.zero;
            if (m_HasPath && dt > 0f)
            {
                Vector3 to = m_Destination - pos;
                float dist = to.magnitude;
                // The agent reaches full speed and faces its velocity at once in this stub, with
                // no acceleration, angularSpeed or stopping distance as in Unity's agent.
                float step = System.Math.Max(speed, 0f) * dt;
                Vector3 move = dist <= step ? to : to * (step / dist);
                m_Velocity = move / dt;
                pos += move;
            }
            m_Next = pos;
            if (updatePosition)
            {
                transform.position = pos;
            }
            if (updateRotation && m_Velocity.sqrMagnitude > 0f)
            {
                transform.rotation = Quaternion.LookRotation(m_Velocity);
            }
        }
    }
}
