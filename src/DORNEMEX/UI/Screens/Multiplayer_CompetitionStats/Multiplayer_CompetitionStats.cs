/*
 * Shows tournament stats for one league: counts for three rank badges, a leaderboard of exactly
 * MAX_USERS user rows and a window of past competitions. Multiplayer_CompetitionStats is the view.
 * It registers named message handlers and changes its widgets only when one of them is called.
 * Multiplayer_CompetitionStatsHandler drives the view. It fetches history and event info from the
 * net game model for the default league, then loops on input in two states. NORMAL scrolls past
 * competitions, cycles the league or moves into USER_SELECT, and USER_SELECT moves through users
 * and opens the chosen user's profile. Both fetches repeat about every 60 seconds while an
 * input-reset 600-second countdown lasts. Network errors that call for a bounce set drop_out,
 * which ends the loop.
 */
using DORNEMEX.GameState;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.MachUI;
using DORNEMEX.Utility;
using DORNEMEX.Utility.Coroutines;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WebAPI.Responses;

namespace DORNEMEX.UI.Screens.Multiplayer_CompetitionStats
{
    /// <summary>
    /// MAX_USERS fixes the leaderboard at exactly this many rows, and rows past the fetched entries
    /// are filled with blanks.
    /// </summary>
    public class CompetitonStatsConstants
    {
        // NOTE: Because footer won't update properly from within the controller for bottom or top-most list elements.
        public const int MAX_USERS = 10;
    }

    /// <summary>
    /// row is the list slot and position is the place the row displays. The two differ only for the
    /// inserted local-player entry, whose position is the player's actual rank.
    /// </summary>
    public class LeaderboardEntryInfo
    {
        public WebAPI.Responses.LeaderboardEntry entryInfo;
        public int row;
        public int position;
        public LeaderboardEntryInfo(int this_row, int pos, WebAPI.Responses.LeaderboardEntry entry_info)
        {
            row = this_row;
            position = pos;
            entryInfo = entry_info;
        }
    }

    /// <summary>
    /// This class holds the serialized UI references and acts only on the messages registered in
    /// mach_init, so the handler decides every change.
    /// </summary>
    public class Multiplayer_CompetitionStats : AMachScreen
    {
        [SerializeField]
        private TextMeshProUGUI m_a_rank_count;

        [SerializeField]
        private TextMeshProUGUI m_b_rank_count;

        [SerializeField]
        private TextMeshProUGUI m_c_rank_count;

        [SerializeField]
        private GameObject m_no_competition_display;

        [SerializeField]
        private TextMeshProUGUI m_no_competition_text;

        [SerializeField]
        private Image m_leaderboard_title_image;

        [SerializeField]
        private GameObject m_leaderboard_loading;
        
        [SerializeField]
        private MachGlobalLeaderboardVerticalMenuController m_leaderboard_controller;

        [SerializeField]
        private PreviousCompetitionVerticalMenuController m_past_competition_controller;

        [SerializeField]
        private GameObject m_past_competition_darkener;

        [SerializeField]
        private ButtonPrompt m_accept_button;

        [SerializeField]
        private ButtonPrompt m_switch_states_button;

        [SerializeField]
        private Image[] m_series_images;

        [SerializeField]
        private Animator m_anim;
        private const string ANIM_TRANSITION_ON = "TransitionOn";
        private const string ANIM_TRANSITION_OFF = "TransitionOff";
        private const bool IS_SKIPPABLE = false;
        private const bool IS_LOOPING = false;

