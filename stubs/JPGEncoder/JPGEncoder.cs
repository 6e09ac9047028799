// Stand-in for the community JPGEncoder script: encodes a texture's pixels as a baseline JPEG (through the JpegLibrary package).
using System;
using System.Buffers;
using System.Runtime.CompilerServices;
using JpegLibrary;
using UnityEngine;

public class JPGEncoder
{
    private readonly int _width;
    private readonly int _height;
    // Y, Cb and Cr planes, top row first.
    private readonly byte[][] _planes;
    private readonly int _quality;
    private byte[] _bytes;

    // Copies the pixels at once, so the texture may change afterwards; quality runs from 1 to 100.
    public JPGEncoder(Texture2D texture, float quality)
    {
        _width = texture.width;
        _height = texture.height;
        _quality = Math.Min(100, Math.Max(1, (int)Math.Round(quality)));
        _planes = ToYCbCr(texture.GetPixels(), _width, _height);
    }

    public void doEncoding()
    {
        JpegEncoder encoder = new JpegEncoder();
        encoder.SetQuantizationTable(JpegStandardQuantizationTable.ScaleByQuality(
            JpegStandardQuantizationTable.GetLuminanceTable(JpegElementPrecision.Precision8Bit, 0), _quality));
        encoder.SetQuantizationTable(JpegStandardQuantizationTable.ScaleByQuality(
            JpegStandardQuantizationTable.GetChrominanceTable(JpegElementPrecision.Precision8Bit, 1), _quality));
        encoder.SetHuffmanTable(true, 0, JpegStandardHuffmanEncodingTable.GetLuminanceDCTable());
        encoder.SetHuffmanTable(false, 0, JpegStandardHuffmanEncodingTable.GetLuminanceACTable());
        encoder.SetHuffmanTable(true, 1, JpegStandardHuffmanEncodingTable.GetChrominanceDCTable());
        encoder.SetHuffmanTable(false, 1, JpegStandardHuffmanEncodingTable.GetChrominanceACTable());
        // Component, quantization table, DC table, AC table, no subsampling.
        encoder.AddComponent(0, 0, 0, 0, 1, 1);
        encoder.AddComponent(1, 1, 1, 1, 1, 1);
        encoder.AddComponent(2, 1, 1, 1, 1, 1);
        encoder.SetInputReader(new PlaneReader(_planes, _width, _height));
        ArrayBufferWriter<byte> output = new ArrayBufferWriter<byte>();
        encoder.SetOutput(output);
        encoder.Encode();
        _bytes = output.WrittenSpan.ToArray();
    }

    // The JPEG file's bytes (encoded now if doEncoding was not called).
    public byte[] GetBytes()
    {
        if (_bytes == null)
        {
            doEncoding();
        }
        return _bytes;
    }

    // The texture's rows run bottom to top, a JPEG's top to bottom.
    private static byte[][] ToYCbCr(Color[] pixels, int width, int height)
    {
        byte[][] planes = { new byte[width * height], new byte[width * height], new byte[width * height] };
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                Color p = pixels[(height - 1 - y) * width + x];
                float r = Clamp255(p.r);
                float g = Clamp255(p.g);
                float b = Clamp255(p.b);
                int i = y * width + x;
                planes[0][i] = ToByte(0.299f * r + 0.587f * g + 0.114f * b);
                planes[1][i] = ToByte(128f - 0.168736f * r - 0.331264f * g + 0.5f * b);
                planes[2][i] = ToByte(128f + 0.5f * r - 0.418688f * g - 0.081312f * b);
            }
        }
        return planes;
    }

    private static float Clamp255(float channel)
    {
        return Math.Min(1f, Math.Max(0f, channel)) * 255f;
    }

    private static byte ToByte(float v)
    {
        return (byte)Math.Min(255, Math.Max(0, (int)Math.Round(v)));
    }

    // Hands 8x8 blocks of samples to the encoder; edges repeat the last row and column.
    private sealed class PlaneReader : JpegBlockInputReader
    {
        private readonly byte[][] _planes;
        private readonly int _width;
        private readonly int _height;

        public PlaneReader(byte[][] planes, int width, int height)
        {
            _planes = planes;
            _width = width;
            _height = height;
        }

        public override int Width
        {
            get { return _width; }
        }

        public override int Height
        {
            get { return _height; }
        }

        public override void ReadBlock(ref short blockRef, int componentIndex, int x, int y)
        {
            byte[] plane = _planes[componentIndex];
            for (int row = 0; row < 8; row++)
            {
                int py = Math.Min(y + row, _height - 1);
                for (int col = 0; col < 8; col++)
                {
                    int px = Math.Min(x + col, _width - 1);
                    Unsafe.Add(ref blockRef, row * 8 + col) = plane[py * _width + px];
                }
            }
        }
    }
}
