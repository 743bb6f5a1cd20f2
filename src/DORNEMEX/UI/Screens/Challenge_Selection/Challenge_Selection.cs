/*
 * Builds and drives the challenge list screen for the current scenario pack. mach_init reads the
 * pack from the game state and turns each unlocked scenario into a menu data element. It pads the
 * list with blank entries, counts completions and seeds the vertical menu. After that, the screen
 * acts only through named messages registered with the handler registry, which the handler sends:
 * selection moves, payload queries, button-prompt text, and the checkmark and unlock animations.
 * The checkmark sequence expects ClearCheckMark first, then ShowCheckMark and, after any popup,
 * PutLockBack. The previous/current completion counts captured in mach_init drive the fill-bar
 * animation.
 */
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.UI;
using DORNEMEX.UI.ElementControllers;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace DORNEMEX.UI.Screens.Challenge_Selection
{
    public class Challenge_Selection : AMachScreen
    {
        [SerializeField]
        private ChallengeVerticalMenuController m_vert_menu = null;

        [SerializeField]
        private ButtonPrompt m_a_button = null;

        [SerializeField]
        private TMPro.TextMeshProUGUI m_completed_text = null;

        [SerializeField]
        private FillBar m_challenge_pack_fillbar = null;

        [SerializeField]
        private GameObject m_challenge_unlock_bar = null;

        [SerializeField]
        private TMPro.TextMeshProUGUI m_challenge_reward_paint_job_name = null;

        [SerializeField]
        private Animator m_challenge_lock_animator = null;

        [SerializeField]
        private Animator m_challenge_paintscheme_name_animator = null;

        [SerializeField]
        private SpriteCrossFade m_track_logo_image = null;

        [SerializeField]
        private SpriteCrossFade m_challenge_image = null;

        [SerializeField]
        private TMPro.TextMeshProUGUI m_challenge_title_text = null;

        [SerializeField]
        private TMPro.TextMeshProUGUI m_challenge_body_text = null;

        [SerializeField]
        private ButtonPromptPopOutBar m_button_prompt_pop_out_bar = null;

        /// <summary>
        /// Visual buttons the vertical menu binds its data elements to; the data list is padded to
        /// the menu's visible size so every visible slot has an element.
        /// </summary>
        [SerializeField]
        private List<Mach_ChallengeButton> m_visual_els = null;

        /// <summary>
        /// Rebuilt from scratch on each mach_init; update_challenge_card indexes it directly by the
        /// selected payload.
        /// </summary>
        private List<MachChallengeMenuDataElement> challenge_menu_data_list = new List<MachChallengeMenuDataElement>();

        private int m_challengesCompletedCount = 0;
        private int m_challengesTotalCount = 0;
        /// <summary>
        /// Completed count shown before the newest completion is animated in, i.e. one less than
        /// the current count, clamped at zero.
        /// </summary>
        private int m_challenges_total_prev_start = 0;
        private int m_challenges_total_prev_end = 0;
        /// <summary>
        /// True only for packs in the Standard scenario set; gates the lock/paint-job display and
        /// the unlock animation.
        /// </summary>
        private bool m_should_do_unlocks = false;
        /// <summary>
        /// Set only when the pack has at least one unlocked scenario; the unlock popup query
        /// returns -1 while this is false.
        /// </summary>
        private bool m_show_popup_on_transition_on = false;
        /// <summary>
        /// Each selection move also refreshes the card, with a cross-fade on the images.
        /// </summary>
        void select_up()
        {
            m_vert_menu.SelectUp();
            update_challenge_card(true);
        }
        void select_down()
        {
            m_vert_menu.SelectDown();
            update_challenge_card(true);
        }
        int get_selected_payload()
        {
            return m_vert_menu.GetSelectedPayload<int>();
        }
        IEnumerator show_button_pop_out_bar(bool show)
        {
            if(show == true)
            {
                yield return m_button_prompt_pop_out_bar.Anim_ShowButtonPromptBar();
            }
            else
            {
                yield return m_button_prompt_pop_out_bar.Anim_HideButtonPromptBar();
            }
        }
        /// <summary>
        /// Runs the menu's interact animation and the prompt bar's interact animation together and
        /// finishes when both are done.
        /// </summary>
        IEnumerator on_interact()
        {
            List<IEnumerator> parallel_coroutine = new List<IEnumerator>();

            parallel_coroutine.Add(m_vert_menu.Interact());
            parallel_coroutine.Add(m_button_prompt_pop_out_bar.OnInteract());

            yield return ParallelCoroutine.StartCoroutine(parallel_coroutine);
        }

        /// <summary>
        /// Blank padding entry whose payload is an empty string rather than an int.
        /// </summary>
        MachChallengeMenuDataElement make_blank_data_element()
        {
            MachChallengeMenuDataElement data_element = new MachChallengeMenuDataElement("", "", "", "", "", null, null, false, false, true, false, true);

            data_element.SetPayload<string>("");
            return data_element;
        }

        /// <summary>
        /// The payload's string form is passed first, and set_selected_completion later finds the
        /// element by that same string, so payload and lookup id must stay in step.
        /// </summary>
        MachChallengeMenuDataElement make_data_element(string label, string title, string challenges, string body, Sprite headshot, Sprite track_image, bool is_sponsored, bool is_completed, int payload)
        {
            MachChallengeMenuDataElement data_element = new MachChallengeMenuDataElement(payload.ToString(), label, title, challenges, body, track_image, headshot, is_sponsored, is_completed, true, true, true);

            data_element.SetPayload(payload);
            return data_element;
        }
        protected override IEnumerator mach_transition_on()
        {
            yield return m_vert_menu.TransitionOn();
        }
        protected override IEnumerator mach_transition_off()
        {
            yield return m_vert_menu.TransitionOff();
        }
        void show_replay_button()
        {
            m_a_button.SetButtonPromptText("REPLAY CHALLENGE  >");
        }

        void show_play_button()
        {
            m_a_button.SetButtonPromptText("PLAY CHALLENGE  >");

        }

        /// <summary>
        /// Rolls the display back to the pre-completion state so show_new_checkmark can animate the
        /// step from prev_start to prev_end; the selected element is marked incomplete and the lock
        /// shown closed.
        /// </summary>
        void clear_checkmark()
        {
            set_selected_completion(false);
            m_completed_text.text = MachStyleSupplier.challengePackCompleteNumberFont + m_challenges_total_prev_start.ToString() + MachStyleSupplier.challengePackTotalNumberFont + " / " + m_challengesTotalCount.ToString();
            m_challenge_pack_fillbar.SetFillBar(m_challenges_total_prev_start, m_challengesTotalCount);
            m_challenge_lock_animator.Play("LockImage_Locked");
            m_challenge_paintscheme_name_animator.Play("UnlockChallengeFader_Off");
        }

        /// <summary>
        /// The selected entry is marked complete only after the menu's checkmark animation
        /// finishes. The bar is then filled live over 0.25 s, from prev_start to prev_start + 1 as
        /// a fraction of the total. With 2 of 5 done before, the bar runs from 2/5 toward 3/5.
        /// </summary>
        IEnumerator show_new_checkmark()
        {
            yield return m_vert_menu.PlayCheckMark();
            set_selected_completion(true);
            float DELAY_BETWEEN_EXCITERS = 0.2f;
            yield return new WaitForSeconds(DELAY_BETWEEN_EXCITERS);
            float LIVE_FILL_BAR_TIME = 0.25f;
            float live_fill_bar_t = 0.0f;
            // t can overshoot 0.25 on the last frame, so the bar may briefly pass prev_start + 1;
            // the exact set below snaps it to prev_end.
            while(live_fill_bar_t < LIVE_FILL_BAR_TIME)
            {
                live_fill_bar_t += Time.deltaTime;
                m_challenge_pack_fillbar.SetFillBar((float)m_challenges_total_prev_start + (live_fill_bar_t/LIVE_FILL_BAR_TIME), m_challengesTotalCount);
                yield return null;
            }

            m_completed_text.text = MachStyleSupplier.challengePackCompleteNumberFont + m_challenges_total_prev_end.ToString() + MachStyleSupplier.challengePackTotalNumberFont + " / " + m_challengesTotalCount.ToString();
            m_challenge_pack_fillbar.SetFillBar(m_challenges_total_prev_end, m_challengesTotalCount);
            yield return new WaitForSeconds(DELAY_BETWEEN_EXCITERS);
            // The unlocking animation plays only for Standard packs that have unlocked scenarios;
            // the handler then shows the popup and sends PutLockBack.
            if(m_show_popup_on_transition_on && m_should_do_unlocks)
            {
                DORNEMEXAnimator anim = new DORNEMEXAnimator(m_challenge_lock_animator, "LockImage_Unlocking");
                yield return m_anim_system.PlayTransition(anim);
            }
        }
        
        /// <summary>
        /// Follows the unlock popup: replays the lock into its post-popup state, then fades the
        /// paint-scheme name in, one after the other.
        /// </summary>
        IEnumerator put_lock_back()
        {
            DORNEMEXAnimator anim = new DORNEMEXAnimator(m_challenge_lock_animator, "LockImage_UnlockingAfterPopup");
            yield return m_anim_system.PlayTransition(anim);
            DORNEMEXAnimator anim2 = new DORNEMEXAnimator(m_challenge_paintscheme_name_animator, "UnlockChallengeFader_FadeIn");
            yield return m_anim_system.PlayTransition(anim2);
        }
        
        bool should_do_unlocks()
        {
            return m_should_do_unlocks;
        }

        /// <summary>
        /// Returns the current scenario index, which the handler uses to index the challenge unlock
        /// table, or -1 when no popup should be shown.
        /// </summary>
        int get_need_to_show_unlock_popup()
        {
            int scen_index = GSProxy.gameState.GetScenarioManager().GetCurrentScenarioIdx();
            if(m_show_popup_on_transition_on)
            {
                return scen_index;
            }
            return -1;
        }

        /// <summary>
        /// The message registrations must happen here so the handler can drive the screen by name;
        /// the names used here are the ones the handler sends.
        /// </summary>
        protected override void mach_init()
        {
            m_msg_handler_registry.RegisterAction("OnInteract", new MessageHandlerRegistry.CrtAction(on_interact));
            m_msg_handler_registry.RegisterImmediateAction("SelectUp", select_up);
            m_msg_handler_registry.RegisterImmediateAction("SelectDown", select_down);
            m_msg_handler_registry.RegisterRequest<int>("GetSelectedPayload", get_selected_payload);
            m_msg_handler_registry.RegisterImmediateAction("ClearCheckMark", clear_checkmark);
            m_msg_handler_registry.RegisterAction("ShowCheckMark", new MessageHandlerRegistry.CrtAction(show_new_checkmark));
            m_msg_handler_registry.RegisterAction("PutLockBack", new MessageHandlerRegistry.CrtAction(put_lock_back));
            m_msg_handler_registry.RegisterAction<bool>("ShowPopOutBar", show_button_pop_out_bar);
            m_msg_handler_registry.RegisterImmediateAction("ShowReplayButton", show_replay_button);
            m_msg_handler_registry.RegisterImmediateAction("ShowPlayButton", show_play_button);
            m_msg_handler_registry.RegisterRequest<int>("ShowPopupAboutUnlock", get_need_to_show_unlock_popup);
            m_msg_handler_registry.RegisterRequest<bool>("ShouldDoUnlocks", should_do_unlocks);

			challenge_menu_data_list.Clear();

            m_show_popup_on_transition_on = false;
            IScenarioPack scenario_pack = GSProxy.gameState.GetScenarioManager().GetCurrentPack();
            // Only the Standard scenario set takes part in paint-job unlocks; other sets hide the
            // unlock bar entirely.
            m_should_do_unlocks = scenario_pack.scenarioSet == ScenarioSet.Standard;
            if(!m_should_do_unlocks)
            {
                m_challenge_unlock_bar.SetActive(false);
            }
            m_challengesCompletedCount = 0;
            m_challengesTotalCount = 0;
            for (int i = 0; i < scenario_pack.GetNumberOfScenarios(); i++)
            {
                // Locked scenarios get no menu entry and do not add to the total, yet the
                // completion check further down still runs for them.
                if(scenario_pack.IsScenarioUnlocked(i))
                {
                    m_challengesTotalCount++;
                    EventId background_image_index = scenario_pack.GetScenario(i).GetEventId();
                    IEventInfo scenario_event = LeagueManager.Instance.GetEventInfoFromAnyLeagueByEventId(background_image_index);
                    string intro_message = scenario_pack.GetScenario(i).m_display.introductoryMessage;
                    // Replaces the literal token "Player_1" in the intro text with player 0's
                    // name.
                    intro_message = intro_message.Replace("Player_1", GSProxy.GetPlayerName(0));
                    PersonaId persona_id = scenario_pack.GetScenario(i).m_challengingDriver;
                    LeagueManager.Instance.GetPersonaFromAnyLeagueByPersonaId(persona_id);
                    string shop_from = LeagueManager.Instance.GetPersonaFromAnyLeagueByPersonaId(scenario_pack.GetScenario(i).m_challengingDriver).driverName.ToUpper() + " CHALLENGES YOU";
                    // The label is the running count of unlocked scenarios, so entries are
                    // numbered 1, 2, 3 in list order, while the payload is the scenario's index i
                    // within the pack.
                    challenge_menu_data_list.Add(make_data_element(m_challengesTotalCount.ToString(),
                                                                   scenario_pack.GetScenario(i).m_display.friendlyName,
                                                                   shop_from, 
                                                                   intro_message, 
                                                                   PersonaAssetWarehouse.GetHeadshotImageByPersonaId(scenario_pack.GetScenario(i).m_challengingDriver), 
                                                                   scenario_event.track.logoTexture, 
                                                                   scenario_pack.isSponsored, 
                                                                   GSProxy.gameState.GetScenarioManager().IsScenarioCompleted(scenario_pack.id, i),
                                                                   i));
                }
                if(GSProxy.gameState.GetScenarioManager().IsScenarioCompleted(scenario_pack.id, i) == true)
                {
                    m_challengesCompletedCount++;
                }

                
            }

            // Pads with blank entries up to the menu's visible size; with 3 unlocked and 5
            // visible, two blanks are added. Nothing is added when the count already fills the
            // menu.
            for(int i = m_challengesTotalCount; i < m_vert_menu.GetVisibleListSize(); i++)
            {
                challenge_menu_data_list.Add(make_blank_data_element());
            }

            // With no unlocked scenarios the menu is never initialized and the popup flag stays
            // false.
            if(m_challengesTotalCount > 0)
            {
                m_show_popup_on_transition_on = true;
                // Example: 3 completed gives prev_start 2 and prev_end 3; 0 completed gives 0 and
                // 0, so the fill animation has no step to show.
                m_challenges_total_prev_start = Mathf.Max(0, m_challengesCompletedCount - 1);
               
                m_challenges_total_prev_end = m_challengesCompletedCount;   
    
                m_completed_text.text = MachStyleSupplier.challengePackCompleteNumberFont + m_challengesCompletedCount.ToString() + MachStyleSupplier.challengePackTotalNumberFont + " / " + m_challengesTotalCount.ToString();

                m_challenge_pack_fillbar.SetFillBar(m_challengesCompletedCount, m_challengesTotalCount);
                // The first list entry's id becomes the initial selection.
                string first_id = ((IMachMenuButtonDisplayable)challenge_menu_data_list[0]).GetId();
                m_vert_menu.Initialize(challenge_menu_data_list, m_visual_els, first_id, m_anim_system);
            }

            update_challenge_card(false);
        }

        /// <summary>
        /// Fetches the selected element by its payload string, changes its completion, and writes
        /// it back so the menu redraws it.
        /// </summary>
        void set_selected_completion(bool is_completed)
        {
            int selected_payload = get_selected_payload();
            MachChallengeMenuDataElement data_element = m_vert_menu.GetDataElement(selected_payload.ToString());
            data_element.SetCompletion(is_completed);
            m_vert_menu.UpdateDataElement(selected_payload.ToString(), data_element);
        }

        /// <summary>
        /// Takes the payload as a direct index into challenge_menu_data_list, then sets both images
        /// and the title and body text from that entry.
        /// </summary>
        void update_challenge_card(bool animate)
        {
            int selected_payload = get_selected_payload();
            m_track_logo_image.SetNewImage(challenge_menu_data_list[selected_payload].GetImage(), animate);
            m_challenge_image.SetNewImage(challenge_menu_data_list[selected_payload].GetImage2(), animate);
            
            m_challenge_title_text.text = challenge_menu_data_list[selected_payload].GetLabel5();
            m_challenge_body_text.text = challenge_menu_data_list[selected_payload].GetLabel4();


            if(m_should_do_unlocks)
            {
                if(challenge_menu_data_list[selected_payload].GetBool() == true)
                {
                    m_challenge_lock_animator.Play("LockImage_Unlocked");
                    m_challenge_paintscheme_name_animator.Play("UnlockChallengeFader_On");
                    // The selected payload indexes the challenge unlock table; payloads past the
                    // table's end show the text "Unlocked" instead of a paint-job name.
                    if(selected_payload < BaseSingleton<GameDataManager>.Instance.challengeUnlocks.GetTotalLocks())
                    {
                        m_challenge_reward_paint_job_name.text = BaseSingleton<GameDataManager>.Instance.challengeUnlocks.GetUnlocks()[selected_payload].PaintJobName;
                    }
                    else
                    {
                        m_challenge_reward_paint_job_name.text = "Unlocked";
                    }
                }
                else
                {
                    m_challenge_reward_paint_job_name.text = "Locked";
                    m_challenge_lock_animator.Play("LockImage_Locked");
                    m_challenge_paintscheme_name_animator.Play("UnlockChallengeFader_On");
                }
            }
        }
    }
}
