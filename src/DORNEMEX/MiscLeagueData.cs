/*
 * Defines league-wide settings as a ScriptableObject asset: intro movie and narration flags, a
 * playoff cutoff, a default points schedule, a pit animation name postfix and a list that pairs
 * league award categories with award types. LeagueAwardMapping is the serializable element of that
 * list and exposes its category and award through two getters.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace DORNEMEX
{
	[System.Serializable]
	public class LeagueAwardMapping
	{
		/// <summary>
		/// New mappings start with these two enum values until they are edited in the Inspector.
		/// </summary>
		[SerializeField] LeagueAwardCategory m_category = LeagueAwardCategory.BEST_LAP_TIME_CAR_PERF_FRONT_ENGINE_FRONT_WHEEL_DRIVE;
		[SerializeField] AwardType m_award = AwardType.FASTEST_LAP_TIME_0;

		public LeagueAwardCategory GetAwardCategory() { return m_category; }
		public AwardType GetAward() { return m_award; }
	}

	[System.Serializable]
	[CreateAssetMenu(fileName = "New Misc League Data.asset", menuName = "DORNEMEX/Leagues/Misc League Data")]
	public class MiscLeagueData : ScriptableObject
	{
		[Header("OverlayHelper")]

		[SerializeField] bool m_shouldPlayCareerNarrationIntro = false;
		[SerializeField] bool m_shouldPlayRaceIntroMovie = false;

		[Header("SeasonProgress")]

		[SerializeField] int m_playoffPointPositionCutoff = 0;
		[SerializeField] PointsSchedule m_defaultPointsSchedule = null;

		[Header("PitAnimFactory")]

		[SerializeField] string m_pitAnimNamePostfix = "_Pitstop_Prefab";

		[Header("Achievements/Trophies")]

		[SerializeField] List<LeagueAwardMapping> m_award_map = null;

		public bool GetShouldPlayRaceIntroMovie() { return m_shouldPlayRaceIntroMovie; }
		public bool GetShouldPlayCareerNarrationIntro() { return m_shouldPlayCareerNarrationIntro; }
		public string GetPitAnimNamePostfix() { return m_pitAnimNamePostfix; }
		public int GetPlayoffPointPositionCutoff() { return m_playoffPointPositionCutoff; }
		public PointsSchedule GetDefaultPointsSchedule() { return m_defaultPointsSchedule; }
		/// <summary>
		/// Returns a read-only wrapper over the live list, so later changes to the list show
		/// through it; when no list is assigned it returns null.
		/// </summary>
		public ReadOnlyCollection<LeagueAwardMapping> GetAwardMap() { return (m_award_map != null) ?  m_award_map.AsReadOnly() : null; }

	}
}
