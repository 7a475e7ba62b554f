// Stand-in for Unity: UnityEngine.EventSystems.PointerEventData (passed to pointer handlers; nothing is read).
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }
}
