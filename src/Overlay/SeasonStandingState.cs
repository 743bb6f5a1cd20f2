/*
 * Supplies the overlay's season-standings queries through two ISeasonStandingState
 * implementations. The real one reads everything from the live game state behind
 * GSProxy.gameState. It uses the season progress for schedule and bracket lookups, and the season
 * and player view models for sorted standings and positions. Nothing is cached, so each call
 * fetches fresh objects. Bracket lookups follow one chain: an event index selects a schedule
 * entry, and that entry's seasonBracketIdx selects an entry in the season info's
 * seasonBracketList. The fake one answers every query with fixed values and never touches game
 * state.
 */
using DORNEMEX.GameState;
using UnityEngine;

namespace Overlay
{
    /// <summary>
    /// Apart from the two Has checks, these members dereference the returned season progress or
    /// view model without a null test, so HasSeasonProgress is the check available to callers
    /// beforehand.
    /// </summary>
    class DORNEMEXRealSeasonStandingState : ISeasonStandingState
    {
        ISeasonProgress         get_season_progress()               { return GSProxy.gameState.GetSeasonProgress(); }
        ISeasonProgressViewModel
                                get_season_progress_view_model()    { return GSProxy.gameState.GetSeasonProgressViewModel(); }
        ISeasonProgressPlayerViewModel
                                get_season_progress_player_view_model()
                                                                    { return GSProxy.gameState.GetSeasonProgressPlayerViewModel(); }

        /// <summary>
        /// Picks the event whose results are the latest known: the last schedule entry once the
        /// season is finished, otherwise one before the current index. Example: a 10-event schedule
        /// with current index 4, not finished, gives 3; finished gives 9 whatever the current index
        /// is. At current index 0 in an unfinished season the result is -1.
        /// </summary>
        int get_previous_event_idx(ISeasonProgress season_progress)
        {
            // if GetCurrentEventIdx is before end of race, use previous event.
            return season_progress.IsSeasonFinished()
                ? season_progress.GetSeasonSchedule().Count - 1
                : season_progress.GetCurrentEventIdx() - 1;
        }

        bool ISeasonStandingState.HasSeasonProgress()
        {
            return GSProxy.gameState.GetSeasonProgress() != null;
        }

        /// <summary>
        /// Uses the same null test as HasSeasonProgress, so the two always report the same answer.
        /// </summary>
        bool ISeasonStandingState.HasSeasonStandings()
        {
            return GSProxy.gameState.GetSeasonProgress() != null;
        }

        bool ISeasonStandingState.IsSeasonFinished()
        {
            return get_season_progress().IsSeasonFinished();
        }

        int ISeasonStandingState.GetPreviousEventIdx()
        {
            var sp = get_season_progress();
            return get_previous_event_idx(sp);
        }

        ParticipantId ISeasonStandingState.GetPlayerParticipantId()
        {
            return get_season_progress().GetPlayerParticipantId();
        }

        DORNEMEX.ISeasonInfo ISeasonStandingState.GetSeasonInfo()
        {
            return get_season_progress().GetSeasonInfo();
        }

        /// <summary>
        /// Resolves the bracket through the event chosen by get_previous_event_idx rather than the
        /// current event, and returns that bracket's numChaseDrivers.
        /// </summary>
        int ISeasonStandingState.SeasonGetCurrentBracketTotalDrivers()
        {
            var sp = get_season_progress();
            var season_info = sp.GetSeasonInfo();
            var season_schedule = sp.GetSeasonSchedule();
            var event_idx = get_previous_event_idx(sp);
            var event_bracket_idx = season_schedule[event_idx].seasonBracketIdx;
            return season_info.seasonBracketList[event_bracket_idx].numChaseDrivers;
        }

        /// <summary>
        /// The caller passes a schedule index directly; it is mapped to its bracket, and that
        /// bracket's sprite is returned.
        /// </summary>
        Sprite ISeasonStandingState.GetChaseGraphic(int event_idx)
        {
            var season_progress = get_season_progress();
            var season_info = season_progress.GetSeasonInfo();
            var season_schedule = season_progress.GetSeasonSchedule();
            var bracket_idx = season_schedule[event_idx].seasonBracketIdx;
            return season_info.seasonBracketList[bracket_idx].bracketSprite;
        }

        DORNEMEX.GameState.SPParticipantStandingsDisplayRow[] ISeasonStandingState.GetPointsSortedStandings()
        {
            var season_progress_view_model = get_season_progress_view_model();
            return season_progress_view_model.GetPointsSortedStandings();
        }

        DORNEMEX.GameState.SPParticipantStandingsDisplayRow[] ISeasonStandingState.GetChaseSortedStandings()
        {
            var season_progress_view_model = get_season_progress_view_model();
            return season_progress_view_model.GetChaseSortedStandings();
        }

        /// <summary>
        /// Differs from get_previous_event_idx once the season is finished: it keeps the current
        /// index instead of jumping to the last schedule entry. Example: current index 7 gives 6
        /// while the season runs and 7 once it is finished.
        /// </summary>
        private static int get_this_event_idx_for_season_progress(ISeasonProgress sp)
        {
            int idx = sp.GetCurrentEventIdx();
            if(!sp.IsSeasonFinished()) { idx--; }
            return idx;
        }

