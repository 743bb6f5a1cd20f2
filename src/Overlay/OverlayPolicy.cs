using DORNEMEX;
using DORNEMEX.Globals;
using DORNEMEX.Types;
using UnityEngine;

namespace Overlay {
    class OverlayPolicy {
        public static string GetModeName(PhysType.RaceMode rm) {
            switch (rm) {
                case PhysType.RaceMode.RM_PRACTICE:
                    return "Practice";
                case PhysType.RaceMode.RM_QUALIFY:
                    return "Qualify";
                case PhysType.RaceMode.RM_RACE:
                    return "Race";
                default:
                    return "Practice";
            }
        }

        public static string GetInGameOverlayNameTopLevelEntry(PhysType.RaceMode rm) {
            return "InGameEntry" + GetModeName(rm);
        }

        public static string GetInGameOverlayNamePerPlayer(PhysType.RaceMode rm) {
            return "PerPlayer_InGame" + GetModeName(rm);
        }

        public static bool IsMoviePlaybackEnabled() {
#if !UNITY_IOS
            return AppManager.AppRunModeIsGameProject();
#else
            return false;
#endif
        }
        
        public static string GetEventStartOverlay(PhysType.RaceMode rm, bool wants_intro_movie, bool wants_intro_cutscene) {
            if (rm == PhysType.RaceMode.RM_RACE) {
                if (wants_intro_movie && IsMoviePlaybackEnabled()) return "RaceIntro";

                if (wants_intro_cutscene && OverlayHelper.ShouldPlayRaceIntro()) return OverlayHelper.GetCutSceneOverlay(CutSceneOverlay.CutSceneType.RACE_INTRO);
            }
            return "321Go";
        }

        public static string GetRaceDayMenuOverlay(PhysType.RaceMode rm) {
            return "Raceday" + GetModeName(rm) + "Menu";
        }

        public static string GetEventQuitOverlay(PhysType.RaceMode rm) {
            return (rm == PhysType.RaceMode.RM_PRACTICE) ? (GetModeName(rm) + "PostRace_InRaceday") : GetRaceDayMenuOverlay (rm);
        }

        public static string GetEventEndOverlay(PhysType.RaceMode rm) {
            if (DORNEMEXGameMaster.GetGlobal().AreHeatsActive()) return GetModeName(rm) + "HeatPostRace";

            if (OverlayHelper.IsMultiplayer()) return "MultiplayerPostRace";

            if (OverlayHelper.IsSplitscreen() && (rm == PhysType.RaceMode.RM_RACE)) {
                return "Splitscreen_RacePostRace";
            }

            return GetModeName(rm) + "PostRace";
        }
        public static string GetYFEscMenuName()
        {
            return "YellowFlag_RacePauseMenu";
        }

        public static string GetEscMenuName(PhysType.RaceMode rm) {
            if (OverlayHelper.IsMultiplayer()) return null;
            return GetModeName(rm) + "PauseMenu";
        }

        public static string GetLapPanelVisualName(PhysType.RaceMode rm) {
            return GetModeName(rm) + "LapPanel";
        }

        public static string GetLapPanelControllerName(PhysType.RaceMode rm) {
            return GetModeName(rm) + "LapPanelController";
        }

        public static string GetStaticInGameOverlaysNameTopLevel(PhysType.RaceMode rm) {
            return GetModeName(rm) + "_InGameOverlays";
        }

        public static string GetStaticInGameOverlaysNamePerPlayer(PhysType.RaceMode rm) {
            return GetModeName(rm) + "_InGameOverlaysPerPlayer";
        }

        public static string GetInfoPanelName(PhysType.RaceMode rm) {
            return GetModeName(rm) + "InfoPanel";
        }

        public static string GetSentinelSubscreenPostRaceIsCompleteName(PhysType.RaceMode rm) {
            return GetModeName(rm) + "ReadyForPostRace";
        }

        public static string GetSentinelSubscreenPostStageIsCompleteName() {
            return  "SubIsReadyForPostStage";
        }

        public static float GetPostRaceQualifyResultsScreenDelayTime() { return 5.0f; }
        public static float GetPostRaceScreenDelayTime() { return 2.0f;  }
        public static float GetPostRaceFinalResultsScreenDelayTime() { return 1.75f; }

        private static bool is_mode_enabled(PhysType.RaceMode rm) {
            if (OverlayHelper.IsMultiplayer()) return (rm == PhysType.RaceMode.RM_RACE);
            if (OverlayHelper.ShouldUseChallengeFlow()) return (rm == PhysType.RaceMode.RM_RACE);

            DORNEMEXOptionsHub opt_hub = DORNEMEXOptionsHub.GetGlobal();
            switch (rm) {
                case PhysType.RaceMode.RM_PRACTICE: 
                    return opt_hub.IsPracticeEnabled();
                case PhysType.RaceMode.RM_QUALIFY: 
                    return opt_hub.GetQualifyType() != DORNEMEXOptionsHub.QualifyType.QT_DISABLED;
                default: 
                    return true;
            }
        }

        private static PhysType.RaceMode get_next_race_mode(PhysType.RaceMode rm) {
            if (rm == PhysType.RaceMode.RM_PRACTICE) return PhysType.RaceMode.RM_QUALIFY;
            if (rm == PhysType.RaceMode.RM_QUALIFY) return PhysType.RaceMode.RM_RACE;
            DORNEMEXDebug.Assert(false);
            return PhysType.RaceMode.RM_PRACTICE;
        }

        private static PhysType.RaceMode get_next_enabled_race_mode(PhysType.RaceMode rm) {
            do rm = get_next_race_mode(rm); while (!is_mode_enabled(rm));
            return rm;           
        }

        public static PhysType.RaceMode GetRaceDayStartMode() {
            if (Policy.ProfileEachEvent()) return PhysType.RaceMode.RM_RACE;
            if (DORNEMEX.AutomatedTest.TestRunner.ShouldRacedaySkipDirectlyToRaceStart()) return PhysType.RaceMode.RM_RACE;

            PhysType.RaceMode rm = PhysType.RaceMode.RM_PRACTICE;
            if (!is_mode_enabled(rm)) {
                return get_next_enabled_race_mode(PhysType.RaceMode.RM_PRACTICE);
            }
            return rm;
        }

        public static PhysType.RaceMode GetNextEnabledRaceMode(PhysType.RaceMode rm) {
            return get_next_enabled_race_mode(rm);
        }

        public static bool ShouldPlayTrackIntroCutscene() {
            return false;
        }

        public static bool ShouldPlayVictorySequence() {
            return false;
        }

        public static bool ShouldQuicklyEndRaceOnBackButton() {
            return Policy.IsScreenshotBuild();
        }

        public static bool ShouldQuicklyGoToSeasonStandingsOnDownButton() {
            return false;
        }

        public static bool ShouldQuicklyGoToCareerPayoutOnLeftButton() {
            return false;
        }

        public static bool ShouldGoToDebugReplayOnBackButton() {
            return false;
        }

        public static bool ShouldAllowSpeedRatingForcing() {
            return true;
        }

        public static bool AllowPittingUnderYellow() {
            return false;
        }

        // Some game modes want to default into the First Corner Replay rather than the Full Replay
        public static bool ShouldDefaultToFullReplay() {
            return true;
        }

        public static bool AllowSwitchingToHighlightReplay() {
            return false;
        }

    }
}
