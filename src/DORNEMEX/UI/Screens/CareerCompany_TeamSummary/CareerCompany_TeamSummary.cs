/*
 * Shows a career company's summary and a vertical selection menu, driven by string-keyed messages
 * registered in mach_init. Nothing is drawn until a handler sends "InitializeCompanyDisplay" and
 * "InitializeSelectionMenu". Company data arrives as a CompanyDisplayData and fills the logo, the
 * name labels, the counts and one LeagueTeamDisplay per league summary. Menu data arrives as
 * TeamSummaryButtonPacket entries, which become SeasonHomeMenuButton instances handed to
 * m_season_home_controller. That controller then owns selection: the later "SelectUp",
 * "SelectDown", "OnInteract" and "GetSelectedId" messages are forwarded to it, so they rely on the
 * menu having been initialized.
 */
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.MachUI;
using System.Collections.Generic;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using UnityEngine;
using DORNEMEX.UI.Elements.MachElements;
using UnityEngine.UI;
using TMPro;
using DORNEMEX.GameState;
using DORNEMEX.Utility;



namespace DORNEMEX.UI.Screens.CareerCompany_TeamSummary
{
    public class CareerCompany_TeamSummary : AMachScreen
    {

        [SerializeField]
        private Image               m_company_logo;
        [SerializeField]
        private TextMeshProUGUI[]   m_company_name;
        [SerializeField]
        private TextMeshProUGUI     m_star_count;
        [SerializeField]
        private TextMeshProUGUI     m_trophy_count;
        [SerializeField]
        private TextMeshProUGUI     m_owned_team_count;
        [SerializeField]
        private LeagueTeamDisplay   m_league_team_prefab;
        [SerializeField]
        private Transform           m_league_display_attach_point;
        [SerializeField]
        private SeasonHomeVerticalMenuController        m_season_home_controller;
        /// <summary>
        /// The full-size prefab below is used for the first menu entry only; every later entry uses
        /// this small one.
        /// </summary>
        [SerializeField]
        private SeasonHomeMenuButton                    m_vertical_button_prefab_small;
        [SerializeField]
        private SeasonHomeMenuButton                    m_vertical_button_prefab;
        [SerializeField]
        private RectTransform                           m_vertical_button_attach_point;
        [SerializeField]
        private ButtonPrompt                            m_change_team_name_button; 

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
            m_msg_handler_registry.RegisterImmediateAction<CompanyDisplayData>("InitializeCompanyDisplay", init_team_display);

            m_msg_handler_registry.RegisterImmediateAction<List<TeamSummaryButtonPacket>>("InitializeSelectionMenu", init_home_menu);
            m_msg_handler_registry.RegisterImmediateAction("SelectDown", select_down);
            m_msg_handler_registry.RegisterImmediateAction("SelectUp", select_up);

            m_msg_handler_registry.RegisterImmediateAction<bool>("ShowChangeNameButton", show_change_name_button);

            // Unlike the entries above, Interact goes through RegisterAction, and the selected id
            // goes through RegisterRequest<string>, which hands the controller's current id back
            // to the sender.
            m_msg_handler_registry.RegisterAction("OnInteract", m_season_home_controller.Interact);
            m_msg_handler_registry.RegisterRequest<string>("GetSelectedId", m_season_home_controller.GetCurrentSelectedID);
        }
        private void show_change_name_button(bool show)
        {
            m_change_team_name_button.gameObject.SetActive(show);
        }
        /// <summary>
        /// Builds the menu from top to bottom. The first button sits at (0, -40) and each later one
        /// is shifted left to x = -110; after a button is placed, the y offset drops by 90 for the
        /// first button and by 70 for the others. For three packets the y positions are -40, -130
        /// and -200. The packet list must not be empty, since the first packet's id becomes the
        /// initial selection and indexing an empty list throws.
        /// </summary>
        private void init_home_menu(List<TeamSummaryButtonPacket> packets)
        {
            List<BasicTitleImageDataElement> _packetElementList = new List<BasicTitleImageDataElement>();
            for (int i = 0; i < packets.Count; i++)
            {
                // Only id and title are carried over; the element list keeps the packet order,
                // which is also the on-screen order.
                _packetElementList.Add(new BasicTitleImageDataElement(packets[i].id, packets[i].title));
            }

            const float position_x = -40f;

            List<SeasonHomeMenuButton> menu_button_list = new List<SeasonHomeMenuButton>();

            float decrement_offset = position_x;
            for (int i = 0; i < _packetElementList.Count; i++)
            {
                bool is_first = i == 0;

                SeasonHomeMenuButton _seasonHomeMenuButton = Object.Instantiate(is_first ? m_vertical_button_prefab   :  m_vertical_button_prefab_small);
                // Passing false keeps the prefab's local layout relative to the attach point, so
                // the localPosition set next is measured from that point.
                _seasonHomeMenuButton.transform.SetParent(m_vertical_button_attach_point, false);

                _seasonHomeMenuButton.transform.localPosition = new Vector3(is_first ? 0f : -110, decrement_offset, 0f);

                decrement_offset -= is_first ? 90f : 70f ;

                menu_button_list.Add(_seasonHomeMenuButton.GetComponent<SeasonHomeMenuButton>());
            }

            string initially_selected_id = _packetElementList[0].GetId();

            // Elements and buttons are built in the same loop, so the two lists the controller
            // receives line up index for index.
            m_season_home_controller.Initialize(_packetElementList, menu_button_list, initially_selected_id, m_anim_system);
        }

