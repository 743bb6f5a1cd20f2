/*
 * Implements one player's pause menu. On Activate it pauses the game and sets the header text.
 * Each later message goes through Update, which returns the overlay to show next: the saved return
 * overlay on resume, a driving aids overlay, or a confirmation dialog wrapping a restart or quit
 * overlay chosen by the current race mode. SetReturnToOverlay must be called before resume can
 * work, and SetFocusPlayer chooses whose input is handled. Returning this keeps the menu up.
 */
namespace Overlay
{
    using System.Collections.Generic;
    using UnityEngine.UI;
    using UnityEngine;

    class EscMenuOverlay : IOverlay, IEscMenuOverlay
    {
        private string m_name;
        private IEnumerable<IVisual> m_vis;
        private IVisualLibrary m_vl;
        private IOverlayLibrary m_lib;
        /// <summary>
        /// Name of the overlay to resume to. It is cleared on each resume, so every pause needs a
        /// fresh call to SetReturnToOverlay.
        /// </summary>
        private string m_return_to_overlay;
        /// <summary>
        /// This is 0 until SetFocusPlayer runs. It selects which messages pass FilterForPlayer,
        /// where -1 lets every message through, and sets the number in the splitscreen title.
        /// </summary>
        private int m_player_idx;
        private Text m_title_text;

        public EscMenuOverlay(IVisualPackage vp, IOverlayLibrary l, IVisualLibrary vl)
        {
            m_name = vp.GetName();
            m_vl = vl;
            m_lib = l;
            m_vis = vp.GetVisuals();
            m_title_text = find_title_text(m_vis.GetEnumerator());
        }

        /// <summary>
        /// Picks its package name by race mode through OverlayPolicy instead of being handed a
        /// package.
        /// </summary>
        public EscMenuOverlay(IOverlayLibrary l, IVisualLibrary vl, PhysType.RaceMode rm)
        {
            m_name = OverlayPolicy.GetEscMenuName(rm);
            m_vl = vl;
            m_lib = l;
            m_vis = vl[m_name].GetVisuals();
            m_title_text = find_title_text(m_vis.GetEnumerator());
        }

        void IEscMenuOverlay.SetReturnToOverlay(string name)
        {
            m_return_to_overlay = name;
        }

        void IEscMenuOverlay.SetFocusPlayer(int player_idx)
        {
            m_player_idx = player_idx;
        }

        /// <summary>
        /// Does nothing without a header text component. In splitscreen the player index is shown
        /// 1-based, so m_player_idx 1 gives "P2  PAUSED".
        /// </summary>
        private void update_title()
        {
            if(m_title_text == null)
            {
                return;
            }
            string title = "PAUSED";
            if(OverlayHelper.IsSplitscreen())
            {
                title = string.Format("P{0}  PAUSED", m_player_idx + 1);
            }
            m_title_text.text = title;
        }
        
        /// <summary>
        /// Fills a fresh stats object through the physics DLL call and reads only fastest_lap from
        /// it.
        /// </summary>
        private static float get_fastest_lap_time_for_car(int car)
        {
            PhysType.LCarStats stats = new PhysType.LCarStats();
            PhysDLL.LMPhysicsGetCarStats(stats, car);
            return stats.fastest_lap;
        }
        
        /// <summary>
        /// A fastest lap of 1.0 or less is treated as no lap, so only a value above 1.0 counts as a
        /// completed lap.
        /// </summary>
        private static bool did_car_complete_any_laps(int car)
        {
            float enoughToBeARealAndNotResetValue = 1.0f;
            return get_fastest_lap_time_for_car(car) > enoughToBeARealAndNotResetValue;
        }

        /// <summary>
        /// Returns false at the first player car with no lap. With zero players the loop never runs
        /// and the result is true.
        /// </summary>
        private static bool did_all_player_cars_complete_at_least_one_lap()
        {
            DORNEMEXGameMaster gm = DORNEMEXGameMaster.GetGlobal();
            int num_players = gm.GetPlayerCount();
            for(int i = 0; i < num_players; i++)
            {
                int car = gm.GetPlayerCar(i);
                if(!did_car_complete_any_laps(car))
                {
                    return false;
                }
            }
            return true;
        }

        IOverlay IOverlay.Update(OverlayMessage k)
        {
            // Messages from other controllers become None, so only this player's input and system
            // messages (controller -1) reach the checks below.
            k = OverlayMessage.FilterForPlayer(k, m_player_idx);
            if (k.msg == Message.Activate)
            {
                DORNEMEXPauseController.GetGlobal().Pause();
                update_title();
            }
            // Resume: PrimarySelect or Start unpauses, returns the saved overlay and clears its
            // name. The assert states the precondition that SetReturnToOverlay ran first.
            if(k.msg == Message.PrimarySelect || k.msg == Message.Start)
            {
                OverlayHelper.PlaySound(global::DORNEMEX.AudioSystem.UISound.Unpause);
                DORNEMEXPauseController.GetGlobal().Unpause();
                DORNEMEXDebug.Assert(m_return_to_overlay != null);
                IOverlay return_ov = m_lib[m_return_to_overlay];
                m_return_to_overlay = null;
                return return_ov;
            }

            // SecondarySelect opens driving aids only in race, qualify or practice mode, and only
            // outside competition mode. In competition mode it plays a reject sound instead. Every
            // other case falls through, and the menu stays.
            if (k.msg == Message.SecondarySelect)
            {
                if (global::DORNEMEX.CompetitionMode.IsCompetitionModeEnabled())
                {
                    OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Bonk);
                }
                else
                {
                    PhysType.RaceMode rm = PhysDLL.GetRaceMode();
                    if (rm == PhysType.RaceMode.RM_RACE || rm == PhysType.RaceMode.RM_QUALIFY || rm == PhysType.RaceMode.RM_PRACTICE)
                    {
                        IOverlay ret = OverlayHelper.MakeDrivingAidsOverlay(m_vl, this, m_player_idx);
                        return ret;
                    }
                }
            }

