// Stand-in for Unity: UnityEngine.Texture2D. Pixels are really stored (8 bits a channel, as in the game's formats);
// ReadPixels is inert since nothing is rendered; EncodeToPNG writes a real PNG of the stored pixels.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        private readonly TextureFormat m_Format;
        private readonly byte[] m_Pixels; // RGBA, row 0 at the bottom as in Unity

        /// <summary>
        /// mipChain is ignored: only the full-size level is stored, unlike Unity, which allocates a
        /// mip chain when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = width;
            m_Height = height;
            m_Format = textureFormat;
            m_Pixels = new byte[width * height * 4];
        }

        public void SetPixel(int x, int y, Color color)
        {
            int i = (y * m_Width + x) * 4;
            m_Pixels[i] = ToByte(color.r);
            m_Pixels[i + 1] = ToByte(color.g);
            m_Pixels[i + 2] = ToByte(color.b);
            m_Pixels[i + 3] = m_Format == TextureFormat.RGB24 ? (byte)255 : ToByte(color.a);
        }

        public Color GetPixel(int x, int y)
        {
            int i = (y * m_Width + x) * 4;
            return new Color(m_Pixels[i] / 255f, m_Pixels[i + 1] / 255f, m_Pixels[i + 2] / 255f,
                m_Format == TextureFormat.RGB24 ? 1f : m_Pixels[i + 3] / 255f);
        }

        /// <summary>
        /// Empty here, where Unity uploads the set pixels to the GPU; this stub keeps no GPU copy.
        /// </summary>
        public void Apply()
        {
        }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
        }

        // PNG: 8-bit RGB (RGB24) or RGBA, rows from the top, no filter, zlib-compressed.
        public byte[] EncodeToPNG()
        {
            int channels = m_Format == TextureFormat.RGB24 ? 3 : 4;
            var raw = new MemoryStream();
            for (int y = m_Height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < m_Width; x++)
                {
                    raw.Write(m_Pixels, (y * m_Width + x) * 4, channels);
                }
            }
            var idat = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionLevel.Optimal, true))
            {
                raw.Position = 0;
                raw.CopyTo(z);
            }
            var header = new byte[13];
            WriteBigEndian(header, 0, (uint)m_Width);
            WriteBigEndian(header, 4, (uint)m_Height);
            header[8] = 8;
            header[9] = (byte)(channels == 3 ? 2 : 6);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", idat.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static byte ToByte(float v)
        {
            return (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static void WriteChunk(Stream png, string type, byte[] data)
        {
            var bytes = new byte[8 + data.Length];
            WriteBigEndian(bytes, 0, (uint)data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, bytes, 4);
            Buffer.BlockCopy(data, 0, bytes, 8, data.Length);
            var crc = new byte[4];
            WriteBigEndian(crc, 0, Crc32(bytes, 4, bytes.Length - 4));
            png.Write(bytes, 0, bytes.Length);
            png.Write(crc, 0, 4);
        }

        private static uint Crc32(byte[] data, int offset, int count)
        {
            uint crc = 0xFFFFFFFF;
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= data[i];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return ~crc;
        }
    }
}
