// Stand-in for the legacy UnityEngine.WWW and UnityEngine.UnityException. There is no network here:
// file:// URLs are read from disk, a URL the host registered a reply for (WWW.RegisterReply) gets
// that reply, every other request finishes at once with an error and empty text.
// Images are decoded by StbImageSharp (PNG, JPEG and the other types it reads); other data leaves a
// texture as it was.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using StbImageSharp;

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
            ImageResult image;
            try { image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return; }
            int w = image.Width, h = image.Height;
            var pixels = new Color32[w * h];
            // Image rows run from the top; texture rows from the bottom.
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int i = (y * w + x) * 4;
                    pixels[(h - 1 - y) * w + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
                }
            tex.Load(w, h, pixels);
        }

        public void Dispose() { }
    }
}
