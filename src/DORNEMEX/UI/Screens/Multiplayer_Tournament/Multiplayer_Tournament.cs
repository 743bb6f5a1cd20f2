/*
 * Runs the multiplayer tournament selection screen: a tournament list, a details panel for the
 * selected tournament's state, and button prompts. The screen has no public entry points of its
 * own; mach_init registers named messages, and whatever sends those messages drives all of it.
 * Scrolling is split into two coroutine messages per direction, such as ScrollDown followed by
 * ScrollDownDone. The first hides the info panel and the second shows it again. Both halves
 * compare the shared currently/previous selected tournament fields, so the second half must follow
 * its matching first half. UpdateCompetitionDisplay passes a CompetitionDisplayInfo to
 * set_competition_display, which switches panels by event state and fills in track, round
 * countdown and player ranking through its helper methods.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.Types;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.ElementControllers;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.MachUI;
using DORNEMEX.Utility;
using Steamworks;
using System;
using UnityEngine.EventSystems;
using DORNEMEX.GameState;
using WebAPI.Responses;

namespace DORNEMEX.UI.Screens.Multiplayer_Tournament
{
    /// <summary>
    /// Screen state lives in the serialized references and the two selection ID fields at the end
    /// of the class; every behaviour runs from a message handler registered in mach_init.
    /// </summary>
    public class Multiplayer_Tournament : AMachScreen
    {
        /// <summary>
        /// Shown or hidden only through the DisplayResumeDisplay message.
        /// </summary>
        [SerializeField] private GameObject m_resume_text;
        /// <summary>
        /// Holds the real selection; SelectUp/SelectDown move it and GetCurrentSelectedID reads it
        /// back, so the screen re-reads the ID after each move instead of tracking an index.
        /// </summary>
        [SerializeField] private TournamentSelectVerticalMenuController m_tournament_select_menu;

        [Header("Selected Tournament Display")]
        [SerializeField] private GameObject m_competition_waiting_display;              // Panel for the tournament where there's no competition for the competition
		[SerializeField] private GameObject m_competiton_inactive_display;              // Panel for the tournament where there's no current competition for the series
        [SerializeField] private GameObject m_competition_next_countdown_display;       // Panel for the tournament where there's a current competition for the series
        [SerializeField] private GameObject m_competiton_active_display;                // Panel for the tournament where there's an active competition
        [SerializeField] private GameObject m_event_display;                            // Track Information Display
        [SerializeField] private GameObject m_competition_round_inbetween_display;      // For all modes:  No track during qualifying.  For online/steam mult: Round is done, but there's more tracks
        [SerializeField] private GameObject m_competition_round_active_display;         // For all modes:  Tournament is active.  
        [SerializeField] private GameObject m_competition_round_countdown_box;          // For online/steam mult: Main round only, and hiding the qualifying round countdown
        [SerializeField] private GameObject m_competition_nonparticipant_display;       // Panel if the player is not considered a participant
        [SerializeField] private GameObject m_competition_participant_display;          // Panel if the player is a participant
        
        [SerializeField] private Image m_competition_series_logo;                       // The Logo of the current selected series
        [SerializeField] private Image m_competition_event_logo;                        // The Logo of the current selected track
        [SerializeField] private Image m_competition_rank_class_images;                 // The Logo of the player's Competition rank, if they are a participant
        [SerializeField] private Image m_alert_icon;                                    // The Alert icon for the player's Rank display, if they are somehow not a participant

        [SerializeField] private TextMeshProUGUI m_competition_next_countdown_text;     // The next countdown text for the competition
        [SerializeField] private TextMeshProUGUI m_competition_track_name;              // The name of the live tournament track
        [SerializeField] private TextMeshProUGUI m_competition_round_title;             // The title of the live tournament round
        [SerializeField] private TextMeshProUGUI m_competition_round_countdown;         // The countdown of the live tournament round
        [SerializeField] private TextMeshProUGUI m_competition_nonparticipant_text;     // The text of the competition, if they player is NOT a participant
        [SerializeField] private TextMeshProUGUI m_competition_rank_title;              // The Title above the current Rank text
        [SerializeField] private TextMeshProUGUI m_competition_rank_text;               // The text of the competition's participant rank
        [SerializeField] private TextMeshProUGUI m_competition_personal_racetime;       // The text of player's current Competition Racetime

        /// <summary>
        /// Active only for a participant with rank &gt;= 0 and bracket_size &gt; 0; see
        /// set_competition_player_ranking.
        /// </summary>
        [SerializeField] private TournamentPositionDisplay m_tournament_position_display;

        [Header("Button Prompts")]
        [SerializeField] private ButtonPrompt m_back_button;
        [SerializeField] private ButtonPrompt m_accept_button;
        /// <summary>
        /// Driven by the ShowPopOutBar and OnInteract coroutine messages, which wait for its
        /// animations.
        /// </summary>
        [SerializeField] private ButtonPromptPopOutBar m_button_prompt_pop_out_bar;

        [Header("Misc")]
        [SerializeField] private Animator m_anim;
        [SerializeField] private Animator m_info_anim;

        /// <summary>
        /// State names handed to DORNEMEXAnimator for m_anim in mach_transition_on and
        /// mach_transition_off.
        /// </summary>
        private const string ANIM_TRANSITION_ON = "TransitionOn";
        private const string ANIM_TRANSITION_OFF = "TransitionOff";


        /// <summary>
        /// These pair up by direction: scrolling down plays DisappearToTop then AppearFromBottom,
        /// and scrolling up plays DisappearToBottom then AppearFromTop, so the panel looks like it
        /// moves with the list.
        /// </summary>
        private const string ANIM_INFO_APPEAR_TOP       = "AppearFromTop";
        private const string ANIM_INFO_APPEAR_BOTTOM    = "AppearFromBottom";
        private const string ANIM_INFO_DISAPPEAR_TOP    = "DisappearToTop";
        private const string ANIM_INFO_DISAPPEAR_BOTTOM = "DisappearToBottom";



        private const bool IS_SKIPPABLE = false;
        private const bool IS_LOOPING   = false;

        /// <summary>
        /// First half of a downward scroll: it saves the old ID, moves the menu, then re-reads the
        /// ID. If the menu did not move, both IDs are equal and nothing is animated.
        /// </summary>
        private IEnumerator scroll_down()
        {
            previous_selected_tournament = currently_selected_tournament;

            m_tournament_select_menu.SelectDown();
            currently_selected_tournament = get_selected_tournament();

            // Only play the scrolling animation if it's a different tournament
            if (currently_selected_tournament != previous_selected_tournament)
            {
                DORNEMEXAnimator in_anim = new DORNEMEXAnimator(m_info_anim, ANIM_INFO_DISAPPEAR_TOP, false);
                // Yielding on the transition keeps this coroutine running until the panel has
                // gone, so the sender can run ScrollDownDone after it.
                yield return m_anim_system.PlayTransition(in_anim, false);
            }
        }

        private IEnumerator scroll_up()
        {
            previous_selected_tournament = currently_selected_tournament;

            m_tournament_select_menu.SelectUp();
            currently_selected_tournament = get_selected_tournament();

            // Only play the scrolling animation if it's a different tournament
            if (currently_selected_tournament != previous_selected_tournament)
            {
                DORNEMEXAnimator in_anim = new DORNEMEXAnimator(m_info_anim, ANIM_INFO_DISAPPEAR_BOTTOM, false);
                yield return m_anim_system.PlayTransition(in_anim, false);
            }
        }

        /// <summary>
        /// Second half of a downward scroll. It depends on the fields set by scroll_down; until the
        /// next scroll those fields stay unequal, so a repeated ScrollDownDone replays the appear
        /// animation.
        /// </summary>
        private IEnumerator scroll_down_done()
        {
            // Only play the scrolling animation if it's a different tournament
            if (currently_selected_tournament != previous_selected_tournament)
            {
                DORNEMEXAnimator in_anim = new DORNEMEXAnimator(m_info_anim, ANIM_INFO_APPEAR_BOTTOM, false);
                yield return m_anim_system.PlayTransition(in_anim, false);
            }

        }

        /// <summary>
        /// Mirror of scroll_down_done for upward scrolls, using the fields set by scroll_up.
        /// </summary>
        private IEnumerator scroll_up_done()
        {
            // Only play the scrolling animation if it's a different tournament
            if (currently_selected_tournament != previous_selected_tournament)
            {
                DORNEMEXAnimator in_anim = new DORNEMEXAnimator(m_info_anim, ANIM_INFO_APPEAR_TOP, false);
                yield return m_anim_system.PlayTransition(in_anim, false);
            }

        }

        /// <summary>
        /// Handlers for the SetAcceptButtonText and SetBackButtonText messages; the text goes
        /// straight to the prompt.
        /// </summary>
        private void set_accept_text(string title)
        {
            m_accept_button.SetButtonPromptText(title);
        }

        private void set_back_text(string title)
        {
            m_back_button.SetButtonPromptText(title);
        }

        private void display_resume_text(bool display)
        {
            m_resume_text.SetActive(display);
        }

        /// <summary>
        /// pos is zero-based: the row shows pos + 1 as its rank and uses the two-digit pos as its
        /// data ID. For example, pos 4 gives rank 5 and ID "04". The value is formatted as a lap
        /// time, and the platform user ID is kept as the payload.
        /// </summary>
        private MachMultiplayerGlobalLeaderboardRowDataElement make_lap_leaderboard_data_element(LeaderboardEntry entry, int pos)
        {
            MachMultiplayerGlobalLeaderboardRowDataElement elem = new MachMultiplayerGlobalLeaderboardRowDataElement(pos + 1, entry.display_name, entry.is_verified_user, VSUtil.FormatLapTime(entry.val), convert_int_to_data_id(pos));
            elem.SetPayload<string>(entry.platform_user_id);
            return elem;
        }

        private MachMultiplayerGlobalLeaderboardRowDataElement make_count_leaderboard_data_element(LeaderboardEntry entry, int pos)
        {
            // The value is floored before display, so 12.9 shows as "12" and -0.5 shows as "-1".
            int count = Mathf.FloorToInt(entry.val);
            MachMultiplayerGlobalLeaderboardRowDataElement elem = new MachMultiplayerGlobalLeaderboardRowDataElement(pos + 1, entry.display_name, entry.is_verified_user, count.ToString(), convert_int_to_data_id(pos));
            elem.SetPayload<string>(entry.platform_user_id);
            return elem;
        }

        /// <summary>
        /// Placeholder row with only a rank and an ID; its payload is string.Empty and not a user
        /// ID.
        /// </summary>
        private MachMultiplayerGlobalLeaderboardRowDataElement make_leaderboard_data_element(int pos)
        {
            MachMultiplayerGlobalLeaderboardRowDataElement elem = new MachMultiplayerGlobalLeaderboardRowDataElement(pos + 1, convert_int_to_data_id(pos));
            elem.SetPayload<string>(string.Empty);
            return elem;
        }

        /// <summary>
        /// The base init runs first, then handlers are registered. RegisterImmediateAction handlers
        /// are plain methods that run at once. RegisterAction handlers are coroutines whose
        /// completion the sender can wait on. RegisterRequest returns a value to the caller.
        /// </summary>
        protected override void mach_init()
        {
            base.mach_init();
            m_msg_handler_registry.RegisterImmediateAction<bool>("DisplayResumeDisplay", new System.Action<bool>(display_resume_text));
            m_msg_handler_registry.RegisterImmediateAction<Sprite>("SetSelectedSeriesLogo", new System.Action<Sprite>(set_selected_series_logo));
            m_msg_handler_registry.RegisterImmediateAction<string>("SetAcceptButtonText", set_accept_text);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetBackButtonText", set_back_text);
            m_msg_handler_registry.RegisterImmediateAction<CompetitionDisplayInfo>("UpdateCompetitionDisplay", set_competition_display);
            m_msg_handler_registry.RegisterAction("ScrollUp", new MessageHandlerRegistry.CrtAction(scroll_up));
            m_msg_handler_registry.RegisterAction("ScrollUpDone", new MessageHandlerRegistry.CrtAction(scroll_up_done));
            m_msg_handler_registry.RegisterAction("ScrollDown", new MessageHandlerRegistry.CrtAction(scroll_down));
            m_msg_handler_registry.RegisterAction("ScrollDownDone", new MessageHandlerRegistry.CrtAction(scroll_down_done));
            m_msg_handler_registry.RegisterAction<bool>("ShowPopOutBar", new MessageHandlerRegistry.CrtAction<bool>(show_button_pop_out_bar));
            m_msg_handler_registry.RegisterAction("OnInteract", new MessageHandlerRegistry.CrtAction(on_interact));
            m_msg_handler_registry.RegisterImmediateAction<List<TournamentSelectDataElement>>("UpdateButtons", new System.Action<System.Collections.Generic.List<TournamentSelectDataElement>>(update_buttons));
            // Answers with the menu's live selection, not the cached currently_selected_tournament
            // field.
            m_msg_handler_registry.RegisterRequest<string>("GetSelectedTournament", new System.Func<string>(get_selected_tournament));
        }

        /// <summary>
        /// Waits for the pop-out bar's own interaction coroutine to finish.
        /// </summary>
        private IEnumerator on_interact()
        {
            yield return m_button_prompt_pop_out_bar.OnInteract();
        }

        /// <summary>
        /// true waits for the bar's show animation and false waits for its hide animation.
        /// </summary>
        private IEnumerator show_button_pop_out_bar(bool show)
        {
            if (show)
            {
                yield return m_button_prompt_pop_out_bar.Anim_ShowButtonPromptBar();
            }
            else
            {
                yield return m_button_prompt_pop_out_bar.Anim_HideButtonPromptBar();
            }
        }

        /// <summary>
        /// The base transition finishes before the screen animator starts, and this coroutine ends
        /// only when both are done.
        /// </summary>
        protected override IEnumerator mach_transition_on()
        {
            yield return base.mach_transition_on();
            DORNEMEXAnimator mach_in_anim = new DORNEMEXAnimator(m_anim, ANIM_TRANSITION_ON, false);
            yield return m_anim_system.PlayTransition(mach_in_anim, false);
        }

        /// <summary>
        /// Same order for leaving: the base transition first, then the screen's TransitionOff
        /// animation.
        /// </summary>
        protected override IEnumerator mach_transition_off()
        {
            yield return base.mach_transition_off();
            DORNEMEXAnimator out_anim = new DORNEMEXAnimator(m_anim, ANIM_TRANSITION_OFF, false);
            yield return m_anim_system.PlayTransition(out_anim, false);
        }

        /// <summary>
        /// Pads to at least two digits: 3 gives "03", 12 gives "12", 123 gives "123" and -1 gives
        /// "-01".
        /// </summary>
        private static string convert_int_to_data_id(int i)
        {
            return i.ToString("00");
        }

        private void set_competition_event_display(EventId event_id)
        {
            // The event is looked up across any league by ID. When it is not found, only the panel
            // is hidden, and the previous logo and track name stay in their components.
            IEventInfo event_info = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetEventInfoFromAnyLeagueByEventId(event_id);
            m_event_display.SetActive(event_info != null);
            
            if (event_info != null)
            {
                m_competition_event_logo.sprite = event_info.track.logoTexture;
                m_competition_track_name.text = event_info.track.trackName;
            }
        }

        /// <summary>
        /// In qualifying, a null or empty countdown shows the in-between panel in place of the
        /// active one. Otherwise the active panel is always shown, and only the countdown box hides
        /// when there is no text. For example, (true, null) shows the in-between panel titled "Heat
        /// Round", while (false, "") shows the active panel with its countdown box hidden.
        /// </summary>
        private void set_competition_round_countdown_display(bool is_qualify, string countdown)
        {
            if (is_qualify)
            {
                // Show the next heat's text if the qualify countdown is empty
                m_competition_round_inbetween_display.SetActive(string.IsNullOrEmpty(countdown));
                m_competition_round_active_display.SetActive(!string.IsNullOrEmpty(countdown));
                m_competition_round_title.text = "Heat Round";
            }
            else
            {
                m_competition_round_inbetween_display.SetActive(false);
                m_competition_round_active_display.SetActive(true);
                m_competition_round_countdown_box.SetActive(!string.IsNullOrEmpty(countdown));
                m_competition_round_title.text = "Main Round";
            }

            // The countdown text is set in both branches, even while its box or panel is hidden.
            m_competition_round_countdown.text = countdown;
        }

        private void set_competition_player_ranking(TournamentClass rs_class, int rank, int bracket_size, double personal_time, float leader_time, float last_time)
        {
            // Depends on enum order: every TournamentClass value below TC_NonParticipant counts as
            // a participant class.
            bool is_participant = (rs_class < TournamentClass.TC_NonParticipant);
            m_competition_participant_display.SetActive(is_participant);
            m_competition_nonparticipant_display.SetActive(!is_participant);

            // Set here for non-participants; for participants the branch below overrides it based
            // on rank and bracket size.
            m_tournament_position_display.gameObject.SetActive(is_participant);
            if (is_participant)
            {
                var sprite = MultiplayerUtil.RetrieveMultiplayerCompetitionClassLogo(rs_class);

                // A class with no logo hides the image instead of showing an empty sprite.
                m_competition_rank_class_images.gameObject.SetActive(sprite != null);
                m_competition_rank_class_images.sprite = sprite;
                // rank is zero-based, so rank 0 with bracket_size 24 shows the ordinal of 1, then
                // " / 24", drawn at reduced alpha and 75% size using TextMeshPro rich-text tags.
                m_competition_rank_text.text = StringUtil.MakeOrdinalString(rank + 1) + "<alpha=#aa><size=75%> / " + bracket_size + "</size>";
                m_competition_personal_racetime.text = VSUtil.FormatRaceTime(personal_time);

                // A participant with an unknown rank (negative) or an empty bracket still sees the
                // class and time, but not the position display.
                if (rank >= 0 && bracket_size > 0)
                {
                    m_tournament_position_display.gameObject.SetActive(true);
                    m_tournament_position_display.SetDisplay(sprite, leader_time, last_time, rank, bracket_size);
                }
                else
                {
                    m_tournament_position_display.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// A null info hides the series logo and shows only the inactive panel. Otherwise the logo
        /// is shown and each case sets all three state panels: inactive, next-countdown and active.
        /// The waiting panel is turned off in both branches.
        /// </summary>
        private void set_competition_display(CompetitionDisplayInfo display_info)
        {
            if (display_info != null)
            {
                m_competition_series_logo.gameObject.SetActive(true);
                m_competition_waiting_display.SetActive(false);

                // The same minutesRemaining field means different things by state: the time until
                // the next tournament in Init/Complete, and the round countdown in the regular and
                // final seasons.
                switch (display_info.eventState)
                {
                    case TRNEventState.ES_Init:
                    case TRNEventState.ES_Complete:
                        m_competiton_active_display.SetActive(false);
                        
                        // If there's no event time, show the inactive. Else, show the countdown with the time
                        if (string.IsNullOrEmpty(display_info.minutesRemaining))
                        {
                            m_competiton_inactive_display.SetActive(true);
                            m_competition_next_countdown_display.SetActive(false);
                        }
                        else
                        {
                            // For STEAM / Online, the next tournament countdown is always BEFORE any qualifying countdown.
                            // But it can appear after the main tournament countdown. We'd want to show something else there instead.
                            // Else for Steam / Online, the qualifying and main tourney countdowns are the SAME.  We only
                            // care about showing the qualifying time when it's actively going.
                            m_competiton_inactive_display.SetActive(false);
                            m_competition_next_countdown_display.SetActive(true);
                            m_competition_next_countdown_text.text = display_info.minutesRemaining;
                        }
                        break;
                    case TRNEventState.ES_RegularSeason:
                        // Qualifying.  Bracket is unknown
                        m_competiton_inactive_display.SetActive(false);
                        m_competition_next_countdown_display.SetActive(false);
                        m_competiton_active_display.SetActive(true);
                       
                        // Track, round and ranking are refreshed together so the active panel
                        // never shows one tournament's track next to another's rank.
                        set_competition_event_display(display_info.eventId);
                        // In qualifying, an empty countdown switches to the in-between panel
                        // instead of showing a blank timer.
                        set_competition_round_countdown_display(true, display_info.minutesRemaining);
                        set_competition_player_ranking(display_info.rsClass, display_info.rank, display_info.bracketSize, display_info.raceTime, display_info.leaderRaceTime, display_info.lastRaceTime);
                        m_competition_nonparticipant_text.text = "Join a race to enter this Tournament.";

                        m_alert_icon.gameObject.SetActive(false);
                        m_competition_rank_title.text = "My Current Rank";
                        break;
                    case TRNEventState.ES_PostRegularSeason:
                    case TRNEventState.ES_WaitingForFinalSeason:
                        // Player is done qualifying. Bracket is unknown
                        m_competiton_inactive_display.SetActive(false);
                        m_competition_next_countdown_display.SetActive(false);
                        m_competiton_active_display.SetActive(true);

                        set_competition_event_display(display_info.eventId);
                        // Passing null always selects the in-between panel, whatever time the info
                        // carries.
                        set_competition_round_countdown_display(true, null);
                        set_competition_player_ranking(display_info.rsClass, display_info.rank, display_info.bracketSize, display_info.raceTime, display_info.leaderRaceTime, display_info.lastRaceTime);
                        m_competition_nonparticipant_text.text = "Not eligible: You have not posted a qualifying time.";
                        
                        // The alert appears from this state onward because a non-participant can
                        // no longer qualify.
                        m_alert_icon.gameObject.SetActive(true);
                        m_competition_rank_title.text = "My Qualifying Rank";
                        break;
                    case TRNEventState.ES_FinalSeason:
                    case TRNEventState.ES_PostFinalSeason:
                        // Event is active.  The player bracket can be shown
                        m_competiton_inactive_display.SetActive(false);
                        m_competition_next_countdown_display.SetActive(false);
                        m_competiton_active_display.SetActive(true);

                        set_competition_event_display(display_info.eventId);
                        // false selects the main round layout: the active panel is always shown,
                        // and the countdown box shows only when there is text.
                        set_competition_round_countdown_display(false, display_info.minutesRemaining);
                        set_competition_player_ranking(display_info.rsClass, display_info.rank, display_info.bracketSize, display_info.raceTime, display_info.leaderRaceTime, display_info.lastRaceTime);
                        m_competition_nonparticipant_text.text = "Not eligible: You have not posted a qualifying time.";

                        m_alert_icon.gameObject.SetActive(true);
                        m_competition_rank_title.text = "My Current Position";
                        break;
                    // Only the panels change here; the series logo stays active from the line
                    // above the switch.
                    case TRNEventState.ES_Invalid:
                        m_competiton_inactive_display.SetActive(true);
                        m_competition_next_countdown_display.SetActive(false);
                        m_competiton_active_display.SetActive(false);
                        break;
                }
            }

            else
            {
                m_competition_series_logo.gameObject.SetActive(false);
                m_competition_waiting_display.SetActive(false);
                m_competiton_inactive_display.SetActive(true);
                m_competition_next_countdown_display.SetActive(false);
                m_competiton_active_display.SetActive(false);
            }
        }

        /// <summary>
        /// Handler for SetSelectedSeriesLogo; the logo's visibility is controlled separately by
        /// set_competition_display.
        /// </summary>
        private void set_selected_series_logo(Sprite logo)
        {
            m_competition_series_logo.sprite = logo;
        }

        /// <summary>
        /// The first element is taken as the selection, so an empty list throws
        /// ArgumentOutOfRangeException. The local variable shadows the field of the same name, so
        /// the field is not changed here and is refreshed only by the next scroll.
        /// </summary>
        private void update_buttons(List<TournamentSelectDataElement> list_of_tournaments)
        {
            // Get the currently selected tournament
            string currently_selected_tournament = list_of_tournaments[0].GetId();

            // The menu gets the animation system so it can animate its own buttons.
            m_tournament_select_menu.Initialize(list_of_tournaments, currently_selected_tournament, m_anim_system);
        }

        private string get_selected_tournament()
        {
            return m_tournament_select_menu.GetCurrentSelectedID();
        }
        /// <summary>
        /// Shared by each scroll pair: scroll_up/scroll_down write both fields, and the *_done
        /// coroutines only read them. Both start equal, so a Done message sent before any scroll
        /// plays nothing.
        /// </summary>
        private string currently_selected_tournament = "";
        private string previous_selected_tournament = "";
    }
}
