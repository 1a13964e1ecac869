// Stand-in for UnityEngine.Screen (Unity engine): a 1366x768 window on a 1920x1080 display; SetResolution sets them, nothing is drawn.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen { get; set; }
        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080 };

        static Screen() => Reset();

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void Reset() => SetResolution(1366, 768, false);
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }
}
