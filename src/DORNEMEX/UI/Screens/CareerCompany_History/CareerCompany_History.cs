/*
 * Shows the career history tab: one card per past season with a bar per series, plus lifetime
 * totals. The handler walks the career company's historic season summaries and skips the intro
 * season. For each other season it builds a SeriesTimeline per series and a race-count scale,
 * which is the longest series' race count rounded up to a multiple of ten. The screen turns each
 * SeasonHistory into a card and each timeline into a bar sized against that scale. Lifetime stats
 * are sent separately as text. While the tab is up, left and right scroll through the seasons, the
 * alternate button opens a lifetime-stats popup, and cancel leaves the tab.
 */
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Career_TabRoot;
using DORNEMEX.UI.Screens.Popups.CareerCompany_LifetimeStats;
using DORNEMEX.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Screens.CareerCompany_History
{
    /// <summary>
    /// Screen side of the history tab; it only reacts to actions sent by
    /// CareerCompany_HistoryHandler.
    /// </summary>
    public class CareerCompany_History : AMachScreen
    {
        [SerializeField]
        private CareerHistoryHorizontalMenuController m_controller = null;

        /// <summary>
        /// Cloned once per season; each clone supplies the attach point for that season's
        /// timelines.
        /// </summary>
        [SerializeField]
        private CareerHistoryCard m_history_card_prefab = null;
        /// <summary>
        /// Cloned once per series within a season and parented under that season card's timeline
        /// attach point.
        /// </summary>
        [SerializeField]
        private CareerHistoryCardTimeline m_timeline_prefab = null;
        [SerializeField]
        private TextMeshProUGUI m_championships = null;
        [SerializeField]
        private TextMeshProUGUI m_races = null;
        [SerializeField]
        private TextMeshProUGUI m_wins = null;
        [SerializeField]
        private TextMeshProUGUI m_win_rate = null;
        [SerializeField]
        private TextMeshProUGUI m_average_finish = null;

        protected override void mach_init()
        {
            m_msg_handler_registry.RegisterImmediateAction<List<SeasonHistory>>("InitializeHistories", init_controller);
            m_msg_handler_registry.RegisterImmediateAction("SelectLeft", m_controller.ScrollLeft);
            m_msg_handler_registry.RegisterImmediateAction("SelectRight", m_controller.ScrollRight);
            m_msg_handler_registry.RegisterImmediateAction<LifetimeStats>("SetStats", set_stats);
        }

        /// <summary>
        /// Works in three passes. It creates the elements, then creates the cards and initializes
        /// the controller, then fills the timelines. history_cards[i] lines up with histories[i]
        /// because both lists are built in the same index order.
        /// </summary>
        private void init_controller(List<SeasonHistory> histories)
        {
            List<CareerHistoryDataElement> data_elements = new List<CareerHistoryDataElement>();
            List<CareerHistoryCard> history_cards = new List<CareerHistoryCard>();

            for (int i = 0; i < histories.Count; ++i)
            {
                data_elements.Add(make_data_element(histories[i].season, histories[i].raceCountUpperBound));
            }

            for (int i = 0; i < data_elements.Count; ++i)
            {
                GameObject go = UnityEngine.Object.Instantiate(m_history_card_prefab.gameObject);
                m_controller.AddButton(go);

                history_cards.Add(go.GetComponent<CareerHistoryCard>());
            }
            
            // Starts on the last element, e.g. index 4 in a list of five, which is the latest
            // season in list order. The list must be non-empty, and the handler only sends it when
            // it is.
            string selected_element = data_elements[DORNEMEXMath.iMax(data_elements.Count - 1, 0)].GetId();

            m_controller.Initialize(data_elements, selected_element, m_anim_system);

            for (int i = 0; i < histories.Count; ++i)
            {
                List<SeriesTimeline> timelines = histories[i].seriesTimelines;
                RectTransform attach_point = history_cards[i].GetTimelineAttachPoint();

                for (int j = 0; j < timelines.Count; ++j)
                {
                    GameObject go = GameObject.Instantiate(m_timeline_prefab.gameObject);
                    go.transform.SetParent(attach_point.transform, false);

                    CareerHistoryCardTimeline timeline = go.GetComponent<CareerHistoryCardTimeline>();

                    ILeagueInfo li = InterfaceSingleton<global::LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(timelines[j].series);

                    // Width share and fill come from two ratios. For example, with 12 total races
                    // and a scale of 20, the bar takes 0.6 of the card width; with 6 races run, it
                    // is filled to 0.5.
                    float percentage_of_root = (float)timelines[j].totalRaces / (float)histories[i].raceCountUpperBound;
                    float fill_amount = (float)timelines[j].currentRace / (float)timelines[j].totalRaces;

                    timeline.SetData(li.shortName, li.leagueColor, percentage_of_root, fill_amount, timelines[j].finishPos, timelines[j].seasonChampionshipWin, timelines[j].isAbandoned);
                }
            }
        }
        
        /// <summary>
        /// The season number doubles as the payload, so element ids follow the season numbers,
        /// which skip the intro season.
        /// </summary>
        private CareerHistoryDataElement make_data_element(int season, int race_count_upper_bound)
        {
            CareerHistoryDataElement ret = new CareerHistoryDataElement(season, race_count_upper_bound);
            ret.SetPayload(season);
            return ret;
        }

        /// <summary>
        /// Shows a win rate only when there is at least one win; 0.237 shows as 24 with a half-size
        /// percent sign. An average finish below 1 shows "--".
        /// </summary>
        private void set_stats(LifetimeStats stats)
        {
            m_championships.text = StringUtil.MakeCountString(stats.championships);

            m_races.text = StringUtil.MakeCountString(stats.races);

            m_wins.text = StringUtil.MakeCountString(stats.wins);

            if (stats.wins > 0)
            {
                m_win_rate.text = string.Format("{0}<size=50%>%</size>", Mathf.RoundToInt(stats.winRate * 100));
            }
            else
            {
                m_win_rate.text = "--";
            }

            if (stats.averageFinish >= 1)
            {
                m_average_finish.text = StringUtil.MakeOrdinalString(stats.averageFinish);
            }
            else
            {
                m_average_finish.text = "--";
            }
        }
    }

    /// <summary>
    /// The counts are readonly, but winRate and averageFinish can be changed after construction.
    /// </summary>
    public struct LifetimeStats
    {
        public readonly int championships;
        public readonly int races;
        public readonly int wins;
        public float winRate;
        public int averageFinish;

        public LifetimeStats(int _championships, int _races, int _wins, float win_rate, int average_finish)
        {
            championships = _championships;
            races = _races;
            wins = _wins;
            winRate = win_rate;
            averageFinish = average_finish;
        }
    }

    /// <summary>
    /// raceCountUpperBound is the shared scale for all of this season's bars and is always a
    /// multiple of ten.
    /// </summary>
    public struct SeasonHistory
    {
        public readonly int season;
        public readonly int raceCountUpperBound;
        public readonly List<SeriesTimeline> seriesTimelines;

        public SeasonHistory(int _season, int race_count_upper_bound, List<SeriesTimeline> timelines)
        {
            season = _season;
            raceCountUpperBound = race_count_upper_bound;
            seriesTimelines = timelines;
        }
    }

    /// <summary>
    /// finishPos holds the standings value only for finished seasons and is -1 otherwise; a
    /// standings value of 0 marks a championship win.
    /// </summary>
    public struct SeriesTimeline
    {
        public readonly LeagueId series;
        public readonly int currentRace;
        public readonly int totalRaces;
        public readonly int finishPos;
        public readonly bool seasonChampionshipWin;
        public readonly bool isAbandoned;

        public SeriesTimeline(LeagueId _series, int current_race, int total_races, int finish_pos, bool won, bool is_abandoned)
        {
            series = _series;
            currentRace = current_race;
            totalRaces = total_races;
            finishPos = finish_pos;
            seasonChampionshipWin = won;
            isAbandoned = is_abandoned;
        }
    }

    public class CareerCompany_HistoryHandler : AMachScreenHandler<CareerCompany_TabRootReturn>
    {
        private bool m_popup_is_up = false;
        /// <summary>
        /// Number of seasons sent to the screen; a value of 0 makes left and right input do
        /// nothing.
        /// </summary>
        private int m_season_count = 0;

        public CareerCompany_HistoryHandler() : base(typeof(CareerCompany_History).ToString(), HandlerAction.HA_PRESENT)
        {

        }

        protected override void mach_init()
        {
            // The stored season number is the raw index, so skipping the intro season leaves gaps.
            // For example, with intro index 0 and three summaries, the list holds seasons 1 and 2.
            int intro_season_index = CareerCompany.GetIntroSeasonIndex();   // Filter out intro season.

            ICareerCompany career_company = get_career_company();

            List<SeasonHistory> seasons_history = new List<SeasonHistory>();

            // Get historic data.
            List<List<HistoricSeasonSummary>> historic_summaries = career_company.GetHistoricSeasonSummaries();
            int num_seasons = historic_summaries.Count;

            for (int season = 0; season < num_seasons; ++season)
            {
                // Don't add intro season.
                if (season != intro_season_index)
                {
                    List<SeriesTimeline> series_history_timelines = new List<SeriesTimeline>();

                    List<HistoricSeasonSummary> season_data = historic_summaries[season];

                    int race_count_upper_bound = 0;

                    for (int series_index = 0; series_index < season_data.Count; ++series_index)
                    {
                        HistoricSeasonSummary series_season_data = season_data[series_index];

                        LeagueId league_id = series_season_data.series;

                        int current_race_count = series_season_data.currentRaceCount;
                        int total_race_count = series_season_data.totalRaceCount;

                        // An unfinished season gets -1, and the bar then hides its finishing
                        // position.
                        int final_standings = series_season_data.isFinished ? series_season_data.standings : -1;
                        // Standings 0 counts as a championship only once the season is finished.
                        // Its finishPos of 0 then hides the ordinal, and the bar shows the
                        // championship end cap instead.
                        bool seasonal_champ = series_season_data.isFinished ? series_season_data.standings == 0 : false;
                        bool is_abandoned = series_season_data.isAbandoned;

                        series_history_timelines.Add(new SeriesTimeline(league_id, current_race_count, total_race_count, final_standings, seasonal_champ, is_abandoned));

                        race_count_upper_bound = DORNEMEXMath.iMax(race_count_upper_bound, total_race_count);
                    }

                    // Rounds the scale up to the next multiple of ten, e.g. 17 becomes 20, 30
                    // stays 30, and 0 stays 0.
                    race_count_upper_bound = Mathf.CeilToInt((float)race_count_upper_bound / 10.0f) * 10;

                    seasons_history.Add(new SeasonHistory(season, race_count_upper_bound, series_history_timelines));
                }
            }

            
            m_season_count = seasons_history.Count;

            // If every season was filtered out or none exist, the histories action is skipped,
            // which avoids the empty-list selection in init_controller.
            if (m_season_count > 0)
            {
                m_screen.DoImmediateAction("InitializeHistories", seasons_history);
            }

            // Get lifetime stats.
            int championship_wins = career_company.CalcTotalChampionshipWins();
            int races = career_company.CalcTotalRaces();
            int wins = career_company.CalcTotalWins();
            float win_rate = career_company.CalcTotalWinRate();
            int average_finish = career_company.CalcAverageFinish();

            LifetimeStats lifetime_stats = new LifetimeStats(championship_wins, races, wins, win_rate, average_finish);

            // Stats are sent whether or not any season history was sent.
            m_screen.DoImmediateAction("SetStats", lifetime_stats);

            base.mach_init();
        }
        
        /// <summary>
        /// Polls input each frame in the order left, right, alternate button, cancel; only cancel
        /// ends the loop.
        /// </summary>
        protected override IEnumerator mach_update()
        {
            bool should_exit = false;

            while (!should_exit)
            {
                if (m_input_state.LEFT)
                {
                    if (m_season_count > 0)
                    {
                        m_screen.DoImmediateAction("SelectLeft");
                    }
                }
                else if (m_input_state.RIGHT)
                {
                    if (m_season_count > 0)
                    {
                        m_screen.DoImmediateAction("SelectRight");
                    }
                }
                else if (m_input_state.ALT1_BTN)
                {
                    play_sound(HandlerAction.HA_OPTION);

                    CareerCompany_LifetimeStatsHandler lifetime_stats_handler = new CareerCompany_LifetimeStatsHandler();

                    m_popup_is_up = true;
                    // Waits until the popup's screen coroutine finishes. m_popup_is_up stays true
                    // for that whole time and is reported through subscreen_popup_is_up.
                    yield return MachUIWindowManager.DoScreen(lifetime_stats_handler);
                    m_popup_is_up = false;
                }
                else if (m_input_state.CANCEL_BTN)
                {
                    ClearInput();
                    SetReturnValue(new CareerCompany_TabRootReturn(HandlerAction.HA_BACK));
                    // Ends the loop after this frame's final yield, so the handler stops once the
                    // back value is set.
                    should_exit = true;
                }

                yield return null;
            }
        }

        public override CareerCompany_TabRootReturn GetExitValue()
        {
            return new CareerCompany_TabRootReturn(HandlerAction.HA_EXIT);
        }
        
        protected override bool subscreen_popup_is_up()
        {
            return m_popup_is_up;
        }
        
        protected override string get_tab_name()
        {
            return "Career History";
        }

        protected override void child_screen_activated()
        {
            base.child_screen_activated();
        }

        protected override void child_screen_deactivated()
        {
            // Clears any pending return value when the child screen is deactivated, before the
            // base class runs.
            SetReturnValue(null);

            base.child_screen_deactivated();
        }

		private ICareerCompany get_career_company()
		{
			return GSProxy.gameState.GetCareerCompany();
		}
	}
}
