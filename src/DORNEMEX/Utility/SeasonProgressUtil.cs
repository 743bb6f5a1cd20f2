/*
 * Index and label helpers for season progress. A finished season maps its current event to the
 * last scheduled event. Chase brackets switch position and points lookups from championship values
 * to bracket and playoff values. Race labels come from bracket data, and season info or schedules
 * can be found by id before a season progress exists. The parameterless overloads use the global
 * season progress from GSProxy.
 */
using DORNEMEX.GameState;
using System;
using System.Collections.Generic;
using System.Linq;
using DORNEMEX.Types;

namespace DORNEMEX.Utility
{
	public static class SeasonProgressUtil
	{
		static int m_cahced_player_position;

		/// <summary>
		/// A finished season returns the last schedule index, so callers can index the schedule
		/// without leaving its range.
		/// </summary>
		static int get_valid_current_event_idx(ISeasonProgress season_progress)
		{
			if (season_progress.IsSeasonFinished())
				return season_progress.GetSeasonSchedule().Count-1;

			return season_progress.GetCurrentEventIdx();
		}

		#region Data Strings
		static public string GetRaceLabel(int event_idx)
		{
			var sp = get_season_progress();
			return GetRaceLabel(sp, sp.GetSeasonInfo(), event_idx);
		}

		/// <summary>
		/// Passing exactly the schedule count gives "End Of Season". Otherwise the label comes from
		/// the bracket that holds the event.
		/// </summary>
		static public string GetRaceLabel(ISeasonProgress season_progress, ISeasonInfo season_info, int event_idx)
		{
		    var schedule_list = season_progress.GetSeasonSchedule();
		    if (event_idx == schedule_list.Count)
				return "End Of Season";

			int brak_idx = schedule_list[event_idx].seasonBracketIdx;
			var bracket = season_info.seasonBracketList[brak_idx];
			string ev_name = bracket.displayName;			

			// Chase bracket name and race number shown only when season_progress is null or the
			// player's furthest bracket is the current event's bracket; otherwise falls back to
			// plain "Race N".
			if (bracket.isChase)
			{
				var currentEvIdx = season_progress == null ? 0 : GetValidCurrentEventIndex(season_progress);
				if (season_progress == null || season_progress.GetParticipantSeasonInfo(season_progress.GetPlayerParticipantId()).furthestBracketReachedIdx == schedule_list[currentEvIdx].seasonBracketIdx)
				{
					if (bracket.numRaces > 1)
					{
						// Subtracts the race counts of earlier brackets to get the position inside
						// this bracket. With brackets of 10 and 3 races, event 11 gives 11-10=1,
						// so the label ends "Race 2".
						int race_idx = event_idx;
						for (int iBracket = 0; iBracket < brak_idx; ++iBracket)
							race_idx -= season_info.seasonBracketList[iBracket].numRaces;

						ev_name = ev_name + "  -  Race " + ((race_idx % bracket.numRaces) + 1).ToString();
					}
				}
				else
				{
					ev_name = "Race " + (event_idx + 1).ToString();
				}
			}
			else
			{
				// There is no separator here: name "Regular" and event 0 give "RegularRace 1".
				ev_name = ev_name + "Race " + ((event_idx + 1)).ToString();
			}
			return ev_name;
		}

		static public int GetValidCurrentEventIndex()
		{
			return get_valid_current_event_idx(get_season_progress());
		}
		static public int GetValidCurrentEventIndex(ISeasonProgress season_progress)
		{
			return get_valid_current_event_idx(season_progress);
		}

		static public int GetValidPreviousEventIndex()
		{
			return GetValidPreviousEventIndex(get_season_progress());
		}
		/// <summary>
		/// Clamps to 0 before the first event, and a finished season gives the last index.
		/// </summary>
		static public int GetValidPreviousEventIndex(ISeasonProgress season_progress)
		{
			if (season_progress.IsSeasonFinished())
				return season_progress.GetSeasonSchedule().Count-1;

			int prev_index = season_progress.GetCurrentEventIdx() - 1;

			if (prev_index < 0)
				prev_index = 0;

			return prev_index;
		}