        /// <summary>
        /// SelectUp and SelectDown drive the user leaderboard, while ScrollUp and ScrollDown shift
        /// the past-competition window. The handler sends one pair or the other depending on its
        /// state.
        /// </summary>
        protected override void mach_init()
        {
            m_msg_handler_registry.RegisterImmediateAction("SelectDown", select_down_users);
            m_msg_handler_registry.RegisterImmediateAction("SelectUp", select_up_users);
            m_msg_handler_registry.RegisterImmediateAction("ScrollDown", select_down_competitions);
            m_msg_handler_registry.RegisterImmediateAction("ScrollUp", select_up_competitions);
            m_msg_handler_registry.RegisterImmediateAction<TournamentClass>("SetLeaderboardImage", set_leaderboard_title);
            m_msg_handler_registry.RegisterImmediateAction<bool>("ShowSelectUserButton", show_select_user_button);
            m_msg_handler_registry.RegisterImmediateAction<bool>("EnableSelectUserButton", enable_select_user_button);
            m_msg_handler_registry.RegisterImmediateAction<List<int>>("SetRankCounts", set_rank_counts);
            m_msg_handler_registry.RegisterImmediateAction<Sprite>("UpdateSeriesIcon", set_series_logos);
            m_msg_handler_registry.RegisterImmediateAction<bool>("ActivateUserBoard", switch_to_user_controller);
            m_msg_handler_registry.RegisterImmediateAction<List<LeaderboardEntryInfo>>("UpdateLeaderboard", update_leaderboards);
            m_msg_handler_registry.RegisterImmediateAction<bool>("DisplayLeaderboard", show_leaderboard);
            m_msg_handler_registry.RegisterImmediateAction<bool>("DisplayLeaderboardLoading", show_leaderboard_loading);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetWaitingDisplayText", set_waiting_display_text);
            m_msg_handler_registry.RegisterImmediateAction<List<TRNPastEvent>>("InitializePastCompetitions", initialize_past_competitions);
            m_msg_handler_registry.RegisterRequest<string>("GetSelectedUser", get_selected_user);
        }

        /// <summary>
        /// The base transition finishes first, and then the TransitionOn animation plays once,
        /// cannot be skipped, and is waited on.
        /// </summary>
        protected override IEnumerator mach_transition_on()
        {
            yield return base.mach_transition_on();
            DORNEMEXAnimator anim = new DORNEMEXAnimator(m_anim, ANIM_TRANSITION_ON, IS_LOOPING);
            yield return m_anim_system.PlayTransition(anim, IS_SKIPPABLE);
        }

        protected override IEnumerator mach_transition_off()
        {
            yield return base.mach_transition_off();
            DORNEMEXAnimator anim = new DORNEMEXAnimator(m_anim, ANIM_TRANSITION_OFF, IS_LOOPING);
            yield return m_anim_system.PlayTransition(anim, IS_SKIPPABLE);
        }

        private void set_series_logos(Sprite series_sprite)
        {
            for (int i = 0; i < m_series_images.Length; i++)
            {
                m_series_images[i].sprite = series_sprite;
            }
        }

        /// <summary>
        /// rank_list needs at least three counts. Indexes 0, 1 and 2 go to the A, B and C labels,
        /// so {3, 0, 12} shows x3, x0 and x12.
        /// </summary>
        private void set_rank_counts(List<int> rank_list)
        {
            m_a_rank_count.text = "x" + rank_list[0].ToString();
            m_b_rank_count.text = "x" + rank_list[1].ToString();
            m_c_rank_count.text = "x" + rank_list[2].ToString();
        }

        /// <summary>
        /// Only one of the two list controllers is enabled at a time. While the user board has
        /// focus, the accept prompt is shown and the darkener covers the past-competition list.
        /// </summary>
        private void switch_to_user_controller(bool activate_users)
        {
            m_leaderboard_controller.SetEnabled(activate_users);
            m_accept_button.gameObject.SetActive(activate_users);
            m_past_competition_controller.SetEnabled(!activate_users);
            m_past_competition_darkener.SetActive(activate_users);
        }

        private void show_select_user_button(bool show)
        {
            m_switch_states_button.gameObject.SetActive(show);
        }

        /// <summary>
        /// A disabled button stays visible but is drawn in grayscale.
        /// </summary>
        private void enable_select_user_button(bool is_enabled)
        {
            m_switch_states_button.SetGrayscale(!is_enabled);
        }

        private void select_up_users()
        {
            m_leaderboard_controller.SelectUp();
        }

        private void select_down_users()
        {
            m_leaderboard_controller.SelectDown();
        }

