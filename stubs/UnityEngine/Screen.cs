// Stand-in for UnityEngine.Screen and ScreenOrientation: a screen the host sizes (1920x1080 landscape
// by default); nothing is drawn.
namespace UnityEngine
{
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public static class Screen
    {
        static Screen() { EngineLoop.OnReset(Defaults); }

        static void Defaults()
        {
            width = 1920;
            height = 1080;
            orientation = ScreenOrientation.LandscapeLeft;
            dpi = 0f;
            sleepTimeout = -2;
        }

        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        /// <summary>0 while unknown.</summary>
        public static float dpi { get; set; }
        /// <summary>-2: the system setting; -1: never sleep.</summary>
        public static int sleepTimeout { get; set; } = -2;
    }
}
