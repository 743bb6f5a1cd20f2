using System;
using System.Collections.Generic;
using DORNEMEX.Types;

namespace DORNEMEX.GameState {
	/// <summary>
	/// A transient model meant to support presenting season progress in the UI, it will build models based on its input from the
	/// <see cref="ISeasonProgress"/>'s season data that makes presenting the view easier. The model can also perform updates for
	/// performance reasons (any new events won't cause the entire UI to update, we'll just add the new data). The same model is
	/// shared between the singleplayer and the multiplayer ui.
	/// </summary>
	public class SeasonProgressViewModel : ISeasonProgressViewModel, ISeasonProgressUpdateable {
		// Bracket derived cached data
		private bool m_has_playoffs;
		private bool m_are_playoffs_active;
		private int m_first_playoff_bracket;
		private int m_max_pack_size;

		private ISeasonBracket m_current_bracket_info;

		//  Similar structures to ISeasonProgress for storing the current standings and a log of race results
		private List<SPParticipantStandingsDisplayRow> m_points_sorted_display_standings;

		//  Snapshot of each Chase bracket before it is being eliminated. 
		//  Eg: Chase Bracket X standings are from race rX-1, before bracket elimination occurs.
		private List<BracketSnapshot> m_bracket_snapshots;

		// Cached Criteria Needed Lists
		private List<SPParticipantCriteriaNeededDisplayRow> m_current_need_wins_list;
		private List<SPParticipantCriteriaNeededDisplayRow> m_current_need_points_list;

		//  Cached Race Result lists
		private List<List<SPParticipantResultDisplayRow>> m_results_display_rows;

		/// <summary>
		/// Creates the initial data structures given the input <paramref name="season_progress"/> and <paramref name="season_info"/>.
		/// For most cases we could get away with losing the<paramref name="season_info"/> param, but it doesn't hurt to have it
		/// so we don't have to do even more unusual coding with the season progress just they can create the data structures we
		/// need just based on lists.
		/// </summary>
		/// <param name="season_progress"></param>
		/// <param name="season_info"></param>
		private void init(
			ISeasonProgress season_progress,
			ISeasonInfo season_info
		) {
			// This must run first, because init_bracket_snapshots reads m_first_playoff_bracket
			// and m_has_playoffs.
			find_first_playoff_bracket(season_info);
			init_race_results(season_progress);
			init_bracket_snapshots(season_progress, season_info);

			// Once the season is finished, this is clamped to the last event, so indexing
			// event_list stays in range.
			int valid_current_event_idx = get_valid_current_event_idx(season_progress);

			// Grab some references first so we don't constantly recalculate
			update_current_bracket_info(season_progress);
			var event_list = season_progress.GetSeasonSchedule();
			init_max_pack_size(event_list);

			var current_standings_info = season_progress.GetCurrentStandingsInfo();
			var points_sorted_standings_info = season_progress.SortStandingsInfoForBracket(
				new List<ISPParticipantStandingsInfo>(current_standings_info),
				event_list[valid_current_event_idx].seasonBracketIdx
			);

			m_points_sorted_display_standings = create_standings_display_list(season_progress, season_info, current_standings_info, points_sorted_standings_info, valid_current_event_idx);

			// We create the need wins/points lists afterwards. Update_need_wins_and_points handles sorting the standings before passing it to next function. 
			var chase_sorted_display_standings = new List<SPParticipantStandingsDisplayRow>(m_points_sorted_display_standings.ToArray());
			// Sorting a copy keeps m_points_sorted_display_standings in points order.
			chase_sorted_display_standings.Sort(sort_by_chase_bracket);

			// Both lists must exist before update_criteria_needed_lists, which clears and fills
			// them but leaves them untouched when there is no next bracket.
			m_current_need_points_list = new List<SPParticipantCriteriaNeededDisplayRow>();
			m_current_need_wins_list = new List<SPParticipantCriteriaNeededDisplayRow>();

			update_criteria_needed_lists(season_progress, season_info, chase_sorted_display_standings);
		}

		/// <summary>
		/// Initializes our data structure with the current race event results from <paramref name="season_progress"/> 
		/// </summary>
		/// <param name="season_progress"></param>
		private void init_race_results(ISeasonProgress season_progress) {
			m_results_display_rows = new List<List<SPParticipantResultDisplayRow>>();

			// Initialize monthly event data structures
			int num_events_with_results = season_progress.IsSeasonFinished() ?
				season_progress.GetSeasonSchedule().Count : season_progress.GetCurrentEventIdx();

			// Only events before the current index have results, or every event once the season is
			// finished. The list index matches the event index.
			for (int monthly_event_idx = 0; monthly_event_idx < num_events_with_results; monthly_event_idx++) {
				add_race_results(monthly_event_idx, season_progress);
			}
		}

