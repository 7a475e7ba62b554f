// Stand-in for Unity: UnityEngine.Canvas (covers the whole screen; worldCamera stored).
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }

        public Rect pixelRect
        {
            get { return new Rect(0f, 0f, Screen.width, Screen.height); }
        }
    }
}
