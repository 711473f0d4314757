// Stand-in for UnityEngine.Application, RuntimePlatform and SystemInfo: a player that runs as an Android
// build (the host may set another platform); OpenURL and Quit are recorded for the host to read.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public static class Application
    {
        static Application() { EngineLoop.OnReset(Defaults); }

        static void Defaults()
        {
            platform = RuntimePlatform.Android;
            OpenedURLs.Clear();
            QuitRequested = false;
            targetFrameRate = -1;
        }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
        public static string version { get; set; } = "1.0";

        /// <summary>Stand-in: every URL passed to OpenURL, in order.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();
        /// <summary>Stand-in: true once Quit has been called.</summary>
        public static bool QuitRequested { get; private set; }

        public static void OpenURL(string url) { OpenedURLs.Add(url); }

        // Sends OnApplicationQuit to the active scripts, as the player does before it closes.
        public static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            foreach (var go in GameObject.All.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.ComponentsSnapshot())
                    if (c is MonoBehaviour mb && mb.isActiveAndEnabled && mb.awoken && !mb.destroyed) mb.CallMessage("OnApplicationQuit");
            }
        }
    }

    public static class SystemInfo
    {
        static string deviceId;

        // Stable for this machine and user: a hash of their names.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (deviceId == null)
                {
                    using (var sha = SHA1.Create())
                    {
                        byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                        var sb = new StringBuilder();
                        foreach (byte b in hash) sb.Append(b.ToString("x2"));
                        deviceId = sb.ToString();
                    }
                }
                return deviceId;
            }
        }
    }
}
