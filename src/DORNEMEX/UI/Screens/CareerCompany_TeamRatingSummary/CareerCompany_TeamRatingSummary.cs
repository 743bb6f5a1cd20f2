/*
 * Lists every league's team-rating card in a vertical menu and shows the overall star total.
 * InitializeStarSummaries builds one card data element per summary, clones the template button
 * once per element and initializes the controller. SelectUp and SelectDown scroll the menu, and
 * SetTotalStarCount writes the total as text.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.Types;
using DORNEMEX.GameState;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.Screens.CareerCompany_TeamRatingSummary
{
	public class CareerCompany_TeamRatingSummary : AMachScreen
	{
		[SerializeField] private ElementControllers.MachElementControllers.CareerTeamRatingSummaryVerticalMenuController
			m_controller;

		[SerializeField] private GameObject m_button_to_dupe;

		[SerializeField] private TextMeshProUGUI m_total_star_count;

		protected override void mach_init()
		{
			m_msg_handler_registry.RegisterImmediateAction<List<StarSummaryDisplay>>("InitializeStarSummaries", init_controller);

			m_msg_handler_registry.RegisterImmediateAction("SelectUp", m_controller.ScrollUp);
			m_msg_handler_registry.RegisterImmediateAction("SelectDown", m_controller.ScrollDown);

			m_msg_handler_registry.RegisterImmediateAction<int>("SetTotalStarCount", set_total_star_count);
		}

		/// <summary>
		/// Expects a non-empty list, because the first card's id is read and passed to Initialize
		/// with the data.
		/// </summary>
		private void init_controller(List<StarSummaryDisplay> star_summaries)
		{
			List<TeamRatingCardDataElement> datas = new List<TeamRatingCardDataElement>();

			for(int i = 0; i < star_summaries.Count; ++i)
			{
				datas.Add(make_data_element(star_summaries[i]));
			}

			for(int i = 0; i < datas.Count; ++i)
			{
				GameObject go = Instantiate(m_button_to_dupe);

				m_controller.AddButton(go, 20f);
			}

			string id = datas[0].GetId();

			m_controller.Initialize(datas, id, m_anim_system);
		}

		private TeamRatingCardDataElement make_data_element(StarSummaryDisplay summary)
		{
			// Name and logo come from the league registry, keyed by the summary's league id; that
			// same id becomes the card's payload.
			ILeagueInfo info = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(summary.leagueId);

			TeamRatingCardDataElement dataElement =
				new TeamRatingCardDataElement(info.shortName, info.logo, summary);

			dataElement.SetPayload<LeagueId>(summary.leagueId);

			return dataElement;
		}

		private void set_total_star_count(int count)
		{
			m_total_star_count.text = count.ToString();
		}
	}
}
