// Stand-in for Unity: UnityEngine.Projector (projects nothing; holds its size).
namespace UnityEngine
{
    public class Projector : Behaviour
    {
        public float orthographicSize = 10f;
    }
}
