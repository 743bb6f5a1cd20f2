/*
 * Shows the active career series as selectable cards, with a season title and an overall progress
 * bar and percentage. "SetSeasonDisplay" builds the cards and the progress totals from
 * CareerProgressSummary entries. The other messages set the title and description or move and read
 * the selection. Each card carries its LeagueId as payload, which "GetSelectedPayload" returns to
 * the handler.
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
using DORNEMEX.Utility;

namespace DORNEMEX.UI.Screens.CareerCompany_LeagueCareerSelection
{
    public class CareerCompany_LeagueCareerSelection : AMachScreen
    {
        [SerializeField] TextMeshProUGUI m_title;
        [SerializeField] TextMeshProUGUI m_description;
        [SerializeField] TextMeshProUGUI m_season_percentage;
        [SerializeField] FillBar m_total_progression_bar;
        [SerializeField] CareerSeriesSelectHorizontalListController m_season_list;
        [SerializeField] GameObject m_button_to_dupe;
        protected override void mach_init()
        {
            m_msg_handler_registry.RegisterImmediateAction<int>("SetSeasonCount", set_season_count);
            m_msg_handler_registry.RegisterImmediateAction<bool>("SetSeasonFinished", set_season_finished);
            m_msg_handler_registry.RegisterImmediateAction<List<CareerProgressSummary>>("SetSeasonDisplay", init_seasons);
            m_msg_handler_registry.RegisterImmediateAction("SelectLeft", select_left);
            m_msg_handler_registry.RegisterImmediateAction("SelectRight", select_right);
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

        private IEnumerator on_interact()
        {
            yield return m_season_list.Interact();
        }

        /// <summary>
        /// A count of 1 or more shows "Season N", and 0 or a negative count shows "Intro Season".
        /// For example, 3 shows "Season 3".
        /// </summary>
        private void set_season_count(int count)
        {
            if (count >= 1)
                m_title.text = "Season " + count;
            else
                m_title.text = "Intro Season";
        }

        /// <summary>
        /// The flag picks review wording once the season is finished and selection wording while
        /// series are still active.
        /// </summary>
        private void set_season_finished(bool finished)
        {
            if (finished)
                m_description.text = "Select a <style=\"Accent\">series</style> to review.";
            else
                m_description.text = "Select which <style=\"Accent\">active series</style> you'd like to race.";
        }
        /// <summary>
        /// When no car performance packet exists, the car value and max both default to 1, so the
        /// card shows a full 1 of 1 instead of dividing by zero.
        /// </summary>
        private CareerSeriesDataElement make_data_element( CareerProgressSummary cps, 
                                                            CarPerformanceDisplayPacket cpdp,
                                                            bool is_season_finished)
        {
            ILeagueInfo league_info = LeagueManager.Instance.GetLeagueInfo(cps.leagueId);
            int car_value = cpdp != null ? cpdp.totalInstalled : 1;
            int car_max = cpdp != null ? cpdp.maxInstalled : 1;
            CareerSeriesDataElement cdde = new CareerSeriesDataElement(league_info.shortName,
                league_info.logo, cps.nextTrack, is_season_finished,
                cps.isRaceAShowcase, cps.raceCount, cps.totalRaceCount,
                cps.currentStandings, car_value, car_max);
            cdde.SetPayload(cps.leagueId);
            return cdde;
        }

        /// <summary>
        /// Builds the cards and adds up race progress across all series for the overall bar. It
        /// then clones one template button per card and initializes the list with the first card
        /// selected.
        /// </summary>
        private void init_seasons(List<CareerProgressSummary> summary_list)
        {

            List<CareerSeriesDataElement> cdde_list = new List<CareerSeriesDataElement>();
            int total_race_progress = 0;
            int max_indexes = 0;
            for (int i = 0; i < summary_list.Count; i++)
            {
                CareerProgressSummary cps = summary_list[i];
                bool is_season_finished = cps.recentCareerProgressState == CareerProgressState.END_OF_SEASON;
                cdde_list.Add(make_data_element(cps, cps.carPerformancePacket, is_season_finished));
                // A finished season counts every race, while an unfinished one counts raceCount -
                // 1, since the current race isn't complete. For example, a finished series at
                // 10/10 and an active one at race 4 of 10 give 10 + 3 = 13 out of 20, so 0.65 is
                // passed to the percentage string.
                total_race_progress += is_season_finished ? cps.raceCount : cps.raceCount -1;
                max_indexes += cps.totalRaceCount;
            }
            
            // Keeps the divisor at 1 or more, so an empty list gives 0 / 1 instead of a division
            // by zero.
            max_indexes = Mathf.Max(max_indexes, 1);
            m_total_progression_bar.SetFillBar(total_race_progress, max_indexes);
            m_season_percentage.text = string.Format("{0} Complete", StringUtil.MakePercentageString(total_race_progress / (float)max_indexes));
            // Instantiate the ListModules
            for (int i = 0; i < cdde_list.Count; i++)
            {
                var go = Instantiate(m_button_to_dupe);
                m_season_list.AddButton(go);
            }
            // Initialize LMC
            string id = cdde_list.Count > 0 ? cdde_list[0].GetId() : null;
            m_season_list.Initialize(cdde_list, id, m_anim_system);
        }

        private LeagueId get_selected_payload()
        {
            return m_season_list.GetSelectedPayload<LeagueId>();
        }
    }
}
