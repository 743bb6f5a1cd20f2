using System;
using System.Collections.Generic;
using DORNEMEX.Game;
using UnityEngine;

namespace DORNEMEX.GameState
{
  /// <summary>
  /// One league career: its seasons, calendar, payouts, relationships, car parts and sponsors.
  /// </summary>
  public interface ICareerProgress : IStandingsResultsHandler, IParticipantAngerCoordinator
  {
    /// <summary>
    /// The stage this career is at, one of the CareerProgressState values.
    /// </summary>
    CareerProgressState GetCurrentState();

    CareerProgressSummary GetSummary();
    bool IsCareerInProgress();

    ISeasonProgress GetSeasonProgressByLeague(LeagueId league_type);

    ISeasonProgressViewModel GetSeasonProgressViewModelByLeague(LeagueId league_type);

    ISeasonProgressPlayerViewModel GetSeasonProgressPlayerViewModelByLeague(LeagueId league_type);


    /// <summary>
    /// Given a SPEvent of some form (see valid usage in Career RaceInit) and a player finish position and a total racers value
    /// from the track data, packages up a number that represents an ingame credit value earned for a given position.
    /// 
    /// This is not representative of other money events like Incentives or Streaks, purely the value based on the finish
    /// position of the "SPEvent" (the simulation representation of a race either a Main or Qualifying, not sure about others).
    /// </summary>
    /// <param name="sei"></param>
    /// <param name="finishPosition"></param>
    /// <param name="totalRacers"></param>
    /// <returns></returns>
    int CalcEventPayoutBasedOnFinishPosition(SeasonEvent sei, int finishPosition, int totalRacers);



    /// <summary>
    /// League-keyed queries answer for the given league only.
    /// </summary>
    bool IsFirstFullSeason(LeagueId league);

    bool IsPlayerDrivingCustomCar(LeagueId league);
    CarAppearanceId GetPlayerCarAppearance(LeagueId league);
    bool IsGarageSetupAvailable(LeagueId league);

    bool HasAvailableDLC();
    bool HasUnlockedDLC(); 
    bool HasMoreDLCAvailable();
    
    // CurrentStateListeners
    ISeasonProgress GetCurrentSeasonProgress();
    ISeasonProgressViewModel GetCurrentSeasonProgressViewModel();
    ISeasonProgressPlayerViewModel GetCurrentSeasonProgressPlayerViewModel();

    IUpgradeCollection GetUpgrades();

    /// <summary>
    /// Gets the draft buddy configuration for the given persona based
    /// on loaded race data. First checks for rider instructions, defaulting
    /// to the driver's configurations set at their creation.
    /// </summary>
    /// <param name="persona_id"></param>
    /// <returns></returns>
    PhysType.DraftBuddyConfiguration GetDraftBuddyConfiguration(PersonaId persona_id);

    LeagueId GetLeagueTypeForNextEvent();
    LeagueId GetLeagueTypeForPreviousEvent();

    bool ArePlayoffsActiveForAnySeason();

    CareerStatusPacket GetCareerStatusPacket();

    // Care State Player Events
    void AbandonSeason();

    void NotifyEventComplete();

    void NotifyReadyToRace();

    void NotifyStartPostSeason();

    void NotifyPreSeasonComplete();

    void CheckForPostseasonAchievements();
    // End Care State Player Events

    // Care Sim Events
    void SimRace();


    bool IsPlayerInRace();
    // End Care Sim Events

    // CalendarListeners
    DayOfWeek GetCurrentDay();
    int GetCurrentWeek();
    List<CalendarDay> GetNextWeeksSchedule();
    bool ShouldStartSeriesIntro(LeagueId league);
    void NotifySeriesIntroStarted(LeagueId league);

    List<CalendarDay> GetAllSeasonEventDays();

    CalendarDay GetCurrentEventDay();
    // End CalendarListeners

    // Dispensers
   /* Single Values */
    // Status Values
    SimResultDisplay GetSimResult();
    HotSeatOfferDisplay GetHotSeatResult();
    IncentiveResultDisplay GetIncentiveResult();

    RaceResultDisplay GetRaceResultDisplay();
    SeasonCompletionDisplay GetSeasonCompletionDisplay();

    // Offer Values
    OfferDisplay GetOffer();

    HotSeatOfferDisplay GetHotSeatOffer();

