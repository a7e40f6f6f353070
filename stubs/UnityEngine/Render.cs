// Stands in for the Unity engine: the renderer (Camera, RenderTexture, Texture2D) with blank pixels.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        readonly TextureFormat format;

        /// <summary>
        /// Unity builds a mipmap chain when mipChain is true; this stub ignores the flag and keeps
        /// only the size and format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }

        /// <summary>The stand-in renderer draws nothing, so the pixels read stay blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        /// <summary>A valid PNG of this size, 8 bits per channel, all pixels zero.</summary>
        public byte[] EncodeToPNG()
        {
            int channels = format == TextureFormat.RGB24 ? 3 : 4;
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;
            header[9] = (byte)(channels == 3 ? 2 : 6);
            var pixels = new MemoryStream();
            using (var z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
                z.Write(new byte[(1 + width * channels) * height]); // each row: filter byte 0, then zeros
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream png, string type, byte[] data)
        {
            var body = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
            data.CopyTo(body, 4);
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (0 - (crc & 1)));
            }
            var number = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
            png.Write(number);
            png.Write(body);
            BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
            png.Write(number);
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// In this stub both sizes are settable and stay at 640 by 480 whatever targetTexture is;
        /// in Unity pixelWidth and pixelHeight are read-only and follow the screen or the target
        /// texture.
        /// </summary>
        public int pixelWidth { get; set; } = 640;
        public int pixelHeight { get; set; } = 480;
        public RenderTexture targetTexture { get; set; }

        /// <summary>The stand-in renderer draws nothing: the target keeps blank pixels.</summary>
        public void Render() { }
    }
}
