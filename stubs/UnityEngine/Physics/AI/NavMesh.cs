// Stand-in for Unity: UnityEngine.AI.NavMesh, modelled as one flat walkable plane at y = 0 with no edges.
namespace UnityEngine.AI
{
    public static class NavMesh
    {
        public const int AllAreas = -1;

        // Unity's built-in areas, then the ones the game's project defines.
        private static readonly string[] s_Areas = { "Walkable", "Not Walkable", "Jump", "HUMAN", "SMALL", "MEDIUM", "LARGE", "Pickups" };

        internal static Vector3 OnPlane(Vector3 p)
        {
            return new Vector3(p.x, 0f, p.z);
        }

        public static int GetAreaFromName(string areaName)
        {
            return System.Array.IndexOf(s_Areas, areaName);
        }

        // The nearest plane point, found when it lies within maxDistance.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = default(NavMeshHit);
            if (areaMask == 0 || System.Math.Abs(sourcePosition.y) > maxDistance)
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

        // Nothing blocks a ray on an open plane: false, with the hit at the target.
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            hit = default(NavMeshHit);
            hit.position = OnPlane(targetPosition);
            return false;
        }

        public static NavMeshDataInstance AddNavMeshData(NavMeshData navMeshData)
        {
            return default(NavMeshDataInstance);
        }

        public static void RemoveAllNavMeshData()
        {
        }
    }
}
