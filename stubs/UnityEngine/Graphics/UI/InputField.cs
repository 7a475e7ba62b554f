// Stand-in for Unity: UnityEngine.UI.InputField (holds its text; the end of an edit invokes onEndEdit with it).
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string>
        {
        }

        public string text = "";

        public SubmitEvent onEndEdit = new SubmitEvent();
    }
}