		/// <summary>
		/// Evaluates all of the events within the input <paramref name="event_list"/> to see which has the largest packsize, and
		/// sets it as our max_pack_size
		/// </summary>
		/// <param name="event_list"></param>
		private void init_max_pack_size(
			List<SeasonEvent> event_list
		) {
			// The reset lets a rebuild start over, and an empty schedule leaves 0.
			m_max_pack_size = 0;
			for (int i = 0; i < event_list.Count; i++) {
				m_max_pack_size = DORNEMEXMath.iMax(
					m_max_pack_size,
					DORNEMEXOptionsHub.GetRealPackSizeForEvent(event_list[i].eventInfo, PackSizeRules.EventType.Singleplayer)
				);
			}
		}

		/// <summary>
		/// Make a record of each of the "Chase Brackets" before they are eliminated by the next bracket, this will allow us to
		/// present to the user eliminated race events correctly
		/// </summary>
		/// <param name="season_progress"></param>
		/// <param name="season_info"></param>
		private void init_bracket_snapshots(
			ISeasonProgress season_progress,
			ISeasonInfo season_info
		) {
			var event_list = season_progress.GetSeasonSchedule();

			// This is zero without playoffs, so no per-bracket snapshots and no final snapshot are
			// built.
			int num_playoff_brackets = m_has_playoffs ? season_info.seasonBracketList.Count - m_first_playoff_bracket : 0;

			m_bracket_snapshots = new List<BracketSnapshot>(num_playoff_brackets);
			int valid_current_event_idx = get_valid_current_event_idx(season_progress);

			int curr_series_event_cnt = 0;
			// This sums the races of every bracket before the first playoff bracket, which is
			// where playoff events start in the schedule.
			for (int i = 0; i < m_first_playoff_bracket; i++) {
				curr_series_event_cnt += season_info.seasonBracketList[i].numRaces;
			}

			for (int i = 0; i < num_playoff_brackets; i++) {
				m_bracket_snapshots.Add(new BracketSnapshot());

				int bracket_idx = (i + m_first_playoff_bracket);
				curr_series_event_cnt += season_info.seasonBracketList[bracket_idx].numRaces;

				// season brackets will always have a wiggle event, but playoff brackets don't. Adjust for that here.
				if (i == 0) {
					curr_series_event_cnt--;
				}

				// After the adjustment, curr_series_event_cnt is the index of this bracket's last
				// event. For example, 26 earlier races and a 3-race bracket give 26 + 3 - 1 = 28,
				// and later brackets just add their race counts.
				int event_idx = curr_series_event_cnt;
				GetStandingsInfoThroughEventOptions standings_info_options = GetStandingsInfoThroughEventOptions.INCLUDE_FINAL_EVENT;

				// We have to check to see if the bracket is over yet. If it isn't, then we must request the standings info up to the current event idx.
				if (curr_series_event_cnt >= valid_current_event_idx) {
					event_idx = valid_current_event_idx;
					// The current event has no result yet unless the season is finished, so it is
					// left out of the standings.
					standings_info_options = season_progress.IsSeasonFinished() ?
						GetStandingsInfoThroughEventOptions.INCLUDE_FINAL_EVENT : GetStandingsInfoThroughEventOptions.EXCLUDE_FINAL_EVENT;
				}

				var current_standings_info = season_progress.GetStandingsInfoThroughEvent(event_idx, standings_info_options);

				var points_sorted_standings_info = season_progress.SortStandingsInfoForBracket(
					current_standings_info,
					event_list[event_idx].seasonBracketIdx
				);

				var chase_sorted_standings = create_standings_display_list(season_progress, season_info, current_standings_info, points_sorted_standings_info, event_idx);
				chase_sorted_standings.Sort(sort_by_chase_bracket);

				// The number of drivers cut between this bracket and the next. For example, 16
				// chasers followed by 12 gives 4. The last bracket keeps the default.
				if (bracket_idx < season_info.seasonBracketList.Count - 1) {
					m_bracket_snapshots[i].elimination_count =
						season_info.seasonBracketList[bracket_idx].numChaseDrivers - season_info.seasonBracketList[bracket_idx + 1].numChaseDrivers;
				}

				// A bracket already reached keeps its top numChaseDrivers rows in chase order.
				// GetRange throws if there are fewer rows than that.
				if (bracket_idx <= event_list[event_idx].seasonBracketIdx) {
					// Current bracket, we shouldn't eliminate any drivers since it hasn't happened yet.
					int num_chase_drivers = season_info.seasonBracketList[bracket_idx].numChaseDrivers;
					m_bracket_snapshots[i].standings = chase_sorted_standings.GetRange(0, num_chase_drivers);
				}
				else {
					// A future bracket, we should eliminate drivers based on their winsInCurrentBracket. They also won't appear in this bracket if they were eliminated in the previous bracket.
					var eliminated_standings = create_future_bracket_snapshot(season_progress, season_info, chase_sorted_standings, bracket_idx);
					m_bracket_snapshots[i].standings = eliminated_standings;
				}
			}

			// Only do the final bracket append if there are playoffs
			if (m_bracket_snapshots.Count > 0) {
				var final_snapshot = new BracketSnapshot();
				// Until the season ends, the final snapshot is one default row, so the champion
				// slot can be shown empty.
				final_snapshot.standings = this.create_empty_list<SPParticipantStandingsDisplayRow>(1);

				if (season_progress.IsSeasonFinished()) {
					// We can create the bracket snapshot knowing the eliminations.
					int prev_bracket_idx = m_bracket_snapshots.Count - 1;
					int final_bracket_idx = m_bracket_snapshots.Count;
					var prev_standings = m_bracket_snapshots[prev_bracket_idx].standings;
					// final_bracket_idx is a snapshot count. Since the season is finished, only
					// the top row of the last playoff snapshot is copied in.
					final_snapshot.standings = create_future_bracket_snapshot(season_progress, season_info, prev_standings, final_bracket_idx);
				}
				m_bracket_snapshots.Add(final_snapshot);
			}
		}

