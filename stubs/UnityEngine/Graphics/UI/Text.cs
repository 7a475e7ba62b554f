// Stand-in for Unity: UnityEngine.UI.Text (holds its text; null reads back as "", as in Unity).
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        private string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }
}
