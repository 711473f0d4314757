// Stand-in for the legacy UnityEngine.WWW and UnityEngine.UnityException. There is no network here:
// file:// URLs are read from disk, a URL the host registered a reply for (WWW.RegisterReply) gets
// that reply, every other request finishes at once with an error and empty text.
// Images are decoded from PNG data (non-interlaced); other data leaves a texture as it was.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly Dictionary<string, byte[]> replies = new Dictionary<string, byte[]>();

        /// <summary>Stand-in (not Unity API): every URL requested, in order.</summary>
        public static readonly List<string> Requests = new List<string>();

        static WWW() { EngineLoop.OnReset(() => { replies.Clear(); Requests.Clear(); }); }

        /// <summary>Stand-in (not Unity API): the host's server side; a request to exactly this URL gets data.</summary>
        public static void RegisterReply(string url, byte[] data) { replies[url] = (byte[])data.Clone(); }

        /// <summary>Stand-in (not Unity API): a text reply (UTF-8) for the URL.</summary>
        public static void RegisterReply(string url, string text) { RegisterReply(url, Encoding.UTF8.GetBytes(text)); }

        readonly byte[] data = new byte[0];

        public WWW(string url)
        {
            this.url = url;
            Requests.Add(url);
            Uri uri;
            byte[] reply;
            if (url != null && replies.TryGetValue(url, out reply)) data = (byte[])reply.Clone();
            else if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile)
            {
                try { data = File.ReadAllBytes(uri.LocalPath); }
                catch (Exception e) { error = "Couldn't open file " + uri.LocalPath + ": " + e.Message; }
            }
            else error = "Cannot connect to destination host";
        }

        public string url { get; }
        public string error { get; }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public byte[] bytes { get { return (byte[])data.Clone(); } }
        public string text { get { return Encoding.UTF8.GetString(data); } }

        public override bool keepWaiting { get { return !isDone; } }

        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2);
                LoadImageIntoTexture(tex);
                return tex;
            }
        }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            if (tex == null) throw new ArgumentNullException(nameof(tex));
            if (Png.TryDecode(data, out int w, out int h, out Color32[] pixels)) tex.Load(w, h, pixels);
        }

        public void Dispose() { }
    }

    // A plain PNG reader: 8- and 16-bit grey, grey+alpha, RGB and RGBA, and palette images.
    internal static class Png
    {
        public static bool TryDecode(byte[] data, out int width, out int height, out Color32[] pixels)
        {
            width = height = 0;
            pixels = null;
            try { return Decode(data, out width, out height, out pixels); }
            catch (Exception) { return false; }
        }

        static int BigEndian(byte[] b, int i) { return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3]; }

        static bool Decode(byte[] data, out int width, out int height, out Color32[] pixels)
        {
            width = height = 0;
            pixels = null;
            byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
            if (data.Length < 8) return false;
            for (int i = 0; i < 8; i++) if (data[i] != signature[i]) return false;

            int bitDepth = 0, colorType = 0, interlace = 0;
            byte[] palette = null, paletteAlpha = null;
            var idat = new MemoryStream();
            int pos = 8;
            while (pos + 8 <= data.Length)
            {
                int length = BigEndian(data, pos);
                string type = Encoding.ASCII.GetString(data, pos + 4, 4);
                int start = pos + 8;
                if (length < 0 || start + length > data.Length) return false;
                if (type == "IHDR")
                {
                    width = BigEndian(data, start);
                    height = BigEndian(data, start + 4);
                    bitDepth = data[start + 8];
                    colorType = data[start + 9];
                    interlace = data[start + 12];
                }
                else if (type == "PLTE") { palette = new byte[length]; Array.Copy(data, start, palette, 0, length); }
                else if (type == "tRNS") { paletteAlpha = new byte[length]; Array.Copy(data, start, paletteAlpha, 0, length); }
                else if (type == "IDAT") idat.Write(data, start, length);
                else if (type == "IEND") break;
                pos = start + length + 4;
            }
            if (width <= 0 || height <= 0 || interlace != 0) return false;

            int channels;
            switch (colorType)
            {
                case 0: channels = 1; break;
                case 2: channels = 3; break;
                case 3: channels = 1; break;
                case 4: channels = 2; break;
                case 6: channels = 4; break;
                default: return false;
            }
            if (colorType == 3 ? (bitDepth != 1 && bitDepth != 2 && bitDepth != 4 && bitDepth != 8) : (bitDepth != 8 && bitDepth != 16)) return false;
            if (colorType == 3 && palette == null) return false;

            byte[] raw;
            idat.Position = 0;
            using (var z = new ZLibStream(idat, CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                z.CopyTo(output);
                raw = output.ToArray();
            }

            int bitsPerPixel = channels * bitDepth;
            int stride = (width * bitsPerPixel + 7) / 8;
            int bpp = Math.Max(1, bitsPerPixel / 8);
            if (raw.Length < height * (stride + 1)) return false;
            var prior = new byte[stride];
            var line = new byte[stride];
            pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
            {
                int rowStart = y * (stride + 1);
                byte filter = raw[rowStart];
                for (int x = 0; x < stride; x++)
                {
                    int a = x >= bpp ? line[x - bpp] : 0, b = prior[x], c = x >= bpp ? prior[x - bpp] : 0;
                    int value = raw[rowStart + 1 + x];
                    switch (filter)
                    {
                        case 0: break;
                        case 1: value += a; break;
                        case 2: value += b; break;
                        case 3: value += (a + b) / 2; break;
                        case 4: value += Paeth(a, b, c); break;
                        default: return false;
                    }
                    line[x] = (byte)value;
                }
                // PNG rows run from the top; texture rows from the bottom.
                int outRow = (height - 1 - y) * width;
                for (int x = 0; x < width; x++) pixels[outRow + x] = Pixel(line, x, colorType, bitDepth, channels, palette, paletteAlpha);
                var swap = prior; prior = line; line = swap;
            }
            return true;
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        static Color32 Pixel(byte[] line, int x, int colorType, int bitDepth, int channels, byte[] palette, byte[] paletteAlpha)
        {
            if (colorType == 3)
            {
                int perByte = 8 / bitDepth;
                int shift = 8 - bitDepth - (x % perByte) * bitDepth;
                int index = (line[x / perByte] >> shift) & ((1 << bitDepth) - 1);
                byte alpha = paletteAlpha != null && index < paletteAlpha.Length ? paletteAlpha[index] : (byte)255;
                return new Color32(palette[index * 3], palette[index * 3 + 1], palette[index * 3 + 2], alpha);
            }
            int size = bitDepth / 8;
            int i = x * channels * size;
            byte Sample(int ch) { return line[i + ch * size]; }
            switch (colorType)
            {
                case 0: return new Color32(Sample(0), Sample(0), Sample(0), 255);
                case 2: return new Color32(Sample(0), Sample(1), Sample(2), 255);
                case 4: return new Color32(Sample(0), Sample(0), Sample(0), Sample(1));
                default: return new Color32(Sample(0), Sample(1), Sample(2), Sample(3));
            }
        }
    }
}
