/*
 * Static helpers for career screens. They read live career state through GSProxy and
 * GameDataManager, and they turn enums and numbers into display strings and colors. They also
 * count unassigned managers and pending postseason plans, and run the garage paint-job swap as a
 * coroutine. Other helpers pick a series the player can use and order league summaries. The
 * private getters at the bottom fetch career progress or company again on every call, so nothing
 * is cached between calls.
 */
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.Game;
using System;
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.UI;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens;

using UnityEngine;

namespace DORNEMEX.Utility
{
	public static class CareerProgressUtil
	{
		// ********************************
		// *** Championship Data Getters **
		// ********************************
		public static ISeasonInfo GetDefaultSeasonInfo(LeagueId league_id)
		{
		    // The first season defined for the league is treated as its default.
		    var sl = GSProxy.gameState.GetGameDataProvider().careerSeasonDefinition.GetByLeague(league_id);
		    return sl[0];
		}

		#region Misc
		public static MiscCareerData GetMiscCareerData()
		{
			return GameDataManager.Instance.miscCareerData;
		}

		public static void LogReportPostSeasonStatusPlan(LeagueBundle<bool> bundle)
		{
			bundle.DoForAllLeagues((bool b, LeagueId lg) => {
			});
		}

		public static void LogReportPostSeasonStatus(LeagueBundle<PostSeasonStatus> pss_bundle)
		{
			if (pss_bundle == null)
				return;

			pss_bundle.DoForAllLeagues((PostSeasonStatus b, LeagueId lg) => {
			});
		}
		#endregion

		#region relationship stuff
		public static int maxRelationLevel
		{
			get { return 5; }
		}
		#endregion

		#region Convert values to strings/colors/etc
		/// <summary>
		/// Any status not listed falls back to "Fair".
		/// </summary>
		public static string GetPartConditionThresholdName(CarPartConditionStatus status)
		{
			switch (status)
			{
				case CarPartConditionStatus.CPCS_EXCELLENT:
					return "Excellent";
				case CarPartConditionStatus.CPCS_FAIR:
					return "Fair";
				case CarPartConditionStatus.CPCS_POOR:
					return "Poor";
				case CarPartConditionStatus.CPCS_WORN_OUT:
					return "Worn Out";

			}
			return "Fair";
		}
		/// <summary>
		/// Fair maps to the poor color, and both Poor and Worn Out map to the bad color. An
		/// unlisted status also gets the bad color, although the name helper above falls back to
		/// "Fair".
		/// </summary>
		public static Color GetPartConditionThresholdColor(CarPartConditionStatus status)
		{
			switch (status)
			{
				case CarPartConditionStatus.CPCS_EXCELLENT:
					return MachStyleSupplier.goodStateColor;
				case CarPartConditionStatus.CPCS_FAIR:
					return MachStyleSupplier.poorStateColor;
				case CarPartConditionStatus.CPCS_POOR:
					return MachStyleSupplier.badStateColor;
				case CarPartConditionStatus.CPCS_WORN_OUT:
					return MachStyleSupplier.badStateColor;
			}
			return MachStyleSupplier.badStateColor;

		}

		public static string GetTeamDepartmentTypeFriendlyName(TeamDepartmentType tdt)
		{
			switch(tdt)
			{
				case(TeamDepartmentType.TDT_ENGINE):
					return "Engine";
				case(TeamDepartmentType.TDT_CHASSIS):
					return "Chassis";
				case(TeamDepartmentType.TDT_SUSPENSION):
					return "Suspension";
				case(TeamDepartmentType.TDT_TIRES):
					return "Tires";
				case(TeamDepartmentType.TDT_WINGS):
					return "Wings";
			}

			return "Unknown";
		}

		/// <summary>
		/// Only ranks 1 to 3 have names; anything else, including 0, gives "Unknown".
		/// </summary>
		public static string GetPartRankFriendlyName(int rank)
		{
			switch(rank)
			{
				case 1:
					return "Level 1";
				case 2:
					return "Level 2";
				case 3:
					return "Level 3";
			}
			return "Unknown";
		}

		public static string GetDurabilityText(int durability)
		{
            return durability.ToString();
		}

		/// <summary>
		/// Builds one "$" per unit of rate, so 3 gives "$$$"; zero or a negative rate gives an
		/// empty string.
		/// </summary>
		public static string GetRepairRateText(int repair_rate)
		{
			string dollarSigns = "";
			for (int i = 0; i < repair_rate; ++i)
			{
				dollarSigns += "$";
			}
			return dollarSigns;
		}
		#endregion

		/// <summary>
		/// Gives the distance of the factor from 1 with the sign dropped. A factor of 0.8 gives
		/// 0.2, and 1.25 gives 0.25, so a cut and a raise of the same size display alike.
		/// </summary>
		public static float ConvertManagerFactorToDisplayFloatPercent(float factor)
		{
			return Mathf.Abs(1 - factor);
		}

