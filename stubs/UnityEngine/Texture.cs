// Stand-in for the engine's Texture and Texture2D (UnityEngine): pixels in memory; no renderer, so ReadPixels gives blank pixels.
using System;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3 }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        readonly Color[] pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = Math.Max(0, width);
            this.height = Math.Max(0, height);
            pixels = new Color[this.width * this.height];
        }

        // For the JPGEncoder stand-in: rows bottom to top.
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }

        // Nothing is rendered: the screen area reads back as opaque black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int px = destX + x, py = destY + y;
                    if (px >= 0 && py >= 0 && px < width && py < height) pixels[py * width + px] = Color.black;
                }
        }

        public void Apply() { }

        // A baseline JPEG of the pixels, made by the JPGEncoder stand-in.
        public byte[] EncodeToJPG() { return new JPGEncoder(this, 75).GetBytes(); }

        // No image decoder here: the texture keeps its size and pixels, and the call reports failure.
        public bool LoadImage(byte[] data) { return false; }
    }
}
