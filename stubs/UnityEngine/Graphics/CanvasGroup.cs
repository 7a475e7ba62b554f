// Stand-in for Unity: UnityEngine.CanvasGroup (holds its alpha, clamped to 0..1 as in Unity).
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        private float m_Alpha = 1f;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }
    }
}
