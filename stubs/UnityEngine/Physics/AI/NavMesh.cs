// Stand-in for Unity: UnityEngine.AI.NavMesh, modelled as one flat walkable plane at y = 0: the rectangle of the added
// NavMeshData's sourceBounds seen from above, or with no data added a plane with no edges.
namespace UnityEngine.AI
{
    public static class NavMesh
    {
        public const int AllAreas = -1;

        // Unity's built-in areas, then the ones the game's project defines.
        private static readonly string[] s_Areas = { "Walkable", "Not Walkable", "Jump", "HUMAN", "SMALL", "MEDIUM", "LARGE", "Pickups" };

        private static Bounds? s_Walkable;

        // The nearest walkable point: on the plane, and inside the walkable rectangle when there is one.
        internal static Vector3 OnPlane(Vector3 p)
        {
            if (s_Walkable.HasValue)
            {
                Vector3 min = s_Walkable.Value.min, max = s_Walkable.Value.max;
                return new Vector3(Mathf.Clamp(p.x, min.x, max.x), 0f, Mathf.Clamp(p.z, min.z, max.z));
            }
            return new Vector3(p.x, 0f, p.z);
        }

        public static int GetAreaFromName(string areaName)
        {
            return System.Array.IndexOf(s_Areas, areaName);
        }

        // The nearest walkable point, found when it lies within maxDistance.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = default(NavMeshHit);
            if (areaMask == 0 || Vector3.Distance(sourcePosition, OnPlane(sourcePosition)) > maxDistance)
            {
                return false;
            }
            hit.position = OnPlane(sourcePosition);
            return true;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            if (areaMask == 0)
            {
                path.Set(new Vector3[0], NavMeshPathStatus.PathInvalid);
                return false;
            }
            path.Set(new[] { OnPlane(sourcePosition), OnPlane(targetPosition) }, NavMeshPathStatus.PathComplete);
            return true;
        }

        // Only the edge blocks a ray: true when the target is off the walkable area, with the hit at the walkable
        // point nearest the target; else false, with the hit at the target.
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            hit = default(NavMeshHit);
            hit.position = OnPlane(targetPosition);
            return hit.position.x != targetPosition.x || hit.position.z != targetPosition.z;
        }

        public static NavMeshDataInstance AddNavMeshData(NavMeshData navMeshData)
        {
            s_Walkable = navMeshData.sourceBounds;
            return default(NavMeshDataInstance);
        }

        public static void RemoveAllNavMeshData()
        {
            s_Walkable = null;
        }
    }
}
