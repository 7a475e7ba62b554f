// Stand-in for Unity: UnityEngine.EventSystems.IPointerDownHandler.
namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}
