// Stand-in for the engine's Time: a clock that the stand-in's loop advances by a fixed frame time.
namespace UnityEngine
{
    public static class Time
    {
        internal const float s_frameTime = 1f / 60f;

        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float deltaTime { get; internal set; } = 1f / 60f;
        internal static float fixedTime { get; set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        // Real time is the loop's own unscaled clock, so that waits on it last as many frames as
        // the same wait on game time.
        public static float realtimeSinceStartup => unscaledTime;
    }
}
