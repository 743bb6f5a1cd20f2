/*
 * Runs the challenge list screen's input loop and its entry sequence. When entering after a race
 * in which the player just beat a challenge, it first rolls the screen back to the old completion
 * state. It then animates the new checkmark, grants and announces any paint-job unlock, and saves.
 * Accepting a challenge stores the choice in the scenario manager, sets a RACE return value, fades
 * out and plays any intro video. Every screen change goes through named messages that
 * Challenge_Selection registers.
 */
using DORNEMEX.AudioSystem;
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.UI;
using DORNEMEX.UI.Attach;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Popups.BasicPopup;
using DORNEMEX.Utility.MemCard;
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;

namespace DORNEMEX.UI.Screens.Challenge_Selection
{
    public class Challenge_SelectionHandler : AMachScreenHandler<Challenge_SelectionReturn>
    {
        private DORNEMEX.Game.RaceResultsHandler m_race_return = null;
        /// <summary>
        /// Seconds to wait before the checkmark and again before the unlock popup.
        /// </summary>
        private float m_update_delay = 0.4f;

        private const string UNLOCK_CATEGORY = "CarAppearance";

        public Challenge_SelectionHandler(DORNEMEX.Game.RaceResultsHandler race_return, int fromMenu) : base(typeof(Challenge_Selection).ToString(), HandlerAction.HA_PRESENT)
        {
            m_race_return = race_return;
        }

        /// <summary>
        /// Polls the input state once per frame; only one button is handled per pass, checked in
        /// the order accept, cancel, up, down.
        /// </summary>
        protected override IEnumerator mach_update()
        {
            bool should_exit = false;
            while(!should_exit)
            {
                if(m_input_state.ACCEPT_BTN)
                {
                    DORNEMEXAudio.PlayUISound(UISound.Action);
                    yield return m_screen.DoAction("OnInteract");
                    int selected_payload = m_screen.GetValue<int>("GetSelectedPayload");
                    // Sets the current scenario here, so the screen's ShowPopupAboutUnlock later
                    // returns this index when the player comes back after beating it.
                    GSProxy.gameState.GetScenarioManager().SetCurrentScenario(selected_payload);
                    IScenarioPack packInfo = GSProxy.gameState.GetScenarioManager().GetCurrentPack();
                    DORNEMEXScenario scenario = packInfo.GetScenario(selected_payload);

                    ScreenFader screenFader = BaseMonoSingleton<UI_Attach, UI_Attach>.Instance.GetScreenFaderAttachPoint().GetComponent<ScreenFader>();
                    Challenge_SelectionReturn return_class = new Challenge_SelectionReturn(HandlerAction.HA_CONFIRM);
                    return_class.next_state = Challenge_SelectionReturn.STATE.RACE;
                    return_class.rewardVideoName = "";
                    
                    // The return value is set before the fade and video, so it already stands
                    // while those play.
                    SetReturnValue(return_class);

                    yield return screenFader.PushFaderAndWait("PreRace_Fade");
                   
                    // The intro video is optional; a blank or whitespace-only name skips it, and
                    // the path is resolved under the "Challenges/" folder.
                    if (!string.IsNullOrEmpty(scenario.m_display.introVideoName.Trim()))
                    {
                        string introVideoFullPath = Path.Combine("Challenges/", scenario.m_display.introVideoName);

                        yield return MoviePlayer.Instance.PlayFullscreenMovie(introVideoFullPath, MoviePlayer.PlaybackFlags.ALLOW_SKIP);
                    }

                    should_exit = true;
                    // The fade has already covered the screen, so its own transition-off is
                    // skipped and it does not wait for the next screen.
                    m_screen.SetSkipTransitionOff(true);
                    m_trans_off_waits_for_next_screen = false;

                }
                else if(m_input_state.CANCEL_BTN)
                {
                    SetReturnValue(new Challenge_SelectionReturn(HandlerAction.HA_BACK));
                    should_exit = true;
                }
                else if(m_input_state.UP)
                {
                    m_screen.DoImmediateAction("SelectUp");
                    update_button_prompts();
                    yield return null;
                }
                else if(m_input_state.DOWN)
                {
                    m_screen.DoImmediateAction("SelectDown");
                    update_button_prompts();
                    yield return null;
                }
                else
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Checks completion in the scenario manager directly, not the screen's cached element
        /// flags.
        /// </summary>
        bool is_current_challenge_complete()
        {
            int selected_payload = m_screen.GetValue<int>("GetSelectedPayload");
            IScenarioPack packInfo = GSProxy.gameState.GetScenarioManager().GetCurrentPack();
            return GSProxy.gameState.GetScenarioManager().IsScenarioCompleted(packInfo.id, selected_payload);
        }

        void update_button_prompts()
        {
            if (is_current_challenge_complete() == true)
            {
                m_screen.DoImmediateAction("ShowReplayButton");
            }
            else
            {
                m_screen.DoImmediateAction("ShowPlayButton");
            }
        }
        public override Challenge_SelectionReturn GetExitValue()
        {
            return new Challenge_SelectionReturn(HandlerAction.HA_EXIT);
        }
        /// <summary>
        /// ClearCheckMark must run before base.mach_transition_on so the screen appears with the
        /// pre-race count. The checkmark is then animated once it is visible.
        /// </summary>
        protected override IEnumerator mach_transition_on()
        {
            bool going_to_show_new_checkmark = false;

            if(m_race_return != null && m_race_return.GetPlayerResult().JustBeatChallenge)
            {
                going_to_show_new_checkmark = true;
            }

            update_button_prompts();
            if(going_to_show_new_checkmark)
            {
                m_screen.DoImmediateAction("ClearCheckMark");
            }


            yield return base.mach_transition_on();

            if(going_to_show_new_checkmark)
            {
                yield return new WaitForSeconds(m_update_delay);
                yield return m_screen.DoAction("ShowCheckMark");
                // -1 means the screen has no unlocked scenarios; otherwise the value is the
                // current scenario index.
                int lock_unlocked = m_screen.GetValue<int>("ShowPopupAboutUnlock");
                if(lock_unlocked >= 0 && m_screen.GetValue<bool>("ShouldDoUnlocks"))
                {
                    yield return new WaitForSeconds(m_update_delay);
                    // Indexes past the unlock table get no grant or popup, but the lock is still
                    // put back.
                    if(lock_unlocked < BaseSingleton<GameDataManager>.Instance.challengeUnlocks.GetTotalLocks())
                    {
                        BaseSingleton<DLCUnlockManager>.Instance.SetUnlocked(UNLOCK_CATEGORY, BaseSingleton<GameDataManager>.Instance.challengeUnlocks.GetUnlocks()[lock_unlocked].PaintJobFile);

                        BasicPopupHandler handler = new BasicPopupHandler(HandlerAction.HA_ACCEPT, "Challenge Paint Job", "You have unlocked a paint job!\n" + BaseSingleton<GameDataManager>.Instance.challengeUnlocks.GetUnlocks()[lock_unlocked].PaintJobName, true);
                        yield return MachUIWindowManager.DoScreen(handler);
                    }
                    yield return m_screen.DoAction("PutLockBack");
                }
                // Saves only after a newly beaten challenge, once any unlock has been granted.
                yield return MemCardSystem.Save();
            }

            // The prompt bar slides in last, after every checkmark and unlock step.
            yield return m_screen.DoAction<bool>("ShowPopOutBar", true);
        }
        protected override IEnumerator mach_transition_off()
        {
            yield return m_screen.DoAction<bool>("ShowPopOutBar", false);
            yield return base.mach_transition_off();
        }
    }
}
