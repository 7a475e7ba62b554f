// Stand-in for Unity: UnityEngine.EventSystems.IPointerUpHandler (a marker: nothing raises pointer events).
namespace UnityEngine.EventSystems
{
    public interface IPointerUpHandler
    {
    }
}