		private List<T> create_empty_list<T>(int length) where T : new() {
			var list = new List<T>(length);

			for (int i = 0; i < length; i++) {
				list.Add(new T());
			}

			return list;
		}

		private List<SPParticipantStandingsDisplayRow> create_future_bracket_snapshot(
			ISeasonProgress season_progress,
			ISeasonInfo season_info,
			List<SPParticipantStandingsDisplayRow> chase_sorted_display_standings,
			int bracket_idx
		) {
			// Past the last bracket there is a single slot for the champion.
			int num_chasers = bracket_idx >= season_info.seasonBracketList.Count ? 1 : season_info.seasonBracketList[bracket_idx].numChaseDrivers;
			var eliminated_standings = create_empty_list<SPParticipantStandingsDisplayRow>(num_chasers);

			if (season_progress.IsSeasonFinished()) {
				// We want to put all of the participants in the final bracket when the season is complete
				eliminated_standings[0] = chase_sorted_display_standings[0];
				return eliminated_standings;
			}

			// The loop stops at the first row that fails, so every later slot stays a default
			// placeholder even if that row would qualify. The input must have at least num_chasers
			// rows.
			for (int i = 0; i < eliminated_standings.Count; i++) {
				int furthest_bracket_reached_idx = season_progress.GetParticipantSeasonInfo(chase_sorted_display_standings[i].participantId).furthestBracketReachedIdx;

				// Determine if we should make this standings row appear in the standings.
				// If there were zero wins in this chase bracket, then they can't make it past it, so we prevent them from being eliminated in the next round.
				// Eg: An entry that hasn't qualified for the playoffs will never appear in a bracket.
				bool meets_win_criteria = chase_sorted_display_standings[i].winsInCurrentBracket > 0;
				// A driver counts for a future bracket only if they reached the bracket before it.
				bool in_playoffs = furthest_bracket_reached_idx >= bracket_idx - 1;

				if (!(meets_win_criteria && in_playoffs)) {
					break;
				}

				eliminated_standings[i] = chase_sorted_display_standings[i];
			}

			return eliminated_standings;
		}