		/// <summary>
		/// An unlisted manager type falls back to "Business".
		/// </summary>
		public static string GetManagerTypeDisplayName(CompanyManagerType managerType)
		{
			switch(managerType)
			{
			case(CompanyManagerType.BUSINESS):
				return "Business";
			case(CompanyManagerType.FACILITY):
				return "Facility";
			}

			return "Business";
		}

		/// <summary>
		/// Walks every career progress of the company and takes its team's manager of the given
		/// type. It skips progresses with no team, teams with no such manager, and managers already
		/// in the lead's stash. Nothing else removes duplicates.
		/// </summary>
		public static List<ICompanyManager> GetUnassignedPostseasonManagers(CompanyManagerType managerType)
		{
			var company = get_career_company();
			var stashedManagers = company.GetCompanyManagerLead().GetStashedManagers();
			var unassignedPostseasonManagersList = new List<ICompanyManager>();
			var careerProgresses = company.GetCareerProgresses();
			for(int i = 0; i < careerProgresses.Count; i++)
			{
				ICompanyManagerTeam companyManagerTeam = careerProgresses[i].GetCompanyManagerTeam();
				if(companyManagerTeam != null)
				{
					ICompanyManager manager = companyManagerTeam.GetManager(managerType);
					if(manager != null && !stashedManagers.Contains(manager))
					{
						unassignedPostseasonManagersList.Add(manager);
					}
				}
			}

			return unassignedPostseasonManagersList;
		}

		/// <summary>
		/// Counts leagues, in the order GetOrderedLeagues returns them, whose postseason plan
		/// exists but has not reached PSS_COMPLETE.
		/// </summary>
		public static int GetPostseasonPlansLeftToEnactCount()
		{
			var postseasonStatusBundle = get_career_company().GetAllPostSeasonStatus();
			List<LeagueId> unlockedLeaguesList = LeagueManager.GetOrderedLeagues();

			//count number of leagues with postseason plans that have not yet been completed
			int numLeaguesPlanLeftToDo = 0;
			for(int i = 0; i < unlockedLeaguesList.Count; ++i)
			{
				LeagueId leagueId = unlockedLeaguesList[i];
				var stats = postseasonStatusBundle.GetByLeague(leagueId);
				if(stats.isPlanned && stats.state != PostSeasonState.PSS_COMPLETE)
				{
					numLeaguesPlanLeftToDo++;
				}
			}

			return numLeaguesPlanLeftToDo;
		}

		#region Livery Helpers
		/// <summary>
		/// Coroutine; it must be run by StartCoroutine or yielded from another coroutine. The
		/// sequence is fixed: fade the camera with true, move the car underground, wait for the
		/// appearance swap, place the car above or below ground, then fade back with false. When
		/// there is no stored appearance or the car is hidden, the generic CAREER_ID appearance is
		/// loaded.
		/// </summary>
		static public IEnumerator UpdatePaintJob(LeagueId league, bool show_car)
		{
			var company = get_career_company();
			CarAppearanceId car_appearance_id = company.GetCurrentCareerProgress().GetPlayerCarAppearance(league);
			if (car_appearance_id == null || show_car == false)
				car_appearance_id = CarAppearanceId.CAREER_ID;

			yield return UICar.GetGarageScriptCoordinator().FadeCareerCarCamera(true);

			UICar.PutCarUnderground();
			yield return UICar.SetCarAppearance(car_appearance_id);

			if (show_car)
				UICar.PutCarAboveground();
			else
				UICar.PutCarUnderground();

			yield return UICar.GetGarageScriptCoordinator().FadeCareerCarCamera(false);
		}
		/// <summary>
		/// True when the persona behind this appearance owns more than one appearance.
		/// </summary>
		static public bool CarAppearanceHasMultiplePaintJobs(CarAppearanceId car_appearance_id)
		{
			return (CarAppearanceManager.GetCarAppearancesForPersona(CarAppearanceManager.GetPersonaForCarAppearance(car_appearance_id)).Count > 1);
		}
		#endregion

		static public int CalculateNewTeamCost(LeagueId series)
		{
			var company = get_career_company();
			return company.GetNewTeamCostByLeague(series);
		}

		/// <summary>
		/// Visits valid leagues from the given one in reverse order and keeps the last league that
		/// passes, because each pass overwrites next. If none passes, the input series is returned
		/// unchanged.
		/// </summary>
		static public LeagueId ValidateSeries(LeagueId series, bool includeHotSeat = false)
		{
			var next = series;
            LeagueManager.ForAllValidLeaguesStartingAtInReverseOrder(series, (LeagueId s) =>
			{
				if (validate_series(s, includeHotSeat))
				     next = s;
			});

			return next;
		}
			
