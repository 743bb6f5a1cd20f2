/*
 * Runs the team-rating summary screen. On initialization it fetches all star summaries and the
 * total star count from the career company and sends them to the screen before the base setup
 * runs. It then polls input each frame until cancel.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.AudioSystem;
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.UI.MachUI;
using DORNEMEX.Utility;

namespace DORNEMEX.UI.Screens.CareerCompany_TeamRatingSummary
{
	public class CareerCompany_TeamRatingSystemReturn : HandlerReturn
	{
		public CareerCompany_TeamRatingSystemReturn(HandlerAction action_on_exit) : base(action_on_exit) { }
	}

	public class CareerCompany_TeamRatingSummaryHandler : AMachScreenHandler<CareerCompany_TeamRatingSystemReturn>
	{
		public CareerCompany_TeamRatingSummaryHandler() : base(typeof(CareerCompany_TeamRatingSummary).ToString(), HandlerAction.HA_PRESENT)
		{}

		protected override void mach_init()
		{
			ICareerCompany cc = get_career_company();

			List<StarSummaryDisplay> summaries = cc.GetAllStarSummaries();

			m_screen.DoImmediateAction("InitializeStarSummaries", summaries);

			m_screen.DoImmediateAction("SetTotalStarCount", cc.GetTotalStarCount());

			base.mach_init();
		}

		protected override IEnumerator mach_update()
		{
			bool should_exit = false;

			// At most one input acts per frame, checked in the order up, down, cancel; cancel
			// records HA_BACK and ends the loop.
			while(!should_exit)
			{
				if(m_input_state.UP)
				{
					m_screen.DoImmediateAction("SelectUp");
				}
				else if(m_input_state.DOWN)
				{
					m_screen.DoImmediateAction("SelectDown");
				}
				else if(m_input_state.CANCEL_BTN)
				{
					SetReturnValue(new CareerCompany_TeamRatingSystemReturn(HandlerAction.HA_BACK));

					should_exit = true;
				}

				yield return null;
			}
		}

		public override CareerCompany_TeamRatingSystemReturn GetExitValue()
		{
			return new CareerCompany_TeamRatingSystemReturn(HandlerAction.HA_EXIT);
		}

		private ICareerCompany get_career_company()
		{
			return GSProxy.gameState.GetCareerCompany();
		}
	}
}