		private void add_race_results(
			int event_idx,
			ISeasonProgress season_progress
		) {
			var participant_race_results = season_progress.GetRaceResults(event_idx).participantRaceResults;

			// Create display object
			var standings_at_this_time = season_progress.GetStandingsInfoForEvent(event_idx);

			IDictionary<ParticipantId, ISPParticipantStandingsInfo> point_total_table = new Dictionary<ParticipantId, ISPParticipantStandingsInfo>();

			for (int k = 0; k < standings_at_this_time.Count; k++) {
				// Add throws if a participant appears twice in the standings.
				point_total_table.Add(standings_at_this_time[k].participantId, standings_at_this_time[k]);
			}

			var sorted_results_display_rows = new List<SPParticipantResultDisplayRow>(participant_race_results.Count);

			for (int i = 0; i < participant_race_results.Count; i++) {
				ISPParticipantStandingsInfo standings_row = null;
				point_total_table.TryGetValue(participant_race_results[i].participantId, out standings_row);

				var result_row = participant_race_results[i];

				var persona = get_persona_from_participant_id(season_progress, result_row.participantId);

				// The car number image comes from the proxy persona, while the name and number
				// string come from the participant's own persona.
				var proxy_persona = get_persona_from_persona_id(result_row.proxyPersonaId);

				sorted_results_display_rows.Add(new SPParticipantResultDisplayRow(
					result_row.participantId,
					result_row.finishPosition,
					persona.driverName,
					PersonaAssetWarehouse.GetCarNumberImage(proxy_persona),
					persona.carNumberString,
					standings_row.championshipPoints
				));
			}

			// GetResultsForEventAtPosition indexes rows in this finish order.
			sorted_results_display_rows.Sort(sort_results_display_by_finish_pos);

			// Results are appended, so they must be added in event order to keep list index equal
			// to event index.
			m_results_display_rows.Add(sorted_results_display_rows);
		}

		private void remove_race_results() {
			// This drops the latest event's results and throws if none have been added.
			m_results_display_rows.RemoveAt(m_results_display_rows.Count - 1);
		}

		// @param[in] look_at_next_event true if we are going to actually submit it. Otherwise, we're getting a preview, so we should look at the current_event_idx.
		private void update_standings(
			bool look_at_next_event,
			ISeasonProgress season_progress
		) {
			// We do this so we don't have to get a reference to the entire requester just for the standings.
			List<ISPParticipantStandingsInfo> point_sorted_standings_info = season_progress.GetCurrentStandingsInfo();

			var season_info = season_progress.GetSeasonInfo();
			var event_list = season_progress.GetSeasonSchedule();

			// For example, with a current index of 5, a preview uses event 4 and a commit uses
			// event 5.
			int evtidx_offset = look_at_next_event ? 0 : -1;
			int last_completed_event_idx = season_progress.IsSeasonFinished() ?
				event_list.Count - 1 : season_progress.GetCurrentEventIdx() + evtidx_offset;

			// Used to protect against the case where an event is submitted while the last event is still in progress (eg not pressed after race results are presented)
			if (last_completed_event_idx < 0) {
				last_completed_event_idx = 0;
			}

			// The bracket is taken from the last completed event, not from the current one.
			int bracketidx = event_list[last_completed_event_idx].seasonBracketIdx;

			// Sort standings based on Points (desc) or criteria (if in chase), depending on what season state we are in
			var chase_sorted_standings_info = season_progress.SortStandingsInfoForBracket(new List<ISPParticipantStandingsInfo>(season_progress.GetCurrentStandingsInfo()), bracketidx);

			m_points_sorted_display_standings = create_standings_display_list(
				point_sorted_standings_info, chase_sorted_standings_info, last_completed_event_idx, season_progress
			);

			bool chase_is_active = season_info.seasonBracketList[bracketidx].isChase;
			// Snapshots change only while a chase bracket is in progress.
			if (chase_is_active) {
				var chase_sorted_display_standings = new List<SPParticipantStandingsDisplayRow>(m_points_sorted_display_standings.ToArray());
				chase_sorted_display_standings.Sort(sort_by_chase_bracket);

				int num_chase_drivers = season_info.seasonBracketList[bracketidx].numChaseDrivers;

				// This converts a season bracket index to a snapshot index. For example, a first
				// playoff bracket of 2 and a season bracket of 3 give snapshot 1.
				int current_bracket_idx = bracketidx - m_first_playoff_bracket;
				int next_bracket_idx = current_bracket_idx + 1;

				// Add the standings after the bracket is complete
				m_bracket_snapshots[current_bracket_idx].standings = chase_sorted_display_standings.GetRange(0, num_chase_drivers);

				// Update the future brackets, based on who is eliminated. This cannot happen with the current bracket because the current bracket hasn't actually over over yet.
				m_bracket_snapshots[next_bracket_idx].standings = create_future_bracket_snapshot(season_progress, season_info, chase_sorted_display_standings, bracketidx + 1);
			}
		}

