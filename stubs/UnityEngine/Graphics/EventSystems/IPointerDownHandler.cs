// Stand-in for Unity: UnityEngine.EventSystems.IPointerDownHandler (a marker: nothing raises pointer events).
namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler
    {
    }
}
