// Stand-in for Unity: UnityEngine.RenderTexture (nothing is rendered into it; holds its size).
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
        }
    }
}
