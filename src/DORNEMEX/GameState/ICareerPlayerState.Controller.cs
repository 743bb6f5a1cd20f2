/*
 * Mutating side of career player state, keyed mostly by LeagueId: takes committed race results and
 * phase notifications, and sets league rank, the hot seat outcome, player-owned teams, money,
 * fans, incentives, sponsors and the next-season car.
 */
using System.Collections.Generic;
using DORNEMEX.Game;

namespace DORNEMEX.GameState
{
  public interface ICareerPlayerStateController
  {
    void NotifyCommitRaceResults(RaceResultsHandler race_results, LeagueId league);

    void NotifyReadyToRace();
    void NotifyStartNewSeason();
    void NotifyStartPostSeason();

    void SetLeagueRank(int rank, LeagueId league);
    int GetLeagueRank(LeagueId league);

    IHotSeat GetHotSeat();
    /// <summary>
    /// Takes whether the hot seat succeeded, its event and the finish position.
    /// </summary>
    void CompleteHotSeat(bool success, EventId event_id, int finish_pos);
    void ClearRecentlyCompletedGoals();

    HotSeatDisplay GetScheduledHotSeat();

    void ActivateHotSeat();

    List<TeamId> GetTeamPicks(LeagueId league);
    void SetPlayerOwnedTeamForLeague(PlayerOwnedTeam team, LeagueId league);
    void ActivatePlayerOwnedTeamForLeague(LeagueId league);
    void DeletePlayerOwnedTeamForLeague(LeagueId league);
    PlayerOwnedTeam GetPlayerOwnedTeamForLeague(LeagueId league);
    void AddMoney(LeagueId league, TransactionCategory category, int money, string description = null);
    /// <summary>
    /// Money changes carry a league and a TransactionCategory; description is optional and defaults
    /// to null.
    /// </summary>
    void RemoveMoney(LeagueId league, TransactionCategory category, int money, string description = null);

    void AddFans(int fans);

    void SetIncentiveOffer(IncentiveOffer incentive_offer, LeagueId league);
    IncentiveOffer GetIncentiveOffer(LeagueId league);
    Incentive GetIncentive(LeagueId league);

    void CompleteIncentive(LeagueId league);

    List<TeamId> GetUnlockedHotSeatTeamIds();

    bool IsIntroSeason();

    /// <summary>
    /// Takes the raw save object and the supporting managers in one CPS_ExtraDataParams bundle.
    /// </summary>
    bool LoadExtraData(CPS_ExtraDataParams p);

    CarAppearanceId GetNextSeasonCar(LeagueId league);

    void SetSponsorName(LeagueId league, string sponsor_name);
    string GetSponsorName(LeagueId league);

    /// <summary>
    /// Returns a bool, unlike the other setters here.
    /// </summary>
    bool AddSponsorAvailable(LeagueId league, SponsorDisplay sponsor);
    List<SponsorId> GetSponsorsAvailable(LeagueId league);

    void DoFirstLeagueStartUpWork(LeagueId league_id);
  }
}
