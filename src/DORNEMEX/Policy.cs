using DORNEMEX.Globals;

namespace DORNEMEX
{
    /// <summary>
    /// These are fixed answers for this build: release, package, Steam and PC are true, while demo,
    /// debug, editor and PS4 are false. Because release is true, GameTrial treats a None license as
    /// a trial.
    /// </summary>
    public static class Policy
    {
        // rule 1: if it's a policy statement, it's in here.
        // rule 2: if it's driven purely by PreprocessorUtil, it gets to be evaluated once in this file.
        // exception to rule 2: there can never be changes made to PreprocessorUtil's definitions.

        public static bool IsDemoBuild() { return false; }
        /// <summary>
        /// Along with IsHeadless, this is one of the few answers decided at run time. It needs both
        /// the game-project run mode and an existing marketing scenario.
        /// </summary>
        public static bool IsMarketingBuild() { return AppManager.AppRunModeIsGameProject() && ScenarioWarehouse.MarketingScenarioExists(); }
        public static bool IsInternalQABuild() { return false; }
        public static bool IsDebugBuild() { return false; }
        public static bool IsReleaseBuild() { return true; }
        public static bool IsPackageBuild() { return true; }
        public static bool IsEUBuild() { return false; }
        public static bool IsSteamBuild() { return true; }
        public static bool IsEditor() { return false; }
        public static bool IsPS4() { return false; }
        public static bool IsPC() { return true; }

        // warning: is a headless build, but unclear that headless recording works properly.
        public static bool IsHeadless()
        {
            // Unity reports a Null graphics device when running without rendering, for example
            // under -nographics.
            return UnityEngine.SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Null;
        }

        public static bool IsAutomated()
        {
            // This follows ProfileEachEvent, so it is false in this build.
            return ProfileEachEvent();
        }
        public static bool ProfileRaceStart() { return false; }
        public static bool ProfileEachEvent() { return false; }
        public static bool ProfileQuickrace() { return false; }
        public static bool ForceAI() { return false; }
        // mostly for the physics benchmark
        public static bool ForceConsistentStart() { return false; }

        public static bool IsTransmissionPresentedAsUserFacingOption() { return true; }

        public static bool IsScreenshotBuild() { return false; }
        public static bool IsBrakeSmoothingPresentedAsUserFacingOption() { return false; }
        public static bool IsImpactForcesPresentedAsUserFacingOption() { return false; }
        public static bool IsMechanicalFailuresPresentedAsUserFacingOption() { return false; }

        public static bool AreTournamentsDisabled()
        {
            return false;
        }

        public static bool IsStoreEnabled() { return true; }
    }
}