        private void set_leaderboard_title(TournamentClass rs_class)
        {
            m_leaderboard_title_image.sprite = MultiplayerUtil.RetrieveMultiplayerCompetitionClassLogo(rs_class);
            // When no logo is found for the class, the title image is hidden instead of showing an
            // empty sprite.
            m_leaderboard_title_image.gameObject.SetActive(m_leaderboard_title_image.sprite != null);
        }

        /// <summary>
        /// Row ids are two-digit strings, so slot 7 becomes "07" and the ten rows use "00" to "09".
        /// initialize_leaderboards and update_leaderboards must use this same format to address the
        /// same rows.
        /// </summary>
        private string convert_int_to_data_id(int i)
        {
            return i.ToString("00");
        }

        /// <summary>
        /// The list is built once by initialize_leaderboards and then updated in place. After that
        /// first build it holds MAX_USERS rows.
        /// </summary>
        private List<MachMultiplayerGlobalLeaderboardRowDataElement> m_data_list = new List<MachMultiplayerGlobalLeaderboardRowDataElement>();

        /// <summary>
        /// The row id comes from the slot, and the displayed place comes from pos. The platform
        /// user id is stored as the payload that GetSelectedUser returns.
        /// </summary>
        private MachMultiplayerGlobalLeaderboardRowDataElement make_lap_leaderboard_data_element(WebAPI.Responses.LeaderboardEntry entry, int row, int pos)
        {
            MachMultiplayerGlobalLeaderboardRowDataElement ret= new MachMultiplayerGlobalLeaderboardRowDataElement(pos,
                                                                                                         entry.display_name,
                                                                                                         entry.is_verified_user,
                                                                                                         VSUtil.FormatRaceTime(entry.val),
                                                                                                         convert_int_to_data_id(row));
            ret.SetPayload<string>(entry.platform_user_id);
            return ret;
        }

        /// <summary>
        /// A blank row carries an empty payload, so choosing it in USER_SELECT fails the handler's
        /// IsNullOrEmpty check and opens no profile.
        /// </summary>
        private MachMultiplayerGlobalLeaderboardRowDataElement make_leaderboard_data_element(int row)
        {
            MachMultiplayerGlobalLeaderboardRowDataElement ret = new MachMultiplayerGlobalLeaderboardRowDataElement(row, convert_int_to_data_id(row));
            ret.SetPayload<string>(string.Empty);
            return ret;
        }

        /// <summary>
        /// Adds one row for each entry up to MAX_USERS, then pads with blank rows so there are
        /// always exactly ten. For example, three entries give real rows "00" to "02" and blank
        /// rows "03" to "09". Row 0 is made selectable so the controller always has an initial
        /// selection.
        /// </summary>
        private void initialize_leaderboards(List<LeaderboardEntryInfo> entry_info_list)
        {
            if(m_data_list == null)
            {
                m_data_list = new List<MachMultiplayerGlobalLeaderboardRowDataElement>();
            }

            int i= 0;
            // A null list skips straight to the padding loop, which leaves all ten rows blank.
            while(entry_info_list != null && i < CompetitonStatsConstants.MAX_USERS)
            {
                if(i < entry_info_list.Count)
                {
                    m_data_list.Add(make_lap_leaderboard_data_element(entry_info_list[i].entryInfo, i, entry_info_list[i].position));
                    ++i;
                }
                else
                {
                    break;
                }
            }
            while(i < CompetitonStatsConstants.MAX_USERS)
            {
                m_data_list.Add(make_leaderboard_data_element(i));
                ++i;
            }

            if (m_data_list[0].IsSelectable() == false)
            {
                m_data_list[0].SetSelectable(true);
            }
            m_leaderboard_controller.Initialize(m_data_list, m_data_list[0].GetId(), m_anim_system);
        }

