// Stand-in for Unity: UnityEngine.EventSystems.EventSystem (holds its drag threshold; input comes from the host).
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public int pixelDragThreshold = 10;
    }
}