		private void update_current_bracket_info(
			ISeasonProgress season_progress
		) {
			var season_info = get_season_info(season_progress);
			var event_list = season_progress.GetSeasonSchedule();

			int valid_current_event_idx = get_valid_current_event_idx(season_progress);
			int bracket_idx = event_list[valid_current_event_idx].seasonBracketIdx;
			m_current_bracket_info = season_info.seasonBracketList[bracket_idx];
		}

		private int get_valid_current_event_idx(
			ISeasonProgress season_progress
		) {
			if (!season_progress.IsSeasonFinished()) {
				return season_progress.GetCurrentEventIdx();
			}

			return season_progress.GetSeasonSchedule().Count - 1;
		}

		/// <summary>
		/// Given points-sorted standings and chase-sorted standings, as well as the current event index, generate a complete chase row list
		/// </summary>
		/// <param name="points_sorted_standings"></param>
		/// <param name="chase_sorted_standings"></param>
		/// <param name="event_idx"></param>
		/// <returns></returns>
		private List<SPParticipantStandingsDisplayRow> create_standings_display_list(
				List<ISPParticipantStandingsInfo> points_sorted_standings,
				List<ISPParticipantStandingsInfo> chase_sorted_standings,
				int event_idx,
				ISeasonProgress season_progress
		) {
			var season_info = get_season_info(season_progress);
			return create_standings_display_list(season_progress, season_info, points_sorted_standings, chase_sorted_standings, event_idx);
		}

		private List<SPParticipantStandingsDisplayRow> create_standings_display_list(
			ISeasonProgress season_progress,
			ISeasonInfo season_info,
			List<ISPParticipantStandingsInfo> points_sorted_standings,
			List<ISPParticipantStandingsInfo> chase_sorted_standings,
			int event_idx
		) {
			var event_list = season_progress.GetSeasonSchedule();
			int bracket_idx = event_list[event_idx].seasonBracketIdx;

			// chase_top_idx and chase_bottom_idx hold championship points, not indexes. They start
			// at the leader's points, so with no next bracket every row is measured against the
			// leader.
			int chase_top_idx = chase_sorted_standings[0].championshipPoints;
			int chase_bottom_idx = chase_sorted_standings[0].championshipPoints;

			var next_bracket_idx = bracket_idx + 1;
			int eliminated_standings_idx = 0; // Everyone gets the same point deficit if all driver points are equal.

			if (next_bracket_idx < season_info.seasonBracketList.Count) {
				// This is the last driver who advances to the next bracket in chase order. For
				// example, 12 next-bracket drivers give index 11, and the first driver below the
				// cut is index 12, clamped to the last row.
				eliminated_standings_idx = season_info.seasonBracketList[next_bracket_idx].numChaseDrivers - 1;
				chase_top_idx = chase_sorted_standings[eliminated_standings_idx].championshipPoints;
				chase_bottom_idx = chase_sorted_standings[UnityEngine.Mathf.Min(eliminated_standings_idx + 1, chase_sorted_standings.Count - 1)].championshipPoints;
			}

			// Add throws on duplicate participants. Every participant in the points list must also
			// be in the chase list, or the lookup below throws.
			var bracket_chase_idx_lookup = new Dictionary<ParticipantId, int>(chase_sorted_standings.Count);

			for (int i = 0; i < chase_sorted_standings.Count; i++) {
				bracket_chase_idx_lookup.Add(chase_sorted_standings[i].participantId, i);
			}

			var cur_standings_display_list = new List<SPParticipantStandingsDisplayRow>(points_sorted_standings.Count);
			var chase_is_active = season_info.seasonBracketList[bracket_idx].isChase;

			for (int i = 0; i < points_sorted_standings.Count; i++) {
				var participant_id = points_sorted_standings[i].participantId;

				var persona = get_persona_from_participant_id(season_progress, participant_id);

				string participant_name = persona.driverName;
				// A driver is in the playoffs only if they have reached this bracket.
				bool in_playoffs = season_progress.GetParticipantSeasonInfo(participant_id).furthestBracketReachedIdx >= bracket_idx;

				bool meets_win_criteria = points_sorted_standings[i].winsInCurrentBracket > 0;
				bool alive_in_this_chase_bracket = chase_is_active && in_playoffs && meets_win_criteria;

				// We have to make an exception for the final bracket (when season is complete) because one driver will advance yadayada.
				if (season_progress.IsSeasonFinished()) {
					// Once the season is finished, only the first row in points order is alive.
					alive_in_this_chase_bracket = i == 0;
				}

				// We need to check if they're in playoffs because we don't know how many chase drivers there are after they eliminate the lastly eliminated driver.
				bool alive_in_any_chase_bracket = in_playoffs && season_info.hasChase;

				// Each row's deficit compares its points with the cut line, chosen by the row's
				// chase position against the cut index. For example, with a cut driver on 2000
				// and the next on 1980, a row at position 15 with 1950 gets -50, and a row at
				// position 3 with 2100 gets 2100 - 1980 = 120.
				cur_standings_display_list.Add(
					new SPParticipantStandingsDisplayRow(
						points_sorted_standings[i].participantId,
						persona.assetId,
						participant_name,
						i,
						bracket_chase_idx_lookup[participant_id],
						persona.carNumberString,
						points_sorted_standings[i].winsInCurrentBracket,
						points_sorted_standings[i].totalWins,
						points_sorted_standings[i].championshipPoints,
						points_sorted_standings[i].playoffPoints,
						points_sorted_standings[i].unappliedPlayoffPoints,
						points_sorted_standings[i].championshipPoints -
							(bracket_chase_idx_lookup[participant_id] > eliminated_standings_idx ? chase_top_idx : chase_bottom_idx),
						alive_in_this_chase_bracket,
						alive_in_any_chase_bracket
					)
				);
			}

			return cur_standings_display_list;
		}

