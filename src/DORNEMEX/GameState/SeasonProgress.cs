/*
 * Tracks a racing season: race results in event order, each participant's furthest bracket, and a
 * cached points-sorted standings list. From these it derives championship points, playoff points,
 * wins and bracket orderings. SubmitRaceResults appends a result and steps the cache by that
 * event's deltas, RemoveLastSubmittedRaceResults steps it back, and CommitRaceResults rebuilds the
 * cache on entering a new bracket. Other totals are recomputed from raw results on each query,
 * using the bracket list's race counts, chase flags, points rules and advancement rules.
 * Participant ids double as indices into the participant list. BeginCaching registers the view
 * models that each command notifies, and GetSaveData and NotifyLoad save and restore state.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using DORNEMEX.Game;
using DORNEMEX.Types;
using DORNEMEX.Utility;
using DORNEMEX.Utility.FileIO;

namespace DORNEMEX.GameState
{
#region SPResultsContainers
    /// <summary>
    /// Participant ids are assigned 0..n-1 in list order, and many methods look participants up as
    /// m_participant_info[id.m_val], so that list and the ids must stay aligned. Event indices are
    /// shared between m_season_schedule and m_race_results: result i belongs to scheduled event i,
    /// so results have to be submitted in schedule order.
    /// </summary>
    public class SeasonProgress : ISeasonProgress, IStandingsResultsHandler
    {
        /// <summary>
        /// Immutable result of one participant in one race. finishPosition is zero-based here: 0 is
        /// the winner, as did_win_race, calc_playoff_points_for_win and calc_season_stats all treat
        /// it, and SPRaceResults orders entries by it ascending.
        /// </summary>
        public class SPParticipantRaceResults : ISPParticipantRaceResults
        {
            public ParticipantId participantId { get { return m_participant_id; } }
            public PersonaId proxyPersonaId { get { return m_proxy_persona_id; } }
            public Boolean wasDLC { get { return false; } }
            public Int32 stagePointsAccumulated { get { return m_stage_points_accumulated; } }
            public Int32 stagesWon              { get { return m_stages_won; } }
            public Int32 lapsLed                { get { return m_laps_led; } }
            public Int32 lapsCompleted          { get { return m_laps_completed; } }
            public Int32 finishPosition         { get { return m_finish_position; } }
            public Int32 qualifyPosition        { get { return m_qualify_position; } }
            public float fastestLap             { get { return m_fastest_lap; } }
            public Int32 speedRating            { get { return m_speed_rating; } }
            public Int32 bestMainLevel          { get { return m_best_main_level; } }

            /// <summary>
            /// Arguments are copied into fields one to one. Laps led comes before laps completed,
            /// and NotifyLoad passes its saved fields in exactly this order; both are Int32, so
            /// swapping them at a call site would still compile.
            /// </summary>
            public SPParticipantRaceResults(ParticipantId participant_id,
                                            PersonaId proxy_persona_id,
                                            Int32 stage_points_accumulated,
                                            Int32 stages_won,
                                            Int32 totalLapsLed,
                                            Int32 totalLapsCompleted,
                                            Int32 finalPosition,
                                            Int32 qualify_position,
                                            float fastest_lap,
                                            Int32 speed_rating,
                                            Int32 best_main_level)
            {
                m_participant_id             = participant_id;
                m_proxy_persona_id           = proxy_persona_id;
                m_stage_points_accumulated   = stage_points_accumulated;
                m_stages_won                 = stages_won;
                m_laps_led                   = totalLapsLed;
                m_laps_completed             = totalLapsCompleted;
                m_finish_position            = finalPosition;
                m_qualify_position           = qualify_position;
                m_fastest_lap                = fastest_lap;
                m_speed_rating               = speed_rating;
                m_best_main_level            = best_main_level;
            }

            // private
            ParticipantId m_participant_id;
            PersonaId     m_proxy_persona_id;
            Int32         m_stage_points_accumulated;
            Int32         m_stages_won;
            Int32         m_laps_led;
            Int32         m_laps_completed;
            Int32         m_finish_position;
            Int32         m_qualify_position;
            float         m_fastest_lap;
            Int32         m_speed_rating;
            Int32         m_best_main_level;
        }

        /// <summary>
        /// Results of one race, held twice: a dictionary for lookup by participant id and a
        /// read-only list ordered by finish position, whose first element the win counters treat as
        /// the winner.
        /// </summary>
        public class SPRaceResults : ISPRaceResults
        {
            // public
            public ReadOnlyCollection<ISPParticipantRaceResults> participantRaceResults { get { return m_ro_position_sorted_results; } }

            /// <summary>
            /// The list passed in is indexed, then sorted in place and wrapped rather than copied,
            /// so the caller hands it over; SubmitRaceResults and NotifyLoad both pass freshly
            /// built lists. The win counters read participantRaceResults[0], so each stored race
            /// needs at least one entry.
            /// </summary>
            public SPRaceResults(List<ISPParticipantRaceResults> participants)
            {
                m_participant_results = new LiteDictionary<ParticipantId, ISPParticipantRaceResults>(participants.Count);
                for (int i = 0; i < participants.Count; i++)
                {
                    m_participant_results.Add(participants[i].participantId, participants[i]);
                }

                // The dictionary holds the same objects, so sorting after indexing leaves lookups
                // unaffected; the order matters only for participantRaceResults, whose index 0
                // must be the lowest finish position.
                participants.Sort(this.sort_by_position);

                m_ro_position_sorted_results = participants.AsReadOnly();            
            }

            /// <summary>
            /// Returns null when the participant has no entry in this race; the points and stats
            /// code then adds nothing for that race instead of failing.
            /// </summary>
            public ISPParticipantRaceResults GetParticipantsRaceResult(ParticipantId id)
            {
                if (m_participant_results.ContainsKey(id))
                    return m_participant_results[id];
                else
                    return null;
            }

            // private
            ReadOnlyCollection<ISPParticipantRaceResults> m_ro_position_sorted_results;
            LiteDictionary<ParticipantId, ISPParticipantRaceResults> m_participant_results;

            /// <summary>
            /// Ascending by finishPosition through subtraction, e.g. 3 - 7 = -4 puts position 3
            /// first. List.Sort is not stable, so entries sharing a finish position end in
            /// unspecified order.
            /// </summary>
            private int sort_by_position(ISPParticipantRaceResults a, ISPParticipantRaceResults b)
            {
                return a.finishPosition - b.finishPosition;
            }
        }

        /// <summary>
        /// Per-season record of one participant. furthestBracketReachedIdx starts at 0. The
        /// SeasonProgress constructor sets it to -1 for drivers left out of an opening chase,
        /// update_participant_season_info raises it when a driver advances, and GetSaveData and
        /// NotifyLoad save and restore it. The points methods branch on it to pick a driver's
        /// points baseline.
        /// </summary>
        public class SPParticipantSeasonInfo : ISPParticipantSeasonInfo
        {
            // public
            public ParticipantId participantId { get { return m_participant_id; } }
            public PersonaId     personaId     { get { return m_persona_id; } }
            public int furthestBracketReachedIdx
            {
                get { return m_furthest_bracket_reached_idx; }
                set { m_furthest_bracket_reached_idx = value; }
            }

            public SPParticipantSeasonInfo(PersonaId id, ParticipantId partId)
            {
                m_furthest_bracket_reached_idx = 0;
                m_persona_id = id;
                m_participant_id = partId; 
            }

            // private
            ParticipantId m_participant_id;
            PersonaId     m_persona_id;
            Int32         m_furthest_bracket_reached_idx;
        }

        /// <summary>
        /// Immutable standings snapshot, used both for running totals in the cache and for
        /// one-event deltas from get_standings_info_for_event.
        /// step_season_standings_total_for_event adds or subtracts those deltas field by field into
        /// new instances instead of changing existing ones.
        /// </summary>
        public class SPParticipantStandingsInfo : ISPParticipantStandingsInfo
        {
            public ParticipantId participantId { get { return m_participant_id; } }
            public int championshipPoints { get { return m_championship_points; } }
            public int playoffPoints { get { return m_playoff_points; } }
            public int unappliedPlayoffPoints { get { return m_unapplied_playoff_points; } }
            public int totalWins { get { return m_total_wins; } }
            public int winsInCurrentBracket { get { return m_wins_in_current_bracket; } }

            public SPParticipantStandingsInfo(ParticipantId id,
                                              int championship_points,
                                              int playoff_points,
                                              int unapplied_playoff_points,
                                              int wins,
                                              int currentBracketWins)
            {
                m_participant_id                = id;
                m_championship_points           = championship_points;
                m_playoff_points                = playoff_points;
                m_unapplied_playoff_points      = unapplied_playoff_points;
                m_total_wins                    = wins;
                m_wins_in_current_bracket       = currentBracketWins;
            }

            private ParticipantId m_participant_id;
            private int m_championship_points;
            private int m_playoff_points;
            private int m_unapplied_playoff_points;
            private int m_total_wins;
            private int m_wins_in_current_bracket;        
        }
#endregion // results containers

        public enum CareerType
        {
            CAREER_INTO,
            REGULATION,
        }

        /// <summary>
        /// Constant false, so MakeParticipantList uses the stored player appearance instead of
        /// asking CarAppearanceManager for an event-specific one.
        /// </summary>
        private static bool player_car_appearance_depends_on_event() { return false; }
#region fields

        //a list of the race results persisted in a vector in the order that the individual events took place
        List<SPRaceResults> m_race_results = new List<SPRaceResults>();

        //A list of all participants in season and their top level winds
        ReadOnlyCollection<SPParticipantSeasonInfo> m_participant_info;
        /// <summary>
        /// Writable backing list. m_participant_info is a read-only view over it, so whenever this
        /// list is replaced the view must be rebuilt too, which assign_participant_list and
        /// add_personas_to_participant_list do.
        /// </summary>
        private List<SPParticipantSeasonInfo> m_writable_participant_info = new List<SPParticipantSeasonInfo>();
        /// <summary>
        /// Regular-season playoff bonus per participant. It is zero for everyone until bracket 0
        /// completes, then create_regular_season_end_playoff_points_from_data fills it.
        /// calc_playoff_points_for_event_range reads it with the indexer, which throws
        /// KeyNotFoundException for a missing key, so every participant it is asked about must have
        /// been added by init_regular_season_end_playoff_points.
        /// </summary>
        private Dictionary<ParticipantId, Int32> m_regular_season_end_playoff_points;

        /// <summary>
        /// Builds one-event deltas, not running totals. For each participant it gives the
        /// championship and playoff points earned in event_idx alone and a 1/0 win flag in both win
        /// fields. The same playoff figure fills playoffPoints and unappliedPlayoffPoints, so
        /// step_season_standings_total_for_event moves both by the same amount. The event must
        /// already be in m_race_results.
        /// </summary>
        List<ISPParticipantStandingsInfo> get_standings_info_for_event(int event_idx)
        {
            List<ISPParticipantStandingsInfo> retVal = new List<ISPParticipantStandingsInfo>(m_participant_info.Count);
            for (int i = 0; i < m_participant_info.Count; i++)
            {
                ParticipantId id = m_participant_info[i].participantId;

                bool won_race = did_win_race(this.get_race_results(event_idx) as SPRaceResults, id);
                // The half-open range [event_idx, event_idx + 1) covers just this event, e.g.
                // event 4 sums index 4 only, scored with that event's own bracket rules.
                int p_points = calc_playoff_points_for_event_range(id, event_idx, event_idx + 1);

                retVal.Add(new SPParticipantStandingsInfo(id,
                                                          this.calc_championship_points_for_event_range(id, event_idx, event_idx + 1),
                                                          p_points,
                                                          p_points,
                                                          won_race ? 1 : 0,
                                                          won_race ? 1 : 0));
            }

            return retVal;
        }

        /// <summary>
        /// Gate for all logging: start_log, log_transaction, dump_state and the display helpers do
        /// nothing while it returns false, and BeginCaching stores the view models for dump_state
        /// only when it is true.
        /// </summary>
        private bool should_write_to_log_file()
        {
            return false;
        }

        /// <summary>
        /// Event index the cache was last sorted for; the constructor sets it to 0.
        /// </summary>
        private int m_last_event_idx_points_sorted_for;

        /// <summary>
        /// Replaces the writable participant list and rebuilds the read-only view over it in one
        /// step, so the two never refer to different lists.
        /// </summary>
        private void assign_participant_list(List<SPParticipantSeasonInfo> sl)
        {
            m_writable_participant_info = sl;
            m_participant_info = m_writable_participant_info.AsReadOnly();
        }

        /// <summary>
        /// Season definition: bracket list with race counts, chase flags and rules, league type,
        /// id, and event indices per bracket.
        /// </summary>
        ISeasonInfo m_season_info;
        /// <summary>
        /// Unlocked events only, in schedule order. Index i here is event index i everywhere,
        /// including in m_race_results. NotifyLoad may replace it with a list rebuilt from the
        /// save.
        /// </summary>
        List<SeasonEvent> m_season_schedule;

        /// <summary>
        /// Set in add_personas_to_participant_list when the player's persona is met among the
        /// unlocked personas; otherwise it keeps its default value.
        /// </summary>
        ParticipantId m_player_participant_id;
        CarAppearanceId m_player_appearance_id;

        /// <summary>
        /// Running standings cache, kept in points order. Submit, remove and commit replace it, and
        /// SortStandingsInfoForBracket is handed copies of it.
        /// </summary>
        List<ISPParticipantStandingsInfo> m_points_sorted_standings = new List<ISPParticipantStandingsInfo>();

        /// <summary>
        /// BeginCaching fills this with the two view models and EndCaching clears it.
        /// SubmitRaceResults, RemoveLastSubmittedRaceResults and CommitRaceResults notify each
        /// entry after their state change.
        /// </summary>
        List<ISeasonProgressUpdateable> m_season_progress_observers = new List<ISeasonProgressUpdateable>();

        /// <summary>
        /// Open log file. start_log creates it only when logging is enabled; otherwise it stays
        /// null.
        /// </summary>
        FileWriter m_file_writer;
        ISeasonProgressViewModel m_season_progress_vm;
        ISeasonProgressPlayerViewModel m_season_progress_player_vm;
        IPersonaList m_persona_list;
    #endregion // fields

        /// <summary>
        /// Assigns participant ids by counting only unlocked personas, so ids run 0..n-1 with no
        /// gaps and equal each entry's index in m_participant_info. Example: personas A, B (locked)
        /// and C give id 0 to A and id 1 to C. The player's id is recorded when the player's
        /// persona id is met; a locked player persona gets no id.
        /// </summary>
        private void add_personas_to_participant_list(IPersonaList sp, PersonaId player_pid)
        {
            int persona_count = 0;
            for (int i = 0; i < sp.Count; i++)
            {
                IPersona thispersona = sp[i];
                
                if (PersonaUtil.PersonaIsUnlocked(thispersona)) {
                    ParticipantId pid = new ParticipantId(persona_count);
                    PersonaId thisID = thispersona.id;
                    if (thisID == player_pid)
                    {
                        m_player_participant_id = pid;
                    }
                    m_writable_participant_info.Add(new SPParticipantSeasonInfo(thisID, pid));
                    persona_count++;
                }
            }
            m_participant_info = m_writable_participant_info.AsReadOnly();
        }

        /// <summary>
        /// When the latest submission moved play into a new bracket, this computes standings
        /// through the last submitted event and orders them by the previous bracket's advancement
        /// rule. It then marks the new bracket's top numChaseDrivers as having reached it. Example:
        /// a new bracket 1 with 16 chase drivers sets furthestBracketReachedIdx to 1 for sorted
        /// positions 0 to 15, and the rest keep their value. It must run after m_race_results
        /// changes, since the bracket test is derived from the result count.
        /// </summary>
        private void update_participant_season_info()
        {
            // last event of the last bracket
            if (is_new_bracket())
            {
                int newBracketIdx = get_current_bracket_index();
                int oldBracketIdx = newBracketIdx - 1;

                List<ISPParticipantStandingsInfo> standingsInfo = GetStandingsInfoThroughEvent(m_race_results.Count - 1, GetStandingsInfoThroughEventOptions.INCLUDE_FINAL_EVENT);
                // The old bracket's rule decides who advances, because advancement depends on how
                // that bracket ended. The sort reads m_points_sorted_standings, which
                // SubmitRaceResults has already stepped by this point.
                List<ISPParticipantStandingsInfo> sortedStandingsInfo = SortStandingsInfoForBracket(standingsInfo, oldBracketIdx);

                for (int i = 0; i < m_season_info.seasonBracketList[newBracketIdx].numChaseDrivers; i++)
                {
                    // Indexes the participant list by id value, relying on ids equalling list
                    // positions; the sorted list needs at least numChaseDrivers entries.
                    m_participant_info[sortedStandingsInfo[i].participantId.m_val].furthestBracketReachedIdx = newBracketIdx;
                }
            }
        }

        /// <summary>
        /// True when the current event, the next one to race, belongs to a different bracket than
        /// the event before it. Example with brackets of 26 and 10 races: after 26 results the
        /// current index is 26, event 25 is in bracket 0 and event 26 in bracket 1, so it returns
        /// true. Index 0 yields false, and so does a finished season, whose index equals the
        /// schedule count and fails the upper bound.
        /// </summary>
        private bool is_new_bracket()
        {
            int currentEventIdx = (IsSeasonFinished() ? m_season_schedule.Count : get_current_event_idx());
            // is not first event, and not last and brackets don't match
            if (currentEventIdx > 0                                             &&
                currentEventIdx < m_season_schedule.Count                       &&
                m_season_schedule[currentEventIdx - 1].seasonBracketIdx != m_season_schedule[currentEventIdx].seasonBracketIdx)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Counts races whose first position-sorted entry is this participant, over events
        /// 0..eventIdx-1, or 0..eventIdx with INCLUDE_FINAL_EVENT. Example: eventIdx 4 with INCLUDE
        /// counts events 0 to 4, and with EXCLUDE counts 0 to 3. The bound indexes m_race_results
        /// directly, so it may not pass the number of submitted results.
        /// </summary>
        private int get_participant_wins_to_event(int eventIdx, ParticipantId participantId, GetStandingsInfoThroughEventOptions option)
        {
            if (GetStandingsInfoThroughEventOptions.INCLUDE_FINAL_EVENT == option)
            {
                eventIdx++;
            }

            int wins = 0;
            for (int i = 0; i < eventIdx; i++)
            {
                if (m_race_results[i].participantRaceResults[0].participantId == participantId)
                {
                    wins++;
                }
            }

            return wins;
        }

        /// <summary>
        /// Counts this participant's wins from the first event of eventIdx's bracket to that
        /// bracket's end, clamped to the submitted results. The start is the sum of numRaces over
        /// earlier brackets. Example with bracket sizes 26 and 3, eventIdx 27 and 28 results: start
        /// 26, end 29 clamped to 28, so events 26 and 27 are counted.
        /// </summary>
        private int get_participant_wins_in_bracket_for_event(int eventIdx, ParticipantId participantId)
        {
            int firstIdxInCurrentBracket = 0, lastIdxInCurrentBracket = 0;
            int currentBracketIdx = m_season_schedule[eventIdx].seasonBracketIdx;

            // find index of first event in current bracket 
            if (currentBracketIdx > 0)
            {
                for (int i = 0; i < currentBracketIdx; i++)
                {
                    firstIdxInCurrentBracket += m_season_info.seasonBracketList[i].numRaces;
                }
            }

             // bracketFirstIdx + the number of events + 1 (last event of the bracket)
            lastIdxInCurrentBracket = firstIdxInCurrentBracket + m_season_info.seasonBracketList[currentBracketIdx].numRaces;
            // Clamping keeps the loop inside m_race_results while the bracket is still in
            // progress.
            lastIdxInCurrentBracket = (lastIdxInCurrentBracket < m_race_results.Count ? lastIdxInCurrentBracket : m_race_results.Count);

            int winsInCurrentBracket = 0;
            for (int i = firstIdxInCurrentBracket; i < lastIdxInCurrentBracket; i++)
            {
                if (m_race_results[i].participantRaceResults[0].participantId == participantId)
                {
                    winsInCurrentBracket++;
                }
            }

            return winsInCurrentBracket;
        }

        ISPParticipantRaceResults find_participant_race_results_from_race(SPRaceResults results, ParticipantId participantId)
        {
            return results.GetParticipantsRaceResult(participantId);
        }

        /// <summary>
        /// Walks the brackets, adding up numRaces, and returns the first bracket whose running
        /// total exceeds the current event index. Example with sizes 26, 3 and 3: index 27 is not
        /// below 26 but is below 29, so it returns 1. An index past every bracket falls back to 0.
        /// </summary>
        private int get_current_bracket_index()
        {
            int eventIdx = get_current_event_idx();

            int numTotalRaces = 0;
            for (int i = 0; i < m_season_info.seasonBracketList.Count; i++)
            {
                numTotalRaces += m_season_info.seasonBracketList[i].numRaces;
                if (eventIdx < numTotalRaces)
                {
                    return i;
                }
            }

            return 0;
        }

        /// <summary>
        /// Number of races in all brackets before bracketIdx, which is also the event index where
        /// that bracket starts; 0 for bracket 0. Example with sizes 26 and 3: bracket 1 starts at
        /// 26.
        /// </summary>
        int calc_number_of_races_to_bracket(int bracketIdx)
        {
            int result = 0;
            for(int i=0; i<bracketIdx; ++i)
            {
                result += m_season_info.seasonBracketList[i].numRaces;
            }
            return result;
        }

        /// <summary>
        /// Sums numRaces of every bracket whose isChase is false, wherever it sits in the list.
        /// Example with a 26-race non-chase bracket followed by two 3-race chase brackets: 26,
        /// which in that layout is where the first chase bracket starts.
        /// </summary>
        int calc_number_of_races_to_first_playoff_bracket()
        {
            int races = 0;

            for (int i = 0; i < m_season_info.seasonBracketList.Count; i++)
            {
                if (!m_season_info.seasonBracketList[i].isChase)
                {
                    races += m_season_info.seasonBracketList[i].numRaces;
                }

            }

            return races;
        }

        /// <summary>
        /// Start of the bracket plus its length minus one. Example with sizes 26 and 3: bracket 1
        /// ends at 26 + 3 - 1 = 28, and bracket 0 ends at 25.
        /// </summary>
        int calc_idx_of_last_race_in_bracket(int bracket_idx)
        {
            return this.calc_number_of_races_to_bracket(bracket_idx) + m_season_info.seasonBracketList[bracket_idx].numRaces - 1;
        }

        /// <summary>
        /// Index of the first chase bracket, or -1 when none is flagged;
        /// calc_init_bracket_champ_points returns 0 for -1.
        /// </summary>
        int find_first_playoff_bracket_idx()
        {
            for (int i = 0; i < m_season_info.seasonBracketList.Count; i++)
            {
                if (m_season_info.seasonBracketList[i].isChase)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Championship total for one participant through event_idx, with the baseline chosen by
        /// bracket. In a non-chase bracket it sums every event from 0. In a chase bracket, a
        /// participant who reached it restarts at that bracket's initial points and adds points
        /// from its first event. One eliminated in an earlier chase bracket restarts at the first
        /// chase bracket's initial points, with playoff points carried from their last bracket, and
        /// adds points since the non-chase races. One at -1 or in an earlier non-chase bracket
        /// keeps the plain sum from event 0.
        /// </summary>
        int calc_championship_points_through_event(int event_idx, ParticipantId participant_id, GetStandingsInfoThroughEventOptions option)
        {
            int champ_total = 0;
            // The bracket is read before the EXCLUDE_FINAL_EVENT step, so excluding event 26 still
            // applies event 26's bracket to the sum over events up to 25.
            int cur_bracket_idx = m_season_schedule[event_idx].seasonBracketIdx;

            if (GetStandingsInfoThroughEventOptions.EXCLUDE_FINAL_EVENT == option)
            {
                event_idx--;
            }

            if (m_season_info.seasonBracketList[cur_bracket_idx].isChase)
            {
                int first_playoff_bracket_idx = find_first_playoff_bracket_idx();

                if (m_participant_info[participant_id.m_val].furthestBracketReachedIdx >= 0)
                {
                    int prev_playoff_pt_total = 0;

                    // Reached this bracket. Example: bracket 1 starts at event 26 with basePoints
                    // 2000, PLAYOFF_POINTS set and 13 carried playoff points; event 27 with
                    // INCLUDE gives 2013 plus the points of events 26 and 27, added below.
                    if (m_participant_info[participant_id.m_val].furthestBracketReachedIdx >= cur_bracket_idx)
                    {
                        prev_playoff_pt_total = this.calc_init_bracket_playoff_points(cur_bracket_idx, participant_id);
                        champ_total = this.calc_init_bracket_champ_points(cur_bracket_idx, participant_id,
                                                                          prev_playoff_pt_total);
                    }
                    else if (m_season_info.seasonBracketList[m_participant_info[participant_id.m_val].furthestBracketReachedIdx].isChase)
                    {
                        // Eliminated in an earlier chase bracket: the playoff points carried into
                        // that bracket go onto the first chase bracket's base.
                        prev_playoff_pt_total = this.calc_init_bracket_playoff_points(m_participant_info[participant_id.m_val].furthestBracketReachedIdx,
                                                                                      participant_id);
                        champ_total = this.calc_init_bracket_champ_points(first_playoff_bracket_idx,
                                                                          participant_id, 
                                                                          prev_playoff_pt_total);
                    }
                }

                // Second step adds the points earned in a range whose start depends on the same
                // furthest-bracket case; -1 and a non-chase furthest bracket both fall to a plain
                // sum from event 0.
                if (m_participant_info[participant_id.m_val].furthestBracketReachedIdx >= 0)
                {
                    if (m_season_info.seasonBracketList[m_participant_info[participant_id.m_val].furthestBracketReachedIdx].isChase)
                    {
                        if (m_participant_info[participant_id.m_val].furthestBracketReachedIdx >= cur_bracket_idx)
                        {
                            champ_total +=
                                calc_championship_points_for_event_range(
                                    participant_id, 
                                    calc_number_of_races_to_bracket(cur_bracket_idx), 
                                    event_idx+1);
                        }
                        else
                        {
                            champ_total +=
                                calc_championship_points_for_event_range(
                                    participant_id, 
                                    this.calc_number_of_races_to_first_playoff_bracket(), 
                                    event_idx + 1);
                        }
                    }
                    else
                    {
                        champ_total +=
                            calc_championship_points_for_event_range(participant_id,
                                                                      0,
                                                                      event_idx + 1);
                    }
                }
                else
                {
                    champ_total +=
                        calc_championship_points_for_event_range(participant_id, 
                                                                  0, 
                                                                  event_idx + 1);
                }
            }
            else
            {
                champ_total +=
                    calc_championship_points_for_event_range(participant_id, 
                                                              0, 
                                                              event_idx + 1);
            }

            return champ_total;
        }

        /// <summary>
        /// Playoff total through event_idx. In a chase bracket, a participant who reached it gets
        /// the playoff points carried into it plus those earned since it started. One eliminated in
        /// an earlier chase bracket gets only the points carried into that last bracket, and one at
        /// -1 or in an earlier non-chase bracket gets 0. Outside chase brackets, in a season that
        /// has a chase, it sums playoff points from event 0 up to the end of bracket 0 at most;
        /// without a chase it is 0.
        /// </summary>
        int calc_playoff_points_through_event(int event_idx, ParticipantId participant_id, GetStandingsInfoThroughEventOptions option)
        {
            int playoff_total = 0;
            int cur_bracket_idx = m_season_schedule[event_idx].seasonBracketIdx;

            if (GetStandingsInfoThroughEventOptions.EXCLUDE_FINAL_EVENT == option)
            {
                event_idx--;
            }

            // if this is a chase event
            if (m_season_info.seasonBracketList[cur_bracket_idx].isChase)
            {
                if (m_participant_info[participant_id.m_val].furthestBracketReachedIdx >= 0)
                {
                    // if the participant has reached this point
                    if (m_participant_info[participant_id.m_val].furthestBracketReachedIdx >= cur_bracket_idx)
                    {
                        playoff_total = this.calc_init_bracket_playoff_points(cur_bracket_idx, participant_id);
                    }
                    else if (m_season_info.seasonBracketList[m_participant_info[participant_id.m_val].furthestBracketReachedIdx].isChase)
                    {
                        playoff_total = this.calc_init_bracket_playoff_points(m_participant_info[participant_id.m_val].furthestBracketReachedIdx,
                                                                                      participant_id);
                    }

                    if (m_season_info.seasonBracketList[m_participant_info[participant_id.m_val].furthestBracketReachedIdx].isChase)
                    {
                        if (m_participant_info[participant_id.m_val].furthestBracketReachedIdx >= cur_bracket_idx)
                        {
                            playoff_total +=
                                calc_playoff_points_for_event_range(
                                    participant_id, 
                                    calc_number_of_races_to_bracket(cur_bracket_idx), 
                                    event_idx+1);
                        }
                    }
                }
            }
            else if (m_season_info.hasChase)
            {
                //have to stay within index bounds here (hence the iMin())
                int last_idx = DORNEMEXMath.iMin(calc_idx_of_last_race_in_bracket(0), event_idx);
                // Example: bracket 0 of 26 races ends at index 25, so event_idx 30 gives last_idx
                // 25 and sums events 0 to 25, while event_idx 10 sums events 0 to 10.
                playoff_total += calc_playoff_points_for_event_range(participant_id, 0, last_idx + 1);
            }

            return playoff_total;
        }

        /// <summary>
        /// Sums championship points over the half-open range [starting_event_idx, final_event_idx).
        /// Points rules and schedule come from the starting event's bracket and apply to every
        /// event in the range. Events flagged abstainsFromPoints, and races where the participant
        /// has no result, add nothing. Example with FINISH_POSITION and STAGE_POINTS set: a win at
        /// position 0 with 12 stage points adds the schedule's points for position 0 plus 12. Every
        /// index up to final_event_idx - 1 needs a submitted result.
        /// </summary>
        int calc_championship_points_for_event_range(ParticipantId participant_id, int starting_event_idx, int final_event_idx)
        {
            int champ_total = 0;

            // The starting event is read even when the range is empty, so starting_event_idx must
            // be a valid schedule index.
            SeasonEvent season_event = m_season_schedule[starting_event_idx];
            ISeasonBracket season_bracket = m_season_info.seasonBracketList[season_event.seasonBracketIdx];
            SeasonBracket.PointsRulesFlags pt_rules = season_bracket.pointsRules;

            for (int i = starting_event_idx; i < final_event_idx; i++)
            {
                ISPParticipantRaceResults results = this.find_participant_race_results_from_race(this.m_race_results[i], participant_id);
                season_event = m_season_schedule[i];

                if (!season_event.abstainsFromPoints && results != null)
                {
                        if (is_bit_set(pt_rules, SeasonBracket.PointsRulesFlags.FINISH_POSITION))
                        {
                            champ_total += calc_points_for_finish_position(results, season_bracket.pointsSchedule);
                        }
                        if (is_bit_set(pt_rules, SeasonBracket.PointsRulesFlags.STAGE_POINTS))
                        {
                            champ_total += results.stagePointsAccumulated;
                        }
                }
            }

            return champ_total;
        }

        /// <summary>
        /// Sums playoff points over [starting_event_idx, final_event_idx) with the starting event's
        /// bracket rules: 5 per win under PLAYOFF_RACE_WIN and one per stage won under
        /// PLAYOFF_STAGE_WINS. Under PLAYOFF_END_BRACKET_POS the stored regular-season bonus is
        /// added once per call, even for an empty range. Example: two wins and three stage wins
        /// give 2 * 5 + 3 = 13, and a bonus of 15 for the first-ranked participant raises that to
        /// 28.
        /// </summary>
        int calc_playoff_points_for_event_range(ParticipantId participant_id, int starting_event_idx, int final_event_idx)
        {
            int playoff_total = 0;

            SeasonEvent season_event = m_season_schedule[starting_event_idx];
            SeasonBracket.PointsRulesFlags pt_rules = m_season_info.seasonBracketList[season_event.seasonBracketIdx].pointsRules;

            for (int i = starting_event_idx; i < final_event_idx; i++)
            {
                ISPParticipantRaceResults results = this.find_participant_race_results_from_race(this.m_race_results[i], participant_id);
                season_event = m_season_schedule[i];

                if (!season_event.abstainsFromPoints && results != null)
                {                   
                        if (is_bit_set(pt_rules, SeasonBracket.PointsRulesFlags.PLAYOFF_RACE_WIN))
                        {
                            playoff_total += calc_playoff_points_for_win(results);
                        }
                        if (is_bit_set(pt_rules, SeasonBracket.PointsRulesFlags.PLAYOFF_STAGE_WINS))
                        {
                            playoff_total += calc_playoff_points_for_stage_wins(results);
                        }
                }
            }

            if (is_bit_set(pt_rules, SeasonBracket.PointsRulesFlags.PLAYOFF_END_BRACKET_POS))
            {
                playoff_total += m_regular_season_end_playoff_points[participant_id];
            }

            return playoff_total;
        }

        /// <summary>
        /// Playoff points earned so far in the event's bracket, from its first event up to but not
        /// including event_idx. Only a participant whose furthest bracket is that bracket gets
        /// them; everyone else gets 0. Example: a bracket starting at 26 with event_idx 28 sums
        /// events 26 and 27. The bracket's event-index list must not be empty.
        /// </summary>
        int calc_unapplied_playoff_points_through_event(ParticipantId participant_id, int event_idx)
        {
            int current_bracket_index = m_season_schedule[event_idx].seasonBracketIdx;

            int driver_bracket_index = this.GetParticipantSeasonInfo(participant_id).furthestBracketReachedIdx;
            if (current_bracket_index != driver_bracket_index)
            {
                return 0;
            }

            IList<int> bracket_event_indices = m_season_info.GetEventIndicesForBracketIdx(current_bracket_index);
            int starting_event_idx = bracket_event_indices[0];
            int final_event_idx = event_idx;
            return this.calc_playoff_points_for_event_range(participant_id, starting_event_idx, final_event_idx);
        }

        /// <summary>
        /// Starting championship points for a bracket: its basePoints, plus the given playoff
        /// points when the bracket has PLAYOFF_POINTS. Example: base 2000 with 13 playoff points
        /// gives 2013, or 2000 without the flag. A negative index, as
        /// find_first_playoff_bracket_idx returns when there is no chase bracket, gives 0.
        /// </summary>
        int calc_init_bracket_champ_points(int bracket_idx, ParticipantId participant_id, int playoff_points)
        {
            if (bracket_idx < 0)
                return 0;

            int total = 0;

            SeasonBracket.PointsRulesFlags pt_rules = m_season_info.seasonBracketList[bracket_idx].pointsRules;

            total = m_season_info.seasonBracketList[bracket_idx].basePoints;
            if (is_bit_set(pt_rules, SeasonBracket.PointsRulesFlags.PLAYOFF_POINTS))
            {
                total += playoff_points;
            }

            return total;
        }

        /// <summary>
        /// Playoff points carried into bracket_idx. Walking from that bracket down to 0, every
        /// bracket flagged PLAYOFF_INCOMING_FROM_PREV_BRACKET adds all the playoff points the
        /// participant earned in the bracket before it. Example: with brackets 2 and 1 both
        /// flagged, asking for bracket 2 sums the playoff points of brackets 1 and 0. Each range is
        /// scored with the previous bracket's own rules, because the range starts in it.
        /// </summary>
        int calc_init_bracket_playoff_points(int bracket_idx, ParticipantId participant_id)
        {
            int total = 0;

            for (int i = bracket_idx; i >= 0; i--)
            {
                if (is_bit_set(m_season_info.seasonBracketList[i].pointsRules, SeasonBracket.PointsRulesFlags.PLAYOFF_INCOMING_FROM_PREV_BRACKET))
                {
                    int prev_bracket_idx = i - 1;
                    int first_idx        = calc_number_of_races_to_bracket(prev_bracket_idx);
                    int final_idx        = calc_idx_of_last_race_in_bracket(prev_bracket_idx) + 1;

                    total += calc_playoff_points_for_event_range(participant_id, first_idx, final_idx);
                }
            }
            
            return total;
        }

        /// <summary>
        /// True when any bit of flag is set in val; for a single-bit flag that is a plain
        /// membership test.
        /// </summary>
        private static bool is_bit_set(SeasonBracket.PointsRulesFlags val, SeasonBracket.PointsRulesFlags flag)
        {
            return ((val & flag) != 0);
        }

        /// <summary>
        /// The zero-based finish position and the level-zero flag go straight to the bracket's
        /// points schedule, which decides the points.
        /// </summary>
        private static int calc_points_for_finish_position(ISPParticipantRaceResults participant_results, PointsSchedule sched)
        {
            //we're currently assuming that bestMainLevel==0 means a win in level zero.
            int finish_pos = participant_results.finishPosition;
            bool won_level_zero = (participant_results.bestMainLevel == 0);
            return sched.GetPointsForResult(finish_pos, won_level_zero);
        }

        /// <summary>
        /// One playoff point per stage won, e.g. 3 stage wins give 3.
        /// </summary>
        private static int calc_playoff_points_for_stage_wins(ISPParticipantRaceResults participant_results)
        {
            return participant_results.stagesWon;
        }

        /// <summary>
        /// 5 playoff points for finish position 0, the winner, and 0 for anyone else.
        /// </summary>
        private static int calc_playoff_points_for_win(ISPParticipantRaceResults participant_results)
        {
            if (participant_results.finishPosition != 0)
                return 0;

            return 5;
        }

        /// <summary>
        /// Playoff bonus by zero-based standings rank at the end of bracket 0. Rank 0 gets 15 and
        /// rank 1 gets 10; from rank 2 the points drop by one per place from 8, never below 0.
        /// Example: rank 2 gets 8, rank 5 gets 5, and rank 10 and below get 0.
        /// </summary>
        private static int calc_playoff_points_for_bracket_finish_position(int standings_pos)
        {
            if (standings_pos == 0)
                return 15;

            if (standings_pos == 1)
                return 10;

            return calc_points_from_position(standings_pos, 2, 8, 1, 0);
        }

        /// <summary>
        /// Linear fall-off: start_points minus step per place after start_position, never below
        /// minimum_points. Example: position 4, start 2, 8 points and step 1 give 8 - 2 = 6, while
        /// position 12 gives -2, raised to 0.
        /// </summary>
        private static int calc_points_from_position(int position, int start_position, int start_points, int step, int minimum_points)
        {
            int delta_position = position - start_position;
            return DORNEMEXMath.iMax(start_points - (delta_position * step), minimum_points);
        }

        /// <summary>
        /// True only when the participant has a result in this race at finish position 0; a
        /// participant absent from the race did not win.
        /// </summary>
        private bool did_win_race(SPRaceResults race, ParticipantId id)
        {
            ISPParticipantRaceResults participant_race_result = find_participant_race_results_from_race(race, id);
            if (participant_race_result != null && 
                participant_race_result.finishPosition == 0)
            {
                return true;
            }

            return false;
        }

        private bool check_for_most_laps_led(SPRaceResults race, ParticipantId id)
        {
            // find the participant in race
            ISPParticipantRaceResults participant_race_result = find_participant_race_results_from_race(race, id);
            if (participant_race_result == null)
            {
                return false;
            }

            // assume the participant has the most laps led
            int laps_led = participant_race_result.lapsLed;

            for (int i = 0; i < race.participantRaceResults.Count; i++)
            {
                // if any participant has led more laps than the participant, the participant did not lead the most
                if (race.participantRaceResults[i].lapsLed > laps_led)
                {
                    return false;
                }
            }

            return true;
        }

        private int sort_for_chase(ISPParticipantStandingsInfo a, ISPParticipantStandingsInfo b)
        {
            if (a.participantId == b.participantId)
            {
                return 0;
            }

            if (m_points_sorted_standings.FindIndex(x => x.participantId==a.participantId) <= this.get_playoff_point_position_cutoff() && m_points_sorted_standings.FindIndex(x => x.participantId == b.participantId) > this.get_playoff_point_position_cutoff())
            {
                return 1;
            }

            if (m_points_sorted_standings.FindIndex(x => x.participantId == b.participantId) <= this.get_playoff_point_position_cutoff() && m_points_sorted_standings.FindIndex(x => x.participantId == a.participantId) > this.get_playoff_point_position_cutoff())
            {
                return -1;
            }

            // consider bracket wins first
            if (a.winsInCurrentBracket != b.winsInCurrentBracket)
            {
                return b.winsInCurrentBracket - a.winsInCurrentBracket;
            }

            if (a.championshipPoints != b.championshipPoints)
            {
                return b.championshipPoints - a.championshipPoints;
            }

            // if consideration is tied, use the appearance index so everything is stable across multiple runs
            return sort_by_participant_id_special_case_player(a, b);
        }

        /// <summary>
        /// Comparer for the leader-guaranteed advancement rule, taking the points order from
        /// m_points_sorted_standings. The points leader there sorts first. Next, anyone within the
        /// league's playoff-point cutoff ranks ahead of anyone beyond it. Ties then go to more
        /// current-bracket wins, more championship points, and finally the player-aware id
        /// tie-break. Example with cutoff 15: cache position 14 beats position 16 despite fewer
        /// bracket wins. FindIndex gives -1 for an entry missing from the cache, which counts as
        /// inside the cutoff.
        /// </summary>
        private int sort_for_chase_with_leader_guaranteed(ISPParticipantStandingsInfo a, ISPParticipantStandingsInfo b)
        {
            if (a.participantId == b.participantId)
            {
                return 0;
            }

            //the points leader is guaranteed to advance
            //even if the other driver has more bracket wins
            if (a.participantId == m_points_sorted_standings[0].participantId)
            {
                return -1;
            }

            if (b.participantId == m_points_sorted_standings[0].participantId)
            {
                return 1;
            }

            if (m_points_sorted_standings.FindIndex(x => x.participantId == a.participantId) <= this.get_playoff_point_position_cutoff() && m_points_sorted_standings.FindIndex(x => x.participantId == b.participantId) > this.get_playoff_point_position_cutoff())
            {
                return -1;
            }

            if (m_points_sorted_standings.FindIndex(x => x.participantId == b.participantId) <= this.get_playoff_point_position_cutoff() && m_points_sorted_standings.FindIndex(x => x.participantId == a.participantId) > this.get_playoff_point_position_cutoff())
            {
                return 1;
            }


            // consider bracket wins first
            if (a.winsInCurrentBracket != b.winsInCurrentBracket)
            {
                return b.winsInCurrentBracket - a.winsInCurrentBracket;
            }

            if (a.championshipPoints != b.championshipPoints)
            {
                return b.championshipPoints - a.championshipPoints;
            }

            // if consideration is tied, use the appearance index so everything is stable across multiple runs
            return sort_by_participant_id_special_case_player(a, b);
        }

        /// <summary>
        /// Reads the cutoff from the league's data through the league manager singleton on every
        /// call; the comparers call it several times per comparison.
        /// </summary>
        private static int get_playoff_point_position_cutoff(LeagueId league)
        {
            return InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(league).miscData.GetPlayoffPointPositionCutoff();
        }

        private int get_playoff_point_position_cutoff()
        {
            return get_playoff_point_position_cutoff(m_season_info.leagueType);
        }

        /// <summary>
        /// Orders by participant id value, ascending. Distinct ids never compare equal, so this
        /// settles every remaining tie.
        /// </summary>
        private static int sort_by_participant_id(ISPParticipantStandingsInfo a, ISPParticipantStandingsInfo b)
        {
            if (a.participantId == b.participantId)
            {
                return 0;
            }

            return (a.participantId.m_val <= b.participantId.m_val) ? (-1) : (1);
        }

        /// <summary>
        /// Final tie-break for the sort comparers. At current event index 0 the player sorts after
        /// every tied driver; later the player sorts before them. Other ties fall back to
        /// participant id order. Example: with the all-zero standings of a non-chase season before
        /// its first race, the player ends last and the rest follow id order.
        /// </summary>
        private int sort_by_participant_id_special_case_player(ISPParticipantStandingsInfo a, ISPParticipantStandingsInfo b)
        {
            if (0 == get_current_event_idx())
            {
                if (a.participantId == m_player_participant_id)
                {
                    return 1;
                }
                if (b.participantId == m_player_participant_id)
                {
                    return -1;
                }
            }
            if (a.participantId == m_player_participant_id)
            { 
                return -1;
            }
            if (b.participantId == m_player_participant_id)
            { 
                return 1;
            }

            return sort_by_participant_id(a, b);
        }

        /// <summary>
        /// Non-player persona ids are resolved across every league by the league manager, and
        /// player persona ids through the game data provider's persona list. MakeParticipantList
        /// runs this once per participant.
        /// </summary>
        private IPersona get_persona_from_persona_id(PersonaId persona_id)
        {
            if (!PersonaId.IsPlayerPersonaId(persona_id)) // player personas are looked up in the game data persona list below
            {
                return InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetPersonaFromAnyLeagueByPersonaId(persona_id);
            }

            IDataList<IPersona, PersonaId> personas = GSProxy.gameState.GetGameDataProvider().personaList;
            
            IPersona ret = personas.GetById(persona_id);
            
            return ret;
        }

        /// <summary>
        /// Applies one event's deltas to the cache. For every cached entry it adds direction times
        /// the delta from get_standings_info_for_event, +1 on submit and -1 on removal, then sorts
        /// the result by points. Example: cache 100, event worth 40; submitting gives 140 and
        /// removing gives 100 again, provided the delta is computed the same both times.
        /// Participants not already cached are not added. A new list is returned and the cache
        /// itself is left unchanged.
        /// </summary>
        private List<ISPParticipantStandingsInfo> step_season_standings_total_for_event(int event_idx, int direction)
        {
            List<ISPParticipantStandingsInfo> temp_current_standings = new List<ISPParticipantStandingsInfo>(this.get_standings_info_for_event(event_idx));
            // The read-only wrapper over the current cache is only iterated; the caller replaces
            // m_points_sorted_standings with the returned list afterwards.
            IList<ISPParticipantStandingsInfo> temp_points_standings_init = new ReadOnlyCollection<ISPParticipantStandingsInfo>(this.m_points_sorted_standings);

            List<ISPParticipantStandingsInfo> temp_points_standings_sorted = new List<ISPParticipantStandingsInfo>();

            // look for participant in current standings and add those points to the participants
            // current standings we are using
            for (int i = 0; i < temp_points_standings_init.Count; i++)
            {
                // Linear search per cached entry, so one step costs on the order of participants
                // squared comparisons.
                ISPParticipantStandingsInfo cur_entry = temp_current_standings.Find(s => s.participantId == temp_points_standings_init[i].participantId);
                if (cur_entry != null)
                {
                    int new_points = temp_points_standings_init[i].championshipPoints + (direction * cur_entry.championshipPoints);
                    int new_playoff_points = temp_points_standings_init[i].playoffPoints + (direction * cur_entry.playoffPoints);
                    int new_unapplied_playoff_points = temp_points_standings_init[i].unappliedPlayoffPoints + (direction * cur_entry.unappliedPlayoffPoints);
                    int new_wins = temp_points_standings_init[i].totalWins + (direction * cur_entry.totalWins);
                    int new_wins_cur_bracket = temp_points_standings_init[i].winsInCurrentBracket + (direction * cur_entry.winsInCurrentBracket);

                    temp_points_standings_sorted.Add(new SPParticipantStandingsInfo(temp_points_standings_init[i].participantId, 
                                                                                    new_points,
                                                                                    new_playoff_points,
                                                                                    new_unapplied_playoff_points,
                                                                                    new_wins, 
                                                                                    new_wins_cur_bracket));
                }
                else
                {
                    temp_points_standings_sorted.Add(temp_points_standings_init[i]);
                }
            }

            // sort the participants based on new points
            temp_points_standings_sorted.Sort(SortByPoints);  

            return temp_points_standings_sorted;
        }

        /// <summary>
        /// Direct index: the event must already have a submitted result, otherwise List throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private ISPRaceResults get_race_results(int event_idx)
        {
            return m_race_results[event_idx];
        }

        private void sort_points_sorted_list_through_event(int event_idx)
        {
            // if the event index parameter matches the event this list was last sorted for, there is no need to re-sort
            if (event_idx == m_last_event_idx_points_sorted_for)
            {
                return;
            }

            m_last_event_idx_points_sorted_for = event_idx;

            if (IsSeasonFinished())
            {
                m_points_sorted_standings = new List<ISPParticipantStandingsInfo>(GetStandingsInfoThroughEvent(event_idx-1, GetStandingsInfoThroughEventOptions.INCLUDE_FINAL_EVENT));
            }
            else
            {
                m_points_sorted_standings = new List<ISPParticipantStandingsInfo>(GetStandingsInfoThroughEvent(event_idx, GetStandingsInfoThroughEventOptions.EXCLUDE_FINAL_EVENT));
            }

            m_points_sorted_standings.Sort(this.SortByPoints);
        }

        /// <summary>
        /// Gives every participant a zero bonus, so calc_playoff_points_for_event_range can read
        /// the dictionary before bracket 0 finishes. It must run after the participant list exists.
        /// </summary>
        private void init_regular_season_end_playoff_points()
        {
            m_regular_season_end_playoff_points = new Dictionary<ParticipantId, Int32>();
            for (int i = 0; i < m_participant_info.Count; i++)
            {
                m_regular_season_end_playoff_points.Add(m_participant_info[i].participantId, 0);
            }
        }

        /// <summary>
        /// Awards the bracket-0 end-of-bracket bonus once the current event lies past bracket 0 and
        /// bracket 0 has PLAYOFF_END_BRACKET_POS. Standings through bracket 0's last race, sorted
        /// by points, give each rank its bonus from
        /// calc_playoff_points_for_bracket_finish_position. Example: with bracket 0 of 26 races and
        /// current event 26, ranks 0, 1 and 2 get 15, 10 and 8. Otherwise the dictionary keeps its
        /// values. SubmitRaceResults calls this on the bracket's last race, and NotifyLoad calls it
        /// after restoring results.
        /// </summary>
        private void create_regular_season_end_playoff_points_from_data()
        {
            ISeasonBracket season_bracket = m_season_info.seasonBracketList[0];
            if (is_bit_set(season_bracket.pointsRules, SeasonBracket.PointsRulesFlags.PLAYOFF_END_BRACKET_POS) && 
                //could have used a loop here, but since this rule only ever applies to the first bracket, this'll do
                this.get_current_event_idx() >= season_bracket.numRaces)
            {
                int last_index_in_bracket = m_season_info.seasonBracketList[0].numRaces - 1;
                // These standings read the same bonus dictionary through the playoff range
                // methods, so their playoff figures reflect the bonuses held before this call;
                // only championship points decide the ranking.
                List<ISPParticipantStandingsInfo> season_standings_at_events_end = this.get_standings_info_through_event(last_index_in_bracket, GetStandingsInfoThroughEventOptions.INCLUDE_FINAL_EVENT);
                season_standings_at_events_end.Sort(this.SortByPoints);

                for (int i = 0; i < season_standings_at_events_end.Count; i++)
                {
                    ParticipantId pid = season_standings_at_events_end[i].participantId;
                    m_regular_season_end_playoff_points[pid] = calc_playoff_points_for_bracket_finish_position(i);
                }
            }
        }

        /// <summary>
        /// Builds a fresh totals entry for every participant through event_idx, recomputing
        /// everything from raw results. Each entry holds championship and playoff points by bracket
        /// rules, unapplied playoff points for the event's bracket, wins up to the event and wins
        /// within its bracket. Ids are made from the loop index, relying on ids equalling list
        /// positions. Cost grows with participants times events.
        /// </summary>
        private List<ISPParticipantStandingsInfo> get_standings_info_through_event(int event_idx, GetStandingsInfoThroughEventOptions option)
        {
            List<ISPParticipantStandingsInfo> info = new List<ISPParticipantStandingsInfo>();

            for (int i = 0; i < m_participant_info.Count; i++)
            {
                ParticipantId participant_id = new ParticipantId(i);
                info.Add(new SPParticipantStandingsInfo(participant_id,
                                                                 this.calc_championship_points_through_event(event_idx, participant_id, option),
                                                                 this.calc_playoff_points_through_event(event_idx, participant_id, option),
                                                                 this.calc_unapplied_playoff_points_through_event(participant_id, event_idx),
                                                                 this.get_participant_wins_to_event(event_idx, participant_id, option),
                                                                 this.get_participant_wins_in_bracket_for_event(event_idx, participant_id)));
            }

            return info;
        }
#region logging
        /// <summary>
        /// Opens a log inside the directory named by the temp environment variable, naming it from
        /// a career marker and the season id, and creates the file afresh. Runs only when logging
        /// is enabled.
        /// </summary>
        private void start_log()
        {
            if (this.should_write_to_log_file())
            {
                string career = (GSProxy.gameState.GetUpgrades() != null ? "Career" : "");
                string file_name = ("SeasonProgress" + career + m_season_info.id.ToString() + ".log");
                string destination_path = System.IO.Path.Combine(Environment.GetEnvironmentVariable("temp"), file_name);
                m_file_writer = new FileWriter(destination_path, FileWriter.FileWriterOpenMode.CREATE);
            }
        }

        /// <summary>
        /// Closes and drops the writer; does nothing when logging is off or no writer is open.
        /// </summary>
        private void end_log()
        {
            if (this.should_write_to_log_file() && m_file_writer != null)
            {
                m_file_writer.Close();
                m_file_writer = null;
            }
        }

        /// <summary>
        /// Writes a transaction header followed by a full state dump; start_log must have opened
        /// m_file_writer first.
        /// </summary>
        private void log_transaction(String transaction_type)
        {
            if (this.should_write_to_log_file())
            {
                m_file_writer.WriteString("\n\nTransaction: " + transaction_type + "\n\n");
                this.dump_state();
            }
        }

        /// <summary>
        /// Writes, in order: the raw results of every submitted race, per-event display results
        /// from the season view model, and points-sorted and chase-sorted standings. It continues
        /// with each chase bracket snapshot, the needs-wins and needs-points lists, and the player
        /// view model's per-event finishes and cached values. It needs both view models, which
        /// BeginCaching stores only when logging is enabled.
        /// </summary>
        private void dump_state()
        {
            if (!this.should_write_to_log_file())
                return;

            m_file_writer.WriteString("\n\n Raw Race Results \n\n");
            // raw results
            for (int i = 0; i < m_race_results.Count; i++)
            {
                ReadOnlyCollection<ISPParticipantRaceResults> finish_order = m_race_results[i].participantRaceResults;
                String track_name = m_season_schedule[i].eventInfo.track.trackName;

                m_file_writer.WriteString("\n\n" + track_name + "\n\n");
                m_file_writer.WriteString("finishPosition, driverName, stagePointsAccumulated, stageWins, fastestLap, lapsLed, qualifyPosition, speedRating\n");
                for (int j = 0; j < finish_order.Count; j++)
                {
                    // Driver names come from m_persona_list, looked up by each participant's
                    // persona id.
                    IPersona persona = m_persona_list.GetById(this.GetParticipantSeasonInfo(finish_order[j].participantId).personaId);
                    m_file_writer.WriteString(finish_order[j].finishPosition + ", " + persona.driverName + ", "
                                              + finish_order[j].stagePointsAccumulated + ", " + finish_order[j].stagesWon + ", "
                                              + finish_order[j].fastestLap + ", " + finish_order[j].lapsLed + ", " 
                                              + finish_order[j].qualifyPosition + ", " + finish_order[j].speedRating + "\n");
                }
            }

            ISeasonProgressViewModel vm = m_season_progress_vm;
            // dump display results
            m_file_writer.WriteString("\n\n Display Results \n\n");
            // Last event with a result: the schedule's last index once the season is finished,
            // otherwise the current event minus one. Example: 10 results in a 36-event season log
            // events 0 to 9.
            int last_event_to_log = (this.IsSeasonFinished() ? this.m_season_schedule.Count - 1 : this.get_current_event_idx() - 1);
            for (int i = 0; i <= last_event_to_log; i++)
            {
                String track_name = m_season_schedule[i].eventInfo.track.trackName;

                m_file_writer.WriteString("\n\n" + track_name + "\n\n");
                m_file_writer.WriteString("finishPos, driverName, driverNumber, pointsThisEvent\n");
                SPParticipantResultDisplayRow[] event_results = vm.GetEventResults(i);
                for (int j = 0; j < event_results.Length; j++)
                {
                    m_file_writer.WriteString(
                        event_results[j].finishPos + ", " +
                        event_results[j].driverName + ", " +
                        event_results[j].driverNumber + ", " +
                        event_results[j].pointsThisEvent + "\n");
                }
            }

            // dump display standings
            m_file_writer.WriteString("\n\n Points Sorted Display Standings \n\n");
            SPParticipantStandingsDisplayRow[] standings = vm.GetPointsSortedStandings();
            this.display_standings_to_string(standings);

            m_file_writer.WriteString("\n\n Chase Sorted Display Standings \n\n");
            standings = vm.GetChaseSortedStandings();
            this.display_standings_to_string(standings);

            m_file_writer.WriteString("\n\n Chase Grid Snapshots \n\n");
            for (int i = 0; i < vm.GetNumChaseBrackets(); i++)
            {
                BracketSnapshot snapshot = vm.GetPlayoffBracketStandings(i);
                this.display_standings_to_string(snapshot.standings.ToArray());
            }

            // needs
            m_file_writer.WriteString("\n\n Wins Needed List \n\n");
            SPParticipantCriteriaNeededDisplayRow[] criteria_needed_list = vm.GetCurrentNeedWinsList();
            display_criteria_needed_to_string(criteria_needed_list);

            m_file_writer.WriteString("\n\n Points Needed List \n\n");
            criteria_needed_list = vm.GetCurrentNeedPointsList();
            display_criteria_needed_to_string(criteria_needed_list);

            // write out the player view model results
            ISeasonProgressPlayerViewModel player_vm = m_season_progress_player_vm;

            m_file_writer.WriteString("\n\n Player Finish Positions \n\n");
            for (int i = 0; i <= last_event_to_log; i++)
            {
                String track_name = m_season_schedule[i].eventInfo.track.trackName;
                int finish_pos = player_vm.GetFinishPos(i);
                m_file_writer.WriteString(track_name + ", " + finish_pos + "\n");
            }

            m_file_writer.WriteString("\n\n Player Cached Values \n\n");
            m_file_writer.WriteString("points pos: " + player_vm.GetPointsPos() + "\n");
            m_file_writer.WriteString("bracket pos: " + player_vm.GetBracketPos() + "\n");
            m_file_writer.WriteString("is in chase: " + player_vm.IsInChase() + "\n");
            m_file_writer.WriteString("total season wins: " + player_vm.GetTotalSeasonWins() + "\n");
            m_file_writer.WriteString("win streak: " + player_vm.GetWinStreak() + "\n");
            m_file_writer.WriteString("persona id: " + player_vm.GetPersonaId() + "\n");

            m_file_writer.WriteString("pre-race standing: \n");
            this.display_standing_to_string(player_vm.GetPreraceStanding());
        }

        /// <summary>
        /// Wraps a single row in an array so it prints with the same header and format as a full
        /// standings table.
        /// </summary>
        private void display_standing_to_string(SPParticipantStandingsDisplayRow standing)
        {
            if (this.should_write_to_log_file())
            {
                this.display_standings_to_string(new SPParticipantStandingsDisplayRow[] { standing });
            }
        }

        private void display_standings_to_string(SPParticipantStandingsDisplayRow[] standings)
        {
            if (this.should_write_to_log_file())
            {
                m_file_writer.WriteString("pointsPos, bracketPos, driverName, driverNumber, participantId, winTotal, winsInCurrentBracket, " +
                                          "plusMinus, advancing, playoffPoints, unappliedPlayoffPointschampionshipPoints\n");
                for (int j = 0; j < standings.Length; j++)
                {
                    // A display row without a participant id is written with an empty field
                    // instead of being dereferenced.
                    String ptid_str = (standings[j].participantId != null ? standings[j].participantId.m_val.ToString() : "");
                    m_file_writer.WriteString(standings[j].pointsPos + ", "
                                                + standings[j].bracketPos + ", "
                                                + standings[j].driverName + ", "
                                                + standings[j].driverNumber + ", "
                                                + ptid_str + ", "
                                                + standings[j].winTotal + ", "
                                                + standings[j].winsInCurrentBracket + ", "
                                                + standings[j].plusMinus + ", "
                                                + standings[j].advancing.ToString() + ", "
                                                + standings[j].playoffPoints + ", "
                                                + standings[j].unappliedPlayoffPoints + ", "
                                                + standings[j].championshipPoints + "\n");
                }
            }
        }

        /// <summary>
        /// Writes a header and one row per needs entry; does nothing while logging is disabled.
        /// </summary>
        private void display_criteria_needed_to_string(SPParticipantCriteriaNeededDisplayRow[] criteria_needed_list)
        {
            if (this.should_write_to_log_file())
            {
                m_file_writer.WriteString("driverName, driverNumber, participantId, winsNeeded, pointsNeeded\n");
                for (int j = 0; j < criteria_needed_list.Length; j++)
                {
                    m_file_writer.WriteString(criteria_needed_list[j].driverName + ", "
                                              + criteria_needed_list[j].driverNumber + ", "
                                              + criteria_needed_list[j].participantId.m_val + ", "
                                              + criteria_needed_list[j].winsNeeded + ", "
                                              + criteria_needed_list[j].pointsNeeded + "\n");
                }
            }

        }

#endregion // logging

#region queries


        /// <summary>
        /// Current event index: the number of submitted results, i.e. the next event to race, until
        /// the season is finished; after that, the schedule's last index. Example with 36 events:
        /// after 10 results it is 10, and after 36 it stays at 35.
        /// </summary>
        private int get_current_event_idx()
        {
            if (!this.is_season_finished())
            {
                return m_race_results.Count;
            }
            return m_season_schedule.Count - 1;
        }

        /// <summary>
        /// Event info for the current event; it stays valid for a finished season because the index
        /// then stops at the last event.
        /// </summary>
        private IEventInfo get_current_event_info()
        {
            return m_season_schedule[get_current_event_idx()].eventInfo;
        }
        
        /// <summary>
        /// Direct lookup by id value, relying on ids equalling list positions; an id outside the
        /// list throws.
        /// </summary>
        private SPParticipantSeasonInfo get_participant_season_info(ParticipantId id)
        {
            return m_participant_info[id.m_val];
        }

        /// <summary>
        /// Linear search by persona id; returns null when no participant carries it.
        /// </summary>
        private SPParticipantSeasonInfo get_participant_season_info_for_persona_id(PersonaId pid)
        {
            foreach (SPParticipantSeasonInfo info in m_participant_info)
            {
                if (info.personaId == pid)
                {
                    return info;
                }
            }

            return null;
        }

        /// <summary>
        /// Finished once there are at least as many results as scheduled events.
        /// </summary>
        private bool is_season_finished()
        {
            return (m_race_results.Count >= m_season_schedule.Count);
        }
#endregion // queries

#region season record query api

        /// <summary>
        /// Season statistics for one participant across every submitted race; in each race only the
        /// first entry with this id counts. With zero-based finish positions, below 20 is a top-20,
        /// below 10 a top-10, below 5 a top-5, and 0 a win. Example: finish position 3 counts
        /// toward races, top20s, top10s and top5s but not wins, and adds 3 to raceFinishSum.
        /// </summary>
        private ParticipantSeasonStats calc_season_stats(ParticipantId participant_id)
        {
            ParticipantSeasonStats stats = new ParticipantSeasonStats(participant_id);
            stats.participantId = participant_id;
            stats.personaId = this.GetParticipantSeasonInfo(participant_id).personaId;

            for (int i = 0; i < m_race_results.Count; i++)
            {
                ReadOnlyCollection<ISPParticipantRaceResults> participant_results = m_race_results[i].participantRaceResults;
                for (int j = 0; j < participant_results.Count; j++)
                {
                    ISPParticipantRaceResults results = participant_results[j];
                    if (results.participantId != participant_id) continue;

                    stats.races++;
                    if (results.wasDLC)
                    {
                        stats.hasRacedDLC = true;
                    }
                    stats.lapsCompleted += results.lapsCompleted;
                    stats.lapsLed += results.lapsLed;
                    stats.raceFinishSum += results.finishPosition;
                    if (results.qualifyPosition == 1)
                    {
                        stats.poleQualifies++;
                    }
                    if (results.finishPosition < 20)
                    {
                        stats.top20s++;
                    }
                    if (results.finishPosition < 10)
                    {
                        stats.top10s++;
                    }
                    if (results.finishPosition < 5)
                    {
                        stats.top5s++;
                    }
                    if (results.finishPosition == 0)
                    {
                        stats.wins++;
                        if (results.wasDLC)
                        {
                            stats.dlcWins++;
                        }
                    }

                    // Stops scanning this race once the participant is found.
                    break;
                }
            }

            return stats;
        }
#endregion // season record query api

#region public_queries

        //-------
        public ISeasonInfo GetSeasonInfo()
        {
            return m_season_info;
        }

        //-------
        List<SeasonEvent> ISeasonProgress.GetSeasonSchedule()
        {
            return m_season_schedule;
        }

        //-------
        public bool IsSeasonFinished()
        {
            return this.is_season_finished();
        }

        //-------
        public int GetCurrentEventIdx()
        {
            return this.get_current_event_idx();
        }

        //-------
        public IEventInfo GetCurrentEventInfo()
        {
            return this.get_current_event_info();
        }

        //-------
        public ParticipantId GetPlayerParticipantId()
        {
            return m_player_participant_id;
        }

        //-------
        public CarAppearanceId GetPlayerCarAppearanceId()
        {
            return m_player_appearance_id;
        }

        //-------
        public void SetPlayerCarAppearanceId(CarAppearanceId id)
        {
            m_player_appearance_id = id;
            // dont send signal

        }

        //-------
        public ISPRaceResults GetRaceResults(int event_idx)
        {
            return this.get_race_results(event_idx);
        }

        //-------
        public List<ISPParticipantStandingsInfo> GetCurrentStandingsInfo()
        {
            // Returns the live cache list, not a copy. Submit, remove and commit replace the list
            // rather than edit it, so a reference held across those calls keeps showing older
            // standings.
            return m_points_sorted_standings;
        }

        public List<ISPParticipantStandingsInfo> GetStandingsInfoThroughEvent(int event_idx, GetStandingsInfoThroughEventOptions option)
        {
            return this.get_standings_info_through_event(event_idx, option);
        }

        public List<ISPParticipantStandingsInfo> GetStandingsInfoForEvent(int event_idx)
        {
            return this.get_standings_info_for_event(event_idx);
        }

        //-------
        public List<ISPParticipantStandingsInfo> SortStandingsInfoForBracket(List<ISPParticipantStandingsInfo> standings, int bracketIdx)
        {
            // The list is sorted in place and the same instance is returned. The comparers read
            // m_points_sorted_standings, so callers hand in a copy of it, never the cache itself.
            List<ISPParticipantStandingsInfo> sorted = standings;

            // WIN_THEN_POINTS_WITH_POINTS_LEADER_GUARANTEED reads the next bracket's chase size,
            // so that rule needs a bracket after bracketIdx.
            int nextBracketIdx = bracketIdx + 1;
            SeasonBracket.AdvancementRules advancementRule = m_season_info.seasonBracketList[bracketIdx].advancementRules;
            switch (advancementRule)
            {
                // Sorts with the leader-guaranteed comparer, then re-sorts only the top
                // numChaseDrivers of the next bracket by current-bracket wins, then points.
                // Example: with a next bracket of 12, the 12 drivers chosen by the first sort stay
                // in positions 0 to 11 but are reordered by bracket wins, so the points leader
                // stays among them without necessarily staying first. Positions from 12 onward
                // keep the first sort's order.
                case SeasonBracket.AdvancementRules.WIN_THEN_POINTS_WITH_POINTS_LEADER_GUARANTEED:
                    sorted.Sort(this.sort_for_chase_with_leader_guaranteed);

                    //now hack the bottom 5 and give them points priority:
                    List<ISPParticipantStandingsInfo> temp = new List<ISPParticipantStandingsInfo>();
                    for (int idx = 0; idx < m_season_info.seasonBracketList[nextBracketIdx].numChaseDrivers; ++idx)
                    {
                        temp.Add(sorted[idx]);
                    }
                    // The slice sort needs the list to hold at least numChaseDrivers entries.
                    temp.Sort(this.SortByWinsInCurrentBracketThenPoints);

                    for (int idx = 0; idx < m_season_info.seasonBracketList[nextBracketIdx].numChaseDrivers; ++idx)
                    {
                        sorted[idx] = temp[idx];
                    }
                    break;
                // Sorts by points, then reorders the top numChaseDrivers of this bracket, not the
                // next one, by current-bracket wins and then points. Example: with 16 chase
                // drivers in this bracket, the 16 points leaders are regrouped by bracket wins
                // while the rest stay in points order.
                case SeasonBracket.AdvancementRules.WIN_THEN_POINTS:
                    {
                        sorted.Sort(this.SortByPoints);

                        //now hack the bottom 5 and give them points priority:
                        List<ISPParticipantStandingsInfo> temp1 = new List<ISPParticipantStandingsInfo>();
                        for (int idx = 0; idx < m_season_info.seasonBracketList[bracketIdx].numChaseDrivers; ++idx)
                        {
                            temp1.Add(sorted[idx]);
                        }
                        temp1.Sort(this.SortByWinsInCurrentBracketThenPoints);

                        for (int idx = 0; idx < m_season_info.seasonBracketList[bracketIdx].numChaseDrivers; ++idx)
                        {
                            sorted[idx] = temp1[idx];
                        }
                        break;
                    }
                // Plain championship-points order. Any other rule value leaves the list in the
                // order it was passed.
                case SeasonBracket.AdvancementRules.POINTS_BASED:
                    sorted.Sort(this.SortByPoints);
                    break;
             }

            return sorted;
        }

        //-------
        public bool IsNeedsPointsOrWinsValid()
        {
            // The needs lists compare against the next bracket's chase size, so they exist only
            // while a bracket follows the current one; the last bracket returns false.
            int currentBracketIdx = this.get_current_bracket_index();

            if (currentBracketIdx == m_season_info.seasonBracketList.Count - 1)
            {
                return false;
            }

            return true;
        }

        // Get "needs points" or "needs wins" lists (they're mutually exclusive)
        public ISPParticipantStandingsInfo[] GetSubsetOfParticipantsThatNeedWinsForCurrentBracket()
        {
            this.IsSeasonFinished();

            // Requires IsNeedsPointsOrWinsValid. The bracket sort below works on a copy of
            // m_points_sorted_standings.
            int currentBracketIdx = get_current_bracket_index();
            // nextBracketIdx must exist; IsNeedsPointsOrWinsValid is the check for that.
            int nextBracketIdx = currentBracketIdx + 1;
            // Number of drivers advancing from the current bracket: sorted positions 0 up to this
            // count minus one form the advancing group, and the last of them sets the points line.
            int numInBottomBracketWhoNeedWins = m_season_info.seasonBracketList[nextBracketIdx].numChaseDrivers;
            ISeasonBracket currentBracket = m_season_info.seasonBracketList[currentBracketIdx];

            // Current event sorted into brackets
            IList<ISPParticipantStandingsInfo> sortedStandings = SortStandingsInfoForBracket(new List<ISPParticipantStandingsInfo>(m_points_sorted_standings), currentBracketIdx);

            // Get champions Points 
            int championsPoints = sortedStandings[numInBottomBracketWhoNeedWins - 1].championshipPoints;

            // Need wins List - People who neither champ in bracket or need points to champ
            List<ISPParticipantStandingsInfo> needsWins = new List<ISPParticipantStandingsInfo>();
            // First group: drivers just outside the advancing positions, up to
            // lowerNeedsWinsThreshold - 2, who have more points than the last advancing driver.
            // Example: with 12 advancing and lowerNeedsWinsThreshold 16, positions 12, 13 and 14
            // are checked against position 11's points.
            for (int i = numInBottomBracketWhoNeedWins; i < currentBracket.lowerNeedsWinsThreshold - 1; i++)
            {
                if (sortedStandings[i].championshipPoints > championsPoints)
                {
                    needsWins.Add(sortedStandings[i]);
                }
            }

            // The rest of the driver who need wins (drivers who can points-champ only, do not show up the needs-wins list unless th player is one of them)
            for (int i = currentBracket.lowerNeedsWinsThreshold - 1; i < currentBracket.upperNeedsWinsThreshold; i++)
            {
                // Second group, from lowerNeedsWinsThreshold - 1 to upperNeedsWinsThreshold - 1,
                // fills the list up to 5. The player in this range is added even then; when the
                // list holds exactly 5, the player replaces its last entry. Example: with 5
                // entries and the player at position 20, the result is entries 1 to 4 plus the
                // player.
                if (needsWins.Count < 5 || sortedStandings[i].participantId == m_player_participant_id)
                {
                    if (needsWins.Count == 5)
                    {
                        needsWins.RemoveAt(needsWins.Count - 1);
                    }

                    needsWins.Add(sortedStandings[i]);
                }
            }

            return needsWins.ToArray();
        }

        public ISPParticipantStandingsInfo[] GetSubsetOfParticipantsThatNeedPointsForCurrentBracket()
        {
            this.IsSeasonFinished();

            int currentBracketIdx = get_current_bracket_index();
            int nextBracketIdx = currentBracketIdx + 1;
            int numInBottomBracketWhoNeedWins = m_season_info.seasonBracketList[nextBracketIdx].numChaseDrivers;
            ISeasonBracket currentBracket = m_season_info.seasonBracketList[currentBracketIdx];

            // Current event sorted into brackets
            IList<ISPParticipantStandingsInfo> sortedStandings = SortStandingsInfoForBracket(new List<ISPParticipantStandingsInfo>(m_points_sorted_standings), currentBracketIdx);

            // Get champions Points 
            int championsPoints = sortedStandings[numInBottomBracketWhoNeedWins - 1].championshipPoints;

            // Need points List - People who cannot win in this bracket to or cannot champ in bottom bracket with points
            List<ISPParticipantStandingsInfo> needsPoints = new List<ISPParticipantStandingsInfo>();
            // First group: positions from the first non-advancing one through
            // lowerNeedsWinsThreshold - 1 whose points do not exceed the last advancing driver's,
            // the opposite test to the needs-wins list. Example: with 12 advancing and threshold
            // 16, positions 12 to 15 at or below position 11's points.
            for (int i = numInBottomBracketWhoNeedWins; i < currentBracket.lowerNeedsWinsThreshold; i++)
            {
                if (sortedStandings[i].championshipPoints <= championsPoints)
                {
                    needsPoints.Add(sortedStandings[i]);
                }
            }

            // The rest of the drivers who need to win and can't points  champ in the bottom bracket(drivers who can points-champ only, 
            // are in the needs-wins list, unless they are the player)
            for (int i = Math.Max(get_playoff_point_position_cutoff() + 1, currentBracket.upperNeedsWinsThreshold); i < sortedStandings.Count; ++i)
            {
                // The second group starts past both the league's playoff-point cutoff and
                // upperNeedsWinsThreshold, e.g. cutoff 15 and threshold 20 start at 20, and runs
                // to the end of the standings. It is capped at 5 the same way as the needs-wins
                // list, with the player replacing the last entry when the list holds 5.
                if (needsPoints.Count < 5 || sortedStandings[i].participantId == m_player_participant_id)
                {
                    // If we are at max size, we have to replace the last entry. We only want this happening when the player enters the list, 
                    //          replace the driver with most points in the na-points list with a player driver
                    if (needsPoints.Count == 5)
                    {
                        needsPoints.RemoveAt(needsPoints.Count - 1);
                    }

                    needsPoints.Add(sortedStandings[i]);
                }
            }

            return needsPoints.ToArray();
        }

        //-------
        public List<ISPParticipantSeasonInfo> GetAllParticipantSeasonInfo()
        {
            // Returns a new list, but its entries are the same participant record objects the
            // season itself uses.
            List<ISPParticipantSeasonInfo> retVal = new List<ISPParticipantSeasonInfo>(m_participant_info.Count);

            foreach (SPParticipantSeasonInfo i in m_participant_info)
            {
                retVal.Add(i);
            }
            return retVal;
        }

        //-------
        public List<CarEntry> MakeParticipantList(int car_count)
        {
            // Builds a grid of up to car_count entries: the player first as a PlayerCarEntry, then
            // AI entries for the other participants in randomized persona order, with AI
            // appearances chosen for the current event.
            EventId current_event_id = this.get_current_event_info().id;
            
            ParticipantId player_id = this.GetPlayerParticipantId();

            // Instantiate and initialize needed state
            List<CarEntry> retVal = new List<CarEntry>(car_count);     
            List<PersonaId> personas_to_exclude = new List<PersonaId>(1);
            // Loop through personas and conver to car entries
            // Create player persona first
            for (int i = 0; i < m_participant_info.Count; ++i)
            {
                ISPParticipantSeasonInfo participant_info = this.m_participant_info[i];
                if (participant_info.participantId != player_id) continue;
                CarAppearanceId appearance_id = m_player_appearance_id;
                if (player_car_appearance_depends_on_event())
                {
                    appearance_id = (GSProxy.gameState.GetCareerProgress() == null) ? m_player_appearance_id :
                              CarAppearanceManager.GetEventCarAppearanceForCarAppearance(m_player_appearance_id, current_event_id);
                }
                PlayerCarEntry player_car = new PlayerCarEntry(0,
                                    new CarPassport(participant_info.personaId, participant_info.participantId, appearance_id));
                retVal.Add(player_car);
                // The player's persona is left out of the randomized list below, so it is not
                // entered twice.
                personas_to_exclude.Add(participant_info.personaId);
                break;
            }
            List<PersonaId> random_persona_list;
            {
                // Get the list of personas of all participants
                List<IPersona> persona_list = new List<IPersona>(m_participant_info.Count);
                foreach (SPParticipantSeasonInfo part_info in m_participant_info)
                {
                    persona_list.Add(this.get_persona_from_persona_id(part_info.personaId));
                }

                // Personas of all participants, resolved by get_persona_from_persona_id, are
                // randomized with the player's removed; when no participant matches the player id,
                // the exclusion list stays empty.
                random_persona_list = CarListUtility.GetRandomizedPersonaListExcluding(new SimplePersonaList(persona_list), personas_to_exclude);
            }


            // Stops when the grid is full or the personas run out, so the result can hold fewer
            // than car_count entries.
            for (int i = 0; i < random_persona_list.Count && retVal.Count < car_count; ++i)
            {
                PersonaId persona_id = random_persona_list[i];
                ISPParticipantSeasonInfo participant_info = this.get_participant_season_info_for_persona_id(persona_id);
                CarAppearanceId appearance_id = CarAppearanceManager.GetEventCarAppearanceForPersona(persona_id, current_event_id);
                CarPassport passport = new CarPassport(persona_id, participant_info.participantId, appearance_id);
                // An AI whose event appearance equals the player's appearance is skipped, so no AI
                // car shares the player's appearance; the grid then takes the next persona
                // instead.
                if (appearance_id != m_player_appearance_id)
                {
                    retVal.Add(new AICarEntry(passport));
                }
            }

            return retVal;
        }

        public ISPParticipantSeasonInfo GetParticipantSeasonInfo(ParticipantId id)
        {
            return get_participant_season_info(id);
        }

        /// <summary>
        /// Seeds the cache from raw results and registers the view models. Standings run through
        /// the current event excluding its own result, or through the last event including it once
        /// finished; e.g. 10 results in a 36-event season count events 0 to 9. The view models are
        /// created after the cache is sorted and join the observer list that submit, remove and
        /// commit notify. Pair with EndCaching.
        /// </summary>
        void ISeasonProgress.BeginCaching(out SeasonProgressViewModel season_progress_vm, out SeasonProgressPlayerViewModel season_progress_player_vm)
        {
            GetStandingsInfoThroughEventOptions option = (IsSeasonFinished() ? GetStandingsInfoThroughEventOptions.INCLUDE_FINAL_EVENT : GetStandingsInfoThroughEventOptions.EXCLUDE_FINAL_EVENT);
            int event_idx = (IsSeasonFinished() ? m_season_schedule.Count - 1 : get_current_event_idx());
            m_points_sorted_standings = new List<ISPParticipantStandingsInfo>(GetStandingsInfoThroughEvent(event_idx, option));
            m_points_sorted_standings.Sort(this.SortByPoints);

            season_progress_vm = new SeasonProgressViewModel(this, m_season_info);
            season_progress_player_vm = new SeasonProgressPlayerViewModel(this, m_season_info, season_progress_vm);
            m_season_progress_observers.Add(season_progress_vm);
            m_season_progress_observers.Add(season_progress_player_vm);

            if (this.should_write_to_log_file())
            {
                m_season_progress_vm = season_progress_vm;
                m_season_progress_player_vm = season_progress_player_vm;
                this.start_log();
                this.log_transaction("Season Loaded");
            }
        }

        /// <summary>
        /// Stops notifications by clearing the observers; with logging enabled it also drops the
        /// stored view models and closes the log.
        /// </summary>
        void ISeasonProgress.EndCaching()
        {
            m_season_progress_observers.Clear();

            if (this.should_write_to_log_file())
            {
                m_season_progress_player_vm = null;
                m_season_progress_vm = null;
                this.end_log();
            }
        }
#endregion // queries
        
#region Initialization and Commands
        /// <summary>
        /// Builds the schedule from unlocked events only, keeping their order, so event indices
        /// count unlocked events; this happens only when info also implements ISeasonSchedule. It
        /// then sets up participants, zero bonuses and the initial cache.
        /// </summary>
        public SeasonProgress(ISeasonInfo info, IPersonaList seasonParticipants, PersonaId player_persona_id, CarAppearanceId player_appearance_id)
        {
            if (info is ISeasonSchedule)
            {
                ISeasonSchedule season_schedule = (ISeasonSchedule)info;

                m_season_schedule = new List<SeasonEvent>();
                for (int i = 0; i < season_schedule.seasonEventList.Count; i++)
                {
                    SeasonEvent e = season_schedule.seasonEventList[i];
                    if (EventUtil.IsEventUnlocked(e.eventInfo))
                    {
                        m_season_schedule.Add(e);
                    }
                }
            }

            m_persona_list = seasonParticipants;

            m_player_appearance_id = player_appearance_id;

            m_season_info = info;

            // Order matters: participants come first, because the bonus dictionary and the seeded
            // standings are both built from m_participant_info.
            add_personas_to_participant_list(seasonParticipants, player_persona_id);
            init_regular_season_end_playoff_points();

            // initialize the standings list with the champions points for each participant
            m_points_sorted_standings = new List<ISPParticipantStandingsInfo>();
            m_last_event_idx_points_sorted_for = 0;
            
            // When the season opens with a chase bracket, the cache is seeded with starting
            // points: 1500 for the player, and for every other participant a random value between
            // 600 and 800, rounded, plus their persona's aiSkill.chaseWeight. Example: a roll of
            // 712.4 rounds to 712, and a chaseWeight of 30 makes 742. The list is then sorted by
            // points.
            if (info.seasonBracketList[0].isChase)
            {
                InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(m_season_info.leagueType);
                
                // The player's entry goes in first, with a fresh ParticipantId copying the
                // player's id value.
                m_points_sorted_standings.Add(new SPParticipantStandingsInfo(new ParticipantId(m_player_participant_id.m_val),
                                1500,
                                0,
                                0,
                                0,
                                0)) ;

                for (int i = 0; i < m_participant_info.Count; i++)
                {
                    SPParticipantSeasonInfo part_info = m_participant_info[i];
                    // Skips the player by comparing the list index with the player's id value,
                    // relying on ids equalling list positions.
                    if (i != m_player_participant_id.m_val)
                    {
                        int rnd_start_pt = (int)UnityEngine.Mathf.RoundToInt(UnityEngine.Random.Range(600f, 800f)) + seasonParticipants.GetById(m_participant_info[i].personaId).aiSkill.chaseWeight;
                        m_points_sorted_standings.Add(new SPParticipantStandingsInfo(part_info.participantId, 
                                                                                     rnd_start_pt,
                                                                                     0,
                                                                                     0,
                                                                                     0,
                                                                                     0));
                    }
                }
                m_points_sorted_standings.Sort(this.SortByPoints);
            }
            else
            {
                // Non-chase opening: everyone starts at zero, listed in id order; the first points
                // sort happens when results arrive.
                for (int i = 0; i < m_participant_info.Count; i++)
                {
                    m_points_sorted_standings.Add(new SPParticipantStandingsInfo(new ParticipantId(i), 0, 0, 0, 0, 0));
                }
            }
            
            // create the list of participants that have reached the first playoff bracket
            if (info.seasonBracketList[0].isChase)
            {
                // Chase opening: the top numChaseDrivers of the seeded order are reset to bracket
                // 0's initial points, with no playoff points and their wins kept. Everyone else
                // keeps the seeded points and gets furthestBracketReachedIdx -1, which the points
                // methods read as never having reached a chase. Example: 16 chase drivers among 40
                // reset the 16 highest seeds to the bracket's base points and mark the other 24.
                List<ISPParticipantStandingsInfo> points_standings_for_event = new List<ISPParticipantStandingsInfo>();
                for (int i = 0; i < m_points_sorted_standings.Count; i++)
                {
                    ISPParticipantStandingsInfo standings_info = m_points_sorted_standings[i];
                    ParticipantId id = m_points_sorted_standings[i].participantId;

                    if (i < m_season_info.seasonBracketList[0].numChaseDrivers)
                    {
                        int new_champ_points = calc_init_bracket_champ_points(0, id, 0);
                        standings_info = new SPParticipantStandingsInfo(id,
                                                                               new_champ_points,
                                                                               0,
                                                                               0,
                                                                               m_points_sorted_standings[i].totalWins,
                                                                               0);
                    }
                    else
                    {
                        // player didn't make chase, update furthestBracketReachedIdx to indicate they didn't make it to first playoff bracket
                        m_participant_info[id.m_val].furthestBracketReachedIdx = -1;
                    }

                    points_standings_for_event.Add(standings_info);
                }

                // The new list becomes the cache before it is sorted; both names refer to the same
                // list, so the sort still orders the cache.
                m_points_sorted_standings = points_standings_for_event;
                points_standings_for_event.Sort(SortByPoints);
            }
        }
        
        /// <summary>
        /// Final-table data: standings through the last submitted event, ordered by that event's
        /// bracket rule, then season stats for each participant with the zero-based rank as
        /// finishPosition and the player flagged. Needs at least one submitted result, since index
        /// Count - 1 is read.
        /// </summary>
        public HistoricSeasonData GetCurrentSeasonHistoricData(Int32 season_id)
        {
            List<ISPParticipantStandingsInfo> standings = new List<ISPParticipantStandingsInfo>(GetStandingsInfoThroughEvent(m_race_results.Count - 1, GetStandingsInfoThroughEventOptions.INCLUDE_FINAL_EVENT));
            List<ISPParticipantStandingsInfo> bracket_sorted_standings = SortStandingsInfoForBracket(standings, m_season_schedule[m_race_results.Count - 1].seasonBracketIdx);

            List<ParticipantSeasonStats> season_stats = new List<ParticipantSeasonStats>();

            for (int i =0; i < bracket_sorted_standings.Count; i++)
            {
                ParticipantSeasonStats stats = this.calc_season_stats(bracket_sorted_standings[i].participantId);
                stats.isPlayer = (bracket_sorted_standings[i].participantId == this.GetPlayerParticipantId());
                stats.finishPosition = i;
                season_stats.Add(stats);
            }

            Boolean is_new_career = false;

            return new HistoricSeasonData(season_stats, season_id, m_season_schedule.Count, is_new_career);
        }

        public ParticipantSeasonStats CalcPlayerSeasonStats()
        {
            return this.calc_season_stats(m_player_participant_id);
        }

        public ParticipantSeasonStats CalcSeasonStatsByParticipantId(ParticipantId participant_id)
        {
            return this.calc_season_stats(participant_id);
        }

        /// <summary>
        /// Descending championship points, e.g. 140 against 100 returns 100 - 140 = -40, so the 140
        /// entry comes first; equal points fall to the player-aware id tie-break. This is the
        /// comparer for the cache and every points-based sort.
        /// </summary>
        public int SortByPoints(ISPParticipantStandingsInfo a, ISPParticipantStandingsInfo b)
        {
            if (a.participantId == b.participantId)
            {
                return 0;
            }

            int compval = b.championshipPoints - a.championshipPoints;
            if (compval != 0)
            {
                return compval;
            }
                
            // if consideration is tied, use the appearance index so everything is stable across multiple runs
            return this.sort_by_participant_id_special_case_player(a, b);
        }

         /// <summary>
         /// Descending total wins, then descending championship points, then the player-aware id
         /// tie-break.
         /// </summary>
         public int SortByWinsThenPoints(ISPParticipantStandingsInfo a, ISPParticipantStandingsInfo b)
        {
            if (a.participantId == b.participantId)
            {
                return 0;
            }


            int compval = b.totalWins - a.totalWins;
            if (compval != 0)
            {
                return compval;
            }

            compval = b.championshipPoints - a.championshipPoints;
            if (compval != 0)
            {
                return compval;
            }

            // if consideration is tied, use the appearance index so everything is stable across multiple runs
            return this.sort_by_participant_id_special_case_player(a, b);
        }

        /// <summary>
        /// Descending wins in the current bracket, then championship points, then the player-aware
        /// tie-break; SortStandingsInfoForBracket uses it to reorder the advancing group.
        /// </summary>
        public int SortByWinsInCurrentBracketThenPoints(ISPParticipantStandingsInfo a, ISPParticipantStandingsInfo b)
        {
            if (a.participantId == b.participantId)
            {
                return 0;
            }

            int compval = b.winsInCurrentBracket - a.winsInCurrentBracket;
            if (compval != 0)
            {
                return compval;
            }

            compval = b.championshipPoints - a.championshipPoints;
            if (compval != 0)
            {
                return compval;
            }

            // if consideration is tied, use the appearance index so everything is stable across multiple runs
            return sort_by_participant_id_special_case_player(a, b);
        }

        /// <summary>
        /// Builds text snapshots of the season as of the last submitted event: points standings,
        /// bracket standings, bracket standings computed for the current event, the needs lists
        /// when valid, the last race's results, and its per-event points. Runs only mid-season and
        /// needs at least one result, since it reads event current - 1.
        /// </summary>
        public void DumpCurrentSeasonState()
        {
            if (!this.IsSeasonFinished())
            {
                // Standings through the last result, including it, ordered by that event's bracket
                // rule.
                IList<ISPParticipantStandingsInfo> currentStandings = SortStandingsInfoForBracket(this.GetStandingsInfoThroughEvent(this.get_current_event_idx() - 1, GetStandingsInfoThroughEventOptions.INCLUDE_FINAL_EVENT), m_season_schedule[this.get_current_event_idx() - 1].seasonBracketIdx);
                List<ISPParticipantStandingsInfo> points_sorted = new List<ISPParticipantStandingsInfo>(this.GetStandingsInfoThroughEvent(this.get_current_event_idx() - 1, GetStandingsInfoThroughEventOptions.INCLUDE_FINAL_EVENT));
                points_sorted.Sort(this.SortByPoints);

                // Points standings as of this event
                String currentPointStandings = "Points Standings \n\n";
                for (int i = 0; i < points_sorted.Count; i++)
                {
                    currentPointStandings += ("Points Standings: " + (i + 1) + "\n" +
                                              "Driver: " + this.m_persona_list.GetById(this.GetParticipantSeasonInfo(points_sorted[i].participantId).personaId).driverName + "\n" +
                                              "Total Points: " + points_sorted[i].championshipPoints + "\n" +
                                              "Total Wins: " + points_sorted[i].totalWins + "\n\n");
                }

                // Chase standings as of this event
                String currentChaseStandings= "Chase Standings \n\n";
                for (int i = 0; i < currentStandings.Count; i++)
                {
                    ISPParticipantStandingsInfo currentInfo = currentStandings[i];
                    currentChaseStandings += ("Driver: " + this.m_persona_list.GetById(this.GetParticipantSeasonInfo(currentInfo.participantId).personaId).driverName + "\n" +
                                              "Total Points: " + currentInfo.championshipPoints + "\n" +
                                              "Total Wins: " + currentInfo.totalWins + "\n" +
                                              "Wins In Current Bracket: " + currentInfo.winsInCurrentBracket + "\n\n");
                }

                // Covers the same events as the standings above but takes the current event's
                // bracket, so right after a bracket change the new bracket's restart and
                // advancement rules apply.
                IList<ISPParticipantStandingsInfo> nextStandings = SortStandingsInfoForBracket(this.GetStandingsInfoThroughEvent(this.get_current_event_idx(), GetStandingsInfoThroughEventOptions.EXCLUDE_FINAL_EVENT), m_season_schedule[this.get_current_event_idx()].seasonBracketIdx);


                // Chase standings after this event
                String nextChaseStandings = "Next Chase Standings \n\n";
                for (int i = 0; i < nextStandings.Count; i++)
                {
                    ISPParticipantStandingsInfo nextInfo = nextStandings[i];
                    nextChaseStandings += ("Driver: " + this.m_persona_list.GetById(this.GetParticipantSeasonInfo(nextInfo.participantId).personaId).driverName + "\n" +
                                              "Total Points: " + nextInfo.championshipPoints + "\n" +
                                              "Total Wins: " + nextInfo.totalWins + "\n" +
                                              "Wins In Current Bracket: " + nextInfo.winsInCurrentBracket + "\n\n");
                }

                //------PLAYERHEAT----------
                if (this.IsNeedsPointsOrWinsValid())
                {
                    ISPParticipantStandingsInfo[] needWins = this.GetSubsetOfParticipantsThatNeedWinsForCurrentBracket();
                    String currentNeedWins = "Needs Wins \n\n";
                    for (int i = 0; i < needWins.Length; i++)
                    {
                        currentNeedWins += ("Driver: " + this.m_persona_list.GetById(this.GetParticipantSeasonInfo(needWins[i].participantId).personaId).driverName + "\n" +
                                              "Total Points: " + needWins[i].championshipPoints + "\n" +
                                              "Total Wins: " + needWins[i].totalWins + "\n" +
                                              "Points Standings: " + (points_sorted.FindIndex(x => x.participantId == needWins[i].participantId) + 1) + "\n\n");
                    }

                    ISPParticipantStandingsInfo[] needPoints = this.GetSubsetOfParticipantsThatNeedPointsForCurrentBracket();
                    String currentNeedPoints = "Needs Points \n\n";
                    for (int i = 0; i < needPoints.Length; i++)
                    {
                        currentNeedPoints += ("Driver: " + this.m_persona_list.GetById(this.GetParticipantSeasonInfo(needPoints[i].participantId).personaId).driverName + "\n" +
                                              "Total Points: " + needPoints[i].championshipPoints + "\n" +
                                              "Total Wins: " + needPoints[i].totalWins + "\n" +
                                              "Points Standings: " + (points_sorted.FindIndex(x => x.participantId == needPoints[i].participantId) + 1) + "\n\n");
                    }
                }
                //------PLAYERHEAT----------

                var participantRaceResults = this.GetRaceResults(this.get_current_event_idx() - 1).participantRaceResults;
                String raceResults = "Race Results \n\n";
                for (int i = 0; i < participantRaceResults.Count; i++)
                {
                    raceResults += ("Driver: " + this.m_persona_list.GetById(this.GetParticipantSeasonInfo(participantRaceResults[i].participantId).personaId).driverName + "\n" +
                                          "Finish Position: " + participantRaceResults[i].finishPosition + "\n" +
                                          "Qualify Position: " + participantRaceResults[i].qualifyPosition + "\n" +
                                          "Fastest Lap Time: " + participantRaceResults[i].fastestLap + "\n" +
                                          "Laps Led: " + participantRaceResults[i].lapsLed + "\n" +
                                          "\n\n");
                }

                // Single-event deltas for the last race, i.e. the points scored in it, sorted to
                // rank that race by points.
                List<ISPParticipantStandingsInfo> racePointStandings = this.GetStandingsInfoForEvent(this.get_current_event_idx() - 1);
                racePointStandings.Sort(this.SortByPoints);
                String racePoints = "Race Points \n\n";
                for (int i = 0; i < racePointStandings.Count; i++)
                {
                    racePoints += ("Race Standings: " + (i + 1) + "\n" +
                                          "Driver: " + this.m_persona_list.GetById(this.GetParticipantSeasonInfo(racePointStandings[i].participantId).personaId).driverName + "\n" +
                                          "Total Points: " + racePointStandings[i].championshipPoints + "\n" +
                                          "Total Wins: " + racePointStandings[i].totalWins + "\n\n");
                }
            }
        }
#endregion // ISeasonProgress delegation, ISeasonProgress

#region IStandingsResultsHandler delegation

        /// <summary>
        /// Order of steps: store the result, step the cache by this event's deltas, then, if the
        /// season goes on, update bracket advancement and, on a bracket's last race under
        /// PLAYOFF_END_BRACKET_POS, award the regular-season bonus. Observers are notified last,
        /// once all state is current. Results must arrive in schedule order, since each new result
        /// takes the next event index.
        /// </summary>
        void IStandingsResultsHandler.SubmitRaceResults(ISPParticipantRaceResults[] race)
        {
            // The array is copied into a new list, which SPRaceResults sorts and keeps.
            this.m_race_results.Add(new SPRaceResults(new List<ISPParticipantRaceResults>(race)));
            int event_idx = m_race_results.Count - 1;
            m_points_sorted_standings = this.step_season_standings_total_for_event(event_idx, 1);

            // if the race results added didn't end the season, update the chase status and ensure proper ordering/sorting
            if (!this.IsSeasonFinished())
            {
                this.update_participant_season_info();

                int bracket_idx = m_season_schedule[event_idx].seasonBracketIdx;
                SeasonBracket.PointsRulesFlags pt_rules = m_season_info.seasonBracketList[bracket_idx].pointsRules;
                // Example: bracket 0 of 26 races ends at index 25, so submitting event 25 triggers
                // the bonus.
                bool is_last_event_of_bracket = (event_idx == this.calc_idx_of_last_race_in_bracket(bracket_idx));
                if (is_bit_set(pt_rules, SeasonBracket.PointsRulesFlags.PLAYOFF_END_BRACKET_POS) && is_last_event_of_bracket)
                {
                    this.create_regular_season_end_playoff_points_from_data();
                }
            }

            // notify observers
            m_season_progress_observers.ForEach(u => u.NotifySubmitRaceResults(this));
        }

        /// <summary>
        /// True when at least one result exists and the event passed in is the one the latest
        /// result was stored for; callers use it before removing.
        /// </summary>
        bool IStandingsResultsHandler.HasRecentRaceResultsToRemove(IEventInfo event_verifier)
        {
            return (m_race_results.Count > 0 && 
                    event_verifier.id == m_season_schedule[m_race_results.Count - 1].eventInfo.id);
        }
        /// <summary>
        /// Reverses the latest submission. The cache is stepped back by that event's deltas while
        /// its result is still stored, because the deltas are read from m_race_results. Bracket
        /// advancement is re-evaluated, then the result is removed and observers are notified.
        /// Needs at least one stored result.
        /// </summary>
        void IStandingsResultsHandler.RemoveLastSubmittedRaceResults(IEventInfo eventVerifier)
        {
            m_points_sorted_standings = this.step_season_standings_total_for_event(m_race_results.Count - 1, -1);
            if (!this.IsSeasonFinished())
            {
                this.update_participant_season_info();
            }

            // remove race results
            m_race_results.RemoveAt(m_race_results.Count - 1);

            // notify observers
            m_season_progress_observers.ForEach(u => u.NotifyRemoveLastSubmittedRaceResults(this));
        }

        /// <summary>
        /// At a bracket boundary, rebuilds the cache for the new bracket. Drivers who reached it
        /// restart at its initial points plus carried playoff points. Drivers eliminated from a
        /// just-finished chase bracket restart at the first chase bracket's initial points plus
        /// points earned since the non-chase races. Everyone else keeps their totals, and bracket
        /// wins and unapplied playoff points reset to 0 for all. Runs after SubmitRaceResults has
        /// updated furthestBracketReachedIdx; observers are notified in either case.
        /// </summary>
        void IStandingsResultsHandler.CommitRaceResults(RaceResultsHandler race_results_handler)
        {
            // if we advanced past a line (to a new bracket), reorder the participants according to their new bracket
            if (is_new_bracket())
            {
                int newBracketIdx = get_current_bracket_index();
                int newEventIdx = m_race_results.Count;

                // List to hold reordered participants info
                List<ISPParticipantStandingsInfo> participantsInfoForNewBracket = new List<ISPParticipantStandingsInfo>();

                // Initialize the first playoff index
                int firstPlayoffBracketIdx = -1;
                // Stays -1 when there is no chase bracket, and calc_init_bracket_champ_points
                // returns 0 for that value.
                for (int i = 0; i < m_season_info.seasonBracketList.Count; ++i)
                {
                    if (m_season_info.seasonBracketList[i].isChase)
                    {
                        firstPlayoffBracketIdx = i;
                        break;
                    }
                }

                // populate caculatedChampPointsForPlayoffBracket
                for (int i = 0; i < m_points_sorted_standings.Count; i++)
                {
                    ISPParticipantStandingsInfo participantInfo = m_points_sorted_standings[i];
                    ParticipantId participantId = m_points_sorted_standings[i].participantId;
                    ISPParticipantSeasonInfo seasonInfo = GetParticipantSeasonInfo(participantId);

                    // participant qualified for event by points, create new standings info for the new bracket, 
                    // fills in playoffPoints, championshipPoints and winsInCurrentBracket
                    if (seasonInfo.furthestBracketReachedIdx == newBracketIdx)
                    {
                        //  playoff points for bracket
                        int total_previous_acquired_playoff_points = calc_init_bracket_playoff_points(newBracketIdx, participantId);
                        //bracket points
                        int total_champ_points_to_start_bracket = calc_init_bracket_champ_points(newBracketIdx, participantId, total_previous_acquired_playoff_points);
                        // Example: base 2000 with PLAYOFF_POINTS and 13 carried playoff points
                        // gives 2013 championship points and 13 playoff points.
                        participantInfo = new SPParticipantStandingsInfo(participantId, total_champ_points_to_start_bracket, total_previous_acquired_playoff_points, 0, m_points_sorted_standings[i].totalWins, 0);
                    }
                    else if (seasonInfo.furthestBracketReachedIdx >= 0    &&
                             seasonInfo.furthestBracketReachedIdx == newBracketIdx-1  &&
                             m_season_info.seasonBracketList[newBracketIdx-1].isChase)
                    {
                        // playoff points avoid invert season and PLAYOFF_INCOMING_FROM_PREV_BRACKET rule
                        int total_previous_acquired_playoff_points = calc_init_bracket_playoff_points(seasonInfo.furthestBracketReachedIdx, participantId);
                        // initial bracket points by invertion season
                        int total_champ_points_to_start_bracket = calc_init_bracket_champ_points(firstPlayoffBracketIdx, participantId, total_previous_acquired_playoff_points);
                        // for invert season and to avoid 0 first win rule on first playoff race
                        // provide additional current we have on the race participant
                        total_champ_points_to_start_bracket += 
                            calc_championship_points_for_event_range(participantId, 
                                                                      calc_number_of_races_to_first_playoff_bracket(), 
                                                                      newEventIdx);
                        participantInfo = new SPParticipantStandingsInfo(m_points_sorted_standings[i].participantId, 
                                                                         total_champ_points_to_start_bracket, 
                                                                         total_previous_acquired_playoff_points,
                                                                         0,
                                                                         m_points_sorted_standings[i].totalWins, 
                                                                         0);
                    }
                    else
                    {
                        participantInfo = new SPParticipantStandingsInfo(m_points_sorted_standings[i].participantId, 
                                                                                  m_points_sorted_standings[i].championshipPoints, 
                                                                                  m_points_sorted_standings[i].playoffPoints, 
                                                                                  0,
                                                                                  m_points_sorted_standings[i].totalWins, 
                                                                                  0);
                    }

                    participantsInfoForNewBracket.Add(participantInfo);
                }

                participantsInfoForNewBracket.Sort(SortByPoints);
                m_points_sorted_standings = participantsInfoForNewBracket;
            }

            m_season_progress_observers.ForEach(u => u.NotifyCommitRaceResults(this));
        }
#endregion // delegation
    

        // STATIC PART
        public static int GetPlayoffPointPositionCutoff(LeagueId league)
        {
            // Static route to the league's cutoff for callers that have no instance.
            return get_playoff_point_position_cutoff(league);
        }
#region serialization
        /// <summary>
        /// Flat save form. The three seasonInfo lists run in parallel, one slot per participant in
        /// list order; raceResults holds submitted races in event order, and seasonEventIds holds
        /// the schedule's event ids in order.
        /// </summary>
        private class SeasonProgressSaveable
        {
            public class RaceResult
            {
                public List<PartResult> participantResults;

                public RaceResult()
                {
                    participantResults = new List<PartResult>();
                }
            }
            /// <summary>
            /// Plain copy of one participant's race result, with the fields NotifyLoad reads back.
            /// </summary>
            public struct PartResult
            {
                public ParticipantId participantId;
                public PersonaId     proxyPersonaId;
                public Int32         stagePointsAccumulated;
                public Int32         stagesWon;
                public Int32         lapsLed;
                public Int32         lapsCompleted;
                public Int32         finishPosition;
                public Int32         qualifyPosition;
                public float         fastestLap;
                public Int32         speedRating;
                public Int32         bestMainLevel;
            }

            public ParticipantId        playerParticipantId;
            public CarAppearanceId      playerAppearanceId;

            public List<ParticipantId>  seasonInfoPartId      = new List<ParticipantId>();
            public List<PersonaId>      seasonInfoPersonaId   = new List<PersonaId>();
            public List<Int32>          seasonInfoFurthestBrackReached = new List<Int32>();

            public List<EventId>        seasonEventIds;

            public List<RaceResult>     raceResults;

            public SeasonProgressSaveable()
            {
                raceResults = new List<RaceResult>();
                seasonEventIds = new List<EventId>();
            }
        }

        /// <summary>
        /// Copies the player's ids, every participant record, every stored result entry in
        /// finish-sorted order, and the schedule's event ids. The player's participant id is saved,
        /// but NotifyLoad only compares it and does not restore it.
        /// </summary>
        public object GetSaveData()
        {
            SeasonProgressSaveable retVal = new SeasonProgressSaveable();
            retVal.playerParticipantId  = m_player_participant_id;
            retVal.playerAppearanceId   = m_player_appearance_id;
            
            int count = m_participant_info.Count;
            for (int i = 0; i < count; i++)
            {
                retVal.seasonInfoPartId.Add(m_participant_info[i].participantId);
                retVal.seasonInfoPersonaId.Add(m_participant_info[i].personaId);
                retVal.seasonInfoFurthestBrackReached.Add(m_participant_info[i].furthestBracketReachedIdx);
            }
            
            count = m_race_results.Count;
            for (int i = 0; i < count; i++)
            { 
                SeasonProgressSaveable.RaceResult it = new SeasonProgressSaveable.RaceResult();
                
                for (int j = 0; j < m_race_results[i].participantRaceResults.Count; j++)
                {
                    // A struct local: C# requires every field to be assigned before the value is
                    // used, and the lines below assign them all.
                    SeasonProgressSaveable.PartResult val;
                    val.participantId            = m_race_results[i].participantRaceResults[j].participantId;
                    val.proxyPersonaId           = m_race_results[i].participantRaceResults[j].proxyPersonaId;
                    val.stagePointsAccumulated   = m_race_results[i].participantRaceResults[j].stagePointsAccumulated;
                    val.stagesWon                = m_race_results[i].participantRaceResults[j].stagesWon;
                    val.lapsCompleted            = m_race_results[i].participantRaceResults[j].lapsCompleted;
                    val.lapsLed                  = m_race_results[i].participantRaceResults[j].lapsLed;
                    val.finishPosition           = m_race_results[i].participantRaceResults[j].finishPosition;
                    val.qualifyPosition          = m_race_results[i].participantRaceResults[j].qualifyPosition;
                    val.fastestLap               = m_race_results[i].participantRaceResults[j].fastestLap;
                    val.speedRating              = m_race_results[i].participantRaceResults[j].speedRating;
                    val.bestMainLevel            = m_race_results[i].participantRaceResults[j].bestMainLevel;

                    it.participantResults.Add(val);
                }

                retVal.raceResults.Add(it);
            }

            count = m_season_schedule.Count;
            for (int i = 0; i < count; ++i)
            {
                retVal.seasonEventIds.Add(m_season_schedule[i].eventInfo.id);
            }

            return retVal;
        }

        /// <summary>
        /// Restores from a SeasonProgressSaveable, returning false for null or any other type.
        /// Participants are replaced first, then the saved player id is compared with the one the
        /// constructor found; on a mismatch it returns false with the new participant list already
        /// in place. Otherwise results are rebuilt, the regular-season bonus recomputed and the
        /// schedule realigned. The constructor must have run for the same season, since its
        /// schedule is searched for the saved event ids.
        /// </summary>
        public bool NotifyLoad(object data)
        {
            if (data == null)
            {
                return false;
            }

            SeasonProgressSaveable val = null;
            if (data is SeasonProgressSaveable)
            {
                val = (SeasonProgressSaveable)data;
            }
            else
            {
                return false;
            }

            m_player_appearance_id = val.playerAppearanceId;

            List<SPParticipantSeasonInfo> new_participant_info = new List<SPParticipantSeasonInfo>();
            int count = val.seasonInfoPartId.Count;
            for (int i = 0; i < count; i++)
            {
                SPParticipantSeasonInfo info = new SPParticipantSeasonInfo(val.seasonInfoPersonaId[i], val.seasonInfoPartId[i]);
                // The furthest bracket comes from the save, including -1 for drivers outside the
                // chase.
                info.furthestBracketReachedIdx = val.seasonInfoFurthestBrackReached[i];
                new_participant_info.Add(info);
            }
            this.assign_participant_list(new_participant_info);

            if (m_player_participant_id != val.playerParticipantId)
            {
                return false;
            }
            
            List<SPRaceResults> temp_race_results = new List<SPRaceResults>();
            for (int i = 0; i < val.raceResults.Count; i++)
            {
                List<ISPParticipantRaceResults> temp_results = new List<ISPParticipantRaceResults>();

                for (int j = 0; j < val.raceResults[i].participantResults.Count; j++)
                {
                    // Arguments follow the constructor's order, with laps led before laps
                    // completed.
                    ISPParticipantRaceResults participantRaceResults =
                        new SPParticipantRaceResults(val.raceResults[i].participantResults[j].participantId,      
                                                             val.raceResults[i].participantResults[j].proxyPersonaId,
                                                             val.raceResults[i].participantResults[j].stagePointsAccumulated,
                                                             val.raceResults[i].participantResults[j].stagesWon,
                                                             val.raceResults[i].participantResults[j].lapsLed,
                                                             val.raceResults[i].participantResults[j].lapsCompleted,
                                                             val.raceResults[i].participantResults[j].finishPosition,
                                                             val.raceResults[i].participantResults[j].qualifyPosition,
                                                             (float)val.raceResults[i].participantResults[j].fastestLap,
                                                             val.raceResults[i].participantResults[j].speedRating,
                                                             val.raceResults[i].participantResults[j].bestMainLevel);
                    temp_results.Add(participantRaceResults);
                }

                temp_race_results.Add(new SPRaceResults(temp_results));
            }
            m_race_results = temp_race_results;
            // Runs after m_race_results is restored and while m_season_schedule is still the
            // constructor's list, since it computes standings from both.
            this.create_regular_season_end_playoff_points_from_data();

            // Realigns the schedule. Saved events are kept only for the first raceResults.Count
            // saved ids, and only if they are still in the current schedule, so raced events keep
            // their indices. Example: 10 saved results whose ids are all found keep those 10
            // events in front.
            List<SeasonEvent> temp_season_schedule = new List<SeasonEvent>();
            
            count = val.seasonEventIds.Count;
            for (int i = 0; i < count; i++)
            {
                EventId event_id            = val.seasonEventIds[i];
                SeasonEvent season_event    = m_season_schedule.Find(s => s.eventInfo.id == event_id);
                if (season_event != null && i < val.raceResults.Count)
                {
                    temp_season_schedule.Add(season_event);
                }
            }
            //Race list out of date
            for (int i = 0; i < m_season_schedule.Count; i++)
            {
                // After that, every current event dated after the last kept event is appended;
                // when nothing was kept, every current event is appended. Example: current events
                // on or before the tenth kept event's date are skipped.
                if(temp_season_schedule.Count != 0)
                    if (m_season_schedule[i].date.Compare(temp_season_schedule[temp_season_schedule.Count - 1].date) <= 0)
                        continue;
                temp_season_schedule.Add(m_season_schedule[i]);
            }
            // The rebuilt list replaces the schedule, and event indices follow it from now on.
            m_season_schedule = temp_season_schedule;
            return true;
        }
#endregion serialization
    }
}
