// Stand-in for Unity: UnityEngine.Renderer (draws nothing; holds its flags and its material, and answers bounds
// from a local box that the host may set, moved with the transform).
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material m_Material;
        private bool m_Instanced;

        public bool enabled = true;
        public bool receiveShadows = true;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;

        // Unity 2021+ API, used here by the host to give a renderer its size (default: a point at the pivot).
        public Bounds localBounds;

        // World axis-aligned box around the local box's corners.
        public Bounds bounds
        {
            get
            {
                Vector3 min = localBounds.min, max = localBounds.max;
                var box = new Bounds(transform.TransformPoint(min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    box.Encapsulate(transform.TransformPoint(new Vector3(
                        (i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
                }
                return box;
            }
        }

        public Material sharedMaterial
        {
            get { return m_Material; }
            set
            {
                m_Material = value;
                m_Instanced = false;
            }
        }

        // Like Unity, the first read gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (m_Material != null && !m_Instanced)
                {
                    m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    m_Instanced = true;
                }
                return m_Material;
            }
        }

        public Material[] materials
        {
            get { return m_Material != null ? new[] { material } : new Material[0]; }
        }
    }
}