    IncentiveOfferDisplay GetIncentiveOffer();
    TeamInviteDisplay GetTeamInvite();
    NewStarAwardedDisplay GetNewStarAwardedDisplay();

    bool JustMadeThePlayoffs();
    /// <summary>
    /// participant_count is the size X of the bracket.
    /// </summary>
    bool JustMadeBracketX(int participant_count);//Star Goal Bracket-X
    bool JustWonShowcase(); //Star Goal Win Showcase
    bool JustGotFirstWinInSeries(LeagueId league); //Star Goal First Win In SCCA T3

    List<TeamContractDisplay> GetTeamContracts(LeagueId league);

    TeamDisplay GetTeamById(TeamId team_id);

    bool CanPlayerOwnTeam();
    ITeamDisplay GetPlayerOwnedTeam(LeagueId league);
    bool HasPlayerOwnedTeamInLeague(LeagueId league);

    /* Formats */

    // Reputation Formatter
    int GetReputationScore();

    List<RelationDisplay> GetCurrentRelations();
    RelationDisplay GetCurrentRelation(PersonaId requested_driver);

    List<DORNEMEX.Game.IncidentPacket> GetRecentIncidentPacketList();

    List<ResponseDisplay> GetRecentIncidentList();
    List<ResponseDisplay> GetRecentPleasantList();
    List<ResponseDisplay> GetRecentFriendsList();
    List<ResponseDisplay> GetRecentRivalsList();
    bool IsRival(PersonaId driver);
    bool IsFriend(PersonaId driver);

    int GetRecentIncidentCount();


    bool HadRecentIncidentofSeverity(PhysType.AIIncidentType severity);

    /// <summary>
    /// "By" level and "At" level are separate methods; their difference is defined by the
    /// implementations.
    /// </summary>
    List<ResponseDisplay> GetRivalsByAngerLevel(int anger_level, LeagueId league_type);
    int GetRivalCountByAngerLevel(int anger_level, LeagueId league_type);
    int GetRivalCountAtAngerLevel(int anger_level, LeagueId league_type);
    int GetRivalCountByAngerLevelInAnyLeague(int anger_level);

    List<ResponseDisplay> GetFriendsByFriendLevel(int anger_level, LeagueId league_type);
    int GetFriendCountByFriendLevel(int friend_level, LeagueId league_type);
    int GetFriendCountAtFriendLevel(int friend_level, LeagueId league_type);
    int GetFriendCountByFriendLevelInAnyLeague(int friend_level);

    /// <summary>
    /// on_rival_side picks rivals if true and friends if false.
    /// </summary>
    int GetRelationshipCountAcrossAllLeaguesAtLevel(bool on_rival_side, int level);

    /// <summary>
    /// Called by the builder to ensure that generic tweets are NOT allowed to 
    /// use a sender with whome you already have a relationship.
    /// 
    /// The sender is validated to ensure it is in the current event.
    /// The exclusion_list is populated by tweets in the same event being
    /// built to ensure no character is used 2X in the same event.
    /// 
    /// Always returns a DriverId value if the input is in the event
    /// and not in the exclusion list.
    /// 
    /// e.g. A player versus "Other" racer wrecked incident generic tweet is called. 
    ///  If a racer raced in the previous event, he is by default a rival, so he can't be 
    ///  the sender; pass in the default persona. If another racer raced, then crashed you in a
    ///  parking lot last event, he is by default a rival, too, so he can't be the sender.
    ///  That racer would then also be passed into the exclusion list for soon to be created
    ///  items.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="series"></param>
    /// <param name="exclusion_list"></param>
    /// <returns></returns>
    PersonaId ValidateGenericTweetSender(PersonaId sender, LeagueId series, List<PersonaId> exclusion_list);

    // Change Progressions
    PhysType.AIIncidentType GetInteractionWith(PersonaId racer);
    void ImproveRelationship(PersonaId racer);
    /// <summary>
    /// isMinor marks a smaller step worse in the relationship.
    /// </summary>
    void WorsenRelationship(PersonaId racer, bool isMinor);
    
    ICareerPlayerState GetCareerPlayerState();

    void SkipToPostSeason();
    /// <summary>
    /// Also produces a race result, but without simulating a real race.
    /// </summary>
    void FakeRace();

    void SetSimDriver(SimulationDriver simDriver);
    List<SimulationDriver> GetSimulationDrivers(LeagueId series);

    void UpdateChassisForRace();

