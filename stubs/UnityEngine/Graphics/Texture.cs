// Stand-in for Unity: UnityEngine.Texture (base of the textures; holds its size and mip bias).
namespace UnityEngine
{
    public class Texture : Object
    {
        protected int m_Width;
        protected int m_Height;

        public int width
        {
            get { return m_Width; }
        }

        public int height
        {
            get { return m_Height; }
        }

        public float mipMapBias;
    }
}
