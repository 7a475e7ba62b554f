// Stand-in for Unity: UnityEngine.UI.LayoutElement (declaration only; layout is not modelled).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
    }
}
