// Stand-in for Unity: UnityEngine.UI.Image (holds its sprite and fill amount, clamped to 0..1 as in Unity).
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        private float m_FillAmount = 1f;

        public Sprite sprite;

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }
}
