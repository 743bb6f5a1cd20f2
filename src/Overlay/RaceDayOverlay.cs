/*
 * Drives the raceday menu for practice, qualify and race. On activation it prepares the session:
 * heats, race stories, AI skill, the qualify sequence, announcer chatter and the menu animation.
 * Key presses then choose to start the session, move on to the next enabled race mode, open the
 * garage, or leave the track. Starting and advancing both return fade transitions that run a
 * coroutine to restart the simulation in the chosen mode. RacedayRaceModeHelper keeps the current
 * raceday mode in static state, and it is refreshed from on_activate. Static flags let other code
 * ask whether the raceday menu, or one of its child screens, is up.
 */
using System;
using System.Collections.Generic;
using DORNEMEX;
using DORNEMEX.AudioSystem;

namespace Overlay
{
    /// <summary>
    /// Keeps the finer raceday mode in static state, which splits race into heat, qualify dash and
    /// main stages. It is written only by NotifyNewRacedayMode and read through
    /// GetCurrentRacedayMode.
    /// </summary>
    static class RacedayRaceModeHelper
    {
        static RacedayRaceModeType m_mode;

        /// <summary>
        /// Turns a heat stage and its sequence index into a raceday mode. Heats and mains are
        /// offset from their base value by the sequence index; for example, q = 2 in a heat gives
        /// BASE__HEAT + 2. A negative index, or any other stage type, gives RACE.
        /// </summary>
        private static RacedayRaceModeType get_raceday_mode_from_heat_stage_type(HeatRules.SimpleStageType s, int s_idx)
        {
            int q = DORNEMEX.HeatHelper.FindStageSequenceIndex(s, s_idx);
            if (q < 0)
                return RacedayRaceModeType.RACE;
            switch (s)
            {
            case HeatRules.SimpleStageType.HEAT:         return RacedayRaceModeType.BASE__HEAT + q;
            case HeatRules.SimpleStageType.QUALIFY_DASH: return RacedayRaceModeType.QUALIFY_DASH;
            case HeatRules.SimpleStageType.MAIN:         return RacedayRaceModeType.BASE__MAIN + q;
            default: return RacedayRaceModeType.RACE;
            }
        }

        /// <summary>
        /// With heats enabled, the mode comes from the heat stage that is pending now. Without
        /// heats, a race is plain RACE.
        /// </summary>
        static RacedayRaceModeType get_actual_race_raceday_mode()
        {
            if (DORNEMEXGameMaster.GetGlobal().AreHeatsEnabled())
            {
                int idx = PhysDLL.HMGetPendingStageIdx();
                return get_raceday_mode_from_heat_stage_type(DORNEMEX.HeatHelper.GetSimpleStageType(idx), idx);
            }
            return RacedayRaceModeType.RACE;
        }

        static RacedayRaceModeType get_raceday_mode_from_race_mode(PhysType.RaceMode rm)
        {
            switch (rm)
            {
            case PhysType.RaceMode.RM_PRACTICE: return RacedayRaceModeType.PRACTICE;
            case PhysType.RaceMode.RM_QUALIFY:  return RacedayRaceModeType.QUALIFY;
            case PhysType.RaceMode.RM_RACE:     return get_actual_race_raceday_mode();
            default: return RacedayRaceModeType.RACE;
            }
        }

        public static void NotifyNewRacedayMode(PhysType.RaceMode rm)
        {
            m_mode = get_raceday_mode_from_race_mode(rm);
        }

        public static RacedayRaceModeType GetCurrentRacedayMode()
        {
            return m_mode;
        }
    }

