// Stand-in for the legacy UnityEngine.WWW and UnityEngine.UnityException. There is no network here:
// file:// URLs are read from disk, every other request finishes at once with an error and empty text.
using System;
using System.IO;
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
        readonly byte[] data = new byte[0];

        public WWW(string url)
        {
            this.url = url;
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile)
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

        public void Dispose() { }
    }
}