        private void update_leaderboards(List<LeaderboardEntryInfo> entry_info_list)
        {
            if(m_data_list.Count < 1)
            {
                // NOTE: We should have initialized prior to this point, but if we haven't, we're going to do it now.
                initialize_leaderboards(entry_info_list);
            }

            // The first rows are overwritten in place with fetched entries, marked selectable,
            // given the entry's user id as payload and pushed to the controller under their slot
            // id.
            int i = 0;
            while(entry_info_list != null && i < entry_info_list.Count && i < CompetitonStatsConstants.MAX_USERS)
            {
                m_data_list[i].UpdateData(entry_info_list[i].position,
                                             entry_info_list[i].entryInfo.display_name,
                                             entry_info_list[i].entryInfo.is_verified_user,
                                             VSUtil.FormatRaceTime(entry_info_list[i].entryInfo.val));
                m_data_list[i].SetSelectable(true);
                m_data_list[i].SetPayload<string>(entry_info_list[i].entryInfo.platform_user_id);
                m_leaderboard_controller.UpdateDataElement(convert_int_to_data_id(i), m_data_list[i]);
                ++i;
            }

            // The remaining slots are reset to blank rows that show only their index and cannot be
            // selected, except row 0.
            while(i < CompetitonStatsConstants.MAX_USERS)
            {
                m_data_list[i].UpdateData(i);
                m_data_list[i].SetSelectable(false);
                if(i == 0)
                {
                    // NOTE: To make sure there's always something selectable no matter what.
                    m_data_list[i].SetSelectable(true);
                }
                m_leaderboard_controller.UpdateDataElement(convert_int_to_data_id(i), m_data_list[i]);
                ++i;
            }
            // This runs once, after every row's selectable flag has its final value.
            m_leaderboard_controller.UpdateControllerSelectableEdges();
        }

        private string get_selected_user()
        {
            return m_leaderboard_controller.GetSelectedPayload<string>();
        }

        private void show_leaderboard(bool show)
        {
            // The leaderboard and the no-competition panel are shown one at a time: switching one
            // on switches the other off.
            m_no_competition_display.SetActive(!show);
            m_leaderboard_controller.gameObject.SetActive(show);
        }

        /// <summary>
        /// Loading shares the no-competition panel, so passing false here also hides that panel and
        /// not only the spinner.
        /// </summary>
        private void show_leaderboard_loading(bool show)
        {
            m_no_competition_display.SetActive(show);
            m_leaderboard_loading.SetActive(show);
        }

        private void set_waiting_display_text(string text)
        {
            m_no_competition_text.text = text;
        }

        private void select_up_competitions()
        {
            m_past_competition_controller.ShiftWindowUp();
        }

        private void select_down_competitions()
        {
            m_past_competition_controller.ShiftWindowDown();
        }

        private PrevCompetitionDataElement make_blank_competition_data_element(int index)
        {
            return new PrevCompetitionDataElement(index);
        }

        /// <summary>
        /// Returns null when no league knows the event id, and the caller drops such events. Rank
        /// is shown plus one, so a stored 0 shows as 1, and bogus events show "N/A" instead of a
        /// time.
        /// </summary>
        private PrevCompetitionDataElement make_competition_data_element(TRNPastEvent past_event)
        {
            IEventInfo info = DORNEMEX.Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetEventInfoFromAnyLeagueByEventId(past_event.GetEventId());
            if(info == null)
            {
                return null;
            }
            string date = past_event.StartDate + " - " + past_event.EndDate;
            string race_time = past_event.IsBogus() ? "N/A" : VSUtil.FormatRaceTime(past_event.RaceTime);
            PrevCompetitionDataElement new_data = new PrevCompetitionDataElement(info.track.trackName, date, MultiplayerUtil.RetrieveMultiplayerCompetitionClassLogo(past_event.RSClass),
                                                     (int)past_event.Rank + 1, race_time);
            new_data.SetPayload<TRNPastEvent>(past_event);
            return new_data;
        }