		private void update_criteria_needed_lists(
			List<SPParticipantStandingsDisplayRow> chase_sorted_standings,
			ISeasonProgress season_progress
		) {
			var season_info = get_season_info(season_progress);
			update_criteria_needed_lists(season_progress, season_info, chase_sorted_standings);
		}

		private void update_criteria_needed_lists(
			ISeasonProgress season_progress,
			ISeasonInfo season_info,
			List<SPParticipantStandingsDisplayRow> chase_sorted_standings
		) {
			int valid_current_event_idx = get_valid_current_event_idx(season_progress);

			var event_list = season_progress.GetSeasonSchedule();
			int curr_event_bracketidx = event_list[valid_current_event_idx].seasonBracketIdx;

			int next_bracket_idx = curr_event_bracketidx + 1;

			// Past the last bracket, the need lists keep whatever they held before.
			if (next_bracket_idx < season_info.seasonBracketList.Count) {
				int num_alive_in_chase = season_info.seasonBracketList[next_bracket_idx].numChaseDrivers;
				// The benchmark is the last driver who still advances.
				int elimination_benchmark_driver_idx = num_alive_in_chase - 1;

				int elim_win_total = chase_sorted_standings[elimination_benchmark_driver_idx].winTotal;
				int elim_point_total = chase_sorted_standings[elimination_benchmark_driver_idx].championshipPoints;

				// Calculate Need Wins list
				var need_wins_standings = season_progress.GetSubsetOfParticipantsThatNeedWinsForCurrentBracket();
				m_current_need_wins_list.Clear();
				for (int i = 0; i < need_wins_standings.Length; i++) {
					// Assume player persona is found, get the active league if not
					var need_wins_persona = get_persona_from_participant_id(season_progress, need_wins_standings[i].participantId);

					int num_wins_needed = elim_win_total - need_wins_standings[i].totalWins;

					// If they have the same amount of points we know they are below the cutoff, so we need to add one win to our calculation.
					if (need_wins_standings[i].championshipPoints <= elim_point_total) {
						// For example, with a benchmark of 2 wins and 500 points, a driver with 1
						// win and 500 points needs 2 - 1 + 1 = 2 wins.
						num_wins_needed++;
					}

					// This is the points needed to pass the benchmark by one. For example, 480
					// against 500 needs 21.
					int num_points_needed = elim_point_total + 1 - need_wins_standings[i].championshipPoints;

					m_current_need_wins_list.Add(
					   new SPParticipantCriteriaNeededDisplayRow(
							need_wins_standings[i].participantId,
							need_wins_persona.driverName,
							PersonaAssetWarehouse.GetCarNumberImage(need_wins_persona),
							need_wins_persona.carNumberString,
							num_wins_needed,
							num_points_needed
						)
					);
				}

				// Calculate Need Point list
				var need_points_standings = season_progress.GetSubsetOfParticipantsThatNeedPointsForCurrentBracket();

				m_current_need_points_list.Clear();

				for (int i = 0; i < need_points_standings.Length; i++) {
					var need_points_persona = get_persona_from_participant_id(
						season_progress,
						need_points_standings[i].participantId
					);

					// Same formula as the need wins list, but with no tie adjustment on wins.
					int num_wins_needed = elim_win_total - need_points_standings[i].totalWins;
					int num_points_needed = 0;

					num_points_needed = elim_point_total + 1 - need_points_standings[i].championshipPoints;

					m_current_need_points_list.Add(
					   new SPParticipantCriteriaNeededDisplayRow(
							need_points_standings[i].participantId,
							need_points_persona.driverName,
							PersonaAssetWarehouse.GetCarNumberImage(need_points_persona),
							need_points_persona.carNumberString,
							num_wins_needed,
							num_points_needed
						)
					);
				}
			}
		}

