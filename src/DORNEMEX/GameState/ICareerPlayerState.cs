using System.Collections.Generic;
using DORNEMEX.Game;
using UnityEngine;

namespace DORNEMEX.GameState
{
  /// <summary>
  /// Read-only view of the player's career state; changes go through ICareerPlayerStateController.
  /// </summary>
  public interface ICareerPlayerState
  {
    /// <summary>
    /// Returns a car appearance ID for the car the player will drive next. THIS DOES NOT MAKE OTHER CARS KNOW THIS DATA. Basically this only knows the player's status. Will need appearance provider in identity.
    /// </summary>
    /// <returns></returns>
    CarAppearanceId GetNextEventAppearance();

    // Publics
    Sprite GetPlayerPic();

    /// <summary>
    /// Each league-keyed query answers for the given league only.
    /// </summary>
    bool PlayerIsInLeague(LeagueId league);

    bool PlayerIsInHotSeatLeague();
    LeagueId GetHotSeatLeague();

    int GetPlayerRank(LeagueId league);
    int GetMoney();

    int GetLifetimeEarnings();

    /// <summary>
    /// Returns the money that the first set of money plus the second set of money sums to.
    /// 
    /// THIS WILL TAKE INTO ACCOUNT AN INGAME MONEY VALUE CEILING, (IF ONE EXISTS).
    /// </summary>
    /// <returns>The money sum.</returns>
    /// <param name="value_a">Value a.</param>
    /// <param name="value_b">Value b.</param>
    int CalculateMoneySum(int value_a, int value_b);

    void AwardPracticePayout();
    /// <summary>
    /// Cancels a practice payout that has not been awarded yet.
    /// </summary>
    void CancelPracticePayout();
    int CalcPracticeAwardPayout();
    int GetPracticeAwardMoney();

    int GetFans();
    bool HasMomentum();
    bool JustGainedMomentum();

    List<ITeamDisplay> GetJoinedTeams();

    bool HasTeam();
    /// <summary>
    /// Despite taking league_type, the name says the argument is ignored and the current progress's
    /// team is returned.
    /// </summary>
    ITeamDisplay GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague(LeagueId league_type);

    ITeamDisplay GetTeamDuringSeasonCompletelyIgnoringPassedInLeague(LeagueId league_type);

    CarAppearanceId GetPlayerTeamAppearance(LeagueId league_type);
    void SetPlayerTeamAppearance(LeagueId league_type, CarAppearanceId car_appearance_id);

    /// <summary>
    /// Get the current incentive, if it exists this season/CareerProgress
    /// </summary>
    /// <param name="league"></param>
    /// <returns></returns>
    IncentiveDisplay GetCurrentIncentive(LeagueId league);

    void AcceptIncentiveContract(IncentiveId incentive_id, LeagueId league);
    /// <summary>
    /// This function is for the formula handler to calc goal pos.  
    /// It must include any incentive overrides.  That's the entire
    /// point of this function - TRYING TO KEEP IT SIMPLE. 
    /// </summary>
    /// <returns></returns>
    int GetGoalPos(LeagueId league);
    int GetPracticeQualifyGoalPos(LeagueId league);

    HotSeatDisplay GetActiveHotSeat();

    // ANALYTICS ONLY, NEVER USE AS INPUT TO NON.ANALYTICS INFORMATION
    float GetRecentPosUpRaceTimeDelta();
    
    // ANALYTICS ONLY, NEVER USE AS INPUT TO NON.ANALYTICS INFORMATION
    float GetRecentPosDownRaceTimeDelta();
  }
}
