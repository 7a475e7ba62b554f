// Stand-in for TextMesh Pro: TMPro.TMP_Text (base of the TMP texts; holds its text).
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private string m_text = "";

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }
    }
}
