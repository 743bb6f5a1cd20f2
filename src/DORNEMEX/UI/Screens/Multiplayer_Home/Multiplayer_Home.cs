/*
 * Drives the multiplayer home screen: live racer, lobby and race counts; a seven-row global
 * leaderboard; a list of unlocked series with the player's selected driver for each; button
 * prompts; and an esports banner. Nearly everything is driven by named messages registered in
 * mach_init. Most handlers run immediately, while the pop-out bar and interact handlers run as
 * coroutines, and two requests return the current leaderboard and series selections. Leaderboard
 * rows live in m_data_list, are built on first use and are then rewritten in place, so the
 * controller keeps the same seven row ids for the life of the screen.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using WebAPI.Responses;

using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.ElementControllers;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.Types;

using DORNEMEX.GameState;

namespace DORNEMEX.UI.Screens.Multiplayer_Home
{
    /// <summary>
    /// Screen component whose behaviour is reached through message names registered in mach_init
    /// rather than through public methods.
    /// </summary>
    public class Multiplayer_Home
        : AMachScreen
    {
        [SerializeField] GameObject            m_resume_text         = null;
        [SerializeField] TextMeshProUGUI       m_active_racers       = null;
        [SerializeField] TextMeshProUGUI       m_active_lobbies_total= null;
        [SerializeField] TextMeshProUGUI       m_total_races_daily   = null;
        [SerializeField] TextMeshProUGUI       m_total_races         = null;

        // VEHICLE SELECTION
        [SerializeField] MultiplayerVehicleRowVerticalMenuController m_series_controller = null;
        /// <summary>
        /// Template row cloned once per unlocked league in initialize_vehicle_display; the clones
        /// are handed to the series controller before it is initialized with data.
        /// </summary>
        [SerializeField] GameObject m_button_to_dupe = null;

        // SERIES SELECTION
        [SerializeField] MachGlobalLeaderboardVerticalMenuController m_leaderboard_controller = null;
        [SerializeField] TextMeshProUGUI m_personal_best_display = null;

        // DISPLAY PATTERN
        [SerializeField] GameObject[] m_non_leaderboard_faders = null;
        /// <summary>
        /// Both fader arrays are set active with the flag exactly as received, so passing true
        /// shows the objects and false hides them.
        /// </summary>
        [SerializeField] GameObject[] m_non_series_faders = null;

        // BUTTONS
        [SerializeField] ButtonPromptPopOutBar m_button_prompt_pop_out_bar = null;
        [SerializeField] ButtonPrompt m_back_button = null;
        [SerializeField] ButtonPrompt m_accept_button = null; // accepts vehicle selection
        [SerializeField] ButtonPrompt m_series_accept_button = null;// series selection
        [SerializeField] ButtonPrompt m_alt1_button = null;
        [SerializeField] ButtonPrompt m_alt2_button = null;
        [SerializeField] ButtonPrompt m_popout_button = null;


        // esports race banner
        [SerializeField] TextMeshProUGUI m_esports_banner_tag_text = null;
        [SerializeField] Animator        m_esports_banner_anim = null;

        [SerializeField] Animator m_anim = null;
        const string ANIM_TRANSITION_ON  = "TransitionOn";
        const string ANIM_TRANSITION_OFF = "TransitionOff";

        /// <summary>
        /// Both flags are passed to the screen's own on and off transitions, so those animations
        /// cannot be skipped and play once.
        /// </summary>
        const bool IS_SKIPPABLE = false;
        const bool IS_LOOPING = false;

        // Scroll Controller
        void select_user_scroll_down()
        {
            m_leaderboard_controller.SelectDown();
        }

        void select_user_scroll_up()
        {
            m_leaderboard_controller.SelectUp();
        }

        void league_list_scroll_down()
        {
            m_series_controller.SelectDown();
        }

        void league_list_scroll_up()
        {
            m_series_controller.SelectUp();
        }

        void update_racers(int count)
        {
            // "N0" adds group separators and drops decimals using the current culture, e.g. 12345
            // becomes "12,345" under an English culture; the three counters below use the same
            // format.
            m_active_racers.text = count.ToString("N0");
        }
        void update_total_lobbies(int count)
        {
            m_active_lobbies_total.text = count.ToString("N0");
        }
        void update_daily_races(int count)
        {
            m_total_races_daily.text = count.ToString("N0");
        }
        void update_total_races(int count)
        {
            m_total_races.text = count.ToString("N0");
        }

        void set_accept_text(string title)
        {
            m_accept_button.SetButtonPromptText(title);
        }

        void set_back_text(string title)
        {
            m_back_button.SetButtonPromptText(title);
        }

        void show_alt1_button(bool show)
        {
            this.m_alt1_button.gameObject.SetActive(show);
        }

        void show_driver_accept_button(bool show)
        {
            this.m_accept_button.gameObject.SetActive(show);
        }

        void set_alt1_button_text(string title)
        {
            m_alt1_button.SetButtonPromptText(title);
        }

        void show_alt2_button(bool show)
        {
            this.m_alt2_button.gameObject.SetActive(show);
        }

        void show_series_accept_button(bool show)
        {
            this.m_series_accept_button.gameObject.SetActive(show);
        }

        void set_alt2_button_text(string title)
        {
            m_alt2_button.SetButtonPromptText(title);
        }

        void set_popout_text(string title)
        {
            m_popout_button.SetButtonPromptText(title);
        }

        string get_user()
        {
            // Returns the payload of the highlighted leaderboard row, which is the entry's
            // platform user id, or an empty string for blank rows.
            return this.m_leaderboard_controller.GetSelectedPayload<string>();
        }

        LeagueId get_league_id()
        {
            // Returns the LeagueId stored as the payload of the highlighted series row by
            // make_vehicle_row_data.
            return this.m_series_controller.GetSelectedPayload<LeagueId>();
        }

        void display_resume_text(bool display)
        {
            m_resume_text.SetActive(display);
        }

        void activate_leaderboard_display(bool activate)
        {
            foreach (GameObject obj in this.m_non_leaderboard_faders)
            {
                obj.SetActive(activate);
            }
        }

        void activate_series_display(bool activate)
        {
            foreach (GameObject obj in this.m_non_series_faders)
            {
                obj.SetActive(activate);
            }
        }

        void enable_leaderboard_controller(bool enable)
        {
            this.m_leaderboard_controller.SetEnabled(enable);
        }

        void enable_series_controller(bool enable)
        {
            this.m_series_controller.SetEnabled(enable);
        }

        IEnumerator on_interact()
        {
            // this will invoke then motions from later elements
            // that have on-interact invokes
            yield return this.m_button_prompt_pop_out_bar.OnInteract();
        }

        IEnumerator show_button_pop_out_bar(bool show)
        {
            if (show)
            {
                yield return this.m_button_prompt_pop_out_bar.Anim_ShowButtonPromptBar();
            }
            else
            {
                yield return this.m_button_prompt_pop_out_bar.Anim_HideButtonPromptBar();
            }
        }

        void update_esports_banner_count(int tournament_count)
        {
            // Plain concatenation, e.g. 3 gives "3 Active Tournaments", with no singular form for
            // a count of 1.
            this.m_esports_banner_tag_text.text = tournament_count + " Active Tournaments";
        }

        void show_esports_banner(bool show)
        {
            if (show)
            {
                // The banner uses PlayDecoration, not PlayTransition, and neither branch is
                // yielded, so the message returns without waiting for the banner animation.
                var tinyball_anim_esports = new DORNEMEXAnimator(m_esports_banner_anim, "VisualTransitionOn", false);
                m_anim_system.PlayDecoration(tinyball_anim_esports);
            }
            else
            {
                var tinyball_anim_esports = new DORNEMEXAnimator(m_esports_banner_anim, "VisualTransitionOff", false);
                m_anim_system.PlayDecoration(tinyball_anim_esports);
            }
        }

        // leaderboards
        MachMultiplayerGlobalLeaderboardRowDataElement make_lap_leaderboard_data_element(LeaderboardEntry entry, int pos)
        {
            // Lap values are formatted by VSUtil.FormatLapTime; the row id is the zero-padded
            // position, e.g. pos 3 gives "03", which later updates use to find the same row.
            var element = new MachMultiplayerGlobalLeaderboardRowDataElement(pos, entry.display_name, entry.is_verified_user, VSUtil.FormatLapTime(entry.val), convert_int_to_data_id(pos));
            element.SetPayload<string>(entry.platform_user_id);
            return element;
        }
        MachMultiplayerGlobalLeaderboardRowDataElement make_count_leaderboard_data_element(LeaderboardEntry entry, int pos)
        {
            // FloorToInt rounds down before display, so a count of 12.9 shows as "12".
            int entry_display = Mathf.FloorToInt(entry.val);
            var element = new MachMultiplayerGlobalLeaderboardRowDataElement(pos, entry.display_name, entry.is_verified_user, entry_display.ToString(), convert_int_to_data_id(pos));
            element.SetPayload<string>(entry.platform_user_id);
            return element;
        }
        MachMultiplayerGlobalLeaderboardRowDataElement make_leaderboard_data_element(int pos)
        {
            // Filler row with only a position and id; its empty payload is what get_user returns
            // if it is selected.
            var element = new MachMultiplayerGlobalLeaderboardRowDataElement(pos, convert_int_to_data_id(pos));
            element.SetPayload<string>(string.Empty);
            return element;
        }
        /// <summary>
        /// Leaderboard rows shared by initialize_leaderboards, update_leaderboards and
        /// display_waiting_display. Nothing clears the list, so Count &lt; 1 means "not yet built",
        /// and after building it holds exactly seven rows.
        /// </summary>
        private List<MachMultiplayerGlobalLeaderboardRowDataElement> m_data_list = new List<MachMultiplayerGlobalLeaderboardRowDataElement>();

        private void initialize_leaderboards(LeaderboardEntryInfo entry_info)
        {
            int i = 0;
            // Takes at most seven entries, stops early on a shorter list, and skips the loop
            // entirely when entryList is null; boardType picks lap-time or whole-number formatting
            // for every row.
            for(; (entry_info.entryList != null) && (i < 7) && (i < entry_info.entryList.Length); i += 1)
            {
                if(entry_info.boardType == LeaderboardSearchParams.LeaderboardType.FASTESTLAP)
                {
                    m_data_list.Add(make_lap_leaderboard_data_element(entry_info.entryList[i], i));
                }
                else
                {
                    m_data_list.Add(make_count_leaderboard_data_element(entry_info.entryList[i], i));
                }
            }
            // Continues from where the first loop stopped so the list always reaches seven rows,
            // e.g. 4 entries give real rows 0–3 and blank rows 4–6.
            for(; i < 7; i += 1)
            {
                m_data_list.Add(make_leaderboard_data_element(i));
            }
            // Row 0 is passed as the initial selection below, so it is forced selectable even when
            // the board is empty and row 0 is a blank row.
            if(!m_data_list[0].IsSelectable())
            {
                m_data_list[0].SetSelectable(true);
            }
            m_leaderboard_controller.Initialize(m_data_list, m_data_list[0].GetId(), m_anim_system);
        }

        void update_leaderboards(LeaderboardEntryInfo entry_info)
        {
            // On the first call the rows do not exist yet, so they are built with this data and
            // the in-place update is skipped.
            if(m_data_list.Count < 1)
            {
                initialize_leaderboards(entry_info);
                return;
            }

            // Rewrites existing rows in place; the break at index 7 ignores entries past the
            // seventh, so the list never grows beyond seven.
            for(int i = 0; (entry_info.entryList != null) && (i < entry_info.entryList.Length ); i += 1)
            {
                if (i < 7)
                {
                    if(entry_info.boardType == LeaderboardSearchParams.LeaderboardType.FASTESTLAP)
                    {
                        m_data_list[i].UpdateData(i, entry_info.entryList[i].display_name, entry_info.entryList[i].is_verified_user, VSUtil.FormatLapTime(entry_info.entryList[i].val));
                    }
                    else
                    {
                        m_data_list[i].UpdateData(i, entry_info.entryList[i].display_name, entry_info.entryList[i].is_verified_user, Mathf.FloorToInt(entry_info.entryList[i].val).ToString());
                    }
                    m_data_list[i].SetSelectable(true);
                    m_data_list[i].SetPayload<string>(entry_info.entryList[i].platform_user_id);
                    // The controller finds the row by the same two-digit id it was given at
                    // initialization.
                    m_leaderboard_controller.UpdateDataElement(convert_int_to_data_id(i), m_data_list[i]);
                    continue;
                }
                break;
            }

            // reset remainder to 0
            for(int i = ( entry_info.entryList != null ? entry_info.entryList.Length : 0 ); i < 7; i += 1)
            {
                m_data_list[i].UpdateData(i);
                m_data_list[i].SetPayload<string>(string.Empty);
                m_data_list[i].SetSelectable(false);
                // Row 0 is kept selectable even when blank, matching the initial selection rule in
                // initialize_leaderboards.
                if(i == 0)
                {
                    m_data_list[i].SetSelectable(true);
                }
                m_leaderboard_controller.UpdateDataElement(convert_int_to_data_id(i), m_data_list[i]);
            }
            // Called once, after every row's selectable flag has been set, so the controller reads
            // the final set of selectable rows.
            m_leaderboard_controller.UpdateControllerSelectableEdges();
        }

        // vehicle selection
        MachBasicMenuDataElement make_menu_data_element(string label)
        {
            // The label doubles as the payload, so reading the selection returns the same text
            // that was shown.
            var element = new MachBasicMenuDataElement(label);
            element.SetPayload<string>(label);
            return element;
        }

        void display_waiting_display(bool display)
        {
            if(display)
            {
                // A waiting message can arrive before any leaderboard data, so the seven rows are
                // built first from an empty entry info to give SetAsBlank something to act on.
                if(m_data_list.Count < 1)
                {
                    initialize_leaderboards(new LeaderboardEntryInfo());
                }

                // Only a true flag does anything; false leaves the rows blank until the next
                // SetLeaderboards message fills them.
                for(int i = 0; i < 7; i += 1)
                {
                    m_data_list[i].SetAsBlank();
                    m_leaderboard_controller.UpdateDataElement(convert_int_to_data_id(i), m_data_list[i]);
                }
            }
        }

        void set_pb_display(float time)
        {
            // A negative time hides the label. Times under 1 show a placeholder, e.g. 0 gives
            // "Personal Best: ---", while 65.3 is passed to FormatLapTime.
            if(time < 0.0f)
            {
                m_personal_best_display.gameObject.SetActive(false);
                return;
            }
            m_personal_best_display.gameObject.SetActive(true);
            string contents = "Personal Best: ";
            if(time < 1.0f)
            {
                contents += "---";
            }
            else
            {
                contents += VSUtil.FormatLapTime(time);
            }
            m_personal_best_display.text = contents;
        }

        // mach init
        protected override void mach_init()
        {
            base.mach_init();
            // Registered after base.mach_init; each string must match the name a sender uses
            // exactly, and the generic type must match the payload it sends.
            m_msg_handler_registry.RegisterImmediateAction<bool>( "DisplayResumeDisplay", display_resume_text);

            m_msg_handler_registry.RegisterImmediateAction<int>("UpdateRacers", update_racers);
            m_msg_handler_registry.RegisterImmediateAction<int>("UpdateTotalLobbies", update_total_lobbies);
            m_msg_handler_registry.RegisterImmediateAction<int>("UpdateDailyRaces", update_daily_races);
            m_msg_handler_registry.RegisterImmediateAction<int>("UpdateTotalRaces", update_total_races);

            m_msg_handler_registry.RegisterImmediateAction<LeaderboardEntryInfo>("SetLeaderboards", update_leaderboards);
            m_msg_handler_registry.RegisterImmediateAction<float>("SetPersonalBest", set_pb_display);
            m_msg_handler_registry.RegisterImmediateAction<bool>("DisplayWaiting", display_waiting_display);

            m_msg_handler_registry.RegisterImmediateAction<bool>("ActivateLeaderboardDisplay", activate_leaderboard_display);
            m_msg_handler_registry.RegisterImmediateAction<bool>("ActivateSeriesDisplay", activate_series_display);

            // button setting
            m_msg_handler_registry.RegisterImmediateAction<bool>("DisplayUserButton", show_alt1_button);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetAcceptButtonText", set_accept_text);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetPopoutText", set_popout_text);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetBackButtonText", set_back_text);
            m_msg_handler_registry.RegisterImmediateAction<bool>("DisplayAlt1Button", show_alt1_button);
            m_msg_handler_registry.RegisterImmediateAction<bool>("DisplayDriverAcceptButton", show_driver_accept_button);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetAlt1ButtonText", set_alt1_button_text);
            m_msg_handler_registry.RegisterImmediateAction<bool>("EnableLeaderboardUserSelection", enable_leaderboard_controller);
            m_msg_handler_registry.RegisterImmediateAction<bool>("DisplayAlt2Button", show_alt2_button);
            m_msg_handler_registry.RegisterImmediateAction<bool>("DisplaySeriesAcceptButton", show_series_accept_button);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetAlt2ButtonText", set_alt2_button_text);
            m_msg_handler_registry.RegisterImmediateAction<bool>("EnableLeaderboardSeriesSelection", enable_series_controller);

            m_msg_handler_registry.RegisterImmediateAction("LeagueListScrollUp", league_list_scroll_up);
            m_msg_handler_registry.RegisterImmediateAction("LeagueListScrollDown", league_list_scroll_down);
            m_msg_handler_registry.RegisterImmediateAction("SelectUserScrollUp", select_user_scroll_up);
            m_msg_handler_registry.RegisterImmediateAction("SelectUserScrollDown", select_user_scroll_down);

            // Unlike the immediate handlers, RegisterAction takes a coroutine, so the bar's show
            // and hide animations can run to completion.
            m_msg_handler_registry.RegisterAction<bool>("ShowPopOutBar", show_button_pop_out_bar);
            m_msg_handler_registry.RegisterImmediateAction<int>("UpdateESportsBannerCount", update_esports_banner_count);
            m_msg_handler_registry.RegisterImmediateAction<bool>("ShowESportsBanner", show_esports_banner);

            // on interact
            m_msg_handler_registry.RegisterAction("OnInteract", on_interact);

            // data requests
            m_msg_handler_registry.RegisterRequest<string>("GetSelectedUser", get_user);
            m_msg_handler_registry.RegisterRequest<LeagueId>("GetSelectedSeries", get_league_id);

            // The series list is built at init, so it reflects the leagues unlocked when the
            // screen is created, not later unlocks.
            initialize_vehicle_display();
        }

        protected override IEnumerator mach_transition_on()
        {
            // The base transition runs to completion before this screen's animator starts;
            // transition off follows the same order.
            yield return base.mach_transition_on();
            var an = new DORNEMEXAnimator(m_anim, ANIM_TRANSITION_ON, IS_LOOPING);
            yield return m_anim_system.PlayTransition(an, IS_SKIPPABLE);
        }

        protected override IEnumerator mach_transition_off()
        {
            yield return base.mach_transition_off();
            var an = new DORNEMEXAnimator(m_anim, ANIM_TRANSITION_OFF, IS_LOOPING);
            yield return m_anim_system.PlayTransition(an, IS_SKIPPABLE);
        }

        // vehicle buttons
        void initialize_vehicle_display()
        {
            // Fixed at 0, so each row shows only the first player's selected driver.
            int player_idx = 0;
            var data_list = new List<MultiplayerVehicleRowDataElement>();
            // One row per unlocked league, in the order ForAllUnlockedLeagues visits them; using
            // data_list.Count as the index numbers the rows 0, 1, 2 and so on.
            LeagueManager.ForAllUnlockedLeagues((LeagueId league) =>
            {
                ILeagueInfo league_info = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(league);
                ISelectedDriverInfo selected_driver_info = GSProxy.gameState.GetSelectedDrivers().GetForLeague(league_info.id, player_idx);
                // The driver's persona is looked up by persona id across all leagues, not only in
                // the row's own league.
                IPersona persona = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetPersonaFromAnyLeagueByPersonaId(selected_driver_info.base_persona_id);
                data_list.Add(make_vehicle_row_data(data_list.Count, persona, league_info.logo, league_info.shortName, league_info.id));
            });
            for(int i = 0; i < data_list.Count; i += 1)
            {
                // One cloned button is added per data row before Initialize, so the button count
                // matches the data count.
                GameObject new_row = GameObject.Instantiate(m_button_to_dupe);
                m_series_controller.AddButton(new_row, 0f);
            }
            // The first league's row is the initial selection, so this needs at least one unlocked
            // league.
            var initial_id = data_list[0].GetId();
            m_series_controller.Initialize(data_list, initial_id, m_anim_system);
        }

        MultiplayerVehicleRowDataElement make_vehicle_row_data(int idx, IPersona persona, Sprite league_logo, string series_name, LeagueId league)
        {
            // The row's payload is the LeagueId that get_league_id returns for a selected series.
            return new MultiplayerVehicleRowDataElement(idx, persona.driverName, league_logo, series_name, league, true, false, true);
        }

        static string convert_int_to_data_id(int i)
        {
            // Zero-pads to two digits, e.g. 0 gives "00" and 6 gives "06", so the ids for the
            // seven leaderboard rows are "00" to "06".
            return i.ToString("00");
        }
    }
}