    /// <summary>
    /// bay_idx picks a team bay. GetPlayerBayIndex gives the player's own bay, or -1 if the player
    /// has no team.
    /// </summary>
    void AutoPickRaceChassis(LeagueId league, int bay_idx);

    int GetBayCount(LeagueId league);

    /// <summary>
    /// Returns the index of the player bay for a league, if it exists.
    /// Returns -1 if the player completely lacks a team in that league.
    /// </summary>
    /// <param name="league"></param>
    /// <returns></returns>
    int GetPlayerBayIndex(LeagueId league);
    /// <summary>
    /// Every bay_idx below must be a valid bay in the league; -1 is not a bay.
    /// </summary>
    DepartmentDisplay GetDepartment(LeagueId league, int bay_idx, TeamDepartmentType department_type);
    BayWorkPlanDisplay GetCurrentBayWorkPlan(LeagueId league, int bay_idx);


    void InstallCarPart(LeagueId league, int bay_idx, TeamDepartmentType department, CarPartId car_part_id);
    void UninstallCarPart(LeagueId league, int bay_idx, CarPartId car_part_id);

    bool HasDoneSomeWork(LeagueId league, int bay_idx);

    int GetCarPartCountMax(LeagueId league, int bay_idx);
    InstallableCarPart[] GetInstallableCarParts(LeagueId league, int bay_idx, TeamDepartmentType department_type);

    PurchasableCarPart[] GetCarPartsToPurchaseByType(LeagueId league, int bay_idx, TeamDepartmentType department_type);

    /// <summary>
    /// Buying, repairing and selling affect the player's money. Check the cost first with
    /// CalcRepairCost and CalculatePartSellPrice.
    /// </summary>
    void PurchaseCarPart(LeagueId league, int bay_idx, CarPartId car_part_id);
    void RepairCarPart(LeagueId league, int bay_idx, TeamDepartmentType department);

    int CalcRepairCost(LeagueId league, int bay_idx, CarPartId car_part_id);

    CarPartDisplay[] GetCarPartsByType(LeagueId league, int bay_idx, TeamDepartmentType department);
    CarPartDisplay GetInstalledCarPart(LeagueId league, int bay_idx, TeamDepartmentType department);
    CarPartDisplay[] GetInstalledCarParts(LeagueId league, int bay_idx);

    int GetTotalInstalledPerformance(LeagueId league, int bay_idx);
    int GetMaxInstalledPerformance(LeagueId league, int bay_idx);

    /// <summary>
    /// The total performance is limited by the installed, purchased and possible maximums.
    /// </summary>
    int GetMaxPossiblePerformance(LeagueId league, int bay_idx);
    int GetMaxPurchasedPerformance(LeagueId league_id, int bay_idx);

    void SellCarPart(LeagueId league, int bay_idx, CarPartId car_part_id);

    int CalculatePartSellPrice(LeagueId league, int bay_idx, CarPartId car_part_id);

    int GetMaxPartCount();
    // End Dispensers

    List<SponsorStatusDisplay> GetAllSponsors(LeagueId league);
    List<SponsorDisplay> GetAvailableSponsors(LeagueId league);

    SponsorStatusDisplay GetSponsor(LeagueId league);

    List<RecentlyEarnedSponsor> GetRecentlyEarnedSponsors();

    ITweetManager GetTweetManager();

    // Aggregation Values
    int CalcSeasonPoles(ParticipantId participant_id);

    int CalcSeasonTop20s(ParticipantId participant_id);

    int CalcSeasonTop10s(ParticipantId participant_id);

    int CalcSeasonTop5s(ParticipantId participant_id);

    int CalcSeasonWins(ParticipantId participant_id);

    int CalcSeasonAverageFinish(ParticipantId participant_id);

    // Tutorial data
    bool ShouldShowTutorial(TutorialType tutorial_type);

    void NotifyTutorialShown(TutorialType tutorial_type);


    bool IsNextRaceShowcase();

    bool IsEventShowcase(LeagueId league, EventId event_id);

    ShowcaseDisplay GetShowcaseByEventId(LeagueId league, EventId event_id);

    ICompanyManagerTeam GetCompanyManagerTeam();

    // StateMachine
    object GetSaveData();
    /// <summary>
    /// Reads back the object that GetSaveData produced.
    /// </summary>
    bool NotifyLoad(object data);
  }
}
