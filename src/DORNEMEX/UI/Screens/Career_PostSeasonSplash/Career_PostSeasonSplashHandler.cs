/*
 * Drives the pre-season splash. On init it pushes the current league, the season count and a
 * context-dependent description to the screen. It then waits for the accept button and exits
 * without animation.
 */
using DORNEMEX.UI.MachUI;
using System.Collections;
using DORNEMEX.GameState;
using DORNEMEX.Types;

namespace DORNEMEX.UI.Screens.Career_PostSeasonSplash
{
	public class Career_PostSeasonSplashReturn : HandlerReturn
	{

		public Career_PostSeasonSplashReturn(HandlerAction action_to_exit) : base(action_to_exit)
		{
		}
	}

	public class Career_PostSeasonSplashHandler : AMachScreenHandler<Career_PostSeasonSplashReturn>
	{
		protected override void mach_init()
		{
			var career_company = get_career_company();
			
			var leagueinfo = LeagueManager.Instance.GetCurrentLeagueInfo();
			m_screen.DoImmediateAction("SetLeague", leagueinfo);
			
			int seasonCount = career_company.GetSeasonCount();
			m_screen.DoImmediateAction("SetSeasonCount", seasonCount);

			// There are three cases. The first season of the career gets setup instructions; a
			// later season either notes that the player is continuing a team they own in this
			// league or announces a first season in it.
			string description = "";
			if (seasonCount == 1)
			{
				// The <style="Accent"> tags are TextMeshPro rich-text styles that highlight the
				// two tasks.
				description = string.Format("Before you race your first season in {0}, you need to customize your team. You'll need to choose a <style=\"Accent\">sponsor</style> and check out your <style=\"Accent\">car's paintjob</style>.", leagueinfo.fullName);
			}
			else
			{
				var cp = get_career_progress();
				var thisLeagueId = LeagueManager.Instance.GetCurrentLeagueInfo().id;
				if (cp.HasPlayerOwnedTeamInLeague(thisLeagueId))
				{
					description = string.Format("You are continuing your team in this series.");
				}
				else
				{
					description = string.Format("This will be your first season racing in {0}.", leagueinfo.shortName);
				}
			}
			m_screen.DoImmediateAction("SetDescription", description);
		}

		protected override IEnumerator mach_update()
		{
			bool should_exit = false;
			while (!should_exit)
			{
				// Input is polled once per frame, and only the accept button ends the loop; any
				// other input is ignored.
				if (m_input_state.ACCEPT_BTN)
				{
					SetReturnValue(new Career_PostSeasonSplashReturn(HandlerAction.HA_ACCEPT_NO_ANIM));
					should_exit = true;
				}
				yield return null;
			}
		}


		public override Career_PostSeasonSplashReturn GetExitValue()
		{
			return new Career_PostSeasonSplashReturn(HandlerAction.HA_EXIT);
		}

		public Career_PostSeasonSplashHandler(string name = null) : base(typeof(Career_PostSeasonSplash).ToString(), HandlerAction.HA_PRESENT)
		{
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
