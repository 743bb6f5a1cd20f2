/*
 * Adds up a persona's statistics across every past season that historic_seasons returns, skipping
 * seasons that come back null. Each public total picks a SeasonStatType and passes it to
 * get_total_stat_for_participant, which walks the seasons and has get_stat read that one field
 * from the persona's entry. Championship wins and season counts use their own loops because they
 * count matching entries rather than summing a field. Every method is static and keeps no state,
 * so each result reflects whatever the history holds at the time of the call.
 */
namespace DORNEMEX
{
	using System;
	using System.Collections.Generic;

	public class SeasonHistorian
	{
		/// <summary>
		/// Private selector, one value per field of ParticipantSeasonStats; a value added here also
		/// needs a case in get_stat.
		/// </summary>
		private enum SeasonStatType
		{
			RACES,
			LAPS_COMPLETED,
			LAPS_LED,
			POLE_QUALIFIES,
			TOP_20S,
			TOP_10S,
			TOP_5S,
			WINS,
			DLC_WINS,
			RACE_FINISH_SUM
		}

		/// <summary>
		/// Sums one field over all seasons; a persona absent from every season, or an empty
		/// history, gives 0.
		/// </summary>
		private static int get_total_stat_for_participant(IHistoricSeasons historic_seasons, PersonaId persona_id, SeasonStatType stat_type)
		{
			int num = 0;
			for (int i = 0; i < historic_seasons.Count(); i++)
			{
				HistoricSeasonData pastSeason = historic_seasons.GetPastSeason(i);
				if (pastSeason != null)
				{
					List<ParticipantSeasonStats> participantSeasonStats = pastSeason.participantSeasonStats;
					for (int j = 0; j < participantSeasonStats.Count; j++)
					{
						if (persona_id == participantSeasonStats[j].personaId)
						{
							num += get_stat(participantSeasonStats[j], stat_type);
							// Only the first matching entry in a season is used, so a second entry
							// for the same persona in that season is not added.
							break;
						}
					}
				}
			}
			return num;
		}

		private static int get_stat(ParticipantSeasonStats stats, SeasonStatType stat_type)
		{
			switch (stat_type)
			{
				case SeasonStatType.RACES:
				{
					return stats.races;
				}
				case SeasonStatType.LAPS_COMPLETED:
				{
					return stats.lapsCompleted;
				}
				case SeasonStatType.LAPS_LED:
				{
					return stats.lapsLed;
				}
				case SeasonStatType.POLE_QUALIFIES:
				{
					return stats.poleQualifies;
				}
				case SeasonStatType.TOP_20S:
				{
					return stats.top20s;
				}
				case SeasonStatType.TOP_10S:
				{
					return stats.top10s;
				}
				case SeasonStatType.TOP_5S:
				{
					return stats.top5s;
				}
				case SeasonStatType.WINS:
				{
					return stats.wins;
				}
				case SeasonStatType.DLC_WINS:
				{
					return stats.dlcWins;
				}
				case SeasonStatType.RACE_FINISH_SUM:
				{
					return stats.raceFinishSum;
				}
			}
			// Returned for a selector value that has no case above.
			return -1;
		}

		/// <summary>
		/// Counts seasons in which the persona's entry has finishPosition 0 and, when dlc_needed is
		/// true, also has hasRacedDLC set; with dlc_needed false the DLC flag is ignored.
		/// </summary>
		public static int CalcChampionshipWins(IHistoricSeasons historic_seasons, PersonaId persona_id, bool dlc_needed)
		{
			int num = 0;
			for (int i = 0; i < historic_seasons.Count(); i++)
			{
				HistoricSeasonData pastSeason = historic_seasons.GetPastSeason(i);
				if (pastSeason != null)
				{
					List<ParticipantSeasonStats> participantSeasonStats = pastSeason.participantSeasonStats;
					for (int j = 0; j < participantSeasonStats.Count; j++)
					{
						if (participantSeasonStats[j].personaId == persona_id)
						{
							bool flag = !dlc_needed || participantSeasonStats[j].hasRacedDLC;
							// On a counted match the scan goes on through the rest of that
							// season's list, so further entries for the same persona can each add
							// one; a match that fails the test ends the scan for that season.
							if (participantSeasonStats[j].finishPosition == 0 && flag)
							{
								num++;
								continue;
							}
							break;
						}
					}
				}
			}
			return num;
		}

		public static int GetTotalWins(IHistoricSeasons historic_seasons, PersonaId persona_id)
		{
			return get_total_stat_for_participant(historic_seasons, persona_id, SeasonStatType.WINS);
		}

		public static int GetTotalDLCWins(IHistoricSeasons historic_seasons, PersonaId persona_id)
		{
			return get_total_stat_for_participant(historic_seasons, persona_id, SeasonStatType.DLC_WINS);
		}

		public static int GetTotalLapsCompleted(IHistoricSeasons historic_seasons, PersonaId persona_id)
		{
			return get_total_stat_for_participant(historic_seasons, persona_id, SeasonStatType.LAPS_COMPLETED);
		}

		public static int GetTotalLapsLed(IHistoricSeasons historic_seasons, PersonaId persona_id)
		{
			return get_total_stat_for_participant(historic_seasons, persona_id, SeasonStatType.LAPS_LED);
		}

		public static int GetTotalTop5s(IHistoricSeasons historic_seasons, PersonaId persona_id)
		{
			return get_total_stat_for_participant(historic_seasons, persona_id, SeasonStatType.TOP_5S);
		}

		public static int GetTotalTop10s(IHistoricSeasons historic_seasons, PersonaId persona_id)
		{
			return get_total_stat_for_participant(historic_seasons, persona_id, SeasonStatType.TOP_10S);
		}

		public static int GetTotalTop20s(IHistoricSeasons historic_seasons, PersonaId persona_id)
		{
			return get_total_stat_for_participant(historic_seasons, persona_id, SeasonStatType.TOP_20S);
		}

		public static int GetTotalPoleQualifies(IHistoricSeasons historic_seasons, PersonaId persona_id)
		{
			return get_total_stat_for_participant(historic_seasons, persona_id, SeasonStatType.POLE_QUALIFIES);
		}

		public static int GetTotalRaces(IHistoricSeasons historic_seasons, PersonaId persona_id)
		{
			return get_total_stat_for_participant(historic_seasons, persona_id, SeasonStatType.RACES);
		}

		public static int GetRaceFinishSum(IHistoricSeasons historic_seasons, PersonaId persona_id)
		{
			return get_total_stat_for_participant(historic_seasons, persona_id, SeasonStatType.RACE_FINISH_SUM);
		}

		/// <summary>
		/// Counts every matching entry with no break, so a season listing the persona twice adds
		/// two; three seasons that each list the persona once give 3.
		/// </summary>
		public static int GetTotalSeasons(IHistoricSeasons historic_seasons, PersonaId persona_id)
		{
			int num = 0;
			for (int i = 0; i < historic_seasons.Count(); i++)
			{
				HistoricSeasonData pastSeason = historic_seasons.GetPastSeason(i);
				if (pastSeason != null)
				{
					List<ParticipantSeasonStats> participantSeasonStats = pastSeason.participantSeasonStats;
					for (int j = 0; j < participantSeasonStats.Count; j++)
					{
						if (participantSeasonStats[j].personaId == persona_id)
						{
							num++;
						}
					}
				}
			}
			return num;
		}
	}
}
