/*
 * Exposes a season's standings state to overlays. This covers progress and completion checks, the
 * season info, standings sorted by points or by chase, the player's points and bracket positions,
 * chase and playoff membership, and bracket details.
 */
using UnityEngine;
using DORNEMEX.GameState;
using DORNEMEX;

namespace Overlay {
    public interface ISeasonStandingState
    {
        bool HasSeasonProgress();
        bool HasSeasonStandings();
        bool IsSeasonFinished();
        int GetPreviousEventIdx();
        ParticipantId GetPlayerParticipantId();
        ISeasonInfo GetSeasonInfo();
        int SeasonGetCurrentBracketTotalDrivers();
        Sprite GetChaseGraphic(int event_idx);
        /// <summary>
        /// The points-sorted and chase-sorted methods return arrays of the same row type, so an
        /// overlay can switch ordering without changing how it reads rows.
        /// </summary>
        SPParticipantStandingsDisplayRow[] GetPointsSortedStandings();
        SPParticipantStandingsDisplayRow[] GetChaseSortedStandings();
        ISPParticipantStandingsInfo[] GetStandingsInfoForCurrentEvent();
        int GetPlayerPointsPos();
        int GetPlayerBracketPos();
        bool IsPlayerInChase();
        bool IsParticipantInPlayoffs(ParticipantId participant_id);
        string GetCurrentBracketDisplayName();
        SPParticipantStandingsDisplayRow GetPlayerPreraceStanding();
        int GetEliminationCount();
    }
}
