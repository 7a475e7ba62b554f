// Stand-in for Unity: UnityEngine.UI.Shadow (a text/graphic effect; holds its colour).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Shadow : UIBehaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
    }
}