		private void find_first_playoff_bracket(ISeasonInfo season_info) {
			m_first_playoff_bracket = season_info.FindFirstPlayoffBracketIdx();
			// -1 means the season has no playoff bracket.
			m_has_playoffs = !(m_first_playoff_bracket == -1);
		}

		private ISeasonProgress get_season_progress() {
			return GSProxy.gameState.GetSeasonProgress();
		}

		private ISeasonInfo get_season_info(ISeasonProgress season_progress) {
			return season_progress.GetSeasonInfo();
		}

		private IPersona get_persona_from_participant_id(ISeasonProgress season_progress, ParticipantId participant_id) {
			PersonaId persona_id = season_progress.GetParticipantSeasonInfo(participant_id).personaId;
			return get_persona_from_persona_id(persona_id);
		}

		private IPersona get_persona_from_persona_id(PersonaId persona_id) {
			// Non-player personas are looked up across leagues, and player personas come from the
			// game data provider.
			if (!PersonaId.IsPlayerPersonaId(persona_id)) {
				return InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetPersonaFromAnyLeagueByPersonaId(persona_id);
			}

			return GSProxy.gameState.GetGameDataProvider().personaList.GetById(persona_id);
		}

		/// <summary>
		/// This orders by ascending bracket position.
		/// </summary>
		private int sort_by_chase_bracket(SPParticipantStandingsDisplayRow a, SPParticipantStandingsDisplayRow b) {
			return a.bracketPos - b.bracketPos;
		}

		private int sort_race_results_by_participant_id(ISPParticipantRaceResults a, ISPParticipantRaceResults b) {
			return sort_participant_by_participant_id(a.participantId, b.participantId);
		}

		private int sort_standings_info_by_participant_id(ISPParticipantStandingsInfo a, ISPParticipantStandingsInfo b) {
			return sort_participant_by_participant_id(a.participantId, b.participantId);
		}

		private int sort_results_display_by_finish_pos(SPParticipantResultDisplayRow a, SPParticipantResultDisplayRow b) {
			return a.finishPos - b.finishPos;
		}

		private int sort_participant_by_participant_id(ParticipantId a, ParticipantId b) {
			return a.Compare(b);
		}

		void ISeasonProgressUpdateable.NotifySubmitRaceResults(ISeasonProgress season_progress) {
			// The race is still over at this point, we need to update the standings respectively. For this reason we cant use the
			// get_valid_current_event_idx. Also since we are never going to call Notify submit when the season is finished, we'll
			// never crash due to getting the index out of the edge case.
			int evtidx = season_progress.IsSeasonFinished() ?
				season_progress.GetSeasonSchedule().Count - 1 : season_progress.GetCurrentEventIdx() - 1;
			// The current index has already moved past the submitted race, so that race is one
			// event earlier.
			add_race_results(evtidx, season_progress);
			// false makes update_standings use the event before the current index, which is the
			// one just submitted.
			update_standings(false, season_progress);

			// We can do this in race results update.
			update_current_bracket_info(season_progress);

			// We create the need wins/points lists afterwards. Update_need_wins_and_points handles sorting the standings before passing it to next function. 
			var chase_sorted_display_standings = new List<SPParticipantStandingsDisplayRow>(m_points_sorted_display_standings.ToArray());
			chase_sorted_display_standings.Sort(sort_by_chase_bracket);

			update_criteria_needed_lists(chase_sorted_display_standings, season_progress);
		}

		void ISeasonProgressUpdateable.NotifyRemoveLastSubmittedRaceResults(ISeasonProgress season_progress) {
			// true makes update_standings read the current event index as the last completed
			// event.
			update_standings(true, season_progress);
			remove_race_results();

			// We can do it here just to persist the old mechanic, but that should be re-worked.
			update_current_bracket_info(season_progress);
			var chase_sorted_display_standings = new List<SPParticipantStandingsDisplayRow>(m_points_sorted_display_standings.ToArray());
			chase_sorted_display_standings.Sort(sort_by_chase_bracket);
			update_criteria_needed_lists(chase_sorted_display_standings, season_progress);
		}

