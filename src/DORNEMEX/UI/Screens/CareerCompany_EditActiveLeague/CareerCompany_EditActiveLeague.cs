/*
 * Shows the player's unlocked racing series as a horizontal list of cards so they can choose one
 * to join, along with the wallet balance and the add, abandon and back prompts. A handler drives
 * the screen entirely through named messages that are registered in mach_init. "SetSeasonDisplay"
 * has to arrive before any selection or payload request, because that message creates the list's
 * buttons and picks the first selection. The other messages only set text or switch prompt objects
 * on or off.
 */
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.GameState;
using UnityEngine;
using DORNEMEX.Types;
using DORNEMEX.UI.Elements;

namespace DORNEMEX.UI.Screens.CareerCompany_EditActiveLeague
{
    public class CareerCompany_EditActiveLeague : AMachScreen
    {
        [SerializeField] TextMeshProUGUI m_title;
        [SerializeField] TextMeshProUGUI m_description;
        [SerializeField] CareerEditSeriesHorizontalListController m_season_list;
        [SerializeField] GameObject m_button_to_dupe;
        [SerializeField] TextMeshProUGUI m_wallet;
        [SerializeField] ButtonPrompt m_add_button;
        [SerializeField] ButtonPrompt m_abandon_button;
        [SerializeField] ButtonPrompt m_back_button;


        /// <summary>
        /// The registered names are the contract with the handler: immediate actions run at once,
        /// "OnInteract" is a coroutine action, and "GetSelectedPayload" is a request that returns a
        /// value.
        /// </summary>
        protected override void mach_init()
        {
            m_msg_handler_registry.RegisterImmediateAction<bool>("SetTitle", set_title);
            m_msg_handler_registry.RegisterImmediateAction<List<EditLeagueSummary>>("SetSeasonDisplay", init_seasons);
            m_msg_handler_registry.RegisterImmediateAction("SelectLeft", select_left);
            m_msg_handler_registry.RegisterImmediateAction("SelectRight", select_right);
            m_msg_handler_registry.RegisterImmediateAction<int>("SetWallet", set_wallet);
            m_msg_handler_registry.RegisterImmediateAction<bool>("ShowAddButton", show_add_button);
            m_msg_handler_registry.RegisterImmediateAction<bool>("DisableAddButton", disable_add_button);
            m_msg_handler_registry.RegisterImmediateAction<bool>("ShowAbandonButton", show_abandon_button);
            m_msg_handler_registry.RegisterImmediateAction<bool>("ShowBackButton", show_back_button);
            m_msg_handler_registry.RegisterAction("OnInteract", on_interact);
            m_msg_handler_registry.RegisterRequest<LeagueId>("GetSelectedPayload", get_selected_payload);
        }
        private void select_left()
        {
            m_season_list.SelectLeft();
        }
        private void select_right()
        {
            m_season_list.SelectRight();
        }

        /// <summary>
        /// Hands the interaction to the list controller and yields until its coroutine finishes.
        /// </summary>
        private IEnumerator on_interact()
        {
            yield return m_season_list.Interact();
        }

        /// <summary>
        /// The flag chooses between two fixed title and description pairs: true gives the "Starting
        /// Series" wording, and false gives the wording for editing series participation.
        /// </summary>
        private void set_title( bool has_not_started_career )
        {
            if( has_not_started_career)
            {
                m_title.text = "Starting Series";
                m_description.text = "Select a series to begin your racing career in.";
            }
            else
            {
                m_title.text = "Series Participation";
                m_description.text = "Edit which series you want to race in this season.";
            }

        }

        private void set_wallet ( int cash )
        {
            // Shows the raw integer with no currency or grouping format, so 12500 appears as
            // "12500".
            m_wallet.text = cash.ToString();
        }

        private void show_add_button( bool show )
        {
            m_add_button.gameObject.SetActive( show );
        }

        /// <summary>
        /// Greys the add prompt out but leaves it active, so it stays visible. Use show_add_button
        /// to hide it.
        /// </summary>
        private void disable_add_button(bool is_disabled)
        {
            m_add_button.SetGrayscale(is_disabled);
        }

        private void show_abandon_button( bool show )
        {
            m_abandon_button.gameObject.SetActive(false);
        }

        private void show_back_button(bool show)
        {
            m_back_button.gameObject.SetActive(show);
        }

        /// <summary>
        /// Takes the display name and logo from LeagueManager and attaches the LeagueId as the
        /// card's payload. get_selected_payload later reads that id back from the selected card.
        /// </summary>
        private SeriesInvolvementCardDataElement make_data_element( LeagueId series, int stars, int team_cost, bool has_team, bool is_active, bool is_abandoned)
        {
            ILeagueInfo league_info = LeagueManager.Instance.GetLeagueInfo(series);
            SeriesInvolvementCardDataElement cdde = new SeriesInvolvementCardDataElement(league_info.shortName,
                league_info.logo, stars, team_cost, has_team, is_active, is_abandoned);
            cdde.SetPayload(series);
            return cdde;
        }

        /// <summary>
        /// Builds one card data element per summary, keeping the summary order, then clones the
        /// template button once per element so the list has exactly one button for each card.
        /// </summary>
        private void init_seasons(List<EditLeagueSummary> summary_list)
        {

            List<SeriesInvolvementCardDataElement> cdde_list = new List<SeriesInvolvementCardDataElement>();
            for (int i = 0; i < summary_list.Count; i++)
            {
                EditLeagueSummary cps = summary_list[i];
                ILeagueInfo league_info = LeagueManager.Instance.GetLeagueInfo(cps.leagueId);
                cdde_list.Add(make_data_element(cps.leagueId, cps.starCount, cps.teamCost, cps.hasTeam, cps.isActive, cps.isAbandoned));
            }       
            // Instantiate the ListModules
            for (int i = 0; i < cdde_list.Count; i++)
            {
                var go = Instantiate(m_button_to_dupe);
                m_season_list.AddButton(go);
            }
            // Initialize LMC
            string id = cdde_list[0].GetId();
            m_season_list.Initialize(cdde_list, id, m_anim_system);
        }

        /// <summary>
        /// Returns the LeagueId stored on whichever card the list currently has selected.
        /// </summary>
        private LeagueId get_selected_payload()
        {
            return m_season_list.GetSelectedPayload<LeagueId>();
        }
    }
}