        /// <summary>
        /// Keeps the events that resolve and pads with blanks up to the visible size. For example,
        /// two valid events and a visible size of 5 give two real rows and blanks with indexes 2, 3
        /// and 4. past_list must not be null, and the result must have at least one element because
        /// data_list[0] is read.
        /// </summary>
        private void initialize_past_competitions(List<TRNPastEvent> past_list)
        {
            List<PrevCompetitionDataElement> data_list = new List<PrevCompetitionDataElement>();
            int data_count = 0;
            for(int i = 0; i < past_list.Count; ++i)
            {
                PrevCompetitionDataElement data = make_competition_data_element(past_list[i]);
                if(data != null)
                {
                    data_list.Add(data);
                    ++data_count;
                }
            }

            while(data_count < m_past_competition_controller.GetVisibleListSize())
            {
                data_list.Add(make_blank_competition_data_element(data_count));
                ++data_count;
            }

            m_past_competition_controller.Initialize(data_list, data_list[0].GetId(), m_anim_system);
        }
    }

    public class Multiplayer_CompetitionStatsReturn : HandlerReturn
    {
        /// <summary>
        /// catch_bounce_error sets this when an error should send the user back to the main menu.
        /// </summary>
        public bool drop_out = false;

        public Multiplayer_CompetitionStatsReturn(HandlerAction action_to_exit) : base(action_to_exit)
        {

        }
    }

    /// <summary>
    /// This handler runs the screen's logic, sending messages to the view and polling input inside
    /// mach_update.
    /// </summary>
    public class Multiplayer_CompetitionStatsHandler : AMachScreenHandler<Multiplayer_CompetitionStatsReturn>
    {
        /// <summary>
        /// This instance is shared with catch_bounce_error and starts as HA_ERROR, so an error
        /// drop-out exits with an error action.
        /// </summary>
        private Multiplayer_CompetitionStatsReturn m_return_value = new Multiplayer_CompetitionStatsReturn(HandlerAction.HA_ERROR);

        private ScreenState m_current_state;
        /// <summary>
        /// The league stays Invalid until mach_transition_on loads the default league id.
        /// </summary>
        private LeagueId m_league_type = LeagueId.Invalid;
        /// <summary>
        /// This flag gates the ALT1 switch into USER_SELECT and the grayscale state of the
        /// select-user button. Each leaderboard fetch sets it again.
        /// </summary>
        private bool m_users_found = false;
        /// <summary>
        /// Setting this ends the mach_update loop after the current pass.
        /// </summary>
        private bool m_should_exit = false;

        public Multiplayer_CompetitionStatsHandler() : base(typeof(Multiplayer_CompetitionStats).ToString(), HandlerAction.HA_PRESENT)
        {

        }

        protected override IEnumerator mach_transition_on()
        {
            m_league_type = DORNEMEX.Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetDefaultLeagueId();
            update_series_logos();
            // NOTE: We're doing a display up front so the controllers will be inaccessible if there's no data.
            yield return update_past_competitions();
            yield return update_leaderboard();
            // Once data is in, the select-user button is greyed if nobody was found, and focus
            // starts on the past-competition list.
            m_screen.DoImmediateAction<bool>("EnableSelectUserButton", m_users_found);
            m_screen.DoImmediateAction<bool>("ActivateUserBoard", false);
            yield return base.mach_transition_on();
        }

