// Stand-in for Unity: UnityEngine.AI.NavMeshObstacle (stored values; carves nothing).
namespace UnityEngine.AI
{
    public class NavMeshObstacle : Behaviour
    {
        public bool carving { get; set; }
    }
}
