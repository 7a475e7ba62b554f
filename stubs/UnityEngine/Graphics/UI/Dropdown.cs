// Stand-in for Unity: UnityEngine.UI.Dropdown (holds the selected index; options are not modelled).
namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        public int value;
    }
}
