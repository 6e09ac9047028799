// Stand-in for the engine's Texture and Texture2D (UnityEngine): pixels in memory; no renderer, so ReadPixels gives blank pixels.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            Resize(width, height);
            this.format = format;
        }

        void Resize(int w, int h)
        {
            width = Math.Max(0, w);
            height = Math.Max(0, h);
            pixels = new Color[width * height];
        }

        public Color GetPixel(int x, int y) { return InRange(x, y) ? pixels[y * width + x] : Color.clear; }
        public void SetPixel(int x, int y, Color c) { if (InRange(x, y)) pixels[y * width + x] = c; }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        bool InRange(int x, int y) { return x >= 0 && y >= 0 && x < width && y < height; }

        // Nothing is rendered: the screen area reads back as opaque black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, Color.black);
        }

        public void Apply() { }
        public void Apply(bool updateMipmaps) { }

        // No image codec here: the bytes are a binary PPM (P6) of the pixels, which LoadImage reads back.
        public byte[] EncodeToJPG() { return EncodeToJPG(75); }
        public byte[] EncodeToJPG(int quality)
        {
            MemoryStream ms = new MemoryStream();
            byte[] head = Encoding.ASCII.GetBytes("P6\n" + width + " " + height + "\n255\n");
            ms.Write(head, 0, head.Length);
            for (int y = height - 1; y >= 0; y--)
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    ms.WriteByte(ToByte(c.r)); ms.WriteByte(ToByte(c.g)); ms.WriteByte(ToByte(c.b));
                }
            return ms.ToArray();
        }
        public byte[] EncodeToPNG() { return EncodeToJPG(); }
        static byte ToByte(float f) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f); }

        // Reads what EncodeToJPG wrote; anything else leaves the texture as it was and returns false.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 11 || data[0] != 'P' || data[1] != '6') return false;
            try
            {
                int pos = 2;
                int w = ReadInt(data, ref pos), h = ReadInt(data, ref pos), max = ReadInt(data, ref pos);
                pos++;
                if (w <= 0 || h <= 0 || max != 255 || pos + w * h * 3 > data.Length) return false;
                Resize(w, h);
                for (int y = h - 1; y >= 0; y--)
                    for (int x = 0; x < w; x++, pos += 3)
                        pixels[y * w + x] = new Color(data[pos] / 255f, data[pos + 1] / 255f, data[pos + 2] / 255f, 1f);
                return true;
            }
            catch (FormatException) { return false; }
        }

        static int ReadInt(byte[] d, ref int pos)
        {
            while (pos < d.Length && char.IsWhiteSpace((char)d[pos])) pos++;
            int start = pos;
            while (pos < d.Length && char.IsDigit((char)d[pos])) pos++;
            return int.Parse(Encoding.ASCII.GetString(d, start, pos - start));
        }
    }
}