        protected override IEnumerator mach_update()
        {
            // stats_update_counter collects frame time until a refresh is due at 60 seconds.
            float stats_update_counter = 0.0f;
            // NOTE: Update lock countdown is reset whenever any user input occurs.
            float overall_update_lock_countdown_counter = 600.0f;
            while(m_should_exit == false)
            {
                bool did_yield = false;

                // NOTE: State Machine
                switch (m_current_state)
                {
                    case ScreenState.NORMAL:
                        // Cancel in NORMAL sets a HA_BACK return and ends the loop, and the
                        // refresh check below still runs once on this pass.
                        if(m_input_state.CANCEL_BTN)
                        {
                            // NOTE: Close out
                            SetReturnValue(new Multiplayer_CompetitionStatsReturn(HandlerAction.HA_BACK));
                            m_should_exit = true;
                        }
                        else if(m_users_found == true && m_input_state.ALT1_BTN)
                        {
                            play_sound(HandlerAction.HA_OPTION);
                            m_screen.DoImmediateAction<bool>("ActivateUserBoard", true);
                            m_screen.DoImmediateAction<bool>("ShowSelectUserButton", false);
                            m_current_state = ScreenState.USER_SELECT;
                            overall_update_lock_countdown_counter = 600.0f;
                        }
                        else if(m_input_state.ALT2_BTN)
                        {
                            // NOTE: Change series
                            play_sound(HandlerAction.HA_OPTION)
;                            m_league_type = LeagueManager.NextValidLeague(m_league_type);
                            update_series_logos();
                            yield return update_past_competitions();
                            yield return update_leaderboard();
                            overall_update_lock_countdown_counter = 600.0f;
                        }
                        else if(m_input_state.UP)
                        {
                            m_screen.DoImmediateAction("ScrollUp");
                            overall_update_lock_countdown_counter = 600.0f;
                        }
                        else if(m_input_state.DOWN)
                        {
                            m_screen.DoImmediateAction("ScrollDown");
                            overall_update_lock_countdown_counter = 600.0f;
                        }
                        break;
                    case ScreenState.USER_SELECT:
                        if(m_input_state.ACCEPT_BTN)
                        {
                            play_sound(HandlerAction.HA_ACCEPT);
                            // Blank rows and the inserted player row may carry no user id, and for
                            // those no profile is opened.
                            string user = m_screen.GetValue<string>("GetSelectedUser");
                            if(string.IsNullOrEmpty(user) == false)
                            {
                                yield return update_yield(view_user_info(user), ref did_yield);
                            }
                            overall_update_lock_countdown_counter = 600.0f;
                        }
                        else if(m_input_state.CANCEL_BTN)
                        {
                            // NOTE: Return to normal state
                            play_sound(HandlerAction.HA_BACK);
                            m_screen.DoImmediateAction<bool>("ActivateUserBoard", false);
                            m_screen.DoImmediateAction<bool>("ShowSelectUserButton", true);
                            m_current_state = ScreenState.NORMAL;
                            overall_update_lock_countdown_counter = 600.0f;
                        }
                        else if(m_input_state.UP)
                        {
                            m_screen.DoImmediateAction("SelectUp");
                            overall_update_lock_countdown_counter = 600.0f;
                        }
                        else if(m_input_state.DOWN)
                        {
                            m_screen.DoImmediateAction("SelectDown");
                            overall_update_lock_countdown_counter = 600.0f;
                        }
                        break;
                    default:
                        break;
                }

                // Refreshes happen only while the countdown is non-negative. Input resets it to
                // 600, so after 600 seconds without input the refreshes stop after about ten of
                // them.
                if(overall_update_lock_countdown_counter >= 0.0f)
                {
                    if (stats_update_counter >= 60.0f)
                    {
                        update_series_logos();
                        yield return update_yield(update_past_competitions(), ref did_yield);
                        yield return update_yield(update_leaderboard(), ref did_yield);
                        stats_update_counter = 0.0f;
                    }
                    else
                    {
                        stats_update_counter += Time.deltaTime;
                    }
                    overall_update_lock_countdown_counter -= Time.deltaTime;
                }
                
                // A frame is waited here only when no update_yield call this pass has set
                // did_yield.
                if(!did_yield)
                {
                    yield return null;
                }
            }
        }

        private void update_rank_badges(TRNEventInfoResponse r)
        {
            // The list from GetRankCounts needs at least three entries, because set_rank_counts
            // reads indexes 0 to 2.
            m_screen.DoImmediateAction<List<int>>("SetRankCounts", MultiplayerUtil.GetRankCounts(r));
        }

        private void update_series_logos()
        {
            Sprite series_sprite = DORNEMEX.Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(m_league_type).logo;
            m_screen.DoImmediateAction<Sprite>("UpdateSeriesIcon", series_sprite);
        }