		/// <summary>
		/// Before the season ends, the current index equals the number of earlier events. A
		/// finished 12-event season gives 11+1=12.
		/// </summary>
		static public int GetNumRacesCompleted(ISeasonProgress season_progress)
		{
			int current_index = get_valid_current_event_idx(season_progress);
			if (!season_progress.IsSeasonFinished())
			    return current_index;
			
			return current_index+1;
		}

		/// <summary>
		/// Checks the bracket of the current valid event: a chase bracket uses the bracket
		/// position, and any other bracket uses the points position.
		/// </summary>
		static public int FindBracketAppropriatePlayerPosition(ISeasonProgress season_progress, ISeasonProgressPlayerViewModel sp_player_vm)
		{
			int current_index = GetValidCurrentEventIndex(season_progress);

			var season_info = season_progress.GetSeasonInfo();
		    var schedule_list = season_progress.GetSeasonSchedule();

			int brak_idx = schedule_list[current_index].seasonBracketIdx;
			var bracket = season_info.seasonBracketList[brak_idx];

			if (!bracket.isChase)
				return (sp_player_vm.GetPointsPos());

			return (sp_player_vm.GetBracketPos());
		}

		/// <summary>
		/// Checks the bracket of the current valid event the same way: a chase bracket uses playoff
		/// points, and any other bracket uses championship points.
		/// </summary>
		static public int FindBracketAppropriatePlayerPoints(ISeasonProgress season_progress, ISeasonProgressPlayerViewModel sp_player_vm)
		{
			int current_index = GetValidCurrentEventIndex(season_progress);

			var season_info = season_progress.GetSeasonInfo();
		    var schedule_list = season_progress.GetSeasonSchedule();

			int brak_idx = schedule_list[current_index].seasonBracketIdx;
			var bracket = season_info.seasonBracketList[brak_idx];

			if (!bracket.isChase)
				return (sp_player_vm.GetChampionshipPoints());
			
			return (sp_player_vm.GetPlayoffPoints());
		}

		/// <summary>
		/// Averages finishes from event 0 through final_event_idx inclusive. RoundToInt rounds .5
		/// to the even number, so finishes 2 and 3 average 2.5 and give 2.
		/// </summary>
		static public int FindPlayerAverageFinish(int final_event_idx, ISeasonProgressPlayerViewModel season_progress_player_view)
		{
			int sum = 0;
			for(int i = 0; i <= final_event_idx; i++)
				sum += season_progress_player_view.GetFinishPos(i);
			return UnityEngine.Mathf.RoundToInt((float)sum/(final_event_idx+1));
		}
		#endregion

		#region Utility Method
		/// <summary>
		/// Extension method on SeasonId that searches the championship season list one by one and
		/// returns null when no id matches.
		/// </summary>
		static public ISeasonInfo GetSeasonInfoBeforeSeasonProgressCreation(this SeasonId season_id)
		{
           foreach (ISeasonInfo season_info in GSProxy.gameState.GetGameDataProvider().championshipSeasonList)
           {
               if (season_info.id == season_id)
					return season_info;
			}
			return null;
		}

		/// <summary>
		/// Returns the schedule only when the matching season info also implements ISeasonSchedule;
		/// otherwise returns null.
		/// </summary>
		static public List<SeasonEvent> GetSeasonScheduleBeforeSeasonProgressCreation(SeasonId season_id, ISeasonList season_list)
		{
            foreach (ISeasonInfo season_info in season_list)
			{
				if (season_info.id == season_id && season_info is ISeasonSchedule)
					return ((ISeasonSchedule)season_info).seasonEventList;
			}
			return null;
		}

		static public bool IsSeasonInChase()
		{
			return IsSeasonInChase(get_season_progress());
		}
		
		/// <summary>
		/// Reads the chase flag of the bracket holding the valid current event, so a finished
		/// season reports its last event's bracket.
		/// </summary>
		static public bool IsSeasonInChase(ISeasonProgress season_progress)
		{
		    var schedule_list = season_progress.GetSeasonSchedule();
			int brak_idx = schedule_list[GetValidCurrentEventIndex(season_progress)].seasonBracketIdx;
			return season_progress.GetSeasonInfo().seasonBracketList[brak_idx].isChase;
		}
		#endregion

	    #region Private Methods
	    static ISeasonProgress get_season_progress()
	    {
	        return GSProxy.gameState.GetSeasonProgress();
	    }
	    #endregion
	}
}