            // Restart: the time-of-day slot is read from the real mode before practice is swapped
            // for the interactive-practice restart mode. The fade restart overlay is always built.
            // It is then wrapped in a lose-progress dialog whose mode is practice, qualify, or
            // race for any other mode.
            if (k.msg == Message.TertiarySelect)
            {
                OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Unpause);
                PhysType.RaceMode old_rm = PhysDLL.GetRaceMode();
                TimeOfDayToggle.EventTimeSlot rm_time_of_day = TimeOfDayToggle.GetTimeSlotForStartOfRaceMode(old_rm);
                bool in_pract = false;
                if (old_rm == PhysType.RaceMode.RM_PRACTICE)
                {
                    old_rm = PhysType.RaceMode.VRM_RESTARTING_INTERACTIVE_PRACTICE_MODE;
                    in_pract = true;
                }
                bool in_qual = old_rm == PhysType.RaceMode.RM_QUALIFY;
                IOverlay new_ov = OverlayHelper.MakeFadeRestartOverlay(m_lib, m_vl, "empty",
                    OverlayPolicy.GetEventStartOverlay(old_rm, false, false), old_rm, rm_time_of_day, OverlayHelper.RestartType.NormalEvent);
                
                if (in_pract)
                {
                    IOverlay lp_ret = OverlayHelper.MakeLoseprogressDialog(m_vl, this, new_ov,
                        DORNEMEXCautionConfirmPresenter.Mode.PracticeRestart, m_player_idx);
                    return lp_ret;
                }
                if (in_qual)
                {
                    IOverlay lp_ret = OverlayHelper.MakeLoseprogressDialog(m_vl, this, new_ov,
                        DORNEMEXCautionConfirmPresenter.Mode.QualifyRestart, m_player_idx);
                    return lp_ret;
                }
                return OverlayHelper.MakeLoseprogressDialog(m_vl, this, new_ov, 
                    DORNEMEXCautionConfirmPresenter.Mode.RaceRestart, m_player_idx);
            }

            // Quit: practice leads on to qualify and every other mode to practice. Leaving
            // practice caches lap times for the postrace screen and needs no dialog. Leaving
            // qualify when every player car has a lap confirms and goes on to QualifyPostRace. Any
            // other case asks to confirm abandoning, and goes to LeaveContest instead when the
            // challenge flow is in use.
            if(k.msg == Message.Cancel)
            {
                OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Unpause);
                PhysType.RaceMode old_rm = PhysDLL.GetRaceMode();
                PhysType.RaceMode new_rm = (old_rm == PhysType.RaceMode.RM_PRACTICE) ? 
                    PhysType.RaceMode.RM_QUALIFY : PhysType.RaceMode.RM_PRACTICE;
                TimeOfDayToggle.EventTimeSlot rm_time_of_day = TimeOfDayToggle.GetTimeSlotForStartOfRaceMode(old_rm);
                IOverlay new_ov = OverlayHelper.MakeFadeRestartOverlay(m_lib, m_vl, "empty",
                    OverlayPolicy.GetEventQuitOverlay(old_rm), new_rm, rm_time_of_day, OverlayHelper.RestartType.ToRaceday);

                if(old_rm == PhysType.RaceMode.RM_PRACTICE)
                {
                    OverlayHelper.TellPracticePostraceToCacheLaptimes(m_vl);       
                    return new_ov;
                }
                else if(old_rm == PhysType.RaceMode.RM_QUALIFY && did_all_player_cars_complete_at_least_one_lap())
                {
                    return OverlayHelper.MakeLoseprogressDialog(m_vl, this, m_lib["QualifyPostRace"], DORNEMEXCautionConfirmPresenter.Mode.QualifySimResults, m_player_idx);
                }
                else
                {
                    if (OverlayHelper.ShouldUseChallengeFlow())
                    {
                        new_ov = m_lib["LeaveContest"];
                    }

                    DORNEMEXCautionConfirmPresenter.Mode m =
                        old_rm == PhysType.RaceMode.RM_QUALIFY ? DORNEMEXCautionConfirmPresenter.Mode.QualifyAbandon : DORNEMEXCautionConfirmPresenter.Mode.RaceAbandon;
                    IOverlay lp_ret = OverlayHelper.MakeLoseprogressDialog(m_vl, this, new_ov, m, m_player_idx);
                    return lp_ret;
                }
            }
            
            // Any other message, or a SecondarySelect that opened nothing, leaves the menu
            // showing.
            return this;
        }

        /// <summary>
        /// Returns the first Text named HeaderText found beneath any of the visuals, or null. Each
        /// visual is treated as a Unity Component to reach its transform.
        /// </summary>
        private static UnityEngine.UI.Text find_title_text(IEnumerator<IVisual> v)
        {
            while (v.MoveNext())
            {
                Text ret = DORNEMEXUtil.GetChildComponentInHierarchyWithName<Text>((v.Current as Component).transform, "HeaderText");
                if (ret != null)
                {
                    return ret;
                }
            }
            return null;
        }
        
        string IOverlay.GetName()
        {
            return m_name;
        }

        IEnumerator<IVisual> IOverlay.GetVisuals()
        {
            return m_vis.GetEnumerator();
        }

        bool IOverlay.ShouldReactivate()
        {
            return false;
        }
    }
}