        /// <summary>
        /// Returns without doing anything when there is no net game model. An error on the model is
        /// reported and the fetch is skipped. Otherwise the event info for the current league's
        /// tournament is fetched, and its first MAX_USERS entries become rows with row and position
        /// both equal to their index.
        /// </summary>
        private IEnumerator update_leaderboard()
        {
            INetGameModel ngm = GSProxy.gameState.GetNetGameModel();
            if (ngm == null)
            {
                yield break;
            }

            if (ngm.HasError())
            {
                yield return handle_mp_errors(ngm);
                yield break;
            }

            string event_id = ngm.GetTournamentIdForLeague(m_league_type);
            ProductiveCoroutine<TRNEventInfoResponse> get_leaderboard = new ProductiveCoroutine<TRNEventInfoResponse>(ngm.GetTournamentEventInfo(event_id));
            yield return get_leaderboard;

            if(get_leaderboard.HasValue())
            {
                TRNEventInfoResponse r = get_leaderboard.Value();
                update_rank_badges(r);
                List<LeaderboardEntryInfo> leaderboard_data = new List<LeaderboardEntryInfo>();
                for (int i = 0; r.Leaderboard != null && i < r.Leaderboard.Length && i < CompetitonStatsConstants.MAX_USERS; ++i)
                {
                    leaderboard_data.Add(new LeaderboardEntryInfo(i, i, r.Leaderboard[i]));
                }
                m_users_found = leaderboard_data.Count > 0;
                // Loading is cleared before DisplayLeaderboard is sent, because clearing it hides
                // the shared no-competition panel. DisplayLeaderboard(false) then shows that panel
                // again for inactive events.
                m_screen.DoImmediateAction<bool>("DisplayLeaderboardLoading", false);

                switch (r.EventInfo.State)
                {
                    case TRNEventState.ES_Init:
                    case TRNEventState.ES_Complete:
                    case TRNEventState.ES_Invalid:
                        m_screen.DoImmediateAction<bool>("DisplayLeaderboard", false);
                        m_screen.DoImmediateAction<string>("SetWaitingDisplayText", "No Competition\nCurrently Active");
                        break;
                    case TRNEventState.ES_RegularSeason:
                    case TRNEventState.ES_PostRegularSeason:
                    case TRNEventState.ES_WaitingForFinalSeason:
                        m_screen.DoImmediateAction<bool>("DisplayLeaderboard", true);
                        m_screen.DoImmediateAction<TournamentClass>("SetLeaderboardImage", r.LeaderboardClass);

                        // When the player ranks outside the top rows, the last row is replaced by
                        // an entry with the player's rank and display name. For example, with ten
                        // entries and rank 57, slot 9 shows 57 with the player's race time, or -1
                        // when the rank is bogus. RemoveAt needs at least one fetched entry.
                        if(r.RegularSeasonRank != null && r.RegularSeasonRank.Rank >= CompetitonStatsConstants.MAX_USERS)
                        {
                            // NOTE: Overwrite the very last entry & put the player there as a saftey feature.
                            leaderboard_data.RemoveAt(leaderboard_data.Count - 1);
                            int position = leaderboard_data.Count;
                            leaderboard_data.Add(new LeaderboardEntryInfo(
                                                    position,
                                                    r.RegularSeasonRank.Rank,
                                                    new WebAPI.Responses.LeaderboardEntry()));
                            leaderboard_data[position].entryInfo.val = r.RegularSeasonRank.IsBogus() ? -1 : r.RegularSeasonRank.RaceTime;
                            leaderboard_data[position].entryInfo.display_name = PlatformProxy.platformUserFeatures.GetUserInfo().name;
                        }
                        m_screen.DoImmediateAction<List<LeaderboardEntryInfo>>("UpdateLeaderboard", leaderboard_data);
                        break;
                    case TRNEventState.ES_FinalSeason:
                    case TRNEventState.ES_PostFinalSeason:
                        m_screen.DoImmediateAction<bool>("DisplayLeaderboard", true);
                        m_screen.DoImmediateAction<TournamentClass>("SetLeaderboardImage", r.LeaderboardClass);

                        // This is the same insertion as the regular season branch, but it uses the
                        // final-season rank.
                        if (r.FinalRank != null && r.FinalRank.Rank >= CompetitonStatsConstants.MAX_USERS)
                        {
                            // NOTE: Overwrite the very last entry & put the player there as a saftey feature.
                            leaderboard_data.RemoveAt(leaderboard_data.Count - 1);
                            int position = leaderboard_data.Count;
                            leaderboard_data.Add(new LeaderboardEntryInfo(
                                                    position,
                                                    r.FinalRank.Rank,
                                                    new WebAPI.Responses.LeaderboardEntry()));
                            leaderboard_data[position].entryInfo.val = r.FinalRank.IsBogus() ? -1 : r.FinalRank.RaceTime;
                            leaderboard_data[position].entryInfo.display_name = PlatformProxy.platformUserFeatures.GetUserInfo().name;
                        }
                        m_screen.DoImmediateAction<List<LeaderboardEntryInfo>>("UpdateLeaderboard", leaderboard_data);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // When the fetch fails, the panel is shown with the spinner and no text, and the
                // user board is locked out.
                m_screen.DoImmediateAction<bool>("DisplayLeaderboard", false);
                m_screen.DoImmediateAction<bool>("DisplayLeaderboardLoading", true);
                m_screen.DoImmediateAction<string>("SetWaitingDisplayText", "");
                m_users_found = false;
            }
            m_screen.DoImmediateAction<bool>("EnableSelectUserButton", m_users_found);
            // If users disappear while the user board is active, the state falls back to NORMAL so
            // input goes back to the past-competition list.
            if(m_users_found == false && m_current_state == ScreenState.USER_SELECT)
            {
                m_current_state = ScreenState.NORMAL;
            }
        }

        /// <summary>
        /// The view always gets a list, empty when the history has no events or the fetch fails, so
        /// the past-competition window is still padded with blank rows.
        /// </summary>
        private IEnumerator update_past_competitions()
        {
            INetGameModel ngm = GSProxy.gameState.GetNetGameModel();
            if (ngm == null)
            {
                yield break;
            }

            if (ngm.HasError())
            {
                yield return handle_mp_errors(ngm);
                yield break;
            }

            string event_id = ngm.GetTournamentIdForLeague(m_league_type);
            ProductiveCoroutine < TRNHistory > get_past_competitions = new ProductiveCoroutine<TRNHistory>(ngm.GetTournamentHistory(event_id));
            yield return get_past_competitions;

            if(get_past_competitions.HasValue())
            {
                TRNHistory h = get_past_competitions.Value();
                List<TRNPastEvent> past_list = new List<TRNPastEvent>();
                if(h.PastEvents != null && h.PastEvents.Length > 0)
                {
                    past_list = new List<TRNPastEvent>(h.PastEvents);
                }
                // A non-empty history is copied into a new list before it is sent, and an empty or
                // null one is sent as the empty list.
                m_screen.DoImmediateAction<List<TRNPastEvent>>("InitializePastCompetitions", past_list);
            }
            else
            {
                m_screen.DoImmediateAction<List<TRNPastEvent>>("InitializePastCompetitions", new List<TRNPastEvent>());
            }
        }

        private IEnumerator view_user_info(string user)
        {
            // The platform's player tools open the profile for this platform user id, and the
            // coroutine ends at once.
            PlatformProxy.platformUserFeatures.GetPlayerTools().ViewPlayerInfo(user);
            yield break;
        }

        private IEnumerator handle_mp_errors(INetGameModel ngm)
        {
            // catch_bounce_error is the callback for reported errors. If it set drop_out, the loop
            // ends with the shared return value.
            yield return MultiplayerErrorHelper.ReportErrors(ngm, catch_bounce_error);
            if(m_return_value.drop_out)
            {
                SetReturnValue(m_return_value);
                m_should_exit = true;
            }
        }

        // NOTE: Because we're outside of the 'normal' coroutine we can't actually use the coroutine to drop out.
        private void catch_bounce_error(INetError e)
        {
            // Only errors that ask for a bounce to the main menu set drop_out, and nothing in this
            // class clears it again.
            if(e.UserShouldGetBouncedToMainMenu())
            {
                m_return_value.drop_out = true;
            }
        }

        public override Multiplayer_CompetitionStatsReturn GetExitValue()
        {
            // This always returns a fresh HA_EXIT value, whatever SetReturnValue last stored.
            return new Multiplayer_CompetitionStatsReturn(HandlerAction.HA_EXIT);
        }
    }
}