    class RaceDayOverlay : IOverlay
    {
        string m_name;
        IEnumerable<IVisual> m_vis;
        IVisualLibrary m_vl;
        IOverlayLibrary m_lib;
        PhysType.RaceMode m_rm;
        LapCounter m_lc;
        DORNEMEX.RaceDayAnimations m_rd_anim;
        /// <summary>
        /// True between this overlay's Activate and Deactivate messages. It is static and shared by
        /// every instance.
        /// </summary>
        static bool s_rd_is_active;
        /// <summary>
        /// Set while the garage or leave-track screens are opened from this menu, so
        /// RacedayIsActive stays true while they are up. It is cleared on the next Activate.
        /// </summary>
        static bool s_pretend_rd_is_active;
        public RaceDayOverlay(IOverlayLibrary l, IVisualLibrary vl, PhysType.RaceMode rm)
        {
            m_name = OverlayPolicy.GetRaceDayMenuOverlay(rm);
            m_rm = rm;
            m_vl = vl;
            m_lib = l;
            m_vis = vl[m_name].GetVisuals();
            // Only picks up the animation singleton if it already exists when the overlay is
            // built. Otherwise animation calls do nothing.
            m_rd_anim = DORNEMEX.Types.BaseMonoSingleton<DORNEMEX.RaceDayAnimations, DORNEMEX.RaceDayAnimations>.isInstantiated ? DORNEMEX.RaceDayAnimations.Instance : null;
            // The lap counter exists only in practice. Every use of m_lc below is also limited to
            // practice.
            if (rm == PhysType.RaceMode.RM_PRACTICE)
                m_lc = new LapCounter(DORNEMEXGameMaster.GetGlobal().GetDefaultFocusCar(0));
        }

        /// <summary>
        /// In qualify, the sequence has to be started when the qualify manager reports
        /// Uninitialized.
        /// </summary>
        bool should_restart_qualify_sequence()
        {
            if (m_rm == PhysType.RaceMode.RM_QUALIFY)
            {
                PhysType.QualifyStatus qs;
                PhysDLL.QMGetQualifyStatus(out qs);
                return qs.state == PhysType.QMState.Uninitialized;
            }
            return false;
        }

        /// <summary>
        /// If qualify is in progress, each stage is marked complete with false and advanced until
        /// the manager reports IS_COMPLETE. The loop body runs at least once in that case.
        /// </summary>
        private static void ensure_qualify_mode_is_completed()
        {
            // so, we might have not actually run the qualifying race yet.
            PhysType.QualifyStatus qs;
            PhysDLL.QMGetQualifyStatus(out qs);
            if (qs.state == PhysType.QMState.InProgress)
                do
                {
                    PhysDLL.QMNotifyQualifyStageIsComplete(false);
                } while (PhysDLL.QMAdvance() != PhysType.QMAdvanceResult.IS_COMPLETE);
        }

        /// <summary>
        /// Does nothing in a track project, in split screen, or when no animation instance was
        /// found.
        /// </summary>
        void set_raceday_anim_active(bool b)
        {
            if (OverlayHelper.IsTrackProject())
                return;
            if (OverlayHelper.IsSplitscreen())
                return;
            if (m_rd_anim == null)
                return;
            if (b)
                m_rd_anim.ActivateAnim();
            else
                m_rd_anim.DeactivateAnim();
        }

        bool should_reload_ai_skill()
        {
            return m_rm == PhysType.RaceMode.RM_RACE &&
                   !DORNEMEXProviderManager.GetGlobal().IsForcingHardAI();
        }

        bool should_reload_ai_skill_qualify()
        {
            return m_rm == PhysType.RaceMode.RM_QUALIFY &&
                   !DORNEMEXProviderManager.GetGlobal().IsForcingHardAI();
        }

        /// <summary>
        /// Qualify place of the given player's car. If the result is not valid, the number of
        /// racing cars is used, which places the player last.
        /// </summary>
        static int get_player_qualify_place(int player_idx)
        {
            DORNEMEXGameMaster gm = DORNEMEXGameMaster.GetGlobal();
            PhysType.DetailedQualifyResult dqr;
            PhysDLL.QMGetQualifyResult(out dqr, gm.GetPlayerCar(player_idx));
            return dqr.is_valid ? dqr.place
                   : CarList.GetGlobal().GetRacingCarCount();
        }

