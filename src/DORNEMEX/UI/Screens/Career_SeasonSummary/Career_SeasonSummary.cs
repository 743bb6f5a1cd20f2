/*
 * Fills a season summary view with the final standings list, a scatterplot of the player's finish
 * in each event, and ordinal labels for the graph's vertical axis. SetPlayer must arrive before
 * InitSummary, since the player's participant id chooses both the highlighted row and the
 * initially selected one. ActivatePopupDisplay switches between the popup and full-screen object
 * sets. SelectUp/SelectDown shift the standings window.
 */
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Screens.Career_SeasonSummary
{
    public class Career_SeasonSummary : AMachScreen
    {
        [SerializeField] GameObject[] m_popup_display_objects;
        [SerializeField] GameObject[] m_screen_display_objects;
        [SerializeField] TMPro.TextMeshProUGUI m_position_text;
        [SerializeField] TMPro.TextMeshProUGUI[] m_results_header_text;
        [SerializeField] TMPro.TextMeshProUGUI m_series_name;
        [SerializeField] TMPro.TextMeshProUGUI m_finishes_header_text;
        [SerializeField] Image m_series_logo;
        [SerializeField] MachResultsVerticalMenuController m_list_controller;
                
        [SerializeField] MachVerticalResultsVisualElement m_button_prefab;
        [SerializeField] Transform m_button_attach_point;
        [SerializeField] ScatterplotPoint m_scatterplot_point_prefab;
        [SerializeField] Transform m_season_finishes_attach_point;
        [SerializeField] GraphYAxisLabel m_graph_y_axis_prefab;
        [SerializeField] Transform m_graph_y_axis_attach_point;

        /// <summary>
        /// Set by SetPlayer and compared against each standings row's participantId.
        /// </summary>
        ParticipantId m_our_participant_id;

        /// <summary>
        /// Pool of row visuals handed to the list controller. It is filled only when empty, so
        /// later summaries reuse it.
        /// </summary>
        List<MachVerticalResultsVisualElement> m_list_of_visuals = new List<MachVerticalResultsVisualElement>();

        protected override void mach_init()
        {
            m_msg_handler_registry.RegisterImmediateAction<bool>("ActivatePopupDisplay", set_display_style);

            m_msg_handler_registry.RegisterImmediateAction<ParticipantId>("SetPlayer", set_player_participant_id);

            m_msg_handler_registry.RegisterImmediateAction<SeasonSummaryNode>("InitSummary", init_summary);

            m_msg_handler_registry.RegisterImmediateAction("SelectUp", select_up);
            m_msg_handler_registry.RegisterImmediateAction("SelectDown", select_down);
        }

        IEnumerator on_interact()
        {
            yield break;
        }

        private void select_up()
        {
            m_list_controller.ShiftWindowUp();
        }
        private void select_down()
        {
            m_list_controller.ShiftWindowDown();
        }

        void set_player_participant_id(ParticipantId player)
        {
            m_our_participant_id = player;
        }

        /// <summary>
        /// Each popup object is shown exactly when each screen object is hidden, so only one layout
        /// is visible.
        /// </summary>
        void set_display_style(bool is_popup)
        {
            foreach (var item in m_popup_display_objects)
            {
                item.SetActive(is_popup);
            }

            foreach (var item in m_screen_display_objects)
            {
                item.SetActive(!is_popup);
            }
        }

        void init_summary(SeasonSummaryNode season_summary)
        {
            var cp = get_career_progress();
            var cc = get_career_company();

            ILeagueInfo series_info = LeagueManager.Instance.GetLeagueInfo(season_summary.league);

            // The pack size of the current season sets the scale of both the scatterplot and the
            // axis labels.
            int seasonLength = cp.GetCurrentSeasonProgressViewModel().GetMaxPackSize();
            
            // The +1 turns the zero-based standingsPosition into a one-based place before it is
            // made an ordinal string.
            m_position_text.text = " " + StringUtil.MakeOrdinalString(season_summary.standingsPosition + 1);
            
            Array.ForEach(m_results_header_text, (t) =>
            {
                t.text = string.Format("Season {0} Summary", cc.GetSeasonCount());
            });
            
            m_series_name.text = series_info.shortName;

            m_finishes_header_text.text = string.Format("My Season {0} Finishes", cc.GetSeasonCount());

            m_series_logo.sprite = series_info.logo;
            initialize_controller_race_results(season_summary);

            int numEvents = season_summary.playerPositionDuringSeason.Length;
            int numShowcaseEvents = 0;

            for (int iEvent = 0; iEvent < numEvents; ++iEvent)
            {
                var scatterplotPoint = instantiate_prefab(m_season_finishes_attach_point, m_scatterplot_point_prefab);
                bool isShowcase = cp.IsEventShowcase(season_summary.league, season_summary.playerPositionDuringSeason[iEvent].eventId);
                // Showcase events are numbered separately, while race labels use the event index.
                // With event 3 of 5 a showcase, the labels are Race 1, Race 2, Showcase 1, Race 4,
                // Race 5.
                if (isShowcase)
                    ++numShowcaseEvents;

                // The result is divided by seasonLength - 1, so a result of 19 with a seasonLength
                // of 40 gives 19/39 ≈ 0.49. iMax keeps the divisor at least 1, so a length of 0 or
                // 1 does not divide by zero.
                float yPos = ((float)season_summary.playerPositionDuringSeason[iEvent].result / (float)DORNEMEXMath.iMax(seasonLength - 1, 1));

                scatterplotPoint.SetData(yPos, isShowcase ? $"Showcase {numShowcaseEvents}" : $"Race {iEvent + 1}", "", isShowcase);
            }

            int seasonFinishBracketSize = 10;
            // Labels are placed every 10 places. For a seasonLength of 36, numYAxisItems is 3 and
            // the loop writes four labels: 1st, 10th, 20th and 30th, the first raised from 0 to 1
            // by iMax.
            int numYAxisItems = Mathf.CeilToInt((float)(seasonLength/seasonFinishBracketSize));

            for (int iYAxisItem = 0; iYAxisItem <= numYAxisItems; ++iYAxisItem)
            {
                GraphYAxisLabel yLabel = instantiate_prefab(m_graph_y_axis_attach_point, m_graph_y_axis_prefab);
                yLabel.SetData(StringUtil.MakeOrdinalString(DORNEMEXMath.iMax(iYAxisItem * seasonFinishBracketSize, 1)), true);

                LayoutElement layout = yLabel.gameObject.GetComponent<LayoutElement>();
                if (layout != null)
                {
                    // The first label is excluded from layout, so the layout group positions only
                    // the remaining labels.
                    layout.ignoreLayout = iYAxisItem == 0;
                }
            }

            // Forces the axis layout to be computed now instead of at the next layout pass, so the
            // labels are placed immediately.
            LayoutRebuilder.ForceRebuildLayoutImmediate(m_graph_y_axis_attach_point.GetComponent<RectTransform>());
        }

        void initialize_controller_race_results(SeasonSummaryNode season_summary)
        {
            List<MachResultsDataElement> data_list = new List<MachResultsDataElement>();

            var allRaceResults = season_summary.standingsResults;

            if (m_list_of_visuals.Count < 1)
            {
                create_points_visual_elements();
            }

            // If no row matches the player, the first row is selected; if several match, the last
            // one wins.
            int player_pos_in_points = 0;

            for (int i = 0; i < allRaceResults.Length; ++i)
            {
                data_list.Add(create_data_element(allRaceResults[i], true));

                if (allRaceResults[i].participantId == m_our_participant_id)
                {
                    player_pos_in_points = i;
                }
            }

            // The selected id comes from the player's data element, so the list opens on the
            // player's row.
            string selectedId = (data_list[player_pos_in_points] as IMachMenuButtonDisplayable).GetId();

            m_list_controller.Initialize(data_list, m_list_of_visuals, selectedId, m_anim_system);
        }

        private void create_points_visual_elements()
        {
            int visibleListSize = m_list_controller.GetVisibleListSize();
            for (int i = 0; i < visibleListSize; ++i)
            {
                m_list_of_visuals.Add(instantiate_prefab(m_button_attach_point, m_button_prefab));
            }
        }

        /// <summary>
        /// Clones the prefab's whole GameObject and parents it under xform. Local position and
        /// scale are reset because SetParent keeps the world transform by default. Returns the
        /// clone's matching component.
        /// </summary>
        private T instantiate_prefab<T>(Transform xform, T prefab_component) where T : Component
        {
            var obj = UnityEngine.Object.Instantiate(prefab_component.gameObject);
            obj.transform.SetParent(xform);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;

            return obj.GetComponent<T>();
        }

        MachResultsDataElement create_data_element(SPParticipantStandingsDisplayRow result_info, bool use_points_pos)
        {
            // Both position fields are treated as zero-based. This screen always passes true, so
            // the row shows pointsPos + 1.
            int positioninlist = use_points_pos ? result_info.pointsPos + 1 : result_info.bracketPos + 1;

            // Playoff points read "--" only when they are zero and the driver is not eligible; an
            // eligible driver with zero shows "0".
            string playoffPoints = result_info.playoffPoints == 0 && !result_info.playoffPointEligible ? "--" : result_info.playoffPoints.ToString();

            // The final argument flags the player's own row.
            return new MachResultsDataElement(result_info.driverName, positioninlist.ToString(), result_info.championshipPoints.ToString(),
                    result_info.winTotal.ToString(), playoffPoints, false, false, result_info.LookupDriverNumberImg(), result_info.participantId == m_our_participant_id);
        }

        private ICareerCompany get_career_company()
        {
            return GSProxy.gameState.GetCareerCompany();
        }

        private ICareerProgress get_career_progress()
        {
            return GSProxy.gameState.GetCareerProgress();
        }
    }
}
