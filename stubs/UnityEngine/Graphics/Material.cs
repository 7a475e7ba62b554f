// Stand-in for Unity: UnityEngine.Material (draws nothing; holds its colour, render queue and shader properties).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, object> m_Properties;

        public int renderQueue = 2000;

        /// <summary>
        /// The shader is ignored, unlike Unity, where the material takes that shader and its
        /// property defaults.
        /// </summary>
        public Material(Shader shader)
        {
            m_Properties = new Dictionary<string, object>();
        }

        // A copy of the source's properties (and name).
        public Material(Material source)
        {
            m_Properties = new Dictionary<string, object>(source.m_Properties);
            renderQueue = source.renderQueue;
            name = source.name;
        }

        public Color color
        {
            get
            {
                object value;
                return m_Properties.TryGetValue("_Color", out value) ? (Color)value : Color.white;
            }
            set { m_Properties["_Color"] = value; }
        }

        public void SetColor(string name, Color value)
        {
            m_Properties[name] = value;
        }

        public void SetInt(string name, int value)
        {
            m_Properties[name] = value;
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            m_Properties[name + "_Offset"] = value;
        }

        public void SetTextureScale(string name, Vector2 value)
        {
            m_Properties[name + "_Scale"] = value;
        }
    }
}
