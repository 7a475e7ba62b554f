// Stand-in for Unity: UnityEngine.UI.Selectable (base of the controls; holds interactable).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }
}