        /// <summary>
        /// Order matters here. Heats are activated and playerless heats skipped before
        /// NotifyNewRacedayMode, because the race's raceday mode is read from the pending heat
        /// stage. Race AI skill is based on player 0's qualify place, except in spectator mode.
        /// Qualify uses the qualify rating. Neither is reloaded while hard AI is forced. The
        /// session ends by leaving split screen.
        /// </summary>
        void on_activate()
        {
            if (!OverlayHelper.IsTrackProject())
            {
                DORNEMEXAudio.spotterPlayer.StartRacedayAnnouncerChatter();
                DORNEMEXOverlayAudioFader.Instance.NotfiyRacedayEntered();
            }
            s_rd_is_active = true;
            // Heats are activated only once. If they are already active, this is skipped on later
            // activations.
            if (m_rm == PhysType.RaceMode.RM_RACE &&
                DORNEMEXGameMaster.GetGlobal().AreHeatsEnabled() &&
                !PhysDLL.HMHeatsAreActive())
            {
                PhysDLL.HMActivateHeats();
                OverlayHelper.SkipPlayerlessHeats();
            }
            RacedayRaceModeHelper.NotifyNewRacedayMode(m_rm);
            if (RaceStoryManager.isInstantiated)
                switch (m_rm)
                {
                case PhysType.RaceMode.RM_PRACTICE: RaceStoryManager.Instance.ApplyStories(RaceStoryApplyTime.BEFORE_PRACTICE); break;
                case PhysType.RaceMode.RM_RACE: RaceStoryManager.Instance.ApplyStories(RaceStoryApplyTime.BEFORE_RACE); break;
                }
            set_raceday_anim_active(true);
            if (should_reload_ai_skill() && !DORNEMEXGameMaster.GetGlobal().IsSpectatorMode())
            {
                int qualify_place = get_player_qualify_place(0);
                OverlayHelper.ReloadAiSkill(DORNEMEXOptionsHub.GetGlobal().GetTrackRatingController().CalcRaceRating(qualify_place));
            }
            if (should_reload_ai_skill_qualify())
            {
                OverlayHelper.ReloadAiSkill(DORNEMEXOptionsHub.GetGlobal().GetTrackRatingController().CalcQualifyRating());
            }
            if (should_restart_qualify_sequence())
            {
                PhysDLL.QMStartQualifySequence();
                OverlayHelper.SkipPointlessQualifyStages();
            }
            OverlayHelper.LeaveSplitscreenMode();
        }

        void on_deactivate()
        {
            s_rd_is_active = false;
        }

        System.Collections.IEnumerator deactivate_anim_cort()
        {
            set_raceday_anim_active(false);
            yield break;
        }


        /// <summary>
        /// Coroutine run behind the fade. Practice restarts into the player-entering-event mode,
        /// and a long intro, when due, takes precedence over the mapping. The time slot is always
        /// taken from m_rm. When requested, it waits after the restart until the intro movie
        /// reports that it is playing.
        /// </summary>
        System.Collections.IEnumerator restart_new_race_mode_action(bool do_intro_movie)
        {
            set_raceday_anim_active(false);
            PhysType.RaceMode in_rm = (m_rm == PhysType.RaceMode.RM_PRACTICE)
                                      ? PhysType.RaceMode.VRM_PLAYER_ENTERING_ACTIVE_EVENT : m_rm;
            TimeOfDayToggle.EventTimeSlot ts = TimeOfDayToggle.GetTimeSlotForStartOfRaceMode(m_rm);
            if (OverlayHelper.ShouldDoLongIntro(m_rm))
                in_rm = PhysType.RaceMode.VRM_RACE_LONG_INTRO;
            yield return OverlayHelper.RestartNewRaceModeAction(in_rm, OverlayHelper.RestartType.NormalEvent, ts);
            if (do_intro_movie)
            {
                VSMoviePlayer vs = OverlayHelper.GetComponentFromVisualPackage<VSMoviePlayer>(m_vl["RaceIntro"]);
                vs.StartPlaying();
                while (!vs.IsMoviePlayingOK())
                    yield return null;
            }
        }

