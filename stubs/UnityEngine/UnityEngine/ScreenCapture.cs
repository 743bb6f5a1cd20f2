// Stand-in for the engine's ScreenCapture: there is no screen to capture, so no file is written.
namespace UnityEngine
{
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
            Debug.LogWarning("ScreenCapture: no screen to capture for " + filename);
        }
    }
}
