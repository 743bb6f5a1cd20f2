/*
 * Shows a season's schedule as a selectable event panel plus a leaderboard of points standings or
 * one race's results. Common_SeasonStandingsHandler gathers season progress and view models for a
 * league, in career or a single season, and sends them through SetDisplay. It then polls input
 * each frame and forwards it as named screen actions until Cancel. On the screen, left and right
 * move a number selector and play an animation sequence that refills the event panel and decides
 * the list again from where the selected event sits relative to the next event: earlier shows race
 * results, the next event shows points, later shows no list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using TMPro;

using DORNEMEX.AudioSystem;
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.Utility;

namespace DORNEMEX.UI.Screens.Common_SeasonStandings {
	public class Common_SeasonStandings : AMachScreen {
        /// <summary>
        /// What the leaderboard area shows for a view: nothing, one race's finishing order, the
        /// points standings, or only the event panel.
        /// </summary>
        enum ScreenViews {
            NONE,
            RACE_RESULTS,
            POINTS,
            EVENT_ONLY // Generally displayed on future events
        }
        [SerializeField]
        Image m_league_logo;
        [SerializeField]
        MachResultsVerticalMenuController m_list_controller;
        [SerializeField]
        MachVerticalResultsVisualElement m_button_prefab;
        [SerializeField]
        Transform m_button_attach_point;

        [SerializeField]
        NumberSelector m_race_list_controller;
        [SerializeField]
        ButtonPrompt m_chase_standings_button;
        [SerializeField]
        TextMeshProUGUI m_season_type;
        [SerializeField]
        GameObject m_standing_container;
        [SerializeField]
        TextMeshProUGUI m_standing_label;
        [SerializeField]
        TextMeshProUGUI m_standing_text;
        [SerializeField]
        MachListScrollBar m_scroll_bar;
        [SerializeField]
        RectTransform m_up_next_obj;

        [SerializeField]
        Image m_event_logo;
        [SerializeField]
        TextMeshProUGUI m_race_number_text;
        [SerializeField]
        TextMeshProUGUI m_track_shortname_text;
        [SerializeField]
        TextMeshProUGUI m_track_fullname_text;
        [SerializeField]
        TrackInfoDisplay m_track_info;

        [SerializeField]
        GameObject m_purse_object;
        [SerializeField]
        GameObject m_showcase_object;

        [SerializeField]
        Animator m_event_box_animator;

        [SerializeField]
        GameObject m_leaderboard;
        [SerializeField]
        TextMeshProUGUI m_leaderboard_title;
        [SerializeField]
        GameObject m_header_wins;
        [SerializeField]
        GameObject m_header_points;
        [SerializeField]
        TextMeshProUGUI m_wins_label_text;

        /// <summary>
        /// Leaderboard states: hidden, visible without the wins and points headers, or fully
        /// visible.
        /// </summary>
        enum ListDisplayMode {
            NONE,
            SHOW_UP_TO_POINTS,
            ALL
        };
        /// <summary>
        /// Starts as ALL, so the first change_list_state(ALL) call changes nothing.
        /// </summary>
        ListDisplayMode m_list_state = ListDisplayMode.ALL;

        /// <summary>
        /// Row visuals created once and reused by every list initialisation.
        /// </summary>
        List<MachVerticalResultsVisualElement> m_list_of_visuals = new List<MachVerticalResultsVisualElement>();

        /// <summary>
        /// Index of the view in m_screen_views that is currently displayed; toggle_view moves it.
        /// </summary>
        int m_current_screen_view_idx = 0;
        /// <summary>
        /// Three view slots filled by hide_or_show_lists; toggle_view steps to the next slot whose
        /// view differs.
        /// </summary>
        ScreenViews[] m_screen_views = new ScreenViews[3];

        ParticipantId m_our_participant_id = ParticipantId.INVALID_ID;
        LeagueId m_league_type = LeagueId.Invalid;
        SeasonDisplayInfo m_season_display_info;
        int m_next_event_idx = 0;

        /// <summary>
        /// Creates one row visual under the attach point, with its local position and scale reset.
        /// </summary>
        MachVerticalResultsVisualElement instantiate_vertical_button() {
            var obj = Instantiate(m_button_prefab);
            obj.transform.SetParent(m_button_attach_point);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            return obj;
        }
		
        /// <summary>
        /// Builds a standings row. The displayed position is the zero-based points or bracket
        /// position plus one. Playoff points read "--" only when they are zero and the driver is
        /// not eligible; an eligible driver with zero shows "0".
        /// </summary>
        MachResultsDataElement create_data_element(SPParticipantStandingsDisplayRow result_info, bool use_points_pos) {
            int bracket_pos = use_points_pos ? result_info.pointsPos + 1 : result_info.bracketPos + 1;
            string playoff_point_string = result_info.playoffPoints == 0 && !result_info.playoffPointEligible ? "--" : result_info.playoffPoints.ToString();
            return new MachResultsDataElement(
                    result_info.driverName,
                    bracket_pos.ToString(),
                    result_info.championshipPoints.ToString(),
                    result_info.winTotal.ToString(),
                    playoff_point_string,
                    false,
                    false,
                    result_info.LookupDriverNumberImg(),
                    result_info.participantId == m_our_participant_id);
        }
        /// <summary>
        /// Builds a race-result row with a 1-based finish place and empty points, wins and playoff
        /// columns.
        /// </summary>
        MachResultsDataElement create_data_element(SPParticipantResultDisplayRow result_info) {
            int finish_place = result_info.finishPos + 1;
            return new MachResultsDataElement(
                    result_info.driverName,
                    finish_place.ToString(),
                    "", "", "",
                    false,
                    false,
                    result_info.driverNumberImg,
                    result_info.participantId == m_our_participant_id);
        }
        /// <summary>
        /// Creates as many row visuals as the list controller can show at once.
        /// </summary>
        void create_points_visual_elements() {
            for(int i = 0; i < m_list_controller.GetVisibleListSize();i++) {
                m_list_of_visuals.Add(instantiate_vertical_button());
            }
        }

        /// <summary>
        /// Does nothing when the mode is unchanged. ALL shows the leaderboard and both headers,
        /// SHOW_UP_TO_POINTS shows it without the wins and points headers, and NONE hides the
        /// leaderboard.
        /// </summary>
        void change_list_state(ListDisplayMode new_mode) {
            if (new_mode != m_list_state) {
                switch (new_mode) {
                    case ListDisplayMode.ALL: {
                            m_leaderboard.SetActive(true);
                            m_header_wins.SetActive(true);
                            m_header_points.SetActive(true);
                        }
                        break;
                    case ListDisplayMode.SHOW_UP_TO_POINTS: {
                            m_leaderboard.SetActive(true);
                            m_header_wins.SetActive(false);
                            m_header_points.SetActive(false);
                        }
                        break;
                    default: {
                            m_leaderboard.SetActive(false);
                        }
                        break;
                }
                m_list_state = new_mode;
            }
        }

        /// <summary>
        /// In career mode, replaces the player's car number image in the given rows with the
        /// persona's image; the rows are changed in the array passed in.
        /// </summary>
        void maybe_fixup_player_car_number_icon(SPParticipantResultDisplayRow[] row) {
            if (m_season_display_info.isCareer) {
                var person_id = m_season_display_info.season_player_progress.GetPersonaId();
                for (int i = 0; i < row.Length; ++i) {
                    if (row[i].participantId == m_our_participant_id) {
                        row[i].driverNumberImg = PersonaAssetWarehouse.GetCarNumberImageByPersonaId(person_id);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the leaderboard with one event's finishing order and starts the selection on the
        /// player's row. If the player is not found the selection stays on row 0.
        /// </summary>
        void initialize_controller_race_results(ISeasonProgressViewModel sp_view_model, int event_idx) {
            change_list_state(ListDisplayMode.ALL);
            var result_array = sp_view_model.GetEventResults(event_idx);
            List<MachResultsDataElement> data_elements = new List<MachResultsDataElement>();
            if (m_list_of_visuals.Count < 1)
                create_points_visual_elements();

            maybe_fixup_player_car_number_icon(result_array);

            int player_row = 0;
            for (int i = 0; i < result_array.Length; ++i) {
                data_elements.Add(create_data_element(result_array[i]));
                if (result_array[i].participantId == m_our_participant_id) {
                    player_row = i;
                }
            }

            string player_row_id = ((IMachMenuButtonDisplayable)data_elements[player_row]).GetId();
            m_list_controller.Initialize(data_elements, m_list_of_visuals, player_row_id, m_anim_system);
        }

        /// <summary>
        /// Passes score_string ahead of plus_minus_string and playoff_points in the constructor's
        /// argument order.
        /// </summary>
        MachResultsDataElement create_data_element(
                string driverName,
                string finish_place,
                string plus_minus_string,
                string playoff_points,
                string score_string,
                bool is_red_bar,
                bool is_green_bar,
                Sprite driverNumberImg,
                bool is_our_driver) {
            return new MachResultsDataElement(driverName, finish_place, score_string, plus_minus_string, playoff_points, is_red_bar, is_green_bar, driverNumberImg, is_our_driver);
        }

        /// <summary>
        /// Same steps as initialize_controller_race_results, but for the points-sorted standings,
        /// with positions taken from pointsPos.
        /// </summary>
        void initialize_controller_points(ISeasonProgressViewModel sp_view_model) {
            change_list_state(ListDisplayMode.ALL);
            List<MachResultsDataElement> data_elements = new List<MachResultsDataElement>();
            var result_array = sp_view_model.GetPointsSortedStandings();
            if (m_list_of_visuals.Count < 1)
                create_points_visual_elements();

            int player_row = 0;
            for (int i = 0; i < result_array.Length; ++i) {
                data_elements.Add(create_data_element(result_array[i], true));
                if (result_array[i].participantId == m_our_participant_id) {
                    player_row = i;
                }
            }

            string player_row_id = ((IMachMenuButtonDisplayable)data_elements[player_row]).GetId();
            m_list_controller.Initialize(data_elements, m_list_of_visuals, player_row_id, m_anim_system);
        }

        /// <summary>
        /// Registers the screen's actions and builds two animation sequences for the event box.
        /// Each plays a sound, snaps the box off one side, recomputes the lists and the event panel
        /// while it is hidden, then snaps it on from the other side.
        /// </summary>
        protected override void mach_init() {
            m_msg_handler_registry.RegisterImmediateAction<Sprite>("SetLeagueLogo", set_league_logo);
            m_msg_handler_registry.RegisterImmediateAction<ParticipantId>("SetPlayer", set_player_participant_id);
            m_msg_handler_registry.RegisterImmediateAction<SeasonDisplayInfo>("SetDisplay", set_displays);
            m_msg_handler_registry.RegisterImmediateAction("ToggleView", toggle_view);
            m_msg_handler_registry.RegisterImmediateAction("SelectUp", select_up);
            m_msg_handler_registry.RegisterImmediateAction("SelectDown", select_down);
            m_msg_handler_registry.RegisterImmediateAction("SelectLeft", select_left);
            m_msg_handler_registry.RegisterImmediateAction("SelectRight", select_right);

            const bool show_timeline = false;
            const bool snap_instantly = true;
            {
                // right_box_goes_right leaves to the left and enters on the right;
                // right_box_goes_left, below, leaves to the right and enters on the left.
                List<IAnimatableSequenceBlock> anim_blocks = new List<IAnimatableSequenceBlock>();
                anim_blocks.Add(new DORNEMEXAnimSequenceSound(UISound.Present, false));
                anim_blocks.Add(new DORNEMEXAnimSequenceAnimator(new DORNEMEXAnimator(m_event_box_animator, "EventInfo_OffLeft", show_timeline), snap_instantly));
                anim_blocks.Add(new DORNEMEXAnimSequenceAction(hide_or_show_lists));
                anim_blocks.Add(new DORNEMEXAnimSequenceAction(fill_in_event_display));
                anim_blocks.Add(new DORNEMEXAnimSequenceAnimator(new DORNEMEXAnimator(m_event_box_animator, "EventInfo_OnRight", show_timeline), snap_instantly));
                right_box_goes_right = new DORNEMEXAnimSequence(anim_blocks, show_timeline);
            }
            {
                List<IAnimatableSequenceBlock> anim_blocks = new List<IAnimatableSequenceBlock>();
                anim_blocks.Add(new DORNEMEXAnimSequenceSound(UISound.Present, false));
                anim_blocks.Add(new DORNEMEXAnimSequenceAnimator(new DORNEMEXAnimator(m_event_box_animator, "EventInfo_OffRight", show_timeline), snap_instantly));
                anim_blocks.Add(new DORNEMEXAnimSequenceAction(hide_or_show_lists));
                anim_blocks.Add(new DORNEMEXAnimSequenceAction(fill_in_event_display));
                anim_blocks.Add(new DORNEMEXAnimSequenceAnimator(new DORNEMEXAnimator(m_event_box_animator, "EventInfo_OnLeft", show_timeline), snap_instantly));
                right_box_goes_left = new DORNEMEXAnimSequence(anim_blocks, show_timeline);
            }
        }
        DORNEMEXAnimSequence right_box_goes_left = null;
        DORNEMEXAnimSequence right_box_goes_right = null;

        /// <summary>
        /// Up and down scroll the leaderboard window rather than move a selection.
        /// </summary>
        void select_up() {
            m_list_controller.ShiftWindowUp();
        }
        void select_down() {
            m_list_controller.ShiftWindowDown();
        }

        /// <summary>
        /// Plays the slide animation and updates the scroll bar only when the selector's index
        /// actually changed, so pressing at the first or last race does nothing.
        /// </summary>
        void select_left() {
            var prev_idx = m_race_list_controller.GetSelectedIdx();
            m_race_list_controller.DecrementPressed();
            if (prev_idx != m_race_list_controller.GetSelectedIdx()) {
                m_anim_system.PlayDecoration(right_box_goes_left);
                update_event_scrollbar();
            }
        }
        void select_right() {
            var prev_idx = m_race_list_controller.GetSelectedIdx();
            m_race_list_controller.IncrementPressed();
            if (prev_idx != m_race_list_controller.GetSelectedIdx()) {
                m_anim_system.PlayDecoration(right_box_goes_right);
                update_event_scrollbar();
            }
        }

        /// <summary>
        /// Decides the views for the selected event. Slot 0 gets POINTS for the next event,
        /// RACE_RESULTS for an earlier one and EVENT_ONLY for a later one. Every remaining NONE
        /// slot then copies the last set view. Example: an earlier event gives RACE_RESULTS in all
        /// three slots.
        /// </summary>
        void hide_or_show_lists() {
            int event_idx = m_race_list_controller.GetSelectedIdx();
            update_race_number();
            for (int i = 0; i < m_screen_views.Length;++i) {
                m_screen_views[i] = ScreenViews.NONE;
            }
            if (event_idx == m_next_event_idx) {
                m_screen_views[0] = ScreenViews.POINTS;
                change_list_state(ListDisplayMode.ALL);
            } else if (event_idx < m_next_event_idx) {
                m_screen_views[0] = ScreenViews.RACE_RESULTS;
                change_list_state(ListDisplayMode.SHOW_UP_TO_POINTS);
            } else {
                m_screen_views[0] = ScreenViews.EVENT_ONLY;
            }
            ScreenViews last_seen = ScreenViews.NONE;
            for (int i = 0; i < m_screen_views.Length; ++i) {
                if (m_screen_views[i] != ScreenViews.NONE) {
                    last_seen = m_screen_views[i];
                    continue;
                }
                m_screen_views[i] = last_seen;
            }
            update_screen_view();
            if (event_idx < m_next_event_idx && m_screen_views[0] != ScreenViews.RACE_RESULTS) {
                m_screen_views[1] = ScreenViews.RACE_RESULTS;
            }
            update_chase_toggle_button();
        }
        /// <summary>
        /// Sizes the scroll thumb to the selected race's share of the season. Example: race index 2
        /// of 10 gives 0.2 to 0.3. The "up next" marker is shown only while the next event index is
        /// in range and the season is unfinished; it is one race wide and placed at the next
        /// event's fraction of the bar width.
        /// </summary>
        void update_event_scrollbar() {
            var idx = m_race_list_controller.GetSelectedIdx();
            var t_races = m_race_list_controller.GetTotalRaces();
            var begin = (float)((float)idx / (float)t_races);
            var end = (float)((float)(idx + 1) / (float)t_races);
            m_scroll_bar.setSliderPos(begin, end);
            if (m_next_event_idx >= 0 && m_next_event_idx < t_races && !m_season_display_info.seasonProgress.IsSeasonFinished()) {
                m_up_next_obj.gameObject.SetActive(true);
                float total_width = m_scroll_bar.GetComponent<RectTransform>().rect.width;
                float obj_width = (total_width / (float)t_races);
                float val = (m_next_event_idx / (float)t_races) * total_width;
                m_up_next_obj.localPosition = new Vector3(val, m_up_next_obj.localPosition.y, m_up_next_obj.localPosition.z);
                m_up_next_obj.sizeDelta = new Vector2(obj_width, m_up_next_obj.sizeDelta.y);
            } else {
                m_up_next_obj.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Fills the event panel for the selected race. The next event shows the player's bracket
        /// standing, an earlier event shows the player's finish or "DNR" when the finish is -1, and
        /// a later event hides the standing box. Track details, laps for the current race-length
        /// setting and winnings come from the season schedule entry at that index.
        /// </summary>
        void fill_in_event_display() {
            var race_number = m_race_list_controller.GetSelectedIdx();
            update_event_scrollbar();
            if (race_number == m_next_event_idx) {
                m_standing_container.SetActive(true);
                int bracket_pos = m_season_display_info.season_player_progress.GetBracketPos();
                m_standing_text.text = StringUtil.MakeOrdinalString(bracket_pos + 1);
                m_standing_label.text = "My Standing";
            } else if (race_number < m_next_event_idx) {
                m_standing_container.SetActive(true);
                int finish_pos = m_season_display_info.season_player_progress.GetFinishPos(race_number);
                m_standing_text.text = finish_pos > -1 ? StringUtil.MakeOrdinalString(finish_pos + 1) : "DNR";
                m_standing_label.text = "My Finish";
            } else {
                m_standing_container.SetActive(false);
                m_standing_text.text = "";
                m_standing_label.text = "";
            }

            var event_info = m_season_display_info.seasonProgress.GetSeasonSchedule()[race_number];
            var season_info = event_info.eventInfo;
            LeagueId league = DORNEMEX.Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id;
            m_event_logo.sprite = season_info.track.logoTexture;
            m_track_shortname_text.text = season_info.track.trackName;
            m_track_fullname_text.text = season_info.track.fullName;
            var num_of_laps = TrackSettingsConfig.GetRaceLengthInfo(GSProxy.gameState.GetTrackSettingsData().raceLength).GetLapCountForEvent(season_info).GetMainEventLaps();
            m_track_info.SetData(season_info.track.trackMapData.GetSprite(),
                    season_info.track.location,
                    season_info.track.trackLength,
                    num_of_laps,
                    season_info.track.trackBankingType,
                    event_info.winningsValue,
                    season_info.timeOfDay,
                    LeagueId.Invalid,
                    false,
                    false);
            if (m_season_display_info.isCareer) {
                var progress = get_career_progress();
                // The showcase marker appears only in career mode and only for events that have a
                // showcase.
                m_showcase_object.SetActive(event_info.showcase != null);
            } else {
                m_showcase_object.SetActive(false);
            }
        }

        void update_race_number() {
            var race_number = m_race_list_controller.GetSelectedIdx();
            m_race_number_text.text = "Race " + (race_number + 1);
        }

        void set_league_logo(Sprite logo) {
            m_league_logo.sprite = logo;
        }

        void set_player_participant_id(ParticipantId player) {
            m_our_participant_id = player;
        }
        /// <summary>
        /// Searches forward cyclically from the slot after the current one and returns the first
        /// slot whose view differs from the current view. Example: current 0 with [POINTS,
        /// RACE_RESULTS, RACE_RESULTS] returns 1. If all slots are equal it returns the current
        /// index.
        /// </summary>
        int next_screen_idx() {
            ScreenViews current_view = m_screen_views[m_current_screen_view_idx];
            for (int iii = 0; iii < m_screen_views.Length; ++iii) {
                int next = (m_current_screen_view_idx + 1 + iii) % m_screen_views.Length;
                if (m_screen_views[next] != current_view) return next;
            }
            return m_current_screen_view_idx;
        }
        /// <summary>
        /// Labels the toggle prompt with the view that ToggleView would switch to. The prompt is
        /// hidden when that view is neither points nor race results, or when there is no different
        /// view to switch to.
        /// </summary>
        void update_chase_toggle_button() {
            var next_view = m_screen_views[next_screen_idx()];
            bool show = true;
            if (next_view == ScreenViews.POINTS) {
                m_chase_standings_button.SetButtonPromptText("Switch to Points Standings");
            } else if (next_view == ScreenViews.RACE_RESULTS) {
                m_chase_standings_button.SetButtonPromptText("Switch to Race Results");
            } else {
                m_chase_standings_button.SetButtonPromptText("");
                show = false;
            }
            if (m_current_screen_view_idx == next_screen_idx()) {
                m_chase_standings_button.SetButtonPromptText("");
                show = false;
            }
            m_chase_standings_button.gameObject.SetActive(show);
        }
        /// <summary>
        /// Applies the current slot's view to the leaderboard. Race results are rebuilt and then
        /// shown without the wins and points headers, and EVENT_ONLY hides the list.
        /// </summary>
        void update_screen_view() {
            update_chase_toggle_button(); //always update this
            if (m_screen_views[m_current_screen_view_idx] == ScreenViews.POINTS) {
                switch_to_points_view();
            } else if (m_screen_views[m_current_screen_view_idx] == ScreenViews.RACE_RESULTS) {
                switch_to_race_results_view();
                change_list_state(ListDisplayMode.SHOW_UP_TO_POINTS);
            } else if (m_screen_views[m_current_screen_view_idx] == ScreenViews.EVENT_ONLY) {
                change_list_state(ListDisplayMode.NONE);
            }
        }

        /// <summary>
        /// Acts only when a different view exists: it plays the page-flip sound, moves to that slot
        /// and applies it.
        /// </summary>
        void toggle_view() {
            if (m_current_screen_view_idx != next_screen_idx()) {
                DORNEMEXAudio.PlayUISound(UISound.PageFlipRight);
                m_current_screen_view_idx = next_screen_idx();
                update_screen_view();
            }
        }

        void switch_to_race_results_view() {
            int selected_event_idx = m_race_list_controller.GetSelectedIdx();
            m_leaderboard_title.text = "Race Results";
            initialize_controller_race_results(m_season_display_info.viewModel, selected_event_idx);
        }
        void switch_to_points_view() {
            m_wins_label_text.text = "Wins";
            m_leaderboard_title.text = "Points Standing";
            initialize_controller_points(m_season_display_info.viewModel);
        }

        ICareerProgress get_career_progress() {
            return GSProxy.gameState.GetCareerProgress();
        }

        /// <summary>
        /// Stores the season data, sets up the race selector for the schedule length starting at
        /// the previously selected event, and shows the points view before the event panel and list
        /// choice are computed for that event.
        /// </summary>
        void set_displays(SeasonDisplayInfo display_info) {
            m_league_type = display_info.seasonInfo.leagueType;
            m_season_display_info = display_info;
            m_next_event_idx = display_info.nextEventIndex;
            m_race_list_controller.Init(0, display_info.seasonProgress.GetSeasonSchedule().Count, display_info.prevSelectedEventIndex, m_anim_system);
            m_season_type.text = GSProxy.IsCareerMode() ? "Season Schedule" : display_info.seasonInfo.seasonName;
            m_purse_object.SetActive(display_info.isCareer);
            switch_to_points_view();
            fill_in_event_display();
            hide_or_show_lists();
        }
	}

    /// <summary>
    /// Return value of the standings handler; next_state is not set by the handler code here.
    /// </summary>
    public class Common_SeasonStandingsReturn : HandlerReturn {
        public enum STATE {
            BACK,
            POINTS
        };
        public STATE next_state;

        public Common_SeasonStandingsReturn(HandlerAction action_to_exit) : base(action_to_exit) { }
    }

    /// <summary>
    /// Runs the standings screen for one league. It collects the leagues the player may view, sends
    /// display data when it starts and again whenever a child screen returns, and loops on input
    /// until Cancel.
    /// </summary>
    public class Common_SeasonStandingsHandler : AMachScreenHandler<Common_SeasonStandingsReturn> {
        List<LeagueId> m_showable_leagues = new List<LeagueId>();
        bool m_has_chase;
        LeagueId m_current_league;
        bool m_career_mode;
        int m_starting_event_idx=0;
        bool m_switched_series=false;

		protected override bool m_uses_screen_history_system { get { return false; } }

		/// <summary>
		/// start_event_idx is the event selected first; in career mode it is replaced with the
		/// current event whenever displays are reset.
		/// </summary>
		public Common_SeasonStandingsHandler(LeagueId selected_league, bool career_mode, int start_event_idx) : base(typeof(Common_SeasonStandings).ToString(), HandlerAction.HA_PRESENT) {
            m_current_league = selected_league;
            m_career_mode = career_mode;
            m_starting_event_idx = start_event_idx;
        }

		protected override void mach_init() {
			base.mach_init();
            initialize_showable_leagues();
			set_all_displays(m_current_league,false);
		}

        /// <summary>
        /// Sends the player's participant id, the league logo and a SeasonDisplayInfo to the
        /// screen. Career mode reads per-league view models from career progress and never starts
        /// in the chase view. Otherwise the game state's single-season view models are used, and
        /// the chase flag is also passed as start_in_chase.
        /// </summary>
        void set_all_displays( LeagueId league, bool reset_selected_event) {
            var season_progress = get_season_progress(league);
            var season_info = season_progress.GetSeasonInfo();
            m_screen.DoImmediateAction("SetPlayer", season_progress.GetPlayerParticipantId());
            m_screen.DoImmediateAction("SetLeagueLogo", InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(league).logo);
            m_has_chase = season_progress.GetSeasonInfo().hasChase;
            if (m_career_mode) {
                if (reset_selected_event) {
                    m_starting_event_idx = DORNEMEX.Utility.SeasonProgressUtil.GetValidCurrentEventIndex(season_progress);
                }
                var career = get_career_progress();
                var career_views = career.GetSeasonProgressPlayerViewModelByLeague(league);
                var career_viewmodel = career.GetSeasonProgressViewModelByLeague(league);
                int next_event_idx = DORNEMEX.Utility.SeasonProgressUtil.GetValidCurrentEventIndex(season_progress);
                var carer_season = new SeasonDisplayInfo(season_progress, career_views, career_viewmodel, season_info, m_starting_event_idx, next_event_idx, false, m_has_chase, m_career_mode);
                m_screen.DoImmediateAction("SetDisplay", carer_season);
            } else {
                var normal_views = GSProxy.gameState.GetSeasonProgressPlayerViewModel();
                var normal_viewmodel = GSProxy.gameState.GetSeasonProgressViewModel();
                int next_event_idx = DORNEMEX.Utility.SeasonProgressUtil.GetValidCurrentEventIndex();
                var display_season = new SeasonDisplayInfo(season_progress, normal_views, normal_viewmodel, season_info, m_starting_event_idx, next_event_idx, m_has_chase, 
                        m_has_chase,
                        m_career_mode);
                m_screen.DoImmediateAction("SetDisplay", display_season);
            }
        }

        /// <summary>
        /// Checks the input flags once per frame in priority order, so only one direction or button
        /// is handled per frame. Cancel sets an HA_BACK return and ends the loop; every other pass
        /// yields a frame.
        /// </summary>
        protected override IEnumerator mach_update() {
            int start_idx = m_showable_leagues.FindIndex(x => x == m_current_league);
            bool m_should_exit = false;
            while (!m_should_exit) {
                int state_change = 0;
                if (m_input_state.UP) {
                    m_screen.DoImmediateAction("SelectUp");
                } else if (m_input_state.DOWN) {
                    m_screen.DoImmediateAction("SelectDown");

                } else if (m_input_state.LEFT) {
                    m_screen.DoImmediateAction("SelectLeft");
                } else if (m_input_state.RIGHT) {
                    m_screen.DoImmediateAction("SelectRight");

                } else if (m_input_state.CANCEL_BTN) {
                    SetReturnValue(new Common_SeasonStandingsReturn(HandlerAction.HA_BACK));
                    m_should_exit = true;
                } else if (m_input_state.ALT2_BTN) {
                    m_screen.DoImmediateAction("ToggleView");
                }


                if (state_change == 0) {
                    yield return null;
                    continue;
                }
            }
            yield break;
        }

        public override Common_SeasonStandingsReturn GetExitValue() {
            return new Common_SeasonStandingsReturn(HandlerAction.HA_EXIT);
        }
        /// <summary>
        /// Reports changes only while m_switched_series is set; cancel_changes clears it before
        /// running the base cancel.
        /// </summary>
        protected override bool changes_were_made() {
            return m_switched_series;
        }
        protected override IEnumerator cancel_changes(bool save) {
            m_switched_series = false;
            yield return base.cancel_changes(save);
        }
		/// <summary>
		/// On return from a child screen, reloads for the league now current and resets the
		/// selected event.
		/// </summary>
		protected override void child_screen_activated() {
            m_current_league = LeagueManager.GetCurrentLeagueId();
            set_all_displays(m_current_league, true);
        }

		protected override string get_tab_name() {
			return "Schedule";
		}

        /// <summary>
        /// Career mode reads the given league's season from career progress; otherwise the league
        /// argument is ignored and the game state's single season is used.
        /// </summary>
        ISeasonProgress get_season_progress(LeagueId league) {
            return m_career_mode ? get_career_progress().GetSeasonProgressByLeague(league) : GSProxy.gameState.GetSeasonProgress();
        }
        ICareerProgress get_career_progress() {
            return GSProxy.gameState.GetCareerProgress();
        }

        /// <summary>
        /// In career mode, lists every valid league the player takes part in directly or through
        /// the hot-seat league; otherwise only the league the handler was created with.
        /// </summary>
        void initialize_showable_leagues() {
            if (m_career_mode) {
                LeagueManager.ForAllValidLeagues(lt => {
                        if(SeasonStandingsUtil.IsPlayerInvolvedInLeague(lt)) {
                            m_showable_leagues.Add(lt);
                        }
                    });
            } else {
                m_showable_leagues.Add(m_current_league);
            }
        }
    }

    /// <summary>
    /// Everything the screen needs for one season view. prevSelectedEventIndex is the race the
    /// selector starts on, and nextEventIndex splits past events from future ones.
    /// </summary>
    public struct SeasonDisplayInfo {
        public ISeasonProgress seasonProgress;
        public ISeasonProgressPlayerViewModel season_player_progress;
        public ISeasonProgressViewModel viewModel;
        public ISeasonInfo seasonInfo;
        public int prevSelectedEventIndex;
        public int nextEventIndex;

        public bool startInChaseView;
        public bool hasChase;

        public bool isCareer;

        public SeasonDisplayInfo(
                ISeasonProgress season_progress,
                ISeasonProgressPlayerViewModel player_progress,
                ISeasonProgressViewModel view_model,
                ISeasonInfo season_info,
                int current_selected_event_index,
                int next_event_index,
                bool start_in_chase,
                bool has_chase,
                bool is_career) {
            seasonProgress = season_progress;
            season_player_progress = player_progress;
            viewModel = view_model;
            seasonInfo = season_info;
            prevSelectedEventIndex = current_selected_event_index;
            nextEventIndex = next_event_index;
            startInChaseView = start_in_chase;
            hasChase = has_chase;
            isCareer = is_career;
        }
    }

    /// <summary>
    /// Returns false when there is no career player state. Otherwise a league counts when the
    /// player is in it, or when it is the player's active hot-seat league.
    /// </summary>
    public static class SeasonStandingsUtil {
        public static bool IsPlayerInvolvedInLeague(LeagueId lt) {
            ICareerPlayerState state = GSProxy.gameState.GetCareerProgress().GetCareerPlayerState();
            if (state == null) return false;
            return state.PlayerIsInLeague(lt) || (state.PlayerIsInHotSeatLeague() && state.GetHotSeatLeague() == lt);
		}
    }
}