        /// <summary>
        /// Fills the header from the data and rebuilds the league list from scratch on each call.
        /// Old league entries are destroyed first. Unity defers Destroy to the end of the frame, so
        /// removing children while iterating the transform does not disturb the loop, but the old
        /// objects stay present until then.
        /// </summary>
        private void init_team_display(CompanyDisplayData teamData)
        {
            m_company_logo.sprite = teamData.companyLogo;
            foreach (TextMeshProUGUI t in m_company_name)
            {
                t.text = teamData.companyName;

            }
            m_trophy_count.text              = teamData.totalTrophies + "";
            // The star total comes straight from the data, not from summing the per-league star
            // counts passed to each display.
            int _star_count                 = teamData.starCount;
            int _owned_team_count           = 0;


            foreach (Transform item in m_league_display_attach_point.transform)
            {
                GameObject.Destroy(item.gameObject);
            }

            for (int i = 0; i < teamData.leagueTeamSummaries.Count; i++)
            {
                var inst = Object.Instantiate<LeagueTeamDisplay>(m_league_team_prefab);
                inst.transform.SetParent(m_league_display_attach_point, false);
                LeagueTeamSummaryData summary_data = teamData.leagueTeamSummaries[i];

                inst.SetData(summary_data.GetLeagueLogo(),
                             summary_data.GetStarCount(),
                             summary_data.IsLeagueTeamStarted(),
                             summary_data.IsPlayerCurrentlyInLeague());

                // Only leagues whose team has been started count as owned; for example, five
                // summaries with two started give an owned count of 2.
                if (summary_data.IsLeagueTeamStarted())
                {
                    _owned_team_count++;
                }
            }
            m_star_count.text       = _star_count + "";
            // With at least one owned team, the label reads the count, " RACING TEAM" and whatever
            // suffix StringUtil.PluralSuffix gives for that count; with none, it falls back to
            // "AVAILABLE SERIES".
            m_owned_team_count.text = _owned_team_count > 0 ? _owned_team_count + " RACING TEAM" + StringUtil.PluralSuffix(_owned_team_count) : "AVAILABLE SERIES";
        }
    }

    /// <summary>
    /// Fixed menu title strings for this screen; CONTINUE, NEXT_SEASON and REVIEW_SEASON keep a
    /// trailing space as part of their value.
    /// </summary>
    internal class CC_TS_Constants
    {
        public const string CONTINUE        = "CONTINUE SEASON ";
        public const string STARTING        = "START INTRO SEASON";
        public const string EDIT_ACTIVE     = "EDIT SERIES PARTICIPATION"; 
        public const string NEXT_SEASON     = "START SEASON ";
        public const string REVIEW_SEASON   = "REVIEW SEASON ";
        public const string OPTIONS         = "CAREER OPTIONS";
    }

    /// <summary>
    /// Carries everything init_team_display needs in one message payload. The fields are readonly,
    /// but leagueTeamSummaries holds a reference to the caller's list, so later changes to that
    /// list are seen through this struct.
    /// </summary>
    internal struct CompanyDisplayData
    {
        public readonly Sprite                      companyLogo;
        public readonly string                      companyName;
        public readonly int                         totalTrophies;
        public readonly int                         starCount;
        public readonly List<LeagueTeamSummaryData> leagueTeamSummaries;

        public CompanyDisplayData(Sprite company_logo, string company_name, int total_trophies, int star_count, List<LeagueTeamSummaryData> league_team_list)
        {
            companyLogo         = company_logo;
            companyName         = company_name;
            totalTrophies       = total_trophies;
            starCount           = star_count;
            leagueTeamSummaries = league_team_list;
        }
    }

    /// <summary>
    /// One menu entry: the title becomes the entry's text, and the id identifies it for selection,
    /// with the first packet's id selected initially.
    /// </summary>
    internal struct TeamSummaryButtonPacket
    {
        public readonly string id;
        public readonly string title;

        public TeamSummaryButtonPacket(string _id, string _title)
        {
            id              = _id;
            title           = _title;
        }
    }
}
