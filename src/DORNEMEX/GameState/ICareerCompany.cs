/*
 * Company-wide career contract that hands out ICareerProgress objects by league and sums figures
 * across them: activation and the intro path, branding, money and fans, post-season planning, team
 * and season starts, stars and upgrades, save data and lifetime statistics.
 */
using System.Collections.Generic;
using DORNEMEX.Game;
using UnityEngine;

namespace DORNEMEX.GameState
{
  public interface ICareerCompany
  {
    // Career Events
    System.Collections.IEnumerator Activate(List<LeagueId> career_progress_leagues);
    /// <summary>
    /// Activate, InitializeCareerProgresses, UpdatePlayerCarNumForSeries and StartNewSeason return
    /// IEnumerator, so their work advances as the result is enumerated; a caller that drops the
    /// enumerator without stepping it may leave that work unfinished.
    /// </summary>
    bool IsActivated();
    void Deactivate();

    void SetIntroLeague(LeagueId league);
    System.Collections.IEnumerator InitializeCareerProgresses();
    bool IsCareerInProgress();

    // Takes care of aggregating values across all series.
    CareerCompanySummary GetSummary();
    /// <summary>
    /// Three views of the per-league summaries: every one, the active ones, and the unlocked ones.
    /// </summary>
    List<CareerProgressSummary> GetCareerProgressSummaries();
    List<CareerProgressSummary> GetActiveCareerProgressSummaries();
    List<CareerProgressSummary> GetUnlockedCareerProgressSummaries();
    void MaybeStartCareerProgress(LeagueId league);
    CareerProgressSummary GetCareerProgressSummary(LeagueId league_id);
    List<ICareerProgress> GetCareerProgresses();
    ICareerProgress GetCareerProgressByLeague(LeagueId leagueId);
    ICareerProgress GetCurrentCareerProgress();

    ICustomTeamLogoList GetCustomTeamLogoList();

    // Builder
    void SetCompanyBrand(string companyName, CustomTeamLogoId companyLogo);
    // End Builder

    string GetCompanyName();
    /// <summary>
    /// Counterpart to SetCompanyBrand, which takes the company name and logo together.
    /// </summary>
    CustomTeamLogoId GetCompanyLogo();

    int GetMoney();
    /// <summary>
    /// Money is exposed both as an int total and through an IWallet object.
    /// </summary>
    IWallet GetWallet();
    List<LeagueAccountingBreakdown> GetLeagueAccountingBreakdowns();
    List<Transaction> GetRecentTransactions();

    int GetFans();

    int GetTotalTrophyCount();
    int GetTotalStarCount();

    List<LeagueTeamSummaryData> GetLeagueTeamSummaries();

    LeagueTeamSummaryData GetLeagueTeamSummaryByLeague(LeagueId league);

    int GetNewTeamCostByLeague(LeagueId league);

    int GetSeasonCount();

    int GetSeasonCountByLeague(LeagueId league_id);
    IHistoricSeasons GetHistoricSeasonsByLeague(LeagueId league);

    /* Page Builders -- take care of compressing values from team into single, display object */
    LeagueId GetLeagueIdForHighestJoinedTeam();

    List<ITeamDisplay> GetAllJoinedTeams(); // <- this says all, but is only across all progresses
    // End Page Builders

    bool ShouldTakeIntroPath();

    bool IsIntroLeague(LeagueId leagueID);

    ICareerCharacter GetCharacterCreatorControls();

    bool AreAllActiveSeriesComplete();

    // Tutorial Commands
    bool ShouldShowTutorial(TutorialType tutorial);
    /// <summary>
    /// Pairs with ShouldShowTutorial above; both take the same TutorialType.
    /// </summary>
    void NotifyTutorialSeen(TutorialType tutorial);

    bool IsInPostseason();
    void StartPostSeason();

    void InitPostSeasonStatus();

    /// <summary>
    /// Post-season status as one LeagueBundle for all leagues, as the current planned status, or
    /// for one league; SetPostSeasonStatusPlan takes a LeagueBundle of bools in the same per-league
    /// shape.
    /// </summary>
    LeagueBundle<PostSeasonStatus> GetAllPostSeasonStatus();
    PostSeasonStatus GetCurrentPostSeasonPlannedStatus();
    PostSeasonStatus GetPostSeasonStatus(LeagueId league);

    /// <summary>
    /// bool plan[LeagueId]
    /// </summary>
    void SetPostSeasonStatusPlan(LeagueBundle<bool> plan);
    void AcceptPaintJob(LeagueId league);

    bool AreSeriesAvailableToRace();
    System.Collections.IEnumerator UpdatePlayerCarNumForSeries();

    /// <summary>
    /// Takes name, logo, league and sponsor; ContinuePlayerOwnedTeam, below, takes only league and
    /// sponsor.
    /// </summary>
    void StartPlayerOwnedTeam(string team_name, CustomTeamLogoId team_logo_id, LeagueId league_id, SponsorId sponsor_id);
    void ContinuePlayerOwnedTeam(LeagueId league_id, SponsorId sponsor_id);

    void AcceptSeason(LeagueId league_id, SeasonId season_id);

    System.Collections.IEnumerator StartNewSeason();

    int GetStarCountForSeries(LeagueId league_id);
    /// <summary>
    /// Star count and star maximum for one series, alongside the company-wide GetTotalStarCount.
    /// </summary>
    int GetStarMaxForSeries(LeagueId league_id);
    List<StarSummaryDisplay> GetAllStarSummaries();

    float GetUpgradePercentBySeries(LeagueId league_id);

    List<List<HistoricSeasonSummary>> GetHistoricSeasonSummaries();

    // StateMachine
    bool NotifyLoad(object data);
    /// <summary>
    /// Save data is an untyped object; NotifyLoad takes such an object back and returns a bool.
    /// </summary>
    object GetSaveData();
    List<string> GetRequiredUniqueUnlockableIds();
    // End StateMachine

    // Aggregators
    int CalcTotalWins();
    float CalcTotalWinRate();
    int CalcTotalChampionshipWins();
    int CalcTotalTop5s();
    int CalcTotalTop10s();
    int CalcTotalTop20s();
    int CalcTotalPoleQualifies();
    int CalcTotalRaces();

    int CalcAverageFinish();

    /// <summary>
    /// Only this and the league championship count take the only_dlc flag; the other per-league
    /// totals have no such filter.
    /// </summary>
    int CalcTotalWinsInLeague(LeagueId league, bool only_dlc);
    
    float CalcTotalWinRateInLeague(LeagueId league);
    int CalcTotalChampionshipWinsInLeague(LeagueId league, bool only_dlc);
    int CalcTotalTop5sInLeague(LeagueId league);
    int CalcTotalTop10sInLeague(LeagueId league);
    int CalcTotalTop20sInLeague(LeagueId league);
    int CalcTotalPoleQualifiesInLeague(LeagueId league);
    int CalcTotalRacesInLeague(LeagueId league_id);
    List<RecordData> CalcRecordsInLeague(LeagueId league_id);

    ICompanyManagerLead GetCompanyManagerLead();
    // End Aggregators
  }
}
