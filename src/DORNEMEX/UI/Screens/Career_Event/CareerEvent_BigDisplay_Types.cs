/*
 * Plain data carriers for the career event big display and its button prompts. They hold the menu
 * button labels and the bundle of team, event, season and performance figures shown on the big
 * display. There are also small records for installed parts, prompt visibility, career totals, and
 * button labels with their payloads. These types only hold values; callers fill them and screens
 * read them.
 */
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.GameState;


namespace DORNEMEX.UI.Screens.Career_Event
{
    public class CE_Constants
    {
        /// <summary>
        /// Text of the event screen's menu buttons as shown to the player.
        /// </summary>
        public const string START_NEXT_EVENT = "Start Next Event";
        public const string START_SHOWCASE = "Start Showcase";
        public const string CAREER_SETTINGS = "Career Options";
        public const string SIMULATE_RACE = "Hire Hot Seat Driver";
        public const string COMPANY_BUTTON = "Manage Company";
    }

    public class BigDisplayParams
    {
        /// <summary>
        /// show false marks an empty placeholder; only the full constructor sets it to true.
        /// </summary>
        public bool show;
        public bool showIncentive;
        public LeagueId league;
        public ITeamDisplay team;
        public IncentiveDisplay incentive;
        public SeasonEvent seasonEventInfo;
        public int raceCount;
        public int totalRaceCount;
        public int seasonCount;
        public int currentWeekCount;

        public List<CarPartScreenDisplay> installedCarParts;
        public CarPerformanceDisplayPacket performanceDisplayParams;

        public ICompanyManager businessManager;
        public ICompanyManager facilityManager;
        public ICompanyManager hireableManager;

        /// <summary>
        /// Builds a placeholder with no team, where the counts and performance values are -1 and
        /// the league is Invalid. showIncentive and currentWeekCount are not assigned here, so they
        /// keep false and 0.
        /// </summary>
        public BigDisplayParams()
        {
            show = false;
            team = null;
            league = LeagueId.Invalid;
            incentive = null;
            seasonEventInfo = null;
            seasonCount = -1;
            raceCount = -1;
            totalRaceCount = -1;
            installedCarParts = new List<CarPartScreenDisplay>();
            performanceDisplayParams = new CarPerformanceDisplayPacket(-1, -1, -1, -1);
            businessManager = null;
            facilityManager = null;
            hireableManager = null;
        }

        public BigDisplayParams(
            ITeamDisplay _team,
            IncentiveDisplay _incentive,
            SeasonEvent _event,
            List<CarPartScreenDisplay> installed_parts,
            int total_performance,
            int max_performance,
            int max_possible_performance,
            int max_purchased_performance,
            int race_count,
            int total_race_count,
            int season_count,
            int current_week_count,
            bool show_incentive,
            ICompanyManager business_manager,
            ICompanyManager facility_manager,
            ICompanyManager hireable_manager)
        {
            show = true;
            team = _team;
            incentive = _incentive;
            seasonEventInfo = _event;
            showIncentive = show_incentive;
            seasonCount = season_count;
            currentWeekCount = current_week_count;
            raceCount = race_count;
            totalRaceCount = total_race_count;
            // The league is read from the team, so _team must not be null.
            league = _team.league;
            installedCarParts = installed_parts;
            // Packs the four performance figures together in the order total, max, max possible,
            // max purchased.
            performanceDisplayParams = new CarPerformanceDisplayPacket(total_performance, max_performance, max_possible_performance, max_purchased_performance);
            businessManager = business_manager;
            facilityManager = facility_manager;
            hireableManager = hireable_manager;
        }
    }

    /// <summary>
    /// Pairs a part's display data with the name of the department it is listed under.
    /// </summary>
    public class CarPartScreenDisplay
    {
        public CarPartDisplay carPartInfo;
        public string departmentName;

        public CarPartScreenDisplay(CarPartDisplay car_part_display, string department_name)
        {
            carPartInfo = car_part_display;
            departmentName = department_name;
        }
    }

    public class ShowButtonPromptsParams
    {
        /// <summary>
        /// Visibility of the cancel prompt and the two alternate prompts, in constructor order.
        /// </summary>
        public bool showCancel;
        public bool showAlt1;
        public bool showAlt2;

        public ShowButtonPromptsParams(bool cancel, bool alt1, bool alt2)
        {
            showCancel = cancel;
            showAlt1 = alt1;
            showAlt2 = alt2;
        }
    }

    public class CareerStatusDisplay
    {
        public long moneyCount;
        public long fanCount;
        public int starCount;

        public CareerStatusDisplay(
            long money_count,
            long fan_count,
            int star_count)
        {
            moneyCount = money_count;
            fanCount = fan_count;
            starCount = star_count;
        }
    }

    /// <summary>
    /// ButtonInfo is a struct, so each copy has its own fields. The two-argument constructor shows
    /// the button, while the three-argument one lets the caller hide it.
    /// </summary>
    public struct ButtonInfo
    {
        public string label;
        public string payload;
        public bool show;

        public ButtonInfo(string _label, string _payload)
        {
            label = _label;
            payload = _payload;
            show = true;
        }

        public ButtonInfo(string _label, string _payload, bool _show)
        {
            label = _label;
            payload = _payload;
            show = _show;
        }
    }
}