        /// <summary>
        /// Fades from this menu through the restart coroutine into the event-start overlay. The
        /// movie decision is made once, so the coroutine and the chosen start overlay agree.
        /// </summary>
        IOverlay make_restart_new_race_mode_overlay()
        {
            bool do_intro_movie = OverlayHelper.ShouldPlayRaceIntroMovie(m_rm);
            return new FadeTransitionOverlay(m_lib[m_name], restart_new_race_mode_action(do_intro_movie),
                                             m_lib[OverlayPolicy.GetEventStartOverlay(m_rm, do_intro_movie, true)],
                                             m_vl["fade"]);
        }

        /// <summary>
        /// By default PrimarySelect starts the session and TertiarySelect moves on to the next
        /// mode. In practice, once the goal is achieved, the two keys swap. The practice-missed
        /// dialog is enabled after 5 or more laps outside split screen and career when the custom
        /// AI is above the EASY level. These decisions are recomputed on every update.
        /// </summary>
        IOverlay IOverlay.Update(OverlayMessage k)
        {
            VSRaceDayFlow raceday_flow_game_obj =
                OverlayHelper.GetComponentFromVisualPackage<VSRaceDayFlow>(m_vl[m_name]);
            Message primary_action = Message.PrimarySelect;
            Message other_action = Message.TertiarySelect;
            bool do_check_for_practice_missed_dlg = false;
            bool is_chase_not_split_or_career =
                !OverlayHelper.IsSplitscreen() &&
                !OverlayHelper.IsCareer();
            if (m_rm == PhysType.RaceMode.RM_PRACTICE)
                if (raceday_flow_game_obj.IsPracticeGoalAchieved())
                {
                    primary_action = Message.TertiarySelect;
                    other_action = Message.PrimarySelect;
                }
                else if (is_chase_not_split_or_career && m_lc.GetLapCount() >= 5)
                {
                    DORNEMEX.GameState.TrackSettings.Data tsd = DORNEMEX.GameState.GSProxy.gameState.GetTrackSettingsData();
                    if (tsd != null)
                    {
                        int dfl = DORNEMEX.TrackSettingsConfig.GetAIFactorInfo(DORNEMEX.TrackSettingsConfig.AIFactorType.EASY).value;
                        if (tsd.custom_ai > dfl)
                            do_check_for_practice_missed_dlg = true;
                    }
                }
            // Activate runs the session setup and passes the current flags to the flow component.
            // It also clears the pretend flag, because a child screen has just returned here.
            if (k.msg == Message.Activate)
            {
                on_activate();
                raceday_flow_game_obj.SetRacedayMode(m_rm);
                s_pretend_rd_is_active = false;
                raceday_flow_game_obj.SetPracticeMissedDlgEnabled(do_check_for_practice_missed_dlg);
            }
            if (k.msg == Message.Deactivate)
                on_deactivate();
            // In automated QA test runs, the start key is ignored in practice.
            if (k.msg == primary_action &&
               !(PlatformProxy.platformFeatures.GetCommandLineParams().IsAutomatedQATest() && m_rm == PhysType.RaceMode.RM_PRACTICE)
               )
            {
                OverlayHelper.PlaySound(UISound.Action);
                DORNEMEXOverlayAudioFader.Instance.NotifyGoingToRaceMode(m_rm);
                return make_restart_new_race_mode_overlay();
            }
            // The garage chain, or the locked popup, receives this overlay as its return target,
            // so backing out comes back to this menu.
            if (k.msg == Message.SecondarySelect)
                if (VSChangeSetup.IsGarageButtonActive())
                {
                    OverlayHelper.PlaySound(UISound.AltAction);
                    s_pretend_rd_is_active = true;
                    return GarageHelper.MakePreGarageSelectPresetOrCustom(m_vl, this, k.controller_idx);
                }
                else
                {
                    OverlayHelper.PlaySound(UISound.AltAction);
                    return GarageHelper.MakeSetupChangeLockedPopup(m_vl, this, k.controller_idx);
                }
            // Accepting the practice-missed dialog lowers custom AI by 3, but not below the EASY
            // value. For example, EASY+5 becomes EASY+2, and EASY+1 becomes EASY. The new rating
            // is applied to the AI, the lap counter is reset, and the whole weekend restarts in
            // practice.
            if (k.msg == Message.Start && m_rm == PhysType.RaceMode.RM_PRACTICE && do_check_for_practice_missed_dlg)
            {
                DORNEMEX.GameState.TrackSettings.Data tsd = DORNEMEX.GameState.GSProxy.gameState.GetTrackSettingsData();
                if (tsd != null)
                {
                    int dfl = DORNEMEX.TrackSettingsConfig.GetAIFactorInfo(DORNEMEX.TrackSettingsConfig.AIFactorType.EASY).value;
                    tsd.aiFactor = DORNEMEX.TrackSettingsConfig.AIFactorType.CUSTOM;
                    tsd.custom_ai = DORNEMEXMath.iMax(dfl, tsd.custom_ai - 3);
                    DORNEMEXTrackRatingController ai_skill = DORNEMEXOptionsHub.GetGlobal().GetTrackRatingController();
                    ai_skill.SetForcedRating(tsd.custom_ai);
                    ai_skill.UpdateEffectiveRating(DORNEMEXTrackRatingController.EIsQualifying.No);
                    DORNEMEXGameMaster.GetGlobal().ReloadAiSkill(ai_skill.GetEffectiveRating());
                    raceday_flow_game_obj.SetPracticeMissedDlgEnabled(false);
                    m_lc.Reset();
                    do_check_for_practice_missed_dlg = false;
                    OverlayHelper.PlaySound(UISound.AltAction);
                    return OverlayHelper.MakeFadeRestartOverlayWithCustomAction(m_lib, m_vl, "empty",
                                                                               OverlayPolicy.GetRaceDayMenuOverlay(PhysType.RaceMode.RM_PRACTICE),
                                                                               PhysType.RaceMode.RM_PRACTICE,
                                                                               TimeOfDayToggle.GetTimeSlotForStartOfRaceMode(PhysType.RaceMode.RM_PRACTICE),
                                                                               OverlayHelper.RestartType.EntireWeekend,
                                                                               deactivate_anim_cort());
                }
            }
            // Moves to the next enabled race mode. This is not offered from race. Leaving qualify
            // first forces the qualify sequence to finish so results exist.
            if (k.msg == other_action &&
               m_rm != PhysType.RaceMode.RM_RACE)
            {
                OverlayHelper.PlaySound(UISound.AltAction);
                if (m_rm == PhysType.RaceMode.RM_QUALIFY)
                    ensure_qualify_mode_is_completed();
                PhysType.RaceMode to_rm;
                PhysType.RaceMode rs_overlay_rm = PhysType.RaceMode.VRM_SLEEPY_PRACTICE;
                to_rm = OverlayPolicy.GetNextEnabledRaceMode(m_rm);
                TimeOfDayToggle.EventTimeSlot ts = TimeOfDayToggle.GetTimeSlotForStartOfRaceMode(to_rm);
                return OverlayHelper.MakeFadeRestartOverlayWithCustomAction(m_lib, m_vl, m_name,
                                                                              OverlayPolicy.GetRaceDayMenuOverlay(to_rm),
                                                                              rs_overlay_rm, ts,
                                                                              OverlayHelper.RestartType.ToRaceday,
                                                                              deactivate_anim_cort());
            }
            // Sets the pretend flag before opening the leave-track dialog, so the raceday still
            // reports as active while the dialog is up.
            if (k.msg == Message.Cancel)
            {
                OverlayHelper.PlaySound(UISound.Back);
                s_pretend_rd_is_active = true;
                return OverlayHelper.MakeLeaveTrackDialog(m_vl, this, m_lib["AbandonContest"], null, k.controller_idx);
            }
            return this;
        }

        string IOverlay.GetName()
        {
            return m_name;
        }

        IEnumerator<IVisual> IOverlay.GetVisuals()
        {
            return m_vis.GetEnumerator();
        }
        /// <summary>
        /// True while this menu is active, or while one of its child screens opened through the
        /// pretend flag is showing.
        /// </summary>
        public static bool RacedayIsActive()
        {
            return s_rd_is_active || s_pretend_rd_is_active;
        }


        bool IOverlay.ShouldReactivate()
        {
            return false;
        }
    }
}
