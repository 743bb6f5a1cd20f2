// Stand-in for the engine's Screen, Display, Cursor and QualitySettings: one display with a window
// that keeps the resolution and settings set on it.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        static int s_width = 1920;
        static int s_height = 1080;

        public static int width => s_width;
        public static int height => s_height;
        public static bool fullScreen { get; set; } = true;

        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1920, height = 1080 }
        };

        /// <summary>
        /// Width and height change at once here, whereas the engine applies a new resolution only
        /// after the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_width = width;
            s_height = height;
            fullScreen = fullscreen;
        }
    }

    public class Display
    {
        public static Display[] displays { get; } = { new Display() };
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