        /// <summary>
        /// Reads the standings of the event chosen by get_this_event_idx_for_season_progress and
        /// returns them copied into a new array.
        /// </summary>
        DORNEMEX.GameState.ISPParticipantStandingsInfo[] ISeasonStandingState.GetStandingsInfoForCurrentEvent()
        {
            var sp = get_season_progress();
            var handler = DORNEMEX.GameState.GSProxy.gameState.GetStandingsResultsHandler();
            var options = DORNEMEXOptionsHub.GetGlobal();
            var event_info = options.GetEventInfo();

            int idx = get_this_event_idx_for_season_progress(sp);
            var result = sp.GetStandingsInfoForEvent(idx);
            return result.ToArray();
        }

        int ISeasonStandingState.GetPlayerPointsPos()
        {
            var view_model = get_season_progress_player_view_model();
            return view_model.GetPointsPos();
        }

        int ISeasonStandingState.GetPlayerBracketPos()
        {
            var view_model = get_season_progress_player_view_model();
            return view_model.GetBracketPos();
        }

        bool ISeasonStandingState.IsPlayerInChase()
        {
            var view_model = get_season_progress_player_view_model();
            return view_model.IsInChase();
        }

        bool ISeasonStandingState.IsParticipantInPlayoffs(ParticipantId participant_id)
        {
            var view_model = get_season_progress_view_model();
            return view_model.IsParticipantInPlayoffs(participant_id);
        }

        /// <summary>
        /// Uses the current event index itself, not the one stepped back. During a season it can
        /// therefore name a different bracket than SeasonGetCurrentBracketTotalDrivers, which looks
        /// one event back.
        /// </summary>
        string ISeasonStandingState.GetCurrentBracketDisplayName()
        {
            var season_progress = get_season_progress();
            var season_info = season_progress.GetSeasonInfo();
            var season_schedule = season_progress.GetSeasonSchedule();
            var event_idx = season_progress.GetCurrentEventIdx();
            var bracket_idx = season_schedule[event_idx].seasonBracketIdx;
            return season_info.seasonBracketList[bracket_idx].displayName;
        }

        SPParticipantStandingsDisplayRow ISeasonStandingState.GetPlayerPreraceStanding()
        {
            return get_season_progress_player_view_model().GetPreraceStanding();
        }

        /// <summary>
        /// Finds the schedule bracket of the event chosen by get_previous_event_idx, then subtracts
        /// the first chase bracket index to turn it into an index among playoff brackets. Example:
        /// schedule bracket 5 with chase brackets starting at 3 asks for playoff bracket 2 and
        /// returns its elimination_count.
        /// </summary>
        int ISeasonStandingState.GetEliminationCount()
        {
            var sp = get_season_progress();
            var season_schedule = sp.GetSeasonSchedule();
            var event_idx = get_previous_event_idx(sp);

            var season_progress_view_model = get_season_progress_view_model();
            var bracket_idx = season_schedule[event_idx].seasonBracketIdx - season_progress_view_model.GetFirstChaseBracketIdx();

            var p = season_progress_view_model.GetPlayoffBracketStandings(bracket_idx);
            return p.elimination_count;
        }
    }

    /// <summary>
    /// Answers every query with constants: false, 0, null or an empty string. The exceptions are a
    /// bracket size of 16, an elimination count of 4 and a newly constructed prerace row.
    /// </summary>
    class DORNEMEXFakeSeasonStandingState : ISeasonStandingState
    {
        bool ISeasonStandingState.HasSeasonProgress()
        {
            return false;
        }

        bool ISeasonStandingState.HasSeasonStandings()
        {
            return false;
        }

        bool ISeasonStandingState.IsSeasonFinished()
        {
            return false;
        }

        int ISeasonStandingState.GetPreviousEventIdx()
        {
            return 0;
        }

        ParticipantId ISeasonStandingState.GetPlayerParticipantId()
        {
            return null;
        }

        DORNEMEX.ISeasonInfo ISeasonStandingState.GetSeasonInfo()
        {
            return null;
        }

        int ISeasonStandingState.SeasonGetCurrentBracketTotalDrivers()
        {
            return 16;
        }
        
        Sprite ISeasonStandingState.GetChaseGraphic(int event_idx)
        {
            return null;
        }

        DORNEMEX.GameState.SPParticipantStandingsDisplayRow[] ISeasonStandingState.GetPointsSortedStandings()
        {
            return null;
        }

        DORNEMEX.GameState.SPParticipantStandingsDisplayRow[] ISeasonStandingState.GetChaseSortedStandings()
        {
            return null;
        }

        DORNEMEX.GameState.ISPParticipantStandingsInfo[] ISeasonStandingState.GetStandingsInfoForCurrentEvent()
        {
            return null;
        }

        int ISeasonStandingState.GetPlayerPointsPos()
        {
            return 0;
        }

        int ISeasonStandingState.GetPlayerBracketPos()
        {
            return 0;
        }

        bool ISeasonStandingState.IsPlayerInChase()
        {
            return false;
        }

        bool ISeasonStandingState.IsParticipantInPlayoffs(ParticipantId participant_id)
        {
            return false;
        }

        string ISeasonStandingState.GetCurrentBracketDisplayName()
        {
            return "";
        }

        SPParticipantStandingsDisplayRow ISeasonStandingState.GetPlayerPreraceStanding()
        {
            return new SPParticipantStandingsDisplayRow();
        }

        int ISeasonStandingState.GetEliminationCount()
        {
            return 4;
        }
    }
}
