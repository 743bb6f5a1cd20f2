/*
 * Shared static helpers for overlay screens. They query the global game master, options hub, car
 * list and physics DLL. They also build confirm dialogs and fades as GenericOverlay or
 * FadeTransitionOverlay objects, whose update lambdas return the next overlay, or null when a
 * message is not acted on. Restart work runs as coroutines handed to a fade.
 * MakeFadeRestartOverlay decides whether lap times are cleared.
 * MakeFadeRestartOverlayWithCustomAction chains RestartNewRaceModeAction, an optional action and a
 * settle delay. RestartNewRaceModeAction drives the physics restart and the camera mode.
 * LeaveContest only acts once LeaveContestHandler has been assigned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX;
using DORNEMEX.Types;
using DORNEMEX.GameState;
using DORNEMEX.Globals;
using DORNEMEX.AudioSystem;
using RaceCameras;

// helper routines for subtasks related to UI overlays

namespace Overlay {
    public class OverlayHelper {
        /// <summary>
        /// While this is null, LeaveContest does nothing at all, including leaving the track.
        /// </summary>
        public static Action LeaveContestHandler;

        /// <summary>
        /// More than one player on the car list counts as splitscreen.
        /// </summary>
        public static bool IsSplitscreen() {
            return CarList.GetGlobal().CountPlayers() > 1;
        }

        public static void EnterSplitscreenMode() {
            // Both mode switches return early with a single player, so single-player camera mode
            // is never changed here.
            if (!IsSplitscreen()) return;

            BaseMonoSingleton<RaceCameraPackage, RaceCameraPackage>.Instance.SetMode(VIEW_MODE.SPLIT);
        }

        public static void LeaveSplitscreenMode() {
            if (!IsSplitscreen()) return;
            
            BaseMonoSingleton<RaceCameraPackage, RaceCameraPackage>.Instance.SetMode(VIEW_MODE.SINGLE);
        }

        public static bool IsMultiplayer() {
            return DORNEMEXOptionsHub.IsMultiplayer();
        }

        public static bool IsCareer() {
            return DORNEMEXGameMaster.GetGlobal().GetCareerStatus().HasCareerProgress();
        }

        public static bool SkipPointlessQualifyStages() {
            // While no player takes part in the current qualify stage, the stage is marked
            // complete and qualifying advances. The method returns true once qualifying is
            // complete. It returns false as soon as a stage with a player is current, including
            // right away.
            while (!PhysDLL.QMIsAnyPlayerParticipatingInCurrentStage()) {
                PhysDLL.QMNotifyQualifyStageIsComplete(false);
                if (PhysDLL.QMAdvance() == PhysType.QMAdvanceResult.IS_COMPLETE) {
                    return true;
                }
            }

            return false;
        }

        public static bool SkipPlayerlessHeats() {
            // The method returns false if the pending stage index is already past the last stage.
            // Otherwise it advances until the pending stage has a player and returns true. It
            // returns false if HMAdvance fails first.
            if (PhysDLL.HMGetPendingStageIdx() >= HeatHelper.GetStageCount()) return false;

            while (!HeatHelper.IsAnyPlayerParticipatingInPendingStage()) {
                if (!PhysDLL.HMAdvance()) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// PrimarySelect runs the mode's side effects and returns affirm_to. Cancel returns
        /// cancel_to when one is given. Message.None is passed on to idle_f.
        /// </summary>
        public static IOverlay MakeLoseprogressDialogWithIdle(IVisualLibrary vl, IOverlay cancel_to, IOverlay affirm_to, DORNEMEXCautionConfirmPresenter.Mode mode, UpdateFunc idle_f, int focus_player) {
            string vi_name = "LoseProgressConfirmWindow";
            // The shared window's presenter receives the mode when the dialog is built, and the
            // warning sound plays at once, before any input arrives.
            GetComponentFromVisualPackage<DORNEMEXCautionConfirmPresenter>(vl[vi_name]).SetMode(mode);
            PlaySound(UISound.Warning);
            return new GenericOverlay(vl[vi_name], (OverlayMessage k) => {
                k = OverlayMessage.FilterForPlayer(k, focus_player);

                if (k.msg == Message.PrimarySelect) {
                    PlaySound(UISound.Action);
                    // Confirming either of these modes cancels the practice payout, but only when
                    // career progress exists.
                    if ((mode == DORNEMEXCautionConfirmPresenter.Mode.GoToSeasonContenderSelect)
                        || (mode == DORNEMEXCautionConfirmPresenter.Mode.RestartEvent)) {
                        ICareerStatus cs = DORNEMEXGameMaster.GetGlobal().GetCareerStatus();
                        if (cs.HasCareerProgress()) cs.CancelPracticePayout();
                    }
                    // The two qualify result modes report the contest as over and pass the mode's
                    // enum name as the text.
                    if ((mode == DORNEMEXCautionConfirmPresenter.Mode.QualifySimResults)
                        || (mode == DORNEMEXCautionConfirmPresenter.Mode.QualifyDNFResults)) {
                        DORNEMEXGameMaster.GetGlobal().NotifyContestOver(mode.ToString(), false);
                    }
                    return affirm_to;
                }

                // Cancel is ignored when cancel_to is null, which leaves the dialog with confirm
                // only.
                if ((cancel_to != null) && (k.msg == Message.Cancel)) {
                    PlaySound(UISound.Back);
                    return cancel_to;
                }
                
                // idle_f runs only for Message.None and its result is returned. Any other message
                // that is not handled above yields null.
                return idle_f != null && k.msg == Message.None ? idle_f(k) : null;
            });
        }

        public static IOverlay MakeLoseprogressDialog(IVisualLibrary vl, IOverlay cancel_to, IOverlay affirm_to, DORNEMEXCautionConfirmPresenter.Mode mode, int focus_player) {
            return MakeLoseprogressDialogWithIdle(vl, cancel_to, affirm_to, mode, null, focus_player);
        }

        public static IOverlay MakeLeaveTrackDialog(IVisualLibrary vl, IOverlay cancel_to, IOverlay affirm_to, Action affirm_extra_actions, int focus_player) {
            string vi_name = "LeaveTrackConfirm";
            // The variable is declared before it is assigned so the lambda can name this dialog as
            // the fade's starting overlay.
            IOverlay this_ov = null;
            this_ov = new GenericOverlay(vl[vi_name], (OverlayMessage k) => {
                k = OverlayMessage.FilterForPlayer(k, focus_player);

                if (k.msg == Message.PrimarySelect) {
                    PlaySound(UISound.Action);
                    if (affirm_extra_actions != null) affirm_extra_actions();
                    // The extra actions run before the fade is built, and the fade leads from this
                    // dialog to affirm_to.
                    return new FadeTransitionOverlay(this_ov, null, affirm_to, vl["fade"]);
                }

                if (k.msg == Message.Cancel) {
                    PlaySound(UISound.Back);
                    return cancel_to;
                }

                return null;
            });
            return this_ov;
        }

        public static IOverlay MakeDrivingAidsOverlay(IVisualLibrary vl, IOverlay cancel_to, int focus_player) {
            // Both components are looked up in the same DrivingAids package on every call, so the
            // view is set to focus_player before the overlay exists.
            GetComponentFromVisualPackage<VSControllerView>(vl["DrivingAids"]).SetPlayerIdx(focus_player);
            VSDrivingAids msg_handler = GetComponentFromVisualPackage<VSDrivingAids>(vl["DrivingAids"]);

            return new GenericOverlay(vl["DrivingAids"], (OverlayMessage k) => {
                // Cancel leaves. Every other message, None included, is forwarded to the
                // VSDrivingAids component, and the overlay returns null.
                if (k.msg == Message.Cancel) {
                    return cancel_to;
                } else {
                    msg_handler.NotifyOverlayMessage(k);
                    return null;
                }
            });
        }

        /// <summary>
        /// The first MoveNext calls LeaveContest. After that the coroutine yields null forever and
        /// never finishes by itself.
        /// </summary>
        private static IEnumerator leave_contest_action() {
            LeaveContest();

            while (true) yield return null;
        }

        public static IOverlay MakeLeaveContestFadeout(IVisualLibrary vl, IOverlay from) {
            // The same overlay is given as both the source and the target, and the action
            // coroutine never ends.
            return new FadeTransitionOverlay(from, leave_contest_action(), from, vl["fade"]);
        }

        public static IOverlay MakeGarageSetupConfirmDialog(IVisualLibrary vl, IOverlay next_screen, bool should_apply_setup, int focus_player) {
            string apply_ov_name = "GarageSetupConfirm";
            // The garage component comes from the Garage package, while the label sits on the
            // confirm window and is pointed at focus_player.
            VSGarage garage = GetComponentFromVisualPackage<VSGarage>(vl["Garage"]);
            GetComponentFromVisualPackage<VSGarageSetupLabel>(vl[apply_ov_name]).SetSubjectPlayer(focus_player);

            return new GenericOverlay(vl[apply_ov_name], (OverlayMessage k) => {
                k = OverlayMessage.FilterForPlayer(k, focus_player);
                IOverlay room = null;

                // Select saves the setup and Cancel does not, but both answers lead to
                // next_screen.
                if (k.msg == Message.PrimarySelect) {
                    garage.SaveGarageSetup();
                    PlaySound(UISound.Action);
                    room = next_screen;
                }

                if (k.msg == Message.Cancel) {
                    PlaySound(UISound.Back);
                    room = next_screen;
                }

                // When should_apply_setup is set, physics receives the garage setup on either
                // answer. For any other message room stays null, so nothing is applied.
                if ((room != null) && (should_apply_setup)) {
                    garage.ApplyGarageSetupToPhysics();
                }

                return room;
            });
        }

        public static void ReloadAiSkill(int rating) {
            DORNEMEXGameMaster.GetGlobal().ReloadAiSkill(rating);
        }

        public static bool IsChaseMode() {
            // Player-in-chase is only checked when season standings exist.
            return DORNEMEXGameMaster.GetGlobal().GetSeasonStandingState().HasSeasonStandings() && DORNEMEXGameMaster.GetGlobal().GetSeasonStandingState().IsPlayerInChase();
        }

        private static IEnumerator reset_practice_times_cort(IVisualLibrary vl) {
            TellPracticePostraceToClearLaptimes(vl);
            DORNEMEXGameMaster.GetGlobal().ClearBeatPracticeAndQualifyGoals();

            // Because of yield break, the clearing runs on the first MoveNext, not when the
            // coroutine is created.
            yield break;
        }

        /// <summary>
        /// AI skill is reloaded only for a race with heats active, a pending stage index in range,
        /// and stage difficulty mods present. The adjustment for the stage's type is added through
        /// the track rating controller's effective rating.
        /// </summary>
        private static void maybe_apply_heat_stage_difficulty_mods(PhysType.RaceMode rm) {
            if (rm != PhysType.RaceMode.RM_RACE) return;
            if (!PhysDLL.HMHeatsAreActive()) return;

            int pending_stage_idx = PhysDLL.HMGetPendingStageIdx();
            if (pending_stage_idx >= HeatHelper.GetStageCount()) return;

            DORNEMEXOptionsHub opt_hub = DORNEMEXOptionsHub.GetGlobal();
            HeatStageDifficultyMods hsdm = opt_hub.GetHeatStageDifficultyMods();
            if (hsdm == null) return;

            HeatRules.Stage pending_stage = opt_hub.GetHeatRules().stages[pending_stage_idx];
            int adj = hsdm.GetDifficultyAdjustmentForStageType(pending_stage.stage_type);
            ReloadAiSkill(opt_hub.GetTrackRatingController().GetEffectiveRatingWithAdjustment(adj));
        }

        public enum RestartType {
            NormalEvent,
            ToRaceday,
            EntireWeekend,
        }

        public static IEnumerator RestartNewRaceModeAction(PhysType.RaceMode rm, RestartType frt, TimeOfDayToggle.EventTimeSlot time_slot) {
            // This notification is sent first, even when rm is RM_INVALID and no physics restart
            // follows.
            DORNEMEXGameMaster.GetGlobal().NotifyAboutToRestartRaceMode();

            DORNEMEXOptionsHub opt_hub = DORNEMEXOptionsHub.GetGlobal();

            if (rm != PhysType.RaceMode.RM_INVALID) {
                maybe_apply_heat_stage_difficulty_mods(rm);

                // A weekend restart uses the physics WEEKEND type, and both other restart types
                // use STANDARD.
                PhysType.PhysicsRestartType prt = frt == RestartType.EntireWeekend ? PhysType.PhysicsRestartType.WEEKEND : PhysType.PhysicsRestartType.STANDARD;

                // A weekend restart also resets the race story manager if one exists, and removes
                // this event's last submitted race results when recent ones are present.
                if (frt == RestartType.EntireWeekend) {
                    if (BaseSingleton<RaceStoryManager>.isInstantiated) BaseSingleton<RaceStoryManager>.Instance.Reset();

                    IStandingsResultsHandler srh = GSProxy.gameState.GetStandingsResultsHandler();
                    if ((srh != null) && (srh.HasRecentRaceResultsToRemove(opt_hub.GetEventInfo()))) {
                        srh.RemoveLastSubmittedRaceResults(opt_hub.GetEventInfo());
                    }
                }

                var tod = TimeOfDayToggle.GetGlobal();
                if (tod != null) {
                    // Preload is stepped one MoveNext per yield until it is done, and then the
                    // time slot is initialised. Both steps are skipped when there is no
                    // TimeOfDayToggle.
                    if (tod.InitRequiresPreload(time_slot)) {
                        var preload = tod.Preload(time_slot);
                        while (preload.MoveNext())
                            yield return null;
                    }
                    tod.Initialize(time_slot);
                }

                // The game is unpaused before the physics restart and before the new race mode is
                // announced.
                DORNEMEXPauseController.GetGlobal().Unpause();
                PhysDLL.PhysicsRestartNewRaceMode(rm, prt);
                DORNEMEXGameMaster.GetGlobal().NotifyNewRaceMode(rm);
            }

            // ToRaceday and EntireWeekend both count as raceday. For example, ToRaceday leaves
            // splitscreen and forces finish-line cameras, while NormalEvent returns the cameras to
            // players. This part runs even for RM_INVALID.
            bool raceday = frt != RestartType.NormalEvent;

            if (raceday) {
                LeaveSplitscreenMode();
                DORNEMEXGameMaster.GetGlobal().ForceAllCameras(PhysType.CameraTypeEnum.CAMERA_FINISHLINE);
            } else {
                DORNEMEXGameMaster.GetGlobal().UnforceAllCameras(DORNEMEXGameMaster.UnforceType.ReturnToPlayerCamera);
            }

            PhysDLL.PhysicsSetRaceday(raceday);
        }

        public static IEnumerator SetupVictorySequenceAndRestartNewRaceMode(IVisualLibrary vl, PhysType.RaceMode rm, RestartType rt, TimeOfDayToggle.EventTimeSlot time_slot) {
            // The event-over notice comes before the restart, and the trophy victory sequence is
            // set up only after the restart coroutine has finished.
            DORNEMEXGameMaster.GetGlobal().NotifyEventOver();

            var restart_rma = RestartNewRaceModeAction(rm, rt, time_slot);
            // The inner coroutine is pumped by hand with yield return null, so any value it yields
            // is dropped rather than waited on.
            while (restart_rma.MoveNext())
                yield return null;

            VSTrophy trophy_component = GetComponentFromVisualPackage<VSTrophy>(vl["RacePostRace_TrophyTransitionOn"]);
            var setup_vseq = trophy_component.SetUpVictorySequence();
            while (setup_vseq.MoveNext())
                yield return null;
        }

        private static IEnumerator wait_for_car_to_settle() {
            // This delay is used only after restarts to raceday.
            yield return new WaitForSeconds(0.65f);
        }

        private static IEnumerator do_many_things(params IEnumerator[] acts) {
            // Null entries are skipped. Each remaining action is yielded whole as an IEnumerator
            // rather than stepped here, so running it is left to whatever drives the result.
            for (int i = 0; i < acts.Length; i++) {
                IEnumerator act = acts[i];
                if (act == null) continue;
                yield return act;
            }
        }

        public static IOverlay MakeFadeRestartOverlayWithCustomAction(
                IOverlayLibrary l,
                IVisualLibrary vl,
                string from_overlay,
                string to_overlay,
                PhysType.RaceMode rm,
                TimeOfDayToggle.EventTimeSlot time_slot,
                RestartType rt,
                IEnumerator act) {
            // The order is the restart first, then the custom act, then, for ToRaceday only, the
            // 0.65 s settle wait.
            IEnumerator cort = do_many_things(
                RestartNewRaceModeAction(rm, rt, time_slot),
                act,
                (rt == RestartType.ToRaceday) ? wait_for_car_to_settle() : null);

            return new FadeTransitionOverlay(l[from_overlay], cort, l[to_overlay], vl["fade"]);
        }

        public static IOverlay MakeFadeRestartOverlay(
                IOverlayLibrary l,
                IVisualLibrary vl,
                string from_overlay,
                string to_overlay,
                PhysType.RaceMode rm,
                TimeOfDayToggle.EventTimeSlot time_slot,
                RestartType rt) {
            // tell viewfinder to display one lap time on the post-race and pre-race menus
            bool reset_lap_times = false;

            // reset lap times if we're restarting the weekend, or if we're restarting practice interactively (played from the post-race menu)
            bool restart_practice_interactively = (rt == RestartType.NormalEvent) && (rm == PhysType.RaceMode.VRM_RESTARTING_INTERACTIVE_PRACTICE_MODE);
            // For example, rt EntireWeekend clears lap times, while ToRaceday with RM_RACE passes
            // null as the act, which do_many_things skips.
            if ((rt == RestartType.EntireWeekend) || restart_practice_interactively) {
                reset_lap_times = true;
            }

            return MakeFadeRestartOverlayWithCustomAction(l, vl, from_overlay, to_overlay, rm, time_slot, rt,
                reset_lap_times ? reset_practice_times_cort(vl) : null);
        }

        public static string GetPlayerPostRaceOverlay(PhysType.RaceMode rm) {
            // Qualify is checked before splitscreen. Any other mode gets its ReadyForPostRace
            // sentinel, so RM_PRACTICE gives "PracticeReadyForPostRace".
            if (rm == PhysType.RaceMode.RM_QUALIFY) return "SubScreenPostQualify";
            if ((rm == PhysType.RaceMode.RM_RACE) && IsSplitscreen()) return "SubScreenPostRace";
            return OverlayPolicy.GetSentinelSubscreenPostRaceIsCompleteName(rm);
        }

        public static string GetCutSceneOverlay(CutSceneOverlay.CutSceneType cs) {
            switch(cs) {
                case CutSceneOverlay.CutSceneType.LANDING:
                    return "LandingCutScene";
                case CutSceneOverlay.CutSceneType.RACE_INTRO:
                    return "RaceIntroCutScene";
                // Cut-scene types not listed here give an empty name.
                default:
                    return "";
            }
        }

        public static T[] GetAllComponentsFromVisualHierarchy<T>(IVisual v) {
            // Visuals that are not a VisualComponent give an empty array. Otherwise the search
            // includes inactive children.
            VisualComponent vc_v = v as VisualComponent;
            if (vc_v != null) return vc_v.GetComponentsInChildren<T>(true);
            return new T[] {};            
        }

        public static T GetComponentFromVisuals<T>(IEnumerator<IVisual> e) where T : Component {
            // The method returns the first T found on a VisualComponent's own game object, in
            // enumeration order, or null if none is found. Children are not searched, and the
            // enumerator is left advanced.
            while (e.MoveNext()) {
                VisualComponent vc = e.Current as VisualComponent;
                if (vc == null) continue;

                var co = vc.gameObject.GetComponent<T>();
                if (co != null) return co;
            }

            return null;
        }

        public static T GetComponentFromVisualPackage<T>(IVisualPackage l) where T : Component {
            return GetComponentFromVisuals<T>(l.GetVisuals().GetEnumerator());
        }

        public static T GetComponentFromOverlay<T>(IOverlay l) where T : Component {
            return GetComponentFromVisuals<T>(l.GetVisuals());
        }

        public static void TellPracticePostraceToClearLaptimes(IVisualLibrary vl) {
            // Clearing and caching act on the same two packages, so these two methods must stay in
            // step.
            GetComponentFromVisualPackage<VSPracticeTimes>(vl["PracticePostRace_InRaceday"]).ClearPracticeTimes();
            GetComponentFromVisualPackage<VSRaceDayFlow>(vl["RacedayQualifyMenu"]).ClearPracticeTimes();
        }

        public static void TellPracticePostraceToCacheLaptimes(IVisualLibrary vl) {
            GetComponentFromVisualPackage<VSPracticeTimes>(vl["PracticePostRace_InRaceday"]).StorePracticeTimes();
            GetComponentFromVisualPackage<VSRaceDayFlow>(vl["RacedayQualifyMenu"]).StorePracticeTimes();
        }

        public static void LeaveContest() {
            // With no handler assigned, even LeaveTrack and the replay effects shutdown are
            // skipped.
            if (LeaveContestHandler != null) {
                DORNEMEXProviderManager.GetGlobal().LeaveTrack();
                DORNEMEX.ReplayCameraEffects.GetGlobal().Shutdown();
                LeaveContestHandler();
            }
        }

        public static void PlaySound(UISound s) {
            DORNEMEXAudio.PlayUISound(s);
        }

        public static void ForceToFinishEventCamera(int viewport_idx) {
            DORNEMEXGameMaster.GetGlobal().ForceCamera(viewport_idx, PhysType.CameraTypeEnum.CAMERA_FINISHLINE);
        }

        public static bool ShouldUseChallengeFlow() {
            return DORNEMEXOptionsHub.GetGlobal().GetScenario() != null;
        }

        private static bool is_race_intro_movie_enabled() {
            // This fixed false makes ShouldPlayRaceIntroMovie return false without reading any
            // policy or league data.
            return false;
        }

        public static bool ShouldPlayRaceIntroMovie(PhysType.RaceMode rm) {
            if (is_race_intro_movie_enabled()) {  
                GameStatePolicy gsp = GSProxy.gameState.GetGameStatePolicy();
                ILeagueManager league_manager = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance;
                MiscLeagueData miscData = league_manager.GetCurrentLeagueInfo().miscData;
                bool miscLeagueLogic = miscData.GetShouldPlayRaceIntroMovie();
                // All three must hold: the policy flag, the league data flag, and race mode.
                return gsp.shouldPlayRaceIntroMovie && miscLeagueLogic && rm == PhysType.RaceMode.RM_RACE;
            } else {
                return false;
            }
        }

        public static bool ShouldPlayRaceIntro() {
            GameStatePolicy gsp = GSProxy.gameState.GetGameStatePolicy();

            // This needs the game project run mode plus the policy flag. ShouldDoLongIntro also
            // requires race mode.
            return AppManager.AppRunModeIsGameProject() && gsp.shouldPlayRaceIntro;
        }

        public static bool ShouldDoLongIntro(PhysType.RaceMode rm) {
            return ShouldPlayRaceIntro() && (rm == PhysType.RaceMode.RM_RACE);
        }

        public static bool ShouldPlayCareerNarrationIntro() {
            var gsp = GSProxy.gameState.GetGameStatePolicy();
            return AppManager.AppRunModeIsGameProject() && gsp.shouldPlayRaceNarrationIntro && InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().miscData.GetShouldPlayCareerNarrationIntro();
        }

        public static bool IsCarFinished(int car_idx) {
            return DORNEMEXProviderManager.GetGlobal().GetRecordProvider().IsCarFinished(car_idx);
        }

        public static bool AreAllPlayerCarsFinished() {
            // With zero players this returns true. Otherwise it returns false at the first player
            // car that has not finished.
            int n = DORNEMEXGameMaster.GetGlobal().GetPlayerCount();
            for (int i = 0; i < n; i++) {
                if (!IsCarFinished(DORNEMEXGameMaster.GetGlobal().GetPlayerCar(i))) {
                    return false;
                }
            }
            return true;
        }

        public static bool IsAnyCarFinished() {
            return DORNEMEXProviderManager.GetGlobal().GetRecordProvider().IsAnyCarFinished();
        }

        public static bool IsTrackProject() {
            return !AppManager.AppRunModeIsGameProject();
        }

        // note this doesn't say anything regarding allowed configurations. could return too-high player/viewport indices.
        public static int GetDefaultPlayerForViewport(int viewport_idx) {
            // This is an identity mapping, so player i uses viewport i and the reverse.
            return viewport_idx;
        }

        // note this doesn't say anything regarding allowed configurations. could return too-high player/viewport indices.
        public static int GetDefaultViewportForPlayer(int player_idx) {
            return player_idx;
        }

        public static int GetActiveRacingCarCount() {
            // With heats active, this counts the current stage's participants instead of all
            // racing cars.
            return PhysDLL.HMHeatsAreActive() ? PhysDLL.HMGetStageParticipantCount(PhysDLL.HMGetCurrentStageIdx()) : CarList.GetGlobal().GetRacingCarCount();
        }

        public static GameObject FindOverlayObject() {
            return GameObject.Find("OverlayCanvas");
        }

        /// <summary>
        /// These setters skip null. A destroyed Unity object also compares equal to null, so it is
        /// skipped too.
        /// </summary>
        public static void SafeGameObjectSetActive(GameObject g, bool a) {
            if (g != null) {
                g.SetActive(a);
            }
        }

        public static void SafeMonoBehaviourSetGameObjectActive(MonoBehaviour m, bool a) {
            if (m != null) {
                m.gameObject.SetActive(a);
            }
        }

        public static void SafeMonoBehaviourSetEnabled(MonoBehaviour m, bool e) {
            if (m != null) {
                m.enabled = e;
            }
        }

        public static void SafeTMProSetText(TMPro.TextMeshProUGUI tmp, string t) {
            if (tmp != null) {
                tmp.text = t;
            }
        }

        public static void SafeTMProSetColor(TMPro.TextMeshProUGUI tmp, Color c) {
            if (tmp != null) {
                tmp.color = c;
            }
        }
    }
}
