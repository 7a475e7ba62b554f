// Stand-in for Unity: UnityEngine.UI.Button (onClick holds the listeners a scene wires; a tap invokes them).
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}