		/// <summary>
		/// HasTeam takes no league. So without includeHotSeat, every league visited above gets the
		/// same answer; with it, a league can also pass by being the player's current hot-seat
		/// league.
		/// </summary>
		static bool validate_series(LeagueId series, bool includeHotSeat)
		{
			ICareerPlayerState playerState = get_career_progress().GetCareerPlayerState();
			bool hasTeam = playerState.HasTeam();

			if (includeHotSeat)
				hasTeam = hasTeam || (playerState.PlayerIsInHotSeatLeague() && playerState.GetHotSeatLeague() == series);

			return hasTeam;
		}

		/// <summary>
		/// False when there is no stored appearance or it is the generic CAREER_ID; otherwise
		/// checks whether the appearance's persona has more than one appearance.
		/// </summary>
		static public bool HasMultiplePaintjobs(LeagueId series)
		{
			var paintjobId = get_career_progress().GetPlayerCarAppearance(series);
			if (paintjobId == null || paintjobId == CarAppearanceId.CAREER_ID)
				return false;

			var carAppearance = CarAppearanceManager.GetPersonaForCarAppearance(paintjobId);
			return (CarAppearanceManager.GetCarAppearancesForPersona(carAppearance).Count > 1);
		}

		/// <summary>
		/// The player persona maps to the season's player participant. Any other persona must be
		/// present in the season: FindIndex returns -1 when it is absent, and indexing the list
		/// with -1 throws.
		/// </summary>
		static public ParticipantId GetParticipantId(LeagueId series, PersonaId persona)
		{
			if (PersonaId.IsPlayerPersonaId(persona))
				return get_career_progress().GetSeasonProgressByLeague(series).GetPlayerParticipantId();
				
			var list = get_career_progress().GetSeasonProgressByLeague(series).GetAllParticipantSeasonInfo();
			var idx = list.FindIndex((p) => p.personaId == persona);
			return list[idx].participantId;
		}

		/// <summary>
		/// Shows the team-rating award screen and waits for it when an award is pending; otherwise
		/// it yields a single frame.
		/// </summary>
		static public IEnumerator CheckForStarAwarding()
		{
			NewStarAwardedDisplay new_team_rating_award = get_career_progress().GetNewStarAwardedDisplay();
			if (new_team_rating_award != null)
			{
				var awardHandler = new UI.Screens.CareerCompany_TeamRatingAward.CareerCompany_TeamRatingAwardHandler(new_team_rating_award);
				yield return MachUIWindowManager.DoScreen(awardHandler);
			}
			else
				yield return null;
		}

		/// <summary>
		/// Comparison for List.Sort, using three keys in turn: currently racing in the league, then
		/// has a team there, then league unlocked. The first key that differs decides. Summaries
		/// that tie on all three compare equal.
		/// </summary>
		static public int SortBySeriesRelevancy(LeagueTeamSummaryData a, LeagueTeamSummaryData b)
		{
			// Player is actively in this league (race series-to-track pairing)
			if (a.IsPlayerCurrentlyInLeague() != b.IsPlayerCurrentlyInLeague())
				return sort_by_participating(a, b);
			
			// Player has a team in this league (race series)
			if (a.IsLeagueTeamStarted() != b.IsLeagueTeamStarted())
				return sort_by_has_team(a, b);

			// Unlocked leagues are above locked leagues.
			return sort_by_unlocked(a, b);
		}

		/// <summary>
		/// Comparing b to a puts true before false: with a true and b false, false.CompareTo(true)
		/// is -1, so a sorts first.
		/// </summary>
		static int sort_by_participating(LeagueTeamSummaryData a, LeagueTeamSummaryData b)
		{
			return b.IsPlayerCurrentlyInLeague().CompareTo(a.IsPlayerCurrentlyInLeague());
		}

		static int sort_by_has_team(LeagueTeamSummaryData a, LeagueTeamSummaryData b)
		{
			return b.IsLeagueTeamStarted().CompareTo(a.IsLeagueTeamStarted());
		}

		static int sort_by_unlocked(LeagueTeamSummaryData a, LeagueTeamSummaryData b)
		{
			return b.IsLeagueUnlocked().CompareTo(a.IsLeagueUnlocked());
		}

		/// <summary>
		/// Read from the global game state on each call, so results follow whatever career is
		/// loaded at that moment.
		/// </summary>
		static ICareerProgress get_career_progress()
		{
			return GSProxy.gameState.GetCareerProgress();
		}

		static ICareerPlayerState get_career_player_progress()
		{
			return get_career_progress().GetCareerPlayerState();
		}

		static ICareerCompany get_career_company()
		{
			return GSProxy.gameState.GetCareerCompany();
		}
	}
}
