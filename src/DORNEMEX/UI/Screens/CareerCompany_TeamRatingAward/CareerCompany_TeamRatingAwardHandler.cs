/*
 * Drives the team-rating award screen from a NewStarAwardedDisplay, which holds the league's star
 * summary before and after the award. Initialization shows the earlier summary, or a zeroed copy
 * of the final one when there is no earlier summary, together with the series name and a hidden
 * accept prompt. The update coroutine then awards each missing base star and then each missing DLC
 * star, one at a time, refreshing the card after each. Finally it shows the prompt and waits for
 * accept or cancel.
 */
using System.Collections;
using UnityEngine;
using DORNEMEX.AudioSystem;
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.UI.MachUI;

namespace DORNEMEX.UI.Screens.CareerCompany_TeamRatingAward
{
	public class CareerCompany_TeamRatingAwardReturn : HandlerReturn
	{
		public CareerCompany_TeamRatingAwardReturn(HandlerAction action_on_exit) : base(action_on_exit) { }
	}

	public class CareerCompany_TeamRatingAwardHandler : AMachScreenHandler<CareerCompany_TeamRatingAwardReturn>
	{
		/// <summary>
		/// Both delays use WaitForSecondsRealtime, so the time scale does not affect them: 0.8
		/// seconds before the first star and 0.3 seconds between presenting a star and flying it.
		/// </summary>
		private const float STARTING_DELAY = 0.8f;
		private const float INNER_DELAY = 0.3f;

		private NewStarAwardedDisplay m_nsad;

		public CareerCompany_TeamRatingAwardHandler(NewStarAwardedDisplay nsad) : base(typeof(CareerCompany_TeamRatingAward).ToString(), HandlerAction.HA_PRESENT)
		{
			m_nsad = nsad;
		}

		public override CareerCompany_TeamRatingAwardReturn GetExitValue()
		{
			return new CareerCompany_TeamRatingAwardReturn(HandlerAction.HA_EXIT);
		}

		protected override void mach_init()
		{
			ICareerProgress progress = get_career_progress();

			if(m_nsad.originalStarSummary != null)
				m_screen.DoImmediateAction("SetStarSummary", m_nsad.originalStarSummary);
			else
			{
				// Keeps the league, DLC unlock and maxima from the final summary but zeroes every
				// current count, so each earned star is animated onto an empty card.
				StarSummaryDisplay dummy = new StarSummaryDisplay();

				dummy.leagueId = m_nsad.finalStarSummary.leagueId;
				dummy.hasUnlockedDLC = m_nsad.finalStarSummary.hasUnlockedDLC;
				dummy.currentStars = 0;
				dummy.maxStars = m_nsad.finalStarSummary.maxStars;
				dummy.currentDLCStars = 0;
				dummy.maxDLCStars = m_nsad.finalStarSummary.maxDLCStars;
				dummy.currentValues = new StarDisplay();

				dummy.currentValues.carUpgradePercent = 0f;
				dummy.currentValues.championshipWins = 0;
				dummy.currentValues.fans = 0;
				dummy.currentValues.wins = 0;

				m_screen.DoImmediateAction("SetStarSummary", dummy);
			}

			ILeagueInfo league = Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(m_nsad.finalStarSummary.leagueId);

			m_screen.DoImmediateAction("SetSeriesName", league.shortName);

			m_screen.DoImmediateAction("ShowAcceptButton", false);

			base.mach_init();
		}

		protected override IEnumerator mach_update()
		{
			ICareerProgress progress = get_career_progress();

			NewStarAwardedDisplay nsad = progress.GetNewStarAwardedDisplay();

			yield return new WaitForSecondsRealtime(STARTING_DELAY);

			// With an earlier summary of 2 stars and a final summary of 4, stars 2 and 3 are
			// awarded; with no earlier summary, counting starts at 0.
			int start = m_nsad.originalStarSummary != null ? m_nsad.originalStarSummary.currentStars : 0;
			int end = m_nsad.finalStarSummary.currentStars;

			yield return award_stars(start, end, false);

			start = m_nsad.originalStarSummary != null ? m_nsad.originalStarSummary.currentDLCStars : 0;
			end = m_nsad.finalStarSummary.currentDLCStars;

			yield return award_stars(start, end, true);

			m_screen.DoImmediateAction("ShowAcceptButton", true);

			// The return value is set before the wait, so HA_UNPRESENT is what the handler holds
			// when accept or cancel ends the coroutine.
			SetReturnValue(new CareerCompany_TeamRatingAwardReturn(HandlerAction.HA_UNPRESENT));

			bool should_exit = false;

			while(!should_exit)
			{
				if(m_input_state.ACCEPT_BTN || m_input_state.CANCEL_BTN)
				{
					should_exit = true;
				}

				yield return null;
			}
		}

		private IEnumerator award_stars(int start, int end, bool is_dlc)
		{
			// An end at or below start awards nothing. After each animation, the earlier summary's
			// count field is incremented and the summary is resent, so the card shows the star
			// that just landed.
			for(int i = start; i < end; ++i)
			{
				yield return award_star(i, is_dlc);

				if(m_nsad.originalStarSummary != null)
				{
					if(!is_dlc)
						m_nsad.originalStarSummary.currentStars++;
					else
						m_nsad.originalStarSummary.currentDLCStars++;

					m_screen.DoImmediateAction("SetStarSummary", m_nsad.originalStarSummary);
				}
			}
			//fail safe
			if(is_dlc)
				m_screen.DoImmediateAction("SetStarSummary", m_nsad.finalStarSummary);

			yield return null;
		}

		/// <summary>
		/// Presentation and flight run as awaited screen actions, so one star's sequence finishes
		/// before the next begins.
		/// </summary>
		private IEnumerator award_star(int star, bool is_dlc)
		{
			yield return m_screen.DoAction("PresentStar");

			yield return new WaitForSecondsRealtime(INNER_DELAY);

			yield return m_screen.DoAction("AnimateAddStar", new StarAnimationInfo(star, is_dlc));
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
