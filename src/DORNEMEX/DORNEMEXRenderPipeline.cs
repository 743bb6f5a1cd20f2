// Stand-in for the game's render pipeline and its native renderer, which draw nothing here. The
// pipeline holds the shadow settings, lighting mode and callbacks that the game hands it; the
// renderer loads no track resources.
using System;

namespace DORNEMEX
{
    public enum DORNEMEXSceneLightingMode
    {
        Default,
        DAY,
        NIGHT
    }

    /// <summary>
    /// The per-frame values that the game supplies to the shaders.
    /// </summary>
    public struct ShaderGlobalGameplayInput
    {
        public float gameTime;
        public float simulationTime;
        public float fogRamp;
        public float isNight;
    }

    public interface IPlatformRenderer
    {
        IntPtr CreateLoader(string path);
        /// <summary>
        /// Advances the loader by one step; false once loading is done.
        /// </summary>
        bool StepLoader(IntPtr loader);
        IntPtr FinalizeLoader(IntPtr loader);
        void UnloadResources(IntPtr resources);
        void SetStaticGroupVisibility(int group_idx, bool visible);
    }

    public class DORNEMEXRenderPipeline
    {
        public enum LogLevel
        {
            ERROR,
            WARNING,
            INFO
        }

        private class NullRenderer : IPlatformRenderer
        {
            public IntPtr CreateLoader(string path) { return IntPtr.Zero; }
            public bool StepLoader(IntPtr loader) { return false; }
            public IntPtr FinalizeLoader(IntPtr loader) { return IntPtr.Zero; }
            public void UnloadResources(IntPtr resources) { }
            public void SetStaticGroupVisibility(int group_idx, bool visible) { }
        }

        private static DORNEMEXRenderPipeline g_global;
        private static readonly IPlatformRenderer g_renderer = new NullRenderer();
        private static Action<LogLevel, string> g_log;
        private static Func<ShaderGlobalGameplayInput> g_gameplay_input;

        private ShadowSettings m_shadow_settings = new ShadowSettings();
        private DORNEMEXSceneLightingMode m_lighting_mode = DORNEMEXSceneLightingMode.Default;

        public static DORNEMEXRenderPipeline TryGlobal()
        {
            if (g_global == null)
            {
                g_global = new DORNEMEXRenderPipeline();
            }
            return g_global;
        }

        public static IPlatformRenderer GetRenderer() { return g_renderer; }

        public static void InstallLogFunction(Action<LogLevel, string> log) { g_log = log; }

        public static void InstallGameplayInputFunction(Func<ShaderGlobalGameplayInput> gameplay_input) { g_gameplay_input = gameplay_input; }

        public ShadowSettings GetShadowSettings() { return new ShadowSettings(m_shadow_settings); }

        public void SetShadowSettings(ShadowSettings settings) { m_shadow_settings = new ShadowSettings(settings); }

        public void SetSceneLightingMode(DORNEMEXSceneLightingMode mode) { m_lighting_mode = mode; }
    }
}
