// Stand-in for Unity: UnityEngine.AI.NavMeshPath (corners and status filled by NavMesh.CalculatePath).
namespace UnityEngine.AI
{
    public sealed class NavMeshPath
    {
        private Vector3[] m_Corners = new Vector3[0];

        public NavMeshPath()
        {
        }

        // A copy, as in Unity.
        public Vector3[] corners
        {
            get { return (Vector3[])m_Corners.Clone(); }
        }

        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;

        internal void Set(Vector3[] corners, NavMeshPathStatus pathStatus)
        {
            m_Corners = corners;
            status = pathStatus;
        }
    }
}
