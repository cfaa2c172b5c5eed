// Stand-in for UnityEngine's textures: Texture, Texture2D (LoadImage reads a PNG/JPEG's size,
// EncodeToPNG writes a real PNG of the pixels), Sprite, RenderTexture, Graphics.Blit and WebCamTexture
// (no devices). Pixels are kept (bottom row first, as Unity); nothing is drawn, the screen reads black.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int w, h;
        internal Color32[] px;
        public int width => w;
        public int height => h;
        internal Color32[] Pixels => px ??= new Color32[w * h];
        internal void Resize(int width, int height) { w = Math.Max(width, 0); h = Math.Max(height, 0); px = null; }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture2D : Texture
    {
        readonly TextureFormat format = TextureFormat.RGBA32;
        byte[] png; // the PNG that LoadImage read, while the pixels have not been changed since

        internal Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) { Resize(width, height); }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { format = textureFormat; }

        /// <summary>Reads the image's size from its PNG or JPEG header and keeps a PNG as is; the pixels stay blank.</summary>
        public bool LoadImage(byte[] data)
        {
            if (!ImageSize(data, out int iw, out int ih)) return false;
            Resize(iw, ih);
            png = data[0] == 0x89 ? (byte[])data.Clone() : null;
            return true;
        }

        static bool ImageSize(byte[] d, out int iw, out int ih)
        {
            iw = ih = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                iw = BigEndian(d, 16, 4); ih = BigEndian(d, 20, 4);
                return iw > 0 && ih > 0;
            }
            if (d[0] != 0xFF || d[1] != 0xD8) return false;
            for (int i = 2; i + 9 < d.Length;)
            {
                if (d[i] != 0xFF) return false;
                int m = d[i + 1];
                if (m == 0xFF) { i++; continue; }
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    ih = BigEndian(d, i + 5, 2); iw = BigEndian(d, i + 7, 2);
                    return iw > 0 && ih > 0;
                }
                i += 2 + BigEndian(d, i + 2, 2);
            }
            return false;
        }

        static int BigEndian(byte[] d, int at, int n) { int v = 0; for (int i = 0; i < n; i++) v = v << 8 | d[at + i]; return v; }

        /// <summary>Copies a block of the active RenderTexture (or of the screen, which is black) into this texture.</summary>
        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            png = null;
            var rt = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (dx < 0 || dy < 0 || dx >= w || dy >= h) continue;
                    if (rt == null) Pixels[dy * w + dx] = new Color32(0, 0, 0, 255);
                    else if (sx >= 0 && sy >= 0 && sx < rt.w && sy < rt.h) Pixels[dy * w + dx] = rt.Pixels[sy * rt.w + sx];
                }
        }

        /// <summary>
        /// Does nothing: pixels live only in the px array, read and written directly, with no GPU
        /// copy for Apply to upload to as in Unity.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            if (png != null) return (byte[])png.Clone();
            int bpp = format == TextureFormat.RGB24 ? 3 : 4;
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + w * bpp];
                for (int y = h - 1; y >= 0; y--)
                {
                    for (int x = 0; x < w; x++)
                    {
                        var c = Pixels[y * w + x];
                        int o = 1 + x * bpp;
                        row[o] = c.r; row[o + 1] = c.g; row[o + 2] = c.b;
                        if (bpp == 4) row[o + 3] = c.a;
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            var ihdr = new byte[13];
            for (int i = 0; i < 4; i++) { ihdr[i] = (byte)(w >> (24 - 8 * i)); ihdr[4 + i] = (byte)(h >> (24 - 8 * i)); }
            ihdr[8] = 8; ihdr[9] = (byte)(bpp == 4 ? 6 : 2);
            var file = new MemoryStream();
            file.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            Chunk(file, "IHDR", ihdr);
            Chunk(file, "IDAT", raw.ToArray());
            Chunk(file, "IEND", new byte[0]);
            return file.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            Array.Copy(data, 0, body, 4, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            crc = ~crc;
            WriteBE(s, (uint)data.Length);
            s.Write(body, 0, body.Length);
            WriteBE(s, crc);
        }

        static void WriteBE(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
    }

    public class Sprite : Object
    {
        internal Sprite() : this(new Texture2D(), new Rect(0, 0, 2, 2), Vector2.zero) { }
        Sprite(Texture2D texture, Rect rect, Vector2 pivot) { this.texture = texture; this.rect = rect; this.pivot = pivot; }
        public Texture2D texture { get; }
        public Rect rect { get; }
        /// <summary>In pixels from the rect's bottom-left corner, as Unity's.</summary>
        public Vector2 pivot { get; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
            => new Sprite(texture, rect, new Vector2(rect.width * pivot.x, rect.height * pivot.y));
    }

    public enum RenderTextureFormat { ARGB32 = 0, ARGBHalf = 2 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }

    public class RenderTexture : Texture
    {
        RenderTexture(int width, int height) { Resize(width, height); }
        public static RenderTexture active { get; set; }
        /// <summary>
        /// Always a new texture: the depth, format and read-write arguments are ignored, and there
        /// is no pool of temporary textures as in Unity, so ReleaseTemporary does nothing.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite)
            => new RenderTexture(width, height);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static class Graphics
    {
        /// <summary>Copies the source's pixels into the target, scaled to its size (nearest pixel).</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            // A null target returns without effect, where Unity blits to the screen instead.
            if (source == null || dest == null || source.w == 0 || source.h == 0) return;
            for (int y = 0; y < dest.h; y++)
                for (int x = 0; x < dest.w; x++)
                    dest.Pixels[y * dest.w + x] = source.Pixels[y * source.h / dest.h * source.w + x * source.w / dest.w];
        }
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    /// <summary>This machine has no camera: devices is empty and the texture never plays.</summary>
    public class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices => new WebCamDevice[0];
        public WebCamTexture() : this("", 640, 480, 30) { }
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            this.deviceName = deviceName;
            Resize(requestedWidth, requestedHeight);
        }
        public string deviceName { get; set; }
        public bool isPlaying => false;
        public void Play() => Debug.LogError("Cannot start webcam: no device " + deviceName);
        public void Pause() { }
        public void Stop() { }
    }
}