		void ISeasonProgressUpdateable.NotifyCommitRaceResults(ISeasonProgress season_progress) {
			// On commit, the current event counts as the last completed event.
			update_standings(true, season_progress);

			// We create the need wins/points lists afterwards. Update_need_wins_and_points handles sorting the standings before passing it to next function. 
			update_current_bracket_info(season_progress);

			var chase_sorted_display_standings = new List<SPParticipantStandingsDisplayRow>(m_points_sorted_display_standings.ToArray());
			chase_sorted_display_standings.Sort(sort_by_chase_bracket);
			update_criteria_needed_lists(chase_sorted_display_standings, season_progress);
		}

		void ISeasonProgressUpdateable.NotifyStartNewSeason(ISeasonProgress season_progress) {
			// This won't work if we add upgrades to this
			m_bracket_snapshots.Clear();
			m_current_need_points_list.Clear();
			m_current_need_wins_list.Clear();
			m_points_sorted_display_standings.Clear();

			m_results_display_rows.Clear();

			var season_info = get_season_info(season_progress);
			// init reassigns every cached structure for the new season.
			init(season_progress, season_info);
		}

		SPParticipantStandingsDisplayRow[] ISeasonProgressViewModel.GetPointsSortedStandings() {
			// This returns a new array on each call, so callers can't reorder the cached list.
			return m_points_sorted_display_standings.ToArray();
		}

		SPParticipantStandingsDisplayRow[] ISeasonProgressViewModel.GetChaseSortedStandings() {
			var points_sorted_standings = m_points_sorted_display_standings.ToArray();
			// This sorts a copy, leaving the cached list in points order.
			Array.Sort(points_sorted_standings, sort_by_chase_bracket);

			return points_sorted_standings;
		}

		BracketSnapshot ISeasonProgressViewModel.GetPlayoffBracketStandings(int playoff_bracket_idx) {
			// The index is a snapshot index where 0 is the first playoff bracket and the last
			// entry is the final champion snapshot.
			return m_bracket_snapshots[playoff_bracket_idx];
		}

		SPParticipantCriteriaNeededDisplayRow[] ISeasonProgressViewModel.GetCurrentNeedWinsList() {
			return m_current_need_wins_list.ToArray();
		}

		SPParticipantCriteriaNeededDisplayRow[] ISeasonProgressViewModel.GetCurrentNeedPointsList() {
			return m_current_need_points_list.ToArray();
		}

		SPParticipantResultDisplayRow[] ISeasonProgressViewModel.GetEventResults(int event_idx) {
			return m_results_display_rows[
				event_idx
			].ToArray();
		}

		int ISeasonProgressViewModel.GetMaxPackSize() {
			return m_max_pack_size;
		}

		int ISeasonProgressViewModel.GetNumChaseBrackets() {
			// This includes the appended final snapshot.
			return m_bracket_snapshots.Count;
		}

		int ISeasonProgressViewModel.GetFirstChaseBracketIdx() {
			return m_first_playoff_bracket;
		}

		bool ISeasonProgressViewModel.IsChaseActive() {
			return m_current_bracket_info.isChase;
		}

		bool ISeasonProgressViewModel.IsParticipantInPlayoffs(ParticipantId participant_id) {
			// This uses the game state's season progress, not one passed in by a notification.
			var season_progress = get_season_progress();
			var season_participant_info = season_progress.GetParticipantSeasonInfo(participant_id);
			var season_info = season_progress.GetSeasonInfo();
			var event_list = season_progress.GetSeasonSchedule();

			int current_event_idx = get_valid_current_event_idx(season_progress);
			int bracket_idx = event_list[current_event_idx].seasonBracketIdx;

			return bracket_idx <= season_participant_info.furthestBracketReachedIdx && season_info.seasonBracketList[bracket_idx].isChase;
		}

		ISeasonBracket ISeasonProgressViewModel.GetCurrentBracketInfo() {
			return m_current_bracket_info;
		}

		SPParticipantResultDisplayRow ISeasonProgressViewModel.GetResultsForEventAtPosition(int event_idx, int position) {
			return m_results_display_rows[event_idx][position];
		}

		public SeasonProgressViewModel(
			ISeasonProgress season_progress,
			ISeasonInfo season_info
		) {
			// Builds every cached list from the given season data.
			init(season_progress, season_info);
		}

	}
}
