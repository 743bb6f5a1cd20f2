/*
 * Two implementations of ICareerStatus report career and race-result data such as payouts, money,
 * goal positions and finish position. The fake one returns fixed values and has no side effects,
 * so screens can run without a live career. The real one reads everything fresh on each call from
 * GSProxy.gameState, the LeagueManager singleton, the global CarList and the race results handler.
 * Nothing is cached. Practice payout award and cancel calls are passed on to the career player
 * state.
 */
using DORNEMEX;
using DORNEMEX.GameState;
using DORNEMEX.Types;

public class DORNEMEXFakeCareerStatusState : ICareerStatus
{
    bool ICareerStatus.HasCareerProgress()
    {
        return false;
    }

    bool ICareerStatus.HasSponsorPayout()
    {
        return true;
    }

    TeamPayout ICareerStatus.GetTeamPayout()
    {
        // Fixed team payout of 10000 with no logo, marked as not player owned.
        return new TeamPayout(10000f, null, false);
    }

    TeamPayout ICareerStatus.GetMerchPayout()
    {
        // Fixed merch payout of 100000, also with no logo and not player owned.
        return new TeamPayout(100000f, null, false);
    }

    int ICareerStatus.GetFinishPosition()
    {
        return 5;
    }

    int ICareerStatus.GetMoney()
    {
        return 250000;
    }

    int ICareerStatus.GetGoalPos()
    {
        return 20;
    }

    int ICareerStatus.GetPracticeQualifyGoalPos()
    {
        return 20;
    }

    void ICareerStatus.AwardPracticePayout()
    {
    }

    void ICareerStatus.CancelPracticePayout()
    {
    }

    int ICareerStatus.CalcPracticePayout()
    {
        return 0;
    }

    int ICareerStatus.GetPracticeAwardMoney()
    {
        return 0;
    }

    /// <summary>
    /// Ignores the event and positions and always reports a zero payout.
    /// </summary>
    int ICareerStatus.CalcEventPayoutBasedOnPosition(IEventInfo ei, int finishPosition, int totalRacers)
    {
        return 0;
    }

    bool ICareerStatus.IsIntroRace()
    {
        return false;
    }
}

public class DORNEMEXRealCareerStatusState : ICareerStatus
{
    /// <summary>
    /// Each helper below resolves its object again on every call, so a change of career or league
    /// between calls is picked up at once.
    /// </summary>
    private ICareerCompany get_career_company()
    {
        return GSProxy.gameState.GetCareerCompany();
    }

    private ICareerProgress get_career_progress()
    {
        return GSProxy.gameState.GetCareerProgress();
    }

    private ICareerPlayerState get_career_player_state()
    {
        return get_career_progress().GetCareerPlayerState();
    }

    private LeagueId get_current_league()
    {
        return InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id;
    }

    /// <summary>
    /// The league argument is passed through as it is. HasSponsorPayout treats a null team as
    /// meaning there is no sponsor payout.
    /// </summary>
    private ITeamDisplay get_team(LeagueId league)
    {
        return get_career_player_state().GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague(league);
    }

    /// <summary>
    /// Uses the participant id of player car 0 to look up that car's row in the race results and
    /// returns its pos field.
    /// </summary>
    private int get_finish_pos()
    {
        ParticipantId participant_id = CarList.GetGlobal().GetPlayerCar(0).passport.participant_id;
        return DORNEMEXOptionsHub.GetGlobal().GetRaceResultsHandler().GetResultByParticipantId(participant_id).pos;
    }

    bool ICareerStatus.HasCareerProgress()
    {
        return GSProxy.gameState.GetCareerProgress() != null;
    }

    bool ICareerStatus.HasSponsorPayout()
    {
        // The career progress null check comes first, so get_team, which dereferences the career
        // progress, never runs when there is no career.
        return GSProxy.gameState.GetCareerProgress() != null && this.get_team(this.get_current_league()) != null;
    }

    TeamPayout ICareerStatus.GetTeamPayout()
    {
        LeagueId currentLeague = this.get_current_league();
        ITeamDisplay team = this.get_team(currentLeague);
        // Dereferences the team without a null check, so callers should check HasSponsorPayout
        // first. Player-owned teams show the sponsor's logo, and other teams show their own team
        // logo.
        return new TeamPayout((float)team.payout, team.isPlayerOwned ? team.sponsor.logo : team.teamLogo, team.isPlayerOwned);
    }

    TeamPayout ICareerStatus.GetMerchPayout()
    {
        LeagueId currentLeague = this.get_current_league();
        ITeamDisplay team = this.get_team(currentLeague);
        int pos = this.get_finish_pos();
        int fans = this.get_career_player_state().GetFans();
        int racingCarCount = CarList.GetGlobal().GetRacingCarCount();
        // The amount comes from the current league, the number of racing cars, the player's finish
        // position and the career fan count. The image is the number sprite of player car 0's
        // appearance.
        return new TeamPayout(MerchandiseCalculator.CalcAdjustedMerchPayout(currentLeague, racingCarCount, pos, fans), DORNEMEX.CarAppearanceManager.GetCarAppearance(CarList.GetGlobal().GetPlayerCar(0).passport.appearance_id).car_number_sprite, team.isPlayerOwned);
    }

    int ICareerStatus.GetFinishPosition()
    {
        return this.get_finish_pos();
    }

    int ICareerStatus.GetMoney()
    {
        return this.get_career_player_state().GetMoney();
    }

    int ICareerStatus.GetGoalPos()
    {
        return this.get_career_player_state().GetGoalPos(this.get_current_league());
    }

    int ICareerStatus.GetPracticeQualifyGoalPos()
    {
        return this.get_career_player_state().GetPracticeQualifyGoalPos(this.get_current_league());
    }

    void ICareerStatus.AwardPracticePayout()
    {
        this.get_career_player_state().AwardPracticePayout();
    }

    void ICareerStatus.CancelPracticePayout()
    {
        this.get_career_player_state().CancelPracticePayout();
    }

    int ICareerStatus.CalcPracticePayout()
    {
        return this.get_career_player_state().CalcPracticeAwardPayout();
    }

    int ICareerStatus.GetPracticeAwardMoney()
    {
        return this.get_career_player_state().GetPracticeAwardMoney();
    }

    int ICareerStatus.CalcEventPayoutBasedOnPosition(IEventInfo ei, int finish_position, int total_racers)
    {
        ICareerProgress career_progress = this.get_career_progress();
        // Finds the current season's scheduled event whose id equals ei.id, comparing both as
        // EventId, and lets the career progress price the given finish position for it.
        return career_progress.CalcEventPayoutBasedOnFinishPosition(career_progress.GetCurrentSeasonProgress().GetSeasonSchedule().Find((SeasonEvent s) =>
            (EventId)s.eventInfo.id == (EventId)ei.id), finish_position, total_racers);
    }

    bool ICareerStatus.IsIntroRace()
    {
        // The career company decides whether this is the intro race.
        return this.get_career_company().ShouldTakeIntroPath();
    }
}
