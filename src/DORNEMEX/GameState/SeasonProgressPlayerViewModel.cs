/*
 * Keeps the local player's view of one season: their standing before and after the latest race,
 * their finish position in each event so far, their current win streak, and flags that say whether
 * they are in the chase or have just reached a playoff stage or the title. The constructor and
 * NotifyStartNewSeason rebuild everything from the season progress by replaying past event
 * results. Submitting a race appends one finish position and refreshes the post-race standing and
 * chase flag, and removing the last submitted race undoes that. Committing a race copies the
 * post-race standing into the pre-race slot and recomputes every flag, so from submit until commit
 * the two standings show the change the race made. After construction, the view model is fetched
 * through GSProxy.gameState, not the one passed to the constructor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.GameState;

namespace DORNEMEX.GameState
{
	public class SeasonProgressPlayerViewModel : ISeasonProgressPlayerViewModel, ISeasonProgressUpdateable
	{
		public SeasonProgressPlayerViewModel(ISeasonProgress season_progress, ISeasonInfo season_info, ISeasonProgressViewModel season_progress_vm)
		{
			init(season_progress, season_info, season_progress_vm);
		}

		bool ISeasonProgressPlayerViewModel.IsInChase()
		{
			return m_in_playoffs;
		}

		bool ISeasonProgressPlayerViewModel.JustMadePlayoffs()
		{
			return m_just_made_playoffs;
		}

		bool ISeasonProgressPlayerViewModel.JustMadeBracketX(int participant_count)
		{
			// Both halves must match. For example, after the player just reached the
			// 12-participant bracket, asking about 8 returns false even though the flag is set.
			return m_just_made_bracket_x && m_just_made_bracket_participant_count == participant_count;
		}

		bool ISeasonProgressPlayerViewModel.JustMadeChampionshipRace()
		{
			return m_just_made_championship_race;
		}

		bool ISeasonProgressPlayerViewModel.JustWonChampionship(LeagueId league)
		{
			return m_just_won_championship.GetByLeague(league);
		}

		int ISeasonProgressPlayerViewModel.GetTotalSeasonWins()
		{
			return m_postrace_standing.winTotal;
		}

		int ISeasonProgressPlayerViewModel.GetPointsPos()
		{
			return m_postrace_standing.pointsPos;
		}

		int ISeasonProgressPlayerViewModel.GetBracketPos()
		{
			return m_postrace_standing.bracketPos;
		}

		int ISeasonProgressPlayerViewModel.GetWinStreak()
		{
			return m_win_streak;
		}

		/// <summary>
		/// Counts every replayed or submitted event, including those stored as -1 because the
		/// player had no result in them.
		/// </summary>
		int ISeasonProgressPlayerViewModel.GetRacesRaced()
		{
			return m_finish_positions.Count;
		}

		int[] ISeasonProgressPlayerViewModel.GetPositionEachRace()
		{
			return m_finish_positions.ToArray();
		}

		int ISeasonProgressPlayerViewModel.GetChampionshipPoints()
		{
			return m_postrace_standing.championshipPoints;
		}

		int ISeasonProgressPlayerViewModel.GetPlayoffPoints()
		{
			return m_postrace_standing.playoffPoints;
		}

		PersonaId ISeasonProgressPlayerViewModel.GetPersonaId()
		{
			return m_persona_id;
		}

		SPParticipantStandingsDisplayRow ISeasonProgressPlayerViewModel.GetPreraceStanding()
		{
			return m_prerace_standing;
		}

		/// <summary>
		/// Positions are zero-based, with 0 meaning a win, and -1 marks an event with no result for
		/// the player. An index past the races recorded so far throws.
		/// </summary>
		int ISeasonProgressPlayerViewModel.GetFinishPos(int event_idx)
		{
			return m_finish_positions[event_idx];
		}

		/// <summary>
		/// The steps run in this order because the pre-race copy needs the post-race standing
		/// first, and the flags read both the standing and the player's season info. The copy
		/// constructor drops any number image override from the pre-race row.
		/// </summary>
		void init(ISeasonProgress season_progress, ISeasonInfo season_info, ISeasonProgressViewModel season_progress_vm)
		{
			m_persona_id = season_progress.GetParticipantSeasonInfo(season_progress.GetPlayerParticipantId()).personaId;
			update_postrace_standing(season_progress, season_progress_vm);
			m_prerace_standing = new SPParticipantStandingsDisplayRow(m_postrace_standing);
			init_finish_positions(season_progress, season_progress_vm);
			bool look_at_next_event = !season_progress.IsSeasonFinished();
			update_flags(season_progress, season_info, look_at_next_event);
		}

		void init_finish_positions(ISeasonProgress season_progress, ISeasonProgressViewModel season_progress_vm)
		{
			m_finish_positions = new List<int>();
			// Replays events up to the one before the current event. For example, if the current
			// event index is 3, events 0, 1 and 2 are replayed. Once the season is finished, every
			// scheduled event is replayed.
			int last_event_idx = season_progress.IsSeasonFinished() ? season_progress.GetSeasonSchedule().Count - 1 : season_progress.GetCurrentEventIdx() - 1;
			for (int i = 0; i <= last_event_idx; i++)
			{
				SPParticipantResultDisplayRow[] results = season_progress_vm.GetEventResults(i);
				int p_idx = Array.FindIndex(results, (p) => p.participantId == season_progress.GetPlayerParticipantId());
				// A missing result is stored as -1, which is never a win, so it also ends the win
				// streak.
				int finish_pos = p_idx >= 0 ? results[p_idx].finishPos : -1;
				add_finish_position(finish_pos, i);
			}
		}

		void update_postrace_standing(ISeasonProgress season_progress, ISeasonProgressViewModel season_progress_view_model)
		{
			SPParticipantStandingsDisplayRow[] standings = season_progress_view_model.GetPointsSortedStandings();
			// Assumes the player appears in the standings. FindIndex returns -1 if the player is
			// missing, and indexing with -1 throws.
			int p_idx = Array.FindIndex(standings, (p) => p.participantId == season_progress.GetPlayerParticipantId());
			m_postrace_standing = standings[p_idx];
		}

		void update_prerace_standing()
		{
			// Plain struct assignment, so unlike the copy made in init, any number image override
			// is kept.
			m_prerace_standing = m_postrace_standing;
		}

		/// <summary>
		/// Positions must arrive in event order, because the streak counts back from the newest
		/// entry. For example, positions 0, 0, 3, 0 leave a streak of 1.
		/// </summary>
		void add_finish_position(int finish_pos, int event_idx)
		{
			m_finish_positions.Add(finish_pos);
			if (finish_pos == FIRST_PLACE_IDX)
			{
				m_win_streak++;
			}
			else
			{
				m_win_streak = 0;
			}
		}

		/// <summary>
		/// Only correct when the removed entry is the newest one. For example, with positions 0, 0,
		/// 2, removing index 2 walks back over the two wins and sets the streak to 2.
		/// </summary>
		void remove_finish_position(int event_idx)
		{
			// Steps the streak back by one when the removed race was a win; otherwise restores the
			// run of wins that preceded it.
			if (m_finish_positions[event_idx] == FIRST_PLACE_IDX)
			{
				m_win_streak--;
			}
			else
			{
				m_win_streak = 0;
				for (int i = event_idx - 1; i >= 0 && m_finish_positions[i] == FIRST_PLACE_IDX; i--)
				{
					m_win_streak++;
				}
			}
			m_finish_positions.RemoveAt(event_idx);
		}

		void update_is_in_chase(ISeasonProgress season_progress, ISeasonInfo season_info, bool looking_at_next_event)
		{
			ParticipantId participant_id = season_progress.GetPlayerParticipantId();
			int bracket_idx = season_progress.GetParticipantSeasonInfo(participant_id).furthestBracketReachedIdx;
			List<SeasonEvent> schedule = season_progress.GetSeasonSchedule();
			// Picks the event whose bracket decides the flag. When looking ahead, this is the
			// current event. Otherwise it is the event just before it.
			int last_event_idx = season_progress.IsSeasonFinished() ? schedule.Count : season_progress.GetCurrentEventIdx();
			if (!looking_at_next_event)
			{
				last_event_idx--;
			}
			int current_bracket_idx = schedule[last_event_idx].seasonBracketIdx;
			// Bracket indices grow as the season goes on. For example, if that event is in chase
			// bracket 2, a furthest-reached index of 2 or more puts the player in the chase, and 1
			// does not.
			bool last_bracket_reachable = bracket_idx >= current_bracket_idx;
			bool is_playoffs = season_info.seasonBracketList[current_bracket_idx].isChase;
			m_in_playoffs = is_playoffs && last_bracket_reachable;
		}

		void update_flags(ISeasonProgress season_progress, ISeasonInfo season_info, bool look_at_next_event)
		{
			// The chase flag is set first because the just-made-playoffs check reads it. The
			// bracket sizes are checked in this order, and each check sets its own size or clears
			// only that size, so at most one size stays recorded. Sizes the season has no playoff
			// bracket for are skipped and leave the flag alone.
			update_is_in_chase(season_progress, season_info, look_at_next_event);
			update_just_made_playoffs(season_progress, season_info, look_at_next_event);
			update_just_made_bracket_x(season_progress, season_info, look_at_next_event, 16);
			update_just_made_bracket_x(season_progress, season_info, look_at_next_event, 12);
			update_just_made_bracket_x(season_progress, season_info, look_at_next_event, 8);
			update_just_made_bracket_x(season_progress, season_info, look_at_next_event, 6);
			update_just_made_championship_race(season_progress, season_info);
			update_just_won_championship(season_progress, season_info);
		}

		void update_just_made_playoffs(ISeasonProgress season_progress, ISeasonInfo season_info, bool look_at_next_event)
		{
			int first_playoff_bracket_idx = season_info.FindFirstPlayoffBracketIdx();
			int current_event_idx = look_at_next_event ? season_progress.GetCurrentEventIdx() : season_progress.GetSeasonSchedule().Count - 1;
			// With no playoff bracket the start index is -1, which never equals an event index, so
			// the flag stays false.
			int playoffs_start_event_idx = first_playoff_bracket_idx != -1 ? season_info.GetEventIndicesForBracketIdx(first_playoff_bracket_idx)[0] : -1;
			m_just_made_playoffs = m_in_playoffs && playoffs_start_event_idx == current_event_idx;
		}

		void update_just_made_bracket_x(ISeasonProgress season_progress, ISeasonInfo season_info, bool look_at_next_event, int participant_count)
		{
			int bracket_idx = season_info.FindPlayoffBracketIdxByParticipants(participant_count);
			if (bracket_idx == -1)
			{
				return;
			}

			ParticipantId participant_id = season_progress.GetPlayerParticipantId();
			int furthest_bracket_reached_idx = season_progress.GetParticipantSeasonInfo(participant_id).furthestBracketReachedIdx;

			int last_event_idx = season_progress.IsSeasonFinished() ? season_progress.GetSeasonSchedule().Count - 1 : season_progress.GetCurrentEventIdx();
			if (!look_at_next_event)
			{
				last_event_idx--;
			}
			int bracket_start_event_idx = season_info.GetEventIndicesForBracketIdx(bracket_idx)[0];
			bool current_bracket_is_max_reached = furthest_bracket_reached_idx == bracket_idx;
			// True only on the first event of that bracket, and only if that bracket is the
			// furthest the player has reached. For example, if the 12-participant bracket starts
			// at event 26 and the player has reached it, the flag is set when the event index is
			// 26.
			if (last_event_idx == bracket_start_event_idx && current_bracket_is_max_reached)
			{
				SetJustMadeBracket(true, participant_count);
			}
			else
			{
				// Clears only a flag recorded for this size, so a failed check for 8 does not
				// erase a success just recorded for 12.
				if (m_just_made_bracket_participant_count == participant_count)
				{
					SetJustMadeBracket(false, -1);
				}
			}
		}
		void SetJustMadeBracket(bool just_made_bracket, int participant_count)
		{
			m_just_made_bracket_x = just_made_bracket;
			m_just_made_bracket_participant_count = participant_count;
		}

		void update_just_made_championship_race(ISeasonProgress season_progress, ISeasonInfo season_info)
		{
			int last_playoff_bracket_idx = season_info.FindLastPlayoffBracketIdx();

			if (last_playoff_bracket_idx == -1)
			{
				m_just_made_championship_race = false;
				return;
			}

			ParticipantId participant_id = season_progress.GetPlayerParticipantId();
			int furthest_bracket_reached_idx = season_progress.GetParticipantSeasonInfo(participant_id).furthestBracketReachedIdx;
			// Holds for every event while the player is in the last playoff bracket, not just its
			// first race, and it turns false once the season is finished.
			m_just_made_championship_race = !season_progress.IsSeasonFinished() && furthest_bracket_reached_idx == last_playoff_bracket_idx;
		}

		void update_just_won_championship(ISeasonProgress season_progress, ISeasonInfo season_info)
		{
			// Every league is cleared first, so at most the season's own league reads true, and
			// only after the season ends with the player first on points (zero-based position 0).
			m_just_won_championship.SetAllLeagues(false);
			if (season_progress.IsSeasonFinished() && m_postrace_standing.pointsPos == FIRST_PLACE_IDX)
			{
				// The player is the 1st place finisher of the season
				m_just_won_championship.SetByLeague(season_info.leagueType, true);
			}
		}

		/// <summary>
		/// Refreshes only the post-race standing, finish positions, win streak and chase flag. The
		/// pre-race standing and the other flags stay as they were until commit. The progress is
		/// expected to have moved past the raced event already, which is why current minus one
		/// names it. The chase check then looks back at that event.
		/// </summary>
		void ISeasonProgressUpdateable.NotifySubmitRaceResults(ISeasonProgress season_progress)
		{
			ISeasonInfo season_info = get_season_info(season_progress);
			ISeasonProgressViewModel season_progress_view_model = get_season_progress_view_model();
			update_postrace_standing(season_progress, season_progress_view_model);
			int last_event_idx = season_progress.IsSeasonFinished() ? season_progress.GetSeasonSchedule().Count - 1 : season_progress.GetCurrentEventIdx() - 1;
			SPParticipantResultDisplayRow[] results = season_progress_view_model.GetEventResults(last_event_idx);
			int p_idx = Array.FindIndex(results, (r) => r.participantId == season_progress.GetPlayerParticipantId());
			int finish_pos = p_idx >= 0 ? results[p_idx].finishPos : -1;
			add_finish_position(finish_pos, last_event_idx);

			update_is_in_chase(season_progress, season_info, false);
		}

		void ISeasonProgressUpdateable.NotifyRemoveLastSubmittedRaceResults(ISeasonProgress season_progress)
		{
			ISeasonInfo season_info = get_season_info(season_progress);
			ISeasonProgressViewModel season_progress_view_model = get_season_progress_view_model();
			update_postrace_standing(season_progress, season_progress_view_model);
			// Uses the current index itself where submit used current minus one. So the progress
			// is expected to have stepped back already and to point at the event being undone.
			int last_event_idx = season_progress.IsSeasonFinished() ? season_progress.GetSeasonSchedule().Count - 1 : season_progress.GetCurrentEventIdx();
			remove_finish_position(last_event_idx);
			update_is_in_chase(season_progress, season_info, true);
		}

		void ISeasonProgressUpdateable.NotifyCommitRaceResults(ISeasonProgress season_progress)
		{
			ISeasonInfo season_info = get_season_info(season_progress);
			ISeasonProgressViewModel season_progress_view_model = get_season_progress_view_model();
			update_postrace_standing(season_progress, season_progress_view_model);
			// After commit, the pre-race and post-race standings are equal, so the next race's
			// changes are measured from this committed result.
			update_prerace_standing();
			bool look_at_next_event = !season_progress.IsSeasonFinished();
			update_flags(season_progress, season_info, look_at_next_event);
		}

		void ISeasonProgressUpdateable.NotifyStartNewSeason(ISeasonProgress season_progress)
		{
			// The streak is reset here because the replay in init adds to it instead of setting
			// it. The cleared list is then replaced by the new list that init builds.
			m_finish_positions.Clear();
			m_postrace_standing = new SPParticipantStandingsDisplayRow();
			m_prerace_standing = new SPParticipantStandingsDisplayRow();
			m_in_playoffs = false;
			m_win_streak = 0;

			ISeasonInfo season_info = get_season_info(season_progress);
			ISeasonProgressViewModel season_progress_view_model = get_season_progress_view_model();
			init(season_progress, season_info, season_progress_view_model);
		}

		ISeasonInfo get_season_info(ISeasonProgress season_progress)
		{
			return season_progress.GetSeasonInfo();
		}

		ISeasonProgressViewModel get_season_progress_view_model()
		{
			// Reads the global game state on every notification. The view model given to the
			// constructor is used only during construction.
			return GSProxy.gameState.GetSeasonProgressViewModel();
		}
		
		SPParticipantStandingsDisplayRow m_postrace_standing;
		SPParticipantStandingsDisplayRow m_prerace_standing;

		bool m_in_playoffs;
		bool m_just_made_playoffs;
		bool m_just_made_bracket_x;
		bool m_just_made_championship_race;
		List<int> m_finish_positions;
		int m_win_streak;
		PersonaId m_persona_id;

		LeagueBundle<bool> m_just_won_championship = new LeagueBundle<bool>();
		/// <summary>
		/// -1 means no bracket size is recorded. It pairs with m_just_made_bracket_x through
		/// SetJustMadeBracket.
		/// </summary>
		int m_just_made_bracket_participant_count = -1;

		/// <summary>
		/// Finish positions and points positions are zero-based, so 0 means first place.
		/// </summary>
		const int FIRST_PLACE_IDX = 0;
	}
}
