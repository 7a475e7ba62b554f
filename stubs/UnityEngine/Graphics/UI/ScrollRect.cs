// Stand-in for Unity: UnityEngine.UI.ScrollRect (scrolls nothing; holds its positions and velocity).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public float horizontalNormalizedPosition;
        public float verticalNormalizedPosition;
        public Vector2 velocity;
    }
}
