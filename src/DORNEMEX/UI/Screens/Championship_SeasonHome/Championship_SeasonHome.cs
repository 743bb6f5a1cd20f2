/*
 * Drives the championship season home screen by routing registered messages into a vertical menu
 * controller and into text, image and fill-bar fields. SetSelectedSeason builds the menu. It picks
 * the button list from two flags, instantiates one prefab copy per button under an attach point,
 * hands both lists to the menu controller, then fills the event panel from the game state's season
 * progress. SetSeasonDisplay fills the standings fields from a passed-in progress and player view
 * model. SetSeasonFinished swaps between the next-race and season-finished panels. The menu
 * controller only receives its buttons inside SetSelectedSeason, so the selection, interaction and
 * GetSelectedId messages act on whatever that call set up.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.ElementControllers;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;
using TMPro;
using DORNEMEX.Game;
using DORNEMEX.Types;
using DORNEMEX.GameState;
using DORNEMEX.Utility;

namespace DORNEMEX.UI.Screens.Championship_SeasonHome
{
    /// <summary>
    /// Carries the data sent with the SetSelectedSeason message; set_selected_season uses the two
    /// bool flags to decide which optional buttons are added after the two fixed ones.
    /// </summary>
    public class SeasonScheduleParams
    {
        public ISeasonInfo season_info;
        public ISeasonProgress season_progress;
        public ISeasonProgressPlayerViewModel season_progress_player_viewer;
        public bool allow_change_paintjob;
        public bool allow_competition_button;

        public SeasonScheduleParams(ISeasonInfo seasonInfo, ISeasonProgress seasonProgress, ISeasonProgressPlayerViewModel seasonProgressPlayerViewer, bool allow_changing_paintjobs, bool competition_button_allowed)
        {
            season_info = seasonInfo;
            season_progress = seasonProgress;
            season_progress_player_viewer = seasonProgressPlayerViewer;
            allow_change_paintjob = allow_changing_paintjobs;
            allow_competition_button = competition_button_allowed;
        }
    }

    public class Championship_SeasonHome : AMachScreen
    {
        [SerializeField]
        private SeasonHomeVerticalMenuController m_season_home_controller;
        [SerializeField]
        private GameObject m_next_race_display;
        [SerializeField]
        private GameObject m_season_finished_display;
        /// <summary>
        /// Each display field is an array so the same value can appear on several widgets;
        /// fill_in_place_display writes every entry of each array.
        /// </summary>
        [SerializeField]
        private Image[] m_league_logo;
        [SerializeField]
        private TextMeshProUGUI[] m_season_type;
        [SerializeField]
        private TextMeshProUGUI[] m_place_text;
        [SerializeField]
        private TextMeshProUGUI[] m_wins_text;
        [SerializeField]
        private TextMeshProUGUI[] m_points_text;
        [SerializeField]
        private TextMeshProUGUI[] m_complete_percent_text;
        [SerializeField]
        private FillBar[] m_season_fillbar;
        [SerializeField]
        private TrackInfoDisplay m_track_info;
        [SerializeField]
        private TextMeshProUGUI m_track_name_text;
        /// <summary>
        /// The first menu button is copied from the large prefab and every later button from the
        /// small one.
        /// </summary>
        [SerializeField]
        private GameObject m_large_button_to_dupe;
        [SerializeField]
        private GameObject m_small_button_to_dupe;
        /// <summary>
        /// Parent for the instantiated buttons; their positions are set in local space relative to
        /// this transform.
        /// </summary>
        [SerializeField]
        private RectTransform m_attach_point;
        [SerializeField]
        private ButtonPrompt m_accept_button;

        /// <summary>
        /// Collects the SeasonHomeMenuButton component of each instantiated button in creation
        /// order, which is the order of the data list passed alongside it to Initialize.
        /// </summary>
        private List<SeasonHomeMenuButton> m_visual_elements = new List<SeasonHomeMenuButton>();

        private void select_down()
        {
            m_season_home_controller.SelectDown();
        }

        private void select_up()
        {
            m_season_home_controller.SelectUp();
        }

        protected override void mach_init()
        {
            // Interaction goes straight to the menu controller, and GetSelectedId is answered by
            // the controller's current selection.
            m_msg_handler_registry.RegisterAction("OnInteract", m_season_home_controller.Interact);

            m_msg_handler_registry.RegisterImmediateAction("SelectDown", select_down);
            m_msg_handler_registry.RegisterImmediateAction("SelectUp", select_up);
            m_msg_handler_registry.RegisterImmediateAction<SeasonScheduleParams>("SetSelectedSeason", set_selected_season);
            m_msg_handler_registry.RegisterImmediateAction("FillInEventDisplay", fill_in_event_display);
            m_msg_handler_registry.RegisterImmediateAction<SeasonDisplayParams>("SetSeasonDisplay", fill_in_place_display);
            m_msg_handler_registry.RegisterRequest("GetSelectedId", m_season_home_controller.GetCurrentSelectedID);
            m_msg_handler_registry.RegisterImmediateAction<bool>("SetSeasonFinished", show_season_finished_display);
        }

        private void set_selected_season(SeasonScheduleParams season_params)
        {
            // These two buttons are always present; the "Start Next Event" title is also the
            // string passed to Initialize below.
            var button_datum = new List<BasicTitleImageDataElement>()
            {
                new BasicTitleImageDataElement("Start Next Event", MachStyleSupplier.StartRaceIcon),
                new BasicTitleImageDataElement("Championship Options", MachStyleSupplier.SettingsIcon ),
             };

            if (season_params.allow_change_paintjob)
            { 
            button_datum.Add(new BasicTitleImageDataElement("Change Paintjob", MachStyleSupplier.PaintJobIcon));
            }

            if( season_params.allow_competition_button) {
                button_datum.Add(new BasicTitleImageDataElement("Race in Competition Mode", MachStyleSupplier.CompetitionIcon));
            }

            // Trace with both flags set: the large button sits at y -40, and the step of 90 puts
            // the next button at -130. Each small button after it steps 70, giving -200 and -270.
            // Small buttons are also shifted to x -110.
            float position_y = -40f;

            for (int i = 0; i < button_datum.Count; ++i)
            {
                bool top_button = (i == 0);
                var visual = GameObject.Instantiate(top_button ? m_large_button_to_dupe : m_small_button_to_dupe);
                visual.transform.SetParent(m_attach_point, false);
                visual.transform.localPosition = new Vector3(top_button ? 0 : -110, position_y, 0);
                position_y -= top_button ? 90 : 70;
                m_visual_elements.Add(visual.GetComponent<SeasonHomeMenuButton>());
            }

            // Initialize gets the data list and the matching visual list, so both must have one
            // entry per button in the same order.
            m_season_home_controller.Initialize(button_datum, m_visual_elements, "Start Next Event",m_anim_system);
            
            // The event panel is filled from the game state's season progress, not from
            // season_params.
            fill_in_event_display();
        }

        private void show_season_finished_display(bool season_is_finished)
        {
            // Exactly one of the two panels is active, and the accept prompt's image and text are
            // hidden once the season is finished.
            m_next_race_display.SetActive(!season_is_finished);
            m_season_finished_display.SetActive(season_is_finished);

            m_accept_button.ShowImageAndText(!season_is_finished);
        }

        private ISeasonProgress get_season_progress()
        {
            return GSProxy.gameState.GetSeasonProgress();
        }

        /// <summary>
        /// Enabled, selectable and visible are always switched together so the three states for
        /// that id never disagree; set_as_hidden below is the exact reverse.
        /// </summary>
        private void set_as_visible(string id)
        {
            m_season_home_controller.SetIsEnabledById(id, true);
            m_season_home_controller.SetIsSelectableById(id, true);
            m_season_home_controller.SetIsVisibleById(id, true);
        }

        private void set_as_hidden(string id)
        {
            m_season_home_controller.SetIsEnabledById(id, false);
            m_season_home_controller.SetIsSelectableById(id, false);
            m_season_home_controller.SetIsVisibleById(id, false);
        }

        private void fill_in_event_display()
        {
            // The current event index is used directly as an index into the schedule, so it must
            // be within the schedule's range.
            var progress = get_season_progress();
            var events = progress.GetSeasonSchedule();
            int event_index = progress.GetCurrentEventIdx();
            var current_event = events[event_index].eventInfo;
            // The race-length setting from the track settings selects the length info, which gives
            // the main-event lap count for this particular event.
            int num_laps = TrackSettingsConfig.GetRaceLengthInfo(GSProxy.gameState.GetTrackSettingsData().raceLength).GetLapCountForEvent(current_event).GetMainEventLaps();

            m_track_name_text.text = current_event.track.trackName;

            m_track_info.SetData(current_event.track.trackMapData.GetSprite(), current_event.track.location, current_event.track.trackLength, num_laps, current_event.track.trackBankingType, 0, current_event.timeOfDay, LeagueId.Invalid, false, false);
        }

        private void fill_in_place_display(SeasonDisplayParams display_params)
        {

            var season_progress = display_params.seasonProgress;
            var season_info = season_progress.GetSeasonInfo();
            var season_schedule = season_progress.GetSeasonSchedule();
            var season_player_model = display_params.seasonProgressPlayerViewModel;
            // The bracket position is zero-based, so a position of 2 is shown as the ordinal
            // string of 3.
            int player_position = season_player_model.GetBracketPos();
            Array.ForEach(m_place_text, t => t.text = StringUtil.MakeOrdinalString(player_position + 1));
            Array.ForEach(m_wins_text, t => t.text = season_player_model.GetTotalSeasonWins().ToString());
            Array.ForEach(m_points_text, t => t.text = season_player_model.GetChampionshipPoints().ToString());
            Array.ForEach(m_season_type, t => t.text = season_info.seasonName);
            // Example: event index 3 of a 12-event schedule gives 0.25, formatted by
            // MakePercentageString and followed by " Complete".
            Array.ForEach(m_complete_percent_text, t => t.text = StringUtil.MakePercentageString((float)season_progress.GetCurrentEventIdx() / (float)season_schedule.Count) + " Complete");
            Array.ForEach(m_league_logo, l => l.sprite = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().logo);
            Array.ForEach(m_season_fillbar, t => t.SetFillBar(season_progress.GetCurrentEventIdx(), season_schedule.Count));

            int race_idx = season_progress.GetCurrentEventIdx();
            m_season_type[0].text += string.Format(" - Race {0}", race_idx + 1);
        }
    }
}
