/*
 * Keeps one player's career across several leagues. It holds one CareerProgress per league, plus a
 * wallet, a historic season bundle and a tutorial manager that they all share, and the company and
 * character names. NotifyLoad only stores a save object. Activate rebuilds every part, loads that
 * save into the new parts and, once an intro league is known, activates each progress in turn,
 * switching LeagueManager's current league as it goes. After a season, the post-season calls run
 * in order: StartPostSeason archives the finished seasons, InitPostSeasonStatus builds a status
 * per league, the plan and the team choices settle each league, and StartNewSeason begins the next
 * season. Career statistics add the archived seasons to the live or summarised current season, and
 * GetSaveData rebuilds the save object from live state while the career is active.
 */
using System.Collections;
using System.Collections.Generic;

using DORNEMEX;
using DORNEMEX.Game;
using DORNEMEX.Types;
using DORNEMEX.Utility;
using DORNEMEX.Utility.Coroutines;

namespace DORNEMEX.GameState
{
  /// <summary>
  /// One object serves all three interfaces. GetCharacterCreatorControls and the progress supplier
  /// hand out this same instance, so a value set through one view is seen through the others.
  /// </summary>
  public class CareerCompany : ICareerCompany,
                               ICareerCharacter,
                               ICareerProgressSupplier
  {
    /// <summary>
    /// The field initialisers already create an empty Data and ModData, so branding getters work
    /// before Activate. ModData's careerProgresses list stays null until Activate runs, so every
    /// method that loops over it needs Activate first.
    /// </summary>
    public CareerCompany()
    {
      m_is_active = false;
    }

    #region ICareerCompany Members

    /// <summary>
    /// Throws away all career state and rebuilds it from m_save, so NotifyLoad has to run before
    /// this for a saved career to come back. With m_save null a new career starts with the default
    /// names and no intro league. Leagues that are not passed in get no CareerProgress, and lookups
    /// by them later return null.
    /// </summary>
    IEnumerator ICareerCompany
               .Activate(List<LeagueId> career_progress_leagues)
    {
      m_is_active = true;

      // Progresses are created in the order of the given league list. Every later loop
      // (activation, summaries, saving, totals over careerProgresses) follows that order. For a
      // repeated league id, Find only ever returns the first progress.
      var career_progresses = new List<CareerProgress>();
      for(int i = 0; i < career_progress_leagues.Count; i++ )
      {
        var league_id = career_progress_leagues[i];
        CareerProgress career_progress = new CareerProgress(league_id);
        career_progresses.Add(career_progress);
      }

      // This empty Data is only a start value: load_save_data replaces it with the saved Data
      // object whenever a save is held.
      m_data = new Data();
      m_data.careerSummary = new CareerCompanySummary();
      // Clearing the post-season status makes activate_career_progress take season ids from the
      // save or the league default, not from a plan left over from an earlier session.
      m_post_season_status = null;
      m_mod_data = new ModData();

      m_mod_data.careerProgresses = career_progresses;

      // This one Wallet goes to the manager lead here and to every CareerProgress on activation,
      // so money spent or earned anywhere shows up in GetMoney and the accounting views.
      var wallet = new Wallet();
      m_mod_data.wallet = wallet;
      m_mod_data.historicSeasonBundle = new HistoricSeasonBundle();
      m_mod_data.tutorialManager = new TutorialManager();

      var team_data_library = new DORNEMEX.Game.TeamDataLibrary();
      // The manager lead gets the schedule from the shared misc career data, the shared wallet and
      // this company as its third argument.
      m_company_manager_lead = new CompanyManagerLead( BaseSingleton<GameDataManager>.Instance.miscCareerData.GetCompanyManagerSchedule(),
                                                       wallet,
                                                       this );

      // Loading must come after the new ModData parts exist, because it loads straight into the
      // progresses, wallet, history and tutorial manager created just above.
      load_save_data(m_save);

      // When intro_league is non-null, we're not in the new game scenario.
      if(m_data.introLeague != null)
      {
        // A new game has no intro league yet, so activation is put off until SetIntroLeague and
        // InitializeCareerProgresses run. A loaded career with an intro league is activated here
        // at once.
        yield return activate_career_progresses(m_mod_data.careerProgresses);
      }

      // If any DLC has been completely abandoned, the intermediate state
      // created before the last re-read of the save needs to be fixed up.
      maybe_fixup_any_abandoned_dlc();
    }

    bool ICareerCompany
       .IsActivated()
    {
      return is_activated();
    }

    void ICareerCompany
       .Deactivate()
    {
      // The order matters here. m_mod_data is still needed by deactivate_career_progresses, so it
      // is cleared only after that. m_save is kept, so an inactive GetSaveData still returns the
      // last save unchanged.
      m_is_active = false;

      m_data = null;

      deactivate_career_progresses();
      m_mod_data = null;

      m_company_manager_lead = null;
      m_post_season_status = null;

      // This destroys the TeamDataLibrary singleton instance. The local library created in
      // Activate is a different object and is not touched.
      var team_data_library = BaseSingleton<TeamDataLibrary>.Instance;
      team_data_library.Destroy();
    }

    void ICareerCompany
       .SetIntroLeague(LeagueId league)
    {
      // Sets the intro league on the live Data, so it only works after Activate. The intro league
      // also makes Activate and determine_intro_league_helper skip the new-game path from then on.
      m_data.introLeague = league;
    }

    /// <summary>
    /// Used on the new-game path, where Activate skipped activation because no intro league existed
    /// yet. It activates every progress one after another.
    /// </summary>
    IEnumerator ICareerCompany
               .InitializeCareerProgresses()
    {
      yield return activate_career_progresses(m_mod_data.careerProgresses);
    }

    bool ICareerCompany
       .IsCareerInProgress()
    {
      return is_career_in_progress();
    }

    CareerCompanySummary ICareerCompany
                        .GetSummary()
    {
      // Reads the summary stored in the save object, not live state. It is null until a save has
      // been loaded or GetSaveData has run, and it is refreshed only when GetSaveData runs while
      // active.
      if(m_save == null)
      {
        return null;
      }

      return m_save.data.careerSummary;
    }

    bool ICareerCompany
       .IsInPostseason()
    {
      return is_in_post_season();
    }

    List<CareerProgressSummary> ICareerCompany
                               .GetCareerProgressSummaries()
    {
      return get_career_progress_summaries();
    }

    List<CareerProgressSummary> ICareerCompany
                               .GetActiveCareerProgressSummaries()
    {
      return get_active_career_progress_summaries();
    }

    List<CareerProgressSummary> ICareerCompany
                               .GetUnlockedCareerProgressSummaries()
    {
      var career_progress_summaries = new List<CareerProgressSummary>();

      // Here "unlocked" means a career is in progress for that league. The league's own lock state
      // is not checked.
      for(int i = 0; i < m_mod_data.careerProgresses.Count; i++ )
      {
        ICareerProgress career_progress = m_mod_data.careerProgresses[i];
        if(career_progress.IsCareerInProgress())
        {
          career_progress_summaries.Add(career_progress.GetSummary());
        }
      }

      return career_progress_summaries;
    }

    void ICareerCompany
       .MaybeStartCareerProgress(LeagueId league)
    {
      // There is no null check, so the league must be one of those given to Activate. Calling it
      // for a league with no progress throws.
      var career_progress = find_career_progress(league);
      career_progress.NotifyCareerStart();
    }

    List<ICareerProgress> ICareerCompany
                         .GetCareerProgresses()
    {
      // ConvertAll returns a new list, so callers cannot add or remove progresses through it. The
      // progress objects themselves are shared.
      if(m_mod_data.careerProgresses == null)
      {
        return new List<ICareerProgress>();
      }

      return m_mod_data.careerProgresses
                       .ConvertAll(cp => (ICareerProgress)cp);
    }

    CareerProgressSummary ICareerCompany
                         .GetCareerProgressSummary(LeagueId league_id)
    {
      return ((ICareerProgress)find_career_progress(league_id)).GetSummary();
    }

    ICareerProgress ICareerCompany
                   .GetCareerProgressByLeague(LeagueId leagueId)
    {
      return find_career_progress(leagueId);
    }

    ICareerProgress ICareerCompany
                   .GetCurrentCareerProgress()
    {
      // The current league is whatever LeagueManager was last set to, and activation, post-season
      // setup and StartNewSeason all change it. The result follows those switches.
      var cur_league_id = get_active_series();
      if(cur_league_id != null)
      {
        return find_career_progress(cur_league_id);
      }

      return null;
    }

    ICustomTeamLogoList ICareerCompany
                       .GetCustomTeamLogoList()
    {
      var misc_data = CareerProgressUtil.GetMiscCareerData();
      return misc_data.GetCustomTeamLogoList();
    }

    void ICareerCompany
       .SetCompanyBrand(string companyName, CustomTeamLogoId companyLogo)
    {
      m_data.companyName = companyName;
      m_data.companyLogo = companyLogo;
    }

    string ICareerCompany
          .GetCompanyName()
    {
      return m_data.companyName;
    }

    CustomTeamLogoId ICareerCompany
                    .GetCompanyLogo()
    {
      return m_data.companyLogo;
    }

    int ICareerCompany
       .GetMoney()
    {
      return m_mod_data.wallet.GetBalance();
    }

    IWallet ICareerCompany
           .GetWallet()
    {
      return m_mod_data.wallet;
    }

    List<LeagueAccountingBreakdown> ICareerCompany
                                   .GetLeagueAccountingBreakdowns()
    {
      return m_mod_data.wallet.GetAccountingBreakdowns();
    }

    List<Transaction> ICareerCompany
                     .GetRecentTransactions()
    {
      return m_mod_data.wallet.GetRecentTransactions();
    }

    int ICareerCompany
       .GetFans()
    {
      // Fans are summed over every progress, including leagues with no career in progress, so
      // whatever their player state reports is counted too.
      int fans = 0;
      for(int i = 0; i < m_mod_data.careerProgresses.Count; i++ )
      {
        ICareerProgress career_progress = m_mod_data.careerProgresses[i];
        var player_state = career_progress.GetCareerPlayerState();

        fans += player_state.GetFans();
      }

      return fans;
    }

    int ICareerCompany
       .GetTotalStarCount()
    {
      return get_total_star_count();
    }

    int ICareerCompany
       .GetTotalTrophyCount()
    {
      return get_trophy_count();
    }

    int ICareerCompany
       .GetSeasonCount()
    {
      return get_season_count();
    }

    int ICareerCompany
       .GetSeasonCountByLeague(LeagueId league_id)
    {
      return get_season_count_by_league(league_id);
    }

    public IHistoricSeasons GetHistoricSeasons(LeagueId league_id)
    {
      return m_mod_data.historicSeasonBundle.GetHistoricSeasonsByLeague(league_id);
    }

    IHistoricSeasons ICareerCompany
                    .GetHistoricSeasonsByLeague(LeagueId league)
    {
      return m_mod_data.historicSeasonBundle.GetHistoricSeasonsByLeague(league);
    }

    LeagueId ICareerCompany
            .GetLeagueIdForHighestJoinedTeam()
    {
      // Walks the unlocked leagues in LeagueManager's order and keeps the first one that
      // qualifies; the Invalid check makes every later league a no-op. A league qualifies when its
      // career is in progress and the player has a team, or, during post-season, has a team for
      // the season just played. Returns LeagueId.Invalid when none qualifies.
      LeagueId highest_league = LeagueId.Invalid;
      LeagueManager.ForAllUnlockedLeagues((league) => {
        if(highest_league == LeagueId.Invalid)
        {
          ICareerProgress career_progress = find_career_progress(league);
          var player_state = career_progress.GetCareerPlayerState();

          if(!career_progress.IsCareerInProgress())
            return;

          if(player_state.HasTeam())
          {
            highest_league = league;
          }
          else if(is_in_post_season())
          {
            var team = player_state.GetTeamDuringSeasonCompletelyIgnoringPassedInLeague(league);
            if(team != null)
            {
              highest_league = league;
            }
          }
        }
      });

      return highest_league;
    }

    List<ITeamDisplay> ICareerCompany
                      .GetAllJoinedTeams()
    {
      return get_all_joined_teams();
    }


    List<LeagueTeamSummaryData> ICareerCompany
                               .GetLeagueTeamSummaries()
    {
      // Gives one entry for every valid league, walking in reverse from the intro series, so
      // locked leagues and leagues with no career are included with zero current stars.
      var league_team_list = new List<LeagueTeamSummaryData>();

      get_career_progress_summaries();

      LeagueManager.ForAllValidLeaguesStartingAtInReverseOrder(
        CareerProgressUtil.GetMiscCareerData().GetIntroSeries(),
        (league) => {
          league_team_list.Add(get_league_team_summary_data(league));
        });

      return league_team_list;
    }

    LeagueTeamSummaryData ICareerCompany
                         .GetLeagueTeamSummaryByLeague(LeagueId league)
    {
      return get_league_team_summary_data(league);
    }

    int ICareerCompany
       .GetNewTeamCostByLeague(LeagueId league)
    {
      return calculate_owner_team_cost(league);
    }

    bool ICareerCompany
       .ShouldTakeIntroPath()
    {
      return should_take_intro_path();
    }

    bool ICareerCompany
       .IsIntroLeague(LeagueId leagueID)
    {
      // This is a plain equality test, so with no intro league set it is true only for a null
      // league id.
      return leagueID == m_data.introLeague;
    }

    ICareerCharacter ICareerCompany
                    .GetCharacterCreatorControls()
    {
      return this;
    }

    bool ICareerCompany
       .AreAllActiveSeriesComplete()
    {
      // Only progresses that are in season (in progress and not at POST_SEASON or PRE_CAREER) are
      // checked. With none in season the result is true. For example, one league at END_OF_SEASON
      // and another already in POST_SEASON gives true, because the second is skipped.
      for(int i = 0; i < m_mod_data.careerProgresses.Count; i++ )
      {
        var career_progress = m_mod_data.careerProgresses[i];
        ICareerProgress career = career_progress;
        if(is_active_in_season(career_progress))
        {
          // Use the activated state if the series is in play or non-active state
          // if we are doing a save/load.
          var state = career_progress.IsActivated()
                    ? career.GetCurrentState()
                    : career.GetSummary().recentCareerProgressState;

          if(state != CareerProgressState.END_OF_SEASON)
          {
            return false;
          }
        }
      }

      return true;
    }

    // Tutorial Control
    bool ICareerCompany
       .ShouldShowTutorial(TutorialType tutorial)
    {
      return m_mod_data.tutorialManager.ShouldShowTutorial(tutorial);
    }

    void ICareerCompany
       .NotifyTutorialSeen(TutorialType tutorial)
    {
      m_mod_data.tutorialManager.NotifyTutorialShown(tutorial);
    }

    // Post-Race Character Sheet Controls
    void ICareerCompany
       .StartPostSeason()
    {
      // Start post-season for all current series and add the end-of-season
      // results to the historic season data.
      var new_season_data = new LeagueBundle<HistoricSeasonData>();

      // Only careers that have reached END_OF_SEASON are archived and moved on.
      // create_historic_season_data reads the current season progress, so it is called before
      // NotifyStartPostSeason.
      for(int i = 0; i < m_mod_data.careerProgresses.Count; i++ )
      {
        var career_progress = m_mod_data.careerProgresses[i];
        ICareerProgress career = career_progress;

        if(career.IsCareerInProgress())
        {
          if(career.GetCurrentState() == CareerProgressState.END_OF_SEASON)
          {
            new_season_data.SetByLeague(career_progress.GetLeague(), create_historic_season_data(career_progress));
            career_progress.NotifyStartPostSeason();
          }
        }
      }

      // Saved leagues that have no live progress, because they were not passed to Activate, are
      // stamped once with the company season count. The stamp is taken before this season's data
      // is added below, and -1 means not yet stamped. maybe_fixup_any_abandoned_dlc later reads
      // this index to write an abandoned season once the league is back.
      if(m_save != null && m_save.careerProgresses != null)
      {
        for(int i = 0; i < m_save.careerProgresses.Count; i++ )
        {
          var save_container = m_save.careerProgresses[i];

          if(maybe_find_career_progress(save_container.leagueId) == null &&
             save_container.fixupAbandonSeasonNumber < 0)
          {
            save_container.fixupAbandonSeasonNumber = get_season_count();
          }
        }
      }

      // Adds one bundle entry holding every archived league's data for this season.
      // get_season_count reads this bundle's Count, so the company season count comes from here.
      m_mod_data.historicSeasonBundle.AddHistoricSeasonData(new_season_data);

      foreach(var career_progress in m_mod_data.careerProgresses)
      {
        ((ICareerProgress)career_progress).CheckForPostseasonAchievements();
      }

      // Clears the plan, so InitPostSeasonStatus must run before any status getter or setter.
      // Those dereference m_post_season_status without a null check.
      m_post_season_status = null;
    }

    void ICareerCompany
       .InitPostSeasonStatus()
    {
      m_post_season_status = new LeagueBundle<PostSeasonStatus>();

      var old_league_id = get_active_series();
      int unfinished_seasons = 0;

      // Loops over every ordered league and calls find_career_progress on each, so every league
      // LeagueManager lists must have a progress, or this throws.
      var league_ids = LeagueManager.GetOrderedLeagues();
      var post_season_statuses = new LeagueBundle<PostSeasonStatus>();

      for(int i = 0; i < league_ids.Count; i++ )
      {
        var league_id = league_ids[i];
        var post_season_steps = find_career_progress(league_id).CreatePostSeasonStatus(league_id);
        var unfinished = post_season_steps.state != PostSeasonState.PSS_COMPLETE;
        unfinished_seasons += unfinished ? 1 : 0;
        post_season_statuses.SetByLeague(league_id, post_season_steps);
      }

      m_post_season_status = post_season_statuses;

      // Restore the league to where it was before initializing the status.
      LeagueManager.Instance.SetCurrentLeague(old_league_id);
    }

    LeagueBundle<PostSeasonStatus> ICareerCompany
                                  .GetAllPostSeasonStatus()
    {
      return m_post_season_status;
    }

    PostSeasonStatus ICareerCompany
                    .GetCurrentPostSeasonPlannedStatus()
    {
      return get_current_post_season_planned_status();
    }

    PostSeasonStatus ICareerCompany
                    .GetPostSeasonStatus(LeagueId league)
    {
      // Throws if InitPostSeasonStatus has not run since the last StartPostSeason or Activate.
      return m_post_season_status.GetByLeague(league);
    }

    void ICareerCompany
       .SetPostSeasonStatusPlan(LeagueBundle<bool> plan)
    {
      // Leagues missing from the plan become unplanned; for example, plan {A: true} with B absent
      // leaves B.isPlanned false. A planned league with no career in progress is started right
      // here and moved into post-season. Its newest historic season slot is then overwritten with
      // data from that progress, so the newly joined league has an entry for the season just
      // ended.
      m_post_season_status.SetForEachLeague((pss, l) => {
        pss.isPlanned = plan.HasLeague(l)
                      ? plan.GetByLeague(l)
                      : false;
        if(pss.isPlanned)
        {
          var career = find_career_progress(l);
          if(!((ICareerProgress)career).IsCareerInProgress())
          {
            career.NotifyCareerStart();
            career.NotifyStartPostSeason();

            var hsd = m_mod_data.historicSeasonBundle.GetHistoricSeasonsByLeague(l);
            // Count() - 1 picks the newest historic season of this league. That is the slot
            // StartPostSeason just filled for all leagues.
            hsd.FixupSeason(hsd.Count() - 1, create_historic_season_data(career));
          }
        }
        return pss;
      });
    }

    void ICareerCompany
       .AcceptPaintJob(LeagueId league)
    {
      // Completes the step after a team was started or continued: complete_post_season_team_state
      // sets PSS_PAINT, and this moves the league from PSS_PAINT to PSS_COMPLETE.
      m_post_season_status.GetByLeague(league).state = PostSeasonState.PSS_COMPLETE;
    }

    // Seasons-challenge Race Day Controls
    bool ICareerCompany
       .AreSeriesAvailableToRace()
    {
      // True only when every league held in the status bundle is complete, whatever its planned
      // flag.
      return m_post_season_status.TestAllLeagues(pss => pss.state ==
                                                        PostSeasonState.PSS_COMPLETE);
    }

    IEnumerator ICareerCompany
               .UpdatePlayerCarNumForSeries()
    {
      var league_id = LeagueManager.GetCurrentLeagueId();
      var career_progress = find_career_progress(league_id);
      // The coroutine object is yielded so the caller's runner finishes it, and Value() is read
      // only after that yield returns.
      var get_player_car_num = career_progress.GetUpdateCarNum();
      yield return get_player_car_num;

      m_post_season_status.GetByLeague(league_id).carNum = get_player_car_num.Value();
    }

    void ICareerCompany
       .AcceptSeason(LeagueId league_id, SeasonId season_id)
    {
      // The chosen season id is read by StartNewSeason, and by activate_career_progress while a
      // status bundle exists.
      m_post_season_status.GetByLeague(league_id).seasonId = season_id;
    }

    // Race Character Controls
    IEnumerator ICareerCompany
               .StartNewSeason()
    {
      // Clears the manager lead's stash before any league starts its next season.
      m_company_manager_lead.ClearManagerStash();

      for(int i = 0; i < m_mod_data.careerProgresses.Count; i++ )
      {
        var career_progress = m_mod_data.careerProgresses[i];
        var career = (ICareerProgress)career_progress;
        var player_state = career.GetCareerPlayerState();

        var league_id = career_progress.GetLeague();

        bool has_team = player_state.HasTeam();
        // Only careers in progress with a team start a new season. Each one first becomes
        // LeagueManager's current league, so the last such league stays current when the loop
        // ends. A league that never had AcceptSeason called passes whatever seasonId its status
        // holds.
        if(career.IsCareerInProgress() && has_team)
        {
          LeagueManager.Instance.SetCurrentLeague(league_id);
          yield return career_progress.NotifyStartNewSeason(m_post_season_status.GetByLeague(league_id).seasonId);
        }
      }
    }

    void ICareerCompany
       .StartPlayerOwnedTeam(string team_name, CustomTeamLogoId team_logo_id, LeagueId league_id, SponsorId sponsor_id)
    {
      var career_progress = find_career_progress(league_id);
      career_progress.NotifyStartPlayerOwnedTeam(team_name,
                                                 team_logo_id,
                                                 league_id,
                                                 sponsor_id);

      // The career sign award is only sent for a newly started owned team, not in
      // ContinuePlayerOwnedTeam.
      AwardManager.NotifyLeagueAwardCompleted(LeagueAwardCategory.CAREER_SIGN, league_id);

      // Moves the league's post-season status to PSS_PAINT, so AcceptPaintJob can complete it
      // next.
      complete_post_season_team_state(league_id);
    }

    void ICareerCompany
       .ContinuePlayerOwnedTeam(LeagueId league_id, SponsorId sponsor_id)
    {
      var career_progress = find_career_progress(league_id);
      career_progress.NotifyContinuePlayerOwnedTeam(league_id,
                                                    sponsor_id);

      complete_post_season_team_state(league_id);
    }

    List<StarSummaryDisplay> ICareerCompany
                            .GetAllStarSummaries()
    {
      var star_summaries = new List<StarSummaryDisplay>();

      // An activated career in progress gets a live star summary. Any other career is built from
      // its stored summary. A progress with no career in progress ends up with isLocked true and
      // is not added, so the list holds only careers in progress.
      for(int j = 0; j < m_mod_data.careerProgresses.Count; j++ )
      {
        var career_progress = m_mod_data.careerProgresses[j];
        ICareerProgress career = career_progress;
        if(career_progress.IsActivated() &&
           career.IsCareerInProgress())
        {
          star_summaries.Add(career_progress.CalcStarSummary());
        }
        else
        {
          // NOTE: Neither activated nor in-progress documented behavior is:
          //
          // isLocked if not activated and not in-progress

          var star_summary = new StarSummaryDisplay();

          var league_id = career_progress.GetLeague();
          star_summary.leagueId = league_id;

          star_summary.isLocked = !career.IsCareerInProgress();
          if(!star_summary.isLocked)
          {
            var career_progress_summary = career.GetSummary();

            // 1. standard stars,
            star_summary.currentStars = career_progress_summary.starCount;
            star_summary.requirements = career_progress_summary.starRequirements;
            star_summary.maxStars = get_max_stars(league_id, true);

            // --> standard categories,
            var star_display = new StarDisplay();
            var car_perf_pkt = career_progress_summary.carPerformancePacket;
            // Without a stored performance packet the upgrade percentage stays 0.
            var upgrade_percent = car_perf_pkt != null
                                ? StarManager.CalcUpgradePercentage(car_perf_pkt.maxPurchased,
                                                                    car_perf_pkt.maxPossible)
                                : 0;
            star_display.carUpgradePercent = upgrade_percent;
            star_display.fans = career_progress_summary.fanCount;
            star_display.wins = calc_wins_in_league(league_id, false);
            star_display.championshipWins = calc_championship_wins_in_league(league_id, false);
            star_summary.currentValues = star_display;

            // 2. DLC stars,
            star_summary.hasUnlockedDLC = true;
            star_summary.currentDLCStars = career_progress_summary.dlcStarCount;
            star_summary.dlcRequirements = career_progress_summary.dlcStarRequirements;
            star_summary.maxDLCStars = get_max_stars(league_id, false);

            // --> DLC categories.
            var star_dlc_display = new StarDisplay();
            star_dlc_display.wins = calc_wins_in_league(league_id, true);
            star_dlc_display.championshipWins = calc_championship_wins_in_league(league_id, true);
            star_summary.currentDLCValues = star_dlc_display;

            star_summaries.Add(star_summary);
          }
        }
      }

      return star_summaries;
    }

    int ICareerCompany
       .GetStarCountForSeries(LeagueId league_id)
    {
      var star_summary = find_career_progress(league_id).CalcStarSummary();

      // The live summary's standard and DLC stars are added together. For example, 7 standard and
      // 2 DLC stars give 9.
      return star_summary.currentStars + star_summary.currentDLCStars;
    }

    int ICareerCompany
       .GetStarMaxForSeries(LeagueId league_id)
    {
      var star_summary = find_career_progress(league_id).CalcStarSummary();
      // DLC stars count toward the maximum only when the summary says DLC is unlocked. For
      // example, max 10 standard and 3 DLC gives 13, or 10 with DLC locked.
      var max_dlc_stars = star_summary.hasUnlockedDLC ? star_summary.maxDLCStars
                                                      : 0;
      return star_summary.maxStars + max_dlc_stars;
    }

    float ICareerCompany
       .GetUpgradePercentBySeries(LeagueId league_id)
    {
      var career_progress = find_career_progress(league_id);
      ICareerProgress career = career_progress;
      var upgrade_percent = 0f;
      // The live path uses the player's bay index for this league. A career that is not activated
      // falls back to the stored performance packet. With neither, or no career in progress, the
      // result is 0.
      if(career_progress.IsActivated() &&
         career.IsCareerInProgress())
      {
        var bay_index = career.GetPlayerBayIndex(league_id);
        upgrade_percent = StarManager.CalcUpgradePercentage(
          career.GetMaxPurchasedPerformance(league_id, bay_index),
          career.GetMaxPossiblePerformance(league_id, bay_index)
        );
      }
      else if(career.IsCareerInProgress() &&
              career.GetSummary().carPerformancePacket != null)
      {
        var career_progress_summary = career.GetSummary();
        upgrade_percent = StarManager.CalcUpgradePercentage(
          career_progress_summary.carPerformancePacket.maxPurchased,
          career_progress_summary.carPerformancePacket.maxPossible
        );
      }

      return upgrade_percent;
    }

    List<List<HistoricSeasonSummary>> ICareerCompany
                                     .GetHistoricSeasonSummaries()
    {
      // The outer list has one entry per archived season index, plus a final entry for the current
      // season. Inside each entry, every unlocked league with data at that index gets a summary,
      // except for the first season of each league. For example, league A with data at 0, 1 and 2
      // shows at 1 and 2. League B starting at 1 shows only at 2, so index 0 holds an empty list.
      var historic_season_summaries = new List<List<HistoricSeasonSummary>>();
      var hsd = m_mod_data.historicSeasonBundle;
      // 16 is only a start capacity; the list grows as more leagues are found.
      var already_found_league_seasons = new List<LeagueId>(16);

      for(int i = 0; i < hsd.Count; i++ )
      {
        var single_season_history = new List<HistoricSeasonSummary>();
        // The lambda runs at once, inside this loop pass, so the captured i is the current season
        // index.
        LeagueManager.ForAllUnlockedLeagues((l) => {
          var historic_season_data = hsd.GetHistoricSeasonsByLeague(l).GetPastSeason(i);
          if(historic_season_data == null)
          {
            return;
          }

          // The first season found for each series is skipped.
          if(!already_found_league_seasons.Contains(l))
          {
            already_found_league_seasons.Add(l);
            return;
          }

          var player_stats = historic_season_data.participantSeasonStats.Find(s => s.isPlayer);

          var season_summary = new HistoricSeasonSummary();
          season_summary.series = l;
          // Archived seasons are finished, so the current and total race counts are both the
          // season length.
          season_summary.currentRaceCount = historic_season_data.seasonLength;
          season_summary.totalRaceCount = historic_season_data.seasonLength;
          season_summary.isFinished = true;
          season_summary.standings = player_stats.finishPosition;
          single_season_history.Add(season_summary);
        });

        historic_season_summaries.Add(single_season_history);
      }

      // The current season of every active series comes last.
      var active_summaries = get_active_career_progress_summaries();
      var current_season_history = new List<HistoricSeasonSummary>();
      for(int i = 0; i < active_summaries.Count; i++ )
      {
        var season_summary = new HistoricSeasonSummary();
        season_summary.series = active_summaries[i].leagueId;
        season_summary.currentRaceCount = active_summaries[i].raceCount;
        season_summary.totalRaceCount = active_summaries[i].totalRaceCount;
        season_summary.standings = active_summaries[i].currentStandings;
        season_summary.isFinished = active_summaries[i].isFinished;
        current_season_history.Add(season_summary);
      }

      historic_season_summaries.Add(current_season_history);

      return historic_season_summaries;
    }

    public bool NotifyLoad(object data)
    {
      // A null payload counts as success and keeps any save already held. A payload of the wrong
      // type clears m_save and returns false.
      if(data == null)
      {
        return true;
      }

      m_save = null;
      if(data is CareerCompanySaveable saveable)
      {
        // The save is only stored here. Its contents reach the live state when Activate next runs
        // load_save_data.
        m_save = saveable;
      }
      else
      {
        return false;
      }

      return true;
    }

    public object GetSaveData()
    {
      // An inactive company returns the held save as it is, which may be null. An active one
      // creates a save object if none exists, then rebuilds it from live state. The same object is
      // kept in m_save and returned, not a copy.
      if(m_save == null &&
         m_is_active)
      {
        m_save = new CareerCompanySaveable();
      }

      var save = m_save;
      if(m_is_active)
      {
        // A new Data holds only the names, logo and intro league. The summary is recomputed from
        // live counts, so the live Data's careerSummary is not written out.
        save.data = new Data();
        save.data.characterFirstName = m_data.characterFirstName;
        save.data.characterLastName = m_data.characterLastName;
        save.data.companyLogo = m_data.companyLogo;
        save.data.companyName = m_data.companyName;
        save.data.introLeague = m_data.introLeague;

        save.data.careerSummary = new CareerCompanySummary();
        save.data.careerSummary.seasonCount = get_season_count();
        save.data.careerSummary.starCount = get_total_star_count();
        save.data.careerSummary.currentRaceCount = get_total_current_race_count();
        save.data.careerSummary.totalRaceCount = get_total_race_count();

        bool has_intro_league = m_data.introLeague != null;
        // Without an intro league the post-season flag is always saved as false.
        save.data.careerSummary.isInPostseason = has_intro_league ? is_in_post_season()
                                                                  : false;
        var save_containers = new List<CareerProgressSaveContainer>();
        for(int i = 0; i < m_mod_data.careerProgresses.Count; i++ )
        {
          CareerProgressSaveContainer csc = new CareerProgressSaveContainer();

          csc.leagueId = m_mod_data.careerProgresses[i].GetLeague();
          csc.save = m_mod_data.careerProgresses[i].GetSaveData();
          // The season id is only recorded for careers in progress. activate_career_progress reads
          // it back so a load resumes the same season.
          if(((ICareerProgress)m_mod_data.careerProgresses[i]).IsCareerInProgress())
          {
            csc.seasonId = m_mod_data.careerProgresses[i].GetCurrentSeasonProgress().GetSeasonInfo().id;
          }

          save_containers.Add(csc);
        }

        // Keep the saved progresses of series that are no longer available.
        if(save.careerProgresses != null)
        {
          // A live progress wins over a saved container for the same league. Old containers for
          // other leagues are kept, along with any fixupAbandonSeasonNumber stamp that
          // StartPostSeason put on them.
          for(int i = 0; i < save.careerProgresses.Count; i++ )
          {
            var saved_league_id = save.careerProgresses[i].leagueId;
            if(save_containers.Find(cps => cps.leagueId == saved_league_id) == null)
            {
              save_containers.Add(save.careerProgresses[i]);
            }
          }
        }

        save.careerProgresses = save_containers;

        save.wallet = m_mod_data.wallet.GetSaveData();
        save.historicSeasonBundle = m_mod_data.historicSeasonBundle.GetSaveData();
        save.tutorialManager = m_mod_data.tutorialManager.GetSaveData();

        // Recomputed on every save from the careers in progress.
        save.requiredUniqueUnlockableIds = get_required_unique_unlockable_ids();
        m_save = save;
      }

      return m_save;
    }

    public List<string> GetRequiredUniqueUnlockableIds()
    {
      // The live list is used while active. Otherwise this is the list stored in the last save, or
      // null when no save is held.
      List<string> required_unique_unlockable_ids = null;

      if(m_save != null)
      {
        required_unique_unlockable_ids = m_save.requiredUniqueUnlockableIds;
      }

      if(m_is_active)
      {
        required_unique_unlockable_ids = get_required_unique_unlockable_ids();
      }

      return required_unique_unlockable_ids;
    }

    // Career statistics
    int ICareerCompany
       .CalcTotalWins()
    {
      // calc_total sums the per-league function over unlocked leagues only.
      return calc_total(calc_dlc_agnostic_wins);
    }

    float ICareerCompany
         .CalcTotalWinRate()
    {
      int wins = calc_total(calc_dlc_agnostic_wins);
      int races = calc_total(calc_races_in_league);
      // With no races the rate is 0 instead of a division by zero. For example, 3 wins in 12 races
      // gives 0.25.
      if(races == 0)
      {
        return 0f;
      }

      return (float)wins / (float)races;
    }

    int ICareerCompany
       .CalcTotalChampionshipWins()
    {
      return calc_total(calc_dlc_agnostic_championship_wins_in_league);
    }

    int ICareerCompany
       .CalcTotalTop5s()
    {
      return calc_total(calc_top5s_in_league);
    }

    int ICareerCompany
       .CalcTotalTop10s()
    {
      return calc_total(calc_top10s_in_league);
    }

    int ICareerCompany
       .CalcTotalTop20s()
    {
      return calc_total(calc_top20s_in_league);
    }

    int ICareerCompany
       .CalcTotalPoleQualifies()
    {
      return calc_total(calc_pole_qualifies_in_league);
    }

    int ICareerCompany
       .CalcTotalRaces()
    {
      return calc_total(calc_races_in_league);
    }

    int ICareerCompany
       .CalcAverageFinish()
    {
      int finish_sum = calc_total(calc_race_finish_sum_in_league);
      int races = calc_total(calc_races_in_league);
      // Returns -1 when there are no races. Otherwise integer division truncates: a finish sum of
      // 23 over 5 races gives 4.
      if(races <= 0)
      {
        return -1;
      }

      return finish_sum / races;
    }

    int ICareerCompany
       .CalcTotalWinsInLeague(LeagueId league_id, bool only_dlc)
    {
      return calc_wins_in_league(league_id, only_dlc);
    }

    float ICareerCompany
         .CalcTotalWinRateInLeague(LeagueId league)
    {
      int wins = calc_wins_in_league(league, false);
      int races = calc_races_in_league(league);
      if(races == 0)
      {
        return 0f;
      }

      return (float)wins / (float)races;
    }

    int ICareerCompany
       .CalcTotalChampionshipWinsInLeague(LeagueId league_id, bool only_dlc)
    {
      return calc_championship_wins_in_league(league_id, only_dlc);
    }

    int ICareerCompany
       .CalcTotalTop5sInLeague(LeagueId league_id)
    {
      return calc_top5s_in_league(league_id);
    }

    int ICareerCompany
       .CalcTotalTop10sInLeague(LeagueId league_id)
    {
      return calc_top10s_in_league(league_id);
    }

    int ICareerCompany
       .CalcTotalTop20sInLeague(LeagueId league_id)
    {
      return calc_top20s_in_league(league_id);
    }

    int ICareerCompany
       .CalcTotalPoleQualifiesInLeague(LeagueId league_id)
    {
      return calc_pole_qualifies_in_league(league_id);
    }

    int ICareerCompany
       .CalcTotalRacesInLeague(LeagueId league_id)
    {
      return calc_races_in_league(league_id);
    }

    List<RecordData> ICareerCompany
                    .CalcRecordsInLeague(LeagueId league_id)
    {
      // Skips the first archived season that has data. The first later season with player stats
      // adds a start record at its index, and each season placing in the top 20 adds a finish
      // record. Without any such season, a start record uses the company season count. The current
      // season adds a finish record only if its summary shows END_OF_SEASON.
      var historic_seasons = m_mod_data.historicSeasonBundle.GetHistoricSeasonsByLeague(league_id);
      int seasons_found = 0;
      bool has_start_record = false;
      var records = new List<RecordData>();

      for(int i = 0; i < historic_seasons.Count(); i++ )
      {
        var historic_season_data = historic_seasons.GetPastSeason(i);
        if(historic_season_data == null)
        {
          continue;
        }

        // The first season found is skipped.
        seasons_found++;
        if(seasons_found < 2)
        {
          continue;
        }

        var player_stats = historic_season_data.participantSeasonStats.Find(pss => pss.isPlayer);
        if(player_stats != null)
        {
          if(!has_start_record)
          {
            has_start_record = true;
            // The start record marks the first counted season with player stats, so it comes
            // before every finish record.
            records.Add(create_start_record(i));
          }

          // Zero-based finish position: for example, position 3 becomes RT_TOP5 and position 25
          // gives no record.
          var finish_record = create_finish_record(i, player_stats.finishPosition);
          if(finish_record != null)
          {
            records.Add(finish_record);
          }
        }
      }

      var summary = ((ICareerProgress)find_career_progress(league_id)).GetSummary();
      // get_season_count is the season count for the whole company, not for this league.
      var season_count = get_season_count();
      if(!has_start_record)
      {
        records.Add(create_start_record(season_count));
      }

      if(summary.recentCareerProgressState == CareerProgressState.END_OF_SEASON)
      {
        // This finish position comes from the stored summary even when the career is activated.
        var current_record = create_finish_record(season_count, summary.currentSeasonStats.finishPosition);
        if(current_record != null)
        {
          records.Add(current_record);
        }
      }

      return records;
    }

    ICompanyManagerLead ICareerCompany
                       .GetCompanyManagerLead()
    {
      return m_company_manager_lead;
    }


    private bool is_activated()
    {
      return m_is_active;
    }

    private LeagueId get_active_series()
    {
      return LeagueManager.GetCurrentLeagueId();
    }

    private CareerProgress find_career_progress(LeagueId league_id)
    {
      // Returns null when no progress exists for the league. Most callers use the result without a
      // null check.
      var career_progress = m_mod_data.careerProgresses.Find(cp => cp.GetLeague() == league_id);

      return career_progress;
    }

    private CareerProgress maybe_find_career_progress(LeagueId league_id)
    {
      // Same lookup as find_career_progress. The callers of this one check for null.
      var career_progress = m_mod_data.careerProgresses.Find(cp => cp.GetLeague() == league_id);

      return career_progress;
    }

    private bool is_career_in_progress()
    {
      // Before Activate, or after Deactivate, the answer is simply whether a save object is held.
      if(!is_activated())
      {
        // In-progress checks don't apply to non-activated state to when saving.
        return m_save != null;
      }

      for(int i = 0; i < m_mod_data.careerProgresses.Count; i++ )
      {
        if(((ICareerProgress)m_mod_data.careerProgresses[i]).IsCareerInProgress())
        {
          return true;
        }
      }

      return false;
    }

    // Choose the Intro mode-specific league choice or, if the Intro mode flow is
    // inactive, then stick with the existing first time flow selected league.
    private LeagueId determine_intro_league_helper(LeagueId league_being_activated)
    {
      // Only the first call ever sets the intro league. Activation walks the progresses in list
      // order, so in a new game the first league in Activate's list becomes the intro league, and
      // later calls return the stored one.
      if(m_data.introLeague != null)
      {
        return m_data.introLeague;
      }

      m_data.introLeague = league_being_activated;

      return m_data.introLeague;
    }

    private bool has_any_other_series_started(LeagueId league_id)
    {
      var has_any_series_started = false;
      for(int i = 0; i < m_mod_data.careerProgresses.Count; i++ )
      {
        if(m_mod_data.careerProgresses[i].GetLeague() != league_id)
        {
          ICareerProgress career = m_mod_data.careerProgresses[i];
          // Loops over every progress without stopping early, but the OR still makes the result
          // true as soon as any other league's career is in progress.
          has_any_series_started = has_any_series_started || career.IsCareerInProgress();
        }
      }

      return has_any_series_started;
    }

    private bool series_has_history(LeagueId league_id)
    {
      // A league has history once its historic seasons hold more than zero entries.
      return m_mod_data.historicSeasonBundle.GetCount(league_id) > 0;
    }

    private int calculate_owner_team_cost(LeagueId league_id)
    {
      // The price comes from the league's static team data, not from the wallet or career state.
      var team_datum = TeamDataLibrary.GetStaticDataByLeague(league_id);
      return team_datum.purchaseCost;
    }

    /// <summary>
    /// Null data counts as success. A wrong type returns false at once. An available unlocked league
    /// with no progress, or any part that fails to load, gives false, but the other parts still load.
    /// </summary>
    private bool load_save_data(object data)
    {
      if(data == null)
      {
        return true;
      }

      CareerCompanySaveable save = null;
      if(data is CareerCompanySaveable x_save)
      {
        save = x_save;
      }
      else
      {
        return false;
      }

      // Shallow copy our save-replicated data.
      m_data = save.data;
      bool loaded_all = true;

      // save.careerProgresses must be non-null here. Each container is matched to a live progress
      // by league id.
      for(int i = 0; i < save.careerProgresses.Count; i++ )
      {
        var league_id = save.careerProgresses[i].leagueId;

        if(LeagueManager.Instance.LeagueIsAvailable(league_id))
        {
          var league_info = LeagueManager.Instance.GetLeagueInfo(league_id);
          if(LeagueManager.Instance.LeagueIsUnlocked(league_info))
          {
            var career_progress = find_career_progress(league_id);
            if(career_progress != null)
            {
              bool loaded = career_progress.NotifyLoad(save.careerProgresses[i].save);
              if(!loaded)
              {
                loaded_all = false;
              }
            }
            else
            {
              loaded_all = false;
            }
          }
        }
      }

      // The wallet, history and tutorials load whatever happened with the league progresses. Each
      // failure only clears loaded_all.
      if(!m_mod_data.wallet.NotifyLoad(save.wallet)) loaded_all = false;
      if(!m_mod_data.historicSeasonBundle.NotifyLoad(save.historicSeasonBundle)) loaded_all = false;
      if(!m_mod_data.tutorialManager.NotifyLoad(m_save.tutorialManager)) loaded_all = false;

      return loaded_all;
    }

    private IEnumerator activate_career_progresses(List<CareerProgress> career_progresses)
    {
      // Each progress waits for the previous one to finish activating. Each activation sets the
      // current league, so the last progress's league is left current.
      for(int i = 0; i < career_progresses.Count; i++ )
      {
        var career_progress = career_progresses[i];
        yield return activate_career_progress(career_progress);
      }
    }

    private IEnumerator activate_career_progress(CareerProgress career_progress)
    {
      var league_id = career_progress.GetLeague();

      LeagueManager.Instance.SetCurrentLeague(league_id);

      SeasonId season_id = null;
      // The season comes from the first source available: the league's entry in the post-season
      // plan, then the season id saved for this league, then the league's default season. For
      // example, a saved container with no season id, because its career was not in progress, uses
      // the default.
      if(m_post_season_status != null)
      {
        season_id = m_post_season_status.GetByLeague(league_id).seasonId;
      }
      else if(m_save != null)
      {
        var csc = m_save.careerProgresses
                              .Find(cpc => cpc.leagueId == league_id);
        if(csc != null && csc.seasonId != null)
        {
          season_id = csc.seasonId;
        }
        else
        {
          season_id = CareerProgressUtil.GetDefaultSeasonInfo(league_id).id;
        }
      }
      else
      {
        season_id = CareerProgressUtil.GetDefaultSeasonInfo(league_id).id;
      }

      // The career definition comes from the game state for this league and season. The intro
      // league is then stamped on it, which also sets the company's intro league on a new game.
      var career_def = GSProxy.gameState.GetCareerSeriesDefinition(league_id, season_id);
      career_def.introLeague = determine_intro_league_helper(league_id);

      // Each progress gets this company as its supplier, plus the shared wallet and tutorial
      // manager.
      yield return career_progress.Activate(career_def,
                                            this,
                                            m_mod_data.wallet,
                                            m_mod_data.tutorialManager);
    }

    private void deactivate_career_progresses()
    {
      for(int i = 0; i < m_mod_data.careerProgresses.Count; i++ )
      {
        var career_progress = m_mod_data.careerProgresses[i];

        // Progresses that were never activated, as on the new-game path, are skipped.
        if(career_progress.IsActivated())
        {
          career_progress.Deactivate();
        }
      }
    }

    private void maybe_fixup_any_abandoned_dlc()
    {
      // The current league is read first so it can be put back once the fixes below have changed
      // it.
      var old_league_id = LeagueManager.GetCurrentLeagueId();

      if(m_save == null)
      {
        return;
      }

      for(int j = 0; j < m_save.careerProgresses.Count; j++ )
      {
        var league_id = m_save.careerProgresses[j].leagueId;

        if(LeagueManager.Instance.LeagueIsAvailable(league_id))
        {
          var league_info = LeagueManager.Instance.GetLeagueInfo(league_id);
          if(LeagueManager.Instance.LeagueIsUnlocked(league_info))
          {
            // A stamp of 0 or more means the league was absent when StartPostSeason ran. Its
            // career is then fixed only if it is still in progress and not already in post-season.
            if(m_save.careerProgresses[j].fixupAbandonSeasonNumber >= 0)
            {
              var save_container = m_save.careerProgresses[j];

              var career_progress = find_career_progress(league_id);
              ICareerProgress career = career_progress;

              if(career.IsCareerInProgress() && career.GetCurrentState() !=
                                                CareerProgressState.POST_SEASON)
              {
                LeagueManager.Instance.SetCurrentLeague(league_id);
                // The league is made current before its season is abandoned. The abandoned
                // season's data, with the player flagged by abandanoned, then goes into history at
                // the stamped index before the career moves to post-season.
                career.AbandonSeason();

                var hsds = m_mod_data.historicSeasonBundle.GetHistoricSeasonsByLeague(league_id);
                var historic_season_data = create_historic_season_data(career_progress);
                historic_season_data.participantSeasonStats.Find(pss => pss.isPlayer).abandanoned = true;

                hsds.FixupSeason(save_container.fixupAbandonSeasonNumber, historic_season_data);

                career.NotifyStartPostSeason();
              }
            }
          }
        }
      }

      // Puts back the league that was current before the fixes, but only if it changed.
      if(LeagueManager.GetCurrentLeagueId() != old_league_id)
      {
        LeagueManager.Instance.SetCurrentLeague(old_league_id);
      }
    }

    private int calc_races_in_league(LeagueId league_id)
    {
      // Adds archived races for the career persona to the current season's races. An activated
      // career uses live stats, except in POST_SEASON: StartPostSeason has archived that season
      // already, so counting it again would double it. Otherwise the stored summary is used. For
      // example, 30 archived plus 4 this season gives 34. A missing progress, or one with no
      // career in progress, gives 0.
      var career_progress = maybe_find_career_progress(league_id);
      ICareerProgress career = career_progress;
      if(career_progress != null &&
         career.IsCareerInProgress())
      {
        int races_raced = SeasonHistorian.GetTotalRaces(m_mod_data.historicSeasonBundle.GetHistoricSeasonsByLeague(league_id), PersonaId.CAREER_PERSONA_ID);
        int added_races = 0;
        if(career_progress.IsActivated())
        {
          var season_progress = career_progress.GetSeasonProgress();
          added_races = career.GetCurrentState()						 != CareerProgressState.POST_SEASON
                                   ? season_progress.CalcPlayerSeasonStats().races : 0;
        }
        else
        {
          added_races = career.GetSummary().currentSeasonStats.races;
        }

        return races_raced + added_races;
      }

      return 0;
    }

    private int calc_pole_qualifies_in_league(LeagueId league_id)
    {
      // Same pattern as calc_races_in_league, counting pole qualifies.
      var career_progress = maybe_find_career_progress(league_id);
      ICareerProgress career = career_progress;
      if(career_progress != null &&
         career.IsCareerInProgress())
      {
        int races_qualifed = SeasonHistorian.GetTotalPoleQualifies(m_mod_data.historicSeasonBundle.GetHistoricSeasonsByLeague(league_id), PersonaId.CAREER_PERSONA_ID);
        int added_races = 0;
        if(career_progress.IsActivated())
        {
          var season_progress = career_progress.GetSeasonProgress();
          added_races = career.GetCurrentState()						 != CareerProgressState.POST_SEASON
                                   ? season_progress.CalcPlayerSeasonStats().poleQualifies : 0;
        }
        else
        {
          added_races = career.GetSummary().currentSeasonStats.poleQualifies;
        }

        return races_qualifed + added_races;
      }

      return 0;
    }

    private int calc_top20s_in_league(LeagueId league_id)
    {
      // Same pattern as calc_races_in_league, counting top-20 finishes.
      var career_progress = maybe_find_career_progress(league_id);
      ICareerProgress career = career_progress;
      if(career_progress != null &&
         career.IsCareerInProgress())
      {
        int races_in_top_20 = SeasonHistorian.GetTotalTop20s(m_mod_data.historicSeasonBundle.GetHistoricSeasonsByLeague(league_id), PersonaId.CAREER_PERSONA_ID);
        int added_races = 0;
        if(career_progress.IsActivated())
        {
          var season_progress = career_progress.GetSeasonProgress();
          added_races = career.GetCurrentState()						 != CareerProgressState.POST_SEASON
                                   ? season_progress.CalcPlayerSeasonStats().top20s : 0;
        }
        else
        {
          added_races = career.GetSummary().currentSeasonStats.top20s;
        }

        return races_in_top_20 + added_races;
      }

      return 0;
    }

    private int calc_top10s_in_league(LeagueId league_id)
    {
      // Same pattern as calc_races_in_league, counting top-10 finishes.
      var career_progress = maybe_find_career_progress(league_id);
      ICareerProgress career = career_progress;
      if(career_progress != null &&
         career.IsCareerInProgress())
      {
        int races_in_top_10 = SeasonHistorian.GetTotalTop10s(m_mod_data.historicSeasonBundle.GetHistoricSeasonsByLeague(league_id), PersonaId.CAREER_PERSONA_ID);
        int added_races = 0;
        if(career_progress.IsActivated())
        {
          var season_progress = career_progress.GetSeasonProgress();
          added_races = career.GetCurrentState()						 != CareerProgressState.POST_SEASON
                                   ? season_progress.CalcPlayerSeasonStats().top10s : 0;
        }
        else
        {
          added_races = career.GetSummary().currentSeasonStats.top10s;
        }

        return races_in_top_10 + added_races;
      }

      return 0;
    }

    private int calc_top5s_in_league(LeagueId league_id)
    {
      // Same pattern as calc_races_in_league, counting top-5 finishes.
      var career_progress = maybe_find_career_progress(league_id);
      ICareerProgress career = career_progress;
      if(career_progress != null &&
         career.IsCareerInProgress())
      {
        int races_in_top_5 = SeasonHistorian.GetTotalTop5s(m_mod_data.historicSeasonBundle.GetHistoricSeasonsByLeague(league_id), PersonaId.CAREER_PERSONA_ID);
        int added_races = 0;
        if(career_progress.IsActivated())
        {
          var season_progress = career_progress.GetSeasonProgress();
          added_races = career.GetCurrentState()						 != CareerProgressState.POST_SEASON
                                   ? season_progress.CalcPlayerSeasonStats().top5s : 0;
        }
        else
        {
          added_races = career.GetSummary().currentSeasonStats.top5s;
        }

        return races_in_top_5 + added_races;
      }

      return 0;
    }

    private int calc_dlc_agnostic_wins(LeagueId league_id)
    {
      return calc_wins_in_league(league_id, false);
    }

    private int calc_wins_in_league(LeagueId league_id, bool only_dlc)
    {
      // Same pattern as calc_races_in_league. In the current-season part, only_dlc picks dlcWins
      // instead of wins.
      var career_progress = maybe_find_career_progress(league_id);
      ICareerProgress career = career_progress;
      if(career_progress != null &&
         career.IsCareerInProgress())
      {
        int races_raced = SeasonHistorian.GetTotalWins(m_mod_data.historicSeasonBundle.GetHistoricSeasonsByLeague(league_id), PersonaId.CAREER_PERSONA_ID);
        int added_races = 0;
        if(career_progress.IsActivated())
        {
          var season_progress = career_progress.GetSeasonProgress();
          if(career.GetCurrentState() != CareerProgressState.POST_SEASON)
          {
            added_races = only_dlc ? season_progress.CalcPlayerSeasonStats().dlcWins
                                   : season_progress.CalcPlayerSeasonStats().wins;
          }
        }
        else
        {
          added_races = only_dlc ? career.GetSummary().currentSeasonStats.dlcWins
                                 : career.GetSummary().currentSeasonStats.wins;
        }

        return races_raced + added_races;
      }

      return 0;
    }

    private int calc_race_finish_sum_in_league(LeagueId league_id)
    {
      // Same pattern as calc_races_in_league, summing finish positions. CalcAverageFinish divides
      // this by the race count.
      var career_progress = maybe_find_career_progress(league_id);
      ICareerProgress career = career_progress;
      if(career_progress != null &&
         career.IsCareerInProgress())
      {
        int races_raced = SeasonHistorian.GetRaceFinishSum(m_mod_data.historicSeasonBundle.GetHistoricSeasonsByLeague(league_id), PersonaId.CAREER_PERSONA_ID);
        int added_races = 0;
        if(career_progress.IsActivated())
        {
          var season_progress = career_progress.GetSeasonProgress();
          added_races = career.GetCurrentState()						 != CareerProgressState.POST_SEASON
                                   ? season_progress.CalcPlayerSeasonStats().raceFinishSum : 0;
        }
        else
        {
          added_races = career.GetSummary().currentSeasonStats.raceFinishSum;
        }

        return races_raced + added_races;
      }

      return 0;
    }

    private List<CareerProgressSummary> get_career_progress_summaries()
    {
      var summaries = new List<CareerProgressSummary>();

      for(int i = 0; i < m_mod_data.careerProgresses.Count; i++ )
      {
        ICareerProgress career = m_mod_data.careerProgresses[i];
        summaries.Add(career.GetSummary());
      }

      return summaries;
    }

    private int calc_dlc_agnostic_championship_wins_in_league(LeagueId league_id)
    {
      return calc_championship_wins_in_league(league_id, false);
    }

    private int calc_championship_wins_in_league(LeagueId league_id, bool only_dlc)
    {
      // Archived championships come from the historian, with the DLC filter applied. The current
      // season adds one more only if it reached END_OF_SEASON with the player at position 0, and,
      // when only_dlc is set, the player raced DLC that season. A career in POST_SEASON adds
      // nothing, because that season is already archived. For example, 2 archived plus a won
      // season at END_OF_SEASON gives 3.
      var career_progress = maybe_find_career_progress(league_id);
      ICareerProgress career = career_progress;
      if(career_progress != null &&
         career.IsCareerInProgress())
      {
        var career_hsds = m_mod_data.historicSeasonBundle.GetHistoricSeasonsByLeague(league_id);
        int championship_wins = SeasonHistorian.CalcChampionshipWins(career_hsds, PersonaId.CAREER_PERSONA_ID, only_dlc);
        int added_championship_wins = 0;

        CareerProgressState state;

        var is_player_championship_win = false;
        var is_qualified_win_type = false;
        var is_current_position_win = false;
        var is_end_of_season_completed = false;

        if(career_progress.IsActivated())
        {
          var season = career.GetCurrentSeasonProgressPlayerViewModel();
          state = career.GetCurrentState();
          is_end_of_season_completed = career.GetCurrentState() == CareerProgressState.END_OF_SEASON;
          is_current_position_win = season.GetPointsPos() == 0;

          var season_progress = career_progress.GetSeasonProgress();
          is_qualified_win_type = only_dlc ? season_progress.CalcPlayerSeasonStats().hasRacedDLC : true;
          added_championship_wins = (is_player_championship_win &= is_qualified_win_type) ? 1 : 0;
        }
        else
        {
          var summary = career.GetSummary();

          state = summary.recentCareerProgressState;
          is_end_of_season_completed = state == CareerProgressState.END_OF_SEASON;
          is_current_position_win = summary.currentSeasonStats.finishPosition == 0;
          is_qualified_win_type = only_dlc ? summary.currentSeasonStats.hasRacedDLC : true;
        }

        // This final calculation decides the added win for both branches, replacing the value set
        // in the activated branch.
        is_player_championship_win = is_end_of_season_completed && is_current_position_win;
        added_championship_wins = is_player_championship_win && is_qualified_win_type ? 1 : 0;
        added_championship_wins = state != CareerProgressState.POST_SEASON ? added_championship_wins : 0;

        return championship_wins + added_championship_wins;
      }

      return 0;
    }

    private RecordType calc_record_type(int pos)
    {
      // Positions are zero-based: 0 or below is a championship, 1–4 top 5, 5–9 top 10, 10–19 top
      // 20, and 20 or more gives no record.
      if(pos <= 0)
      {
        return RecordType.RT_CHAMPIONSHIP_WIN;
      }
      else if(pos <= 4)
      {
        return RecordType.RT_TOP5;
      }
      else if(pos <= 9)
      {
        return RecordType.RT_TOP10;
      }
      else if(pos <= 19)
      {
        return RecordType.RT_TOP20;
      }

      return RecordType.RT_NO_RECORD;
    }

    private RecordData create_start_record(int season_count)
    {
      var rd = new RecordData();
      rd.seasonCount = season_count;
      rd.type = RecordType.RT_START;

      return rd;
    }

    private RecordData create_finish_record(int season_count, int finish_pos)
    {
      var rt = calc_record_type(finish_pos);
      // Returns null for RT_NO_RECORD, so callers must check before adding the result.
      if(rt == RecordType.RT_NO_RECORD)
      {
        return null;
      }

      var rd = new RecordData();
      rd.seasonCount = season_count;
      rd.type = rt;

      return rd;
    }

    private int calc_total(System.Func<LeagueId, int> calc)
    {
      int cnt = 0;
      // Locked leagues add nothing, even if a progress exists for them.
      LeagueManager.ForAllUnlockedLeagues((league) => {
        cnt += calc(league);
      });

      return cnt;
    }

    private int get_season_count_by_league(LeagueId league_id)
    {
      // The intro league's count is reduced by one. The current season adds one while the career
      // is anywhere other than POST_SEASON or PRE_CAREER. For example, the intro league with 3
      // archived seasons and a season underway gives 3 - 1 + 1 = 3, and another league with the
      // same history gives 4.
      var is_intro_league_present = league_id == m_data.introLeague
                                  ? -1
                                  : 0;
      var total_season_count = SeasonHistorian.GetTotalSeasons(m_mod_data.historicSeasonBundle.GetHistoricSeasonsByLeague(league_id), PersonaId.CAREER_PERSONA_ID) + is_intro_league_present;

      // This uses find_career_progress without a null check, so the league must have a progress.
      var career_progress = find_career_progress(league_id);
      ICareerProgress career = career_progress;
      int current_season_count = 0;

      if(career_progress.IsActivated())
      {
        var state = career.GetCurrentState();
        if(state != CareerProgressState.POST_SEASON && state != CareerProgressState.PRE_CAREER)
        {
          current_season_count = 1;
        }
      }
      else
      {
        var recent_career_progress = career.GetSummary();
        if(recent_career_progress.recentCareerProgressState != CareerProgressState.POST_SEASON &&
           recent_career_progress.recentCareerProgressState != CareerProgressState.PRE_CAREER)
        {
          current_season_count = 1;
        }
      }

      return total_season_count + current_season_count;
    }

    private int get_season_count()
    {
      // Counts entries in the shared bundle, which holds one entry per season for the whole
      // company.
      return m_mod_data.historicSeasonBundle.Count;
    }

    private int get_trophy_count()
    {
      int trophy_count = 0;
      LeagueManager.ForAllUnlockedLeagues((l) => {
        trophy_count += calc_championship_wins_in_league(l, false);
      });

      return trophy_count;
    }

    private int get_max_stars(LeagueId league_id, bool for_standard)
    {
      var league_info = LeagueManager.Instance.GetLeagueInfo(league_id);
      // Star maxima are the lengths of the league's requirement arrays. A league with no DLC
      // requirement data has a DLC maximum of 0.
      var max_dlc_stars = league_info.careerData
                                    .GetDLCStarRequirementData() != null
                        ? league_info.careerData
                                     .GetDLCStarRequirementData()
                                     .Length
                        : 0;

      if(!for_standard)
      {
        return max_dlc_stars;
      }

      var max_standard_stars = league_info.careerData.GetStarRequirementData().Length;

      return max_standard_stars;
    }

    /// <summary>
    /// This method provides a convenient way to retrieve the total number of stars
    /// earned by players in all championships.
    /// </summary>
    /// <returns>
    /// The total number of stars earned in all championships.
    /// </returns>
    private int get_total_star_count()
    {
      var total = 0;
      for(int i = 0; i < m_mod_data.careerProgresses.Count; i++ )
      {
        var career_progress = m_mod_data.careerProgresses[i];
        ICareerProgress career = career_progress;
        // Live standard stars are used for activated careers in progress. Every other progress
        // adds the star count from its stored summary, including careers not in progress.
        if(career_progress.IsActivated() && career.IsCareerInProgress())
        {
          total += m_mod_data.careerProgresses[i].CalcStarSummary().currentStars;
        }
        else
        {
          var career_progress_summary = career.GetSummary();
          total += career_progress_summary.starCount;
        }
      }

      return total;
    }

    /// <summary>
    /// This method provides a convenient way to retrieve the total number of races
    /// being ran in the current season across all championships.
    /// </summary>
    /// <returns>
    /// The total number of races being ran in the current season across all championships.
    /// </returns>
    private int get_total_race_count()
    {
      var total = 0;
      for(int i = 0; i < m_mod_data.careerProgresses.Count; i++ )
      {
        ICareerProgress progress = m_mod_data.careerProgresses[i];

        // Filter for only in-season series.
        if(is_active_in_season(m_mod_data.careerProgresses[i]))
        {
          var season_progress = progress.GetCurrentSeasonProgress();
          total += season_progress.GetSeasonSchedule().Count;
        }
      }

      return total;
    }

    private int get_total_current_race_count()
    {
      var total = 0;
      for(int i = 0; i < m_mod_data.careerProgresses.Count; i++ )
      {
        ICareerProgress progress = m_mod_data.careerProgresses[i];

        // Filter for only in-season series.
        if(is_active_in_season(m_mod_data.careerProgresses[i]))
        {
          var season_progress_vm = progress.GetCurrentSeasonProgressPlayerViewModel();
          total += season_progress_vm.GetRacesRaced();
        }
      }

      return total;
    }

    private LeagueTeamSummaryData get_league_team_summary_data(LeagueId league)
    {
      var league_info = LeagueManager.Instance.GetLeagueInfo(league);
      var is_unlocked = LeagueManager.Instance.LeagueIsUnlocked(league_info);
      var has_team = false;

      // A locked league, or an unlocked one with no career in progress, reports 0 current stars,
      // the league's maximum stars, and not in season.
      if(is_unlocked)
      {
        var career_progress = find_career_progress(league);
        has_team = ((ICareerProgress)career_progress).IsCareerInProgress();

        if(has_team)
        {
          var star_summary = career_progress.CalcStarSummary();

          return new LeagueTeamSummaryData(league,
                                           star_summary.currentStars,
                                           star_summary.maxStars,
                                           star_summary.currentDLCStars,
                                           star_summary.maxDLCStars,
                                           is_unlocked,
                                           has_team,
                                           is_active_in_season(career_progress));
        }
        else
        {
          return new LeagueTeamSummaryData(league,
                                           0,
                                           get_max_stars(league, true),
                                           0,
                                           get_max_stars(league, false),
                                           is_unlocked,
                                           has_team,
                                           false);
        }
      }
      else
      {
        return new LeagueTeamSummaryData(league,
                                         0,
                                         get_max_stars(league, true),
                                         0,
                                         get_max_stars(league, false),
                                         is_unlocked,
                                         has_team,
                                         false);
      }
    }

    private bool is_active_in_season(CareerProgress career_progress)
    {
      ICareerProgress career = career_progress;

      // Filter for only in-season series.
      var state = career_progress.IsActivated()
                ? career.GetCurrentState()
                : career.GetSummary().recentCareerProgressState;

      return career.IsCareerInProgress() &&
             state != CareerProgressState.POST_SEASON &&
             state != CareerProgressState.PRE_CAREER;
    }

    private PostSeasonStatus get_current_post_season_planned_status()
    {
      // Picks a planned, incomplete status using the bundle's reverse-priority search. It returns
      // null when nothing matches.
      var pss = m_post_season_status.GetByLeagueReversePriority(
        status => status.isPlanned &&
                  status.state			!= PostSeasonState.PSS_COMPLETE);

      if(pss == null)
      {
        return null;
      }

      return pss.state == PostSeasonState.PSS_COMPLETE ||
             !pss.isPlanned
             ? null
             : pss;
    }

    private void complete_post_season_team_state(LeagueId league)
    {
      var pss = m_post_season_status.GetByLeague(league);
      // Starting or continuing a team ends the team step and leaves only the paint step, which
      // AcceptPaintJob completes.
      pss.state = PostSeasonState.PSS_PAINT;
    }

    private HistoricSeasonData create_historic_season_data(CareerProgress career_progress)
    {
      // Takes the historic data for the season the progress is currently on.
      return career_progress.GetSeasonProgress()
                            .GetCurrentSeasonHistoricData(
                              career_progress.GetCurrentSeasonId()
                            );
    }

    private bool is_in_post_season()
    {
      // True when every progress is in POST_SEASON, or else has no career in progress or is at
      // PRE_CAREER, and is not the intro league. The intro league outside POST_SEASON always gives
      // false. For example, the intro league in POST_SEASON and another league never started gives
      // true.
      for(int i = 0; i < m_mod_data.careerProgresses.Count; i++ )
      {
        var career_progress = m_mod_data.careerProgresses[i];
        ICareerProgress career = career_progress;
        CareerProgressState state = career.GetCurrentState();
        if(state				 != CareerProgressState.POST_SEASON)
        {
          var not_intro_league = career_progress.GetLeague() != m_data.introLeague;
          if((career.IsCareerInProgress() &&
              state != CareerProgressState.PRE_CAREER) || !not_intro_league)
          {
            return false;
          }
        }
      }

      return true;
    }

    private List<ITeamDisplay> get_all_joined_teams()
    {
      var all_joined_teams = new List<ITeamDisplay>();

      // Lists teams from unlocked leagues with a career in progress and a joined team, in
      // LeagueManager's order.
      LeagueManager.ForAllUnlockedLeagues((l) =>
      {
        var career_progress = find_career_progress(l);
        ICareerPlayerState player_state = ((ICareerProgress)career_progress).GetCareerPlayerState();
        var joined_team = player_state.GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague(l);
        if(((ICareerProgress)career_progress).IsCareerInProgress() && joined_team != null)
        {
          all_joined_teams.Add(joined_team);
        }
      });

      return all_joined_teams;
    }

    private List<CareerProgressSummary> get_active_career_progress_summaries()
    {
      var active_in_season_summaries = new List<CareerProgressSummary>();

      // Filter for only in-season series.
      for(int i = 0; i < m_mod_data.careerProgresses.Count; i++ )
      {
        if(is_active_in_season(m_mod_data.careerProgresses[i]))
        {
          ICareerProgress career_progress = m_mod_data.careerProgresses[i];
          active_in_season_summaries.Add(career_progress.GetSummary());
        }
      }

      // Sort from intro series to highest series, and place it in the output list.
      var index = 0;
      // Sorts by swapping in place, following the reverse league walk from the intro series. For
      // example, input [C, A] with walk order A, B, C: A is found at 1 and swapped to 0, giving
      // [A, C], and C is already at 1.
      LeagueManager.ForAllValidLeaguesStartingAtInReverseOrder(
        CareerProgressUtil.GetMiscCareerData().GetIntroSeries(),
        (league) => {
          // Check if that series is available.
          var current_index = active_in_season_summaries.FindIndex(x => x.leagueId == league);
          if(current_index > -1)
          {
            // Move the item from the input to the output list.
            if(current_index != index)
            {
              var temp = active_in_season_summaries[index];
              active_in_season_summaries[index] = active_in_season_summaries[current_index];
              active_in_season_summaries[current_index] = temp;
            }

            index++;
          }
        });

      return active_in_season_summaries;
    }

    private bool should_take_intro_path()
    {
      // If we don't have an intro mode series, then we (safely) assume we take the
      // intro path by default.
      if(m_data.introLeague == null)
      {
        return true;
      }

      // While a league is current, the intro path is taken only if that league is the intro league
      // with a season count of 0 or less. For example, the intro league mid-first-season gives 3 -
      // 1 + 1 pattern values of 0 - 1 + 1 = 0, so true. A second season gives 1, so false.
      var active_league = get_active_series();
      if(active_league != null)
      {
        // If we match our pre-existing (and possibly still active) intro series
        // with 0 seasons, then we take the intro path; otherwise, we don't take
        // the first-time flow path.
        var total_seasons = get_season_count_by_league(active_league);
        var is_intro_league = active_league == m_data.introLeague;
        var is_first_time = total_seasons > 0;
        if(is_intro_league && !is_first_time)
        {
          return true;
        }
        else
        {
          return false;
        }
      }
      else
      {
        // We take the intro path if we don't have any historic season (not even
        // our intro series).
        if(!series_has_history(m_data.introLeague))
        {
          return true;
        }
        else
        {
          return false;
        }
      }
    }

    // Collects the unlockable IDs of the leagues, events and personas used by
    // all series in progress.
    private List<string> get_required_unique_unlockable_ids()
    {
      var prefix_unique_ids = new List<string>();

      // Only careers in progress add ids: from their league, every scheduled event and every
      // participant persona found in that league's career persona list. MaybeAddUnlockableToList
      // decides what each one adds.
      for(int i = 0; i < m_mod_data.careerProgresses.Count; i++ )
      {
        var career_progress = m_mod_data.careerProgresses[i];
        ICareerProgress career = career_progress;
        if(career.IsCareerInProgress())
        {
          LeagueId league_id = m_mod_data.careerProgresses[i].GetLeague();
          var league_info = LeagueManager.Instance.GetLeagueInfo(league_id);
          DLCUnlockHelper.MaybeAddUnlockableToList(prefix_unique_ids, league_info);

          var season_progress = career.GetSeasonProgressByLeague(league_id);
          foreach(var season_event in season_progress.GetSeasonSchedule())
          {
            DLCUnlockHelper.MaybeAddUnlockableToList(prefix_unique_ids, season_event.eventInfo);
          }

          ILeagueDataProvider data_provider = LeagueManager.Instance.GetLeagueDataProvider(league_id);
          foreach(var participant in season_progress.GetAllParticipantSeasonInfo())
          {
            var persona = data_provider.careerPersonaList.GetById(participant.personaId);
            if(persona != null)
            {
              DLCUnlockHelper.MaybeAddUnlockableToList(prefix_unique_ids, persona);
            }
          }
        }
      }

      return prefix_unique_ids;
    }
    #endregion

    #region ICareerCharacter Members

    /// <summary>
    /// The names go into Data, so they are saved and loaded with the rest of the company.
    /// </summary>
    void ICareerCharacter
       .SetCharacterName(string first_name, string last_name)
    {
      m_data.characterFirstName = first_name;
      m_data.characterLastName = last_name;
    }

    string ICareerCharacter
          .GetCharacterFirstName()
    {
      return m_data.characterFirstName;
    }

    string ICareerCharacter
          .GetCharacterLastName()
    {
      return m_data.characterLastName;
    }

    public bool HasSeenAnySeriesIntro()
    {
      var has_seen_any_intro = false;
      // True as soon as any progress reports having seen its intro; the loop still visits every
      // progress.
      for(int i = 0; i < m_mod_data.careerProgresses.Count; i++ )
      {
        has_seen_any_intro = has_seen_any_intro || m_mod_data.careerProgresses[i].GetHasSeenIntro();
      }

      return has_seen_any_intro;
    }

    public bool HasAnyOtherSeriesStarted(LeagueId league_id)
    {
      return has_any_other_series_started(league_id);
    }
    #endregion

    #region Saving Members

    /// <summary>
    /// The wallet, history and tutorial fields are opaque payloads, passed back unchanged to each
    /// part's NotifyLoad.
    /// </summary>
    private class CareerCompanySaveable
    {
      public Data data;
      public List<CareerProgressSaveContainer> careerProgresses;
      public object wallet;
      public object historicSeasonBundle;
      public object tutorialManager;
      public List<string> requiredUniqueUnlockableIds;
    }

    private class CareerProgressSaveContainer
    {
      public LeagueId leagueId = null;
      /// <summary>
      /// -1 means the league has no abandoned-season stamp. StartPostSeason stamps it only while
      /// the value is still negative.
      /// </summary>
      public int fixupAbandonSeasonNumber = -1;
      /// <summary>
      /// Set only for careers in progress. When null, activation falls back to the league's default
      /// season.
      /// </summary>
      public SeasonId seasonId = null;
      public object save = null;
    }

    private CareerCompanySaveable m_save = null;
    #endregion

    #region Data
    /// <summary>
    /// Controls whether GetSaveData rebuilds the save and whether in-progress checks use live
    /// progresses or only the presence of a save.
    /// </summary>
    private bool m_is_active = false;

    // NOTE: Intended to be save-replicated data.
    private class Data
    {
      public CareerCompanySummary careerSummary;
      public LeagueId introLeague;

      public string companyName;
      public CustomTeamLogoId companyLogo;
      /// <summary>
      /// These defaults stay until SetCharacterName runs or a saved Data replaces this object.
      /// </summary>
      public string characterFirstName = DEFAULT_FIRST_NAME;
      public string characterLastName = DEFAULT_LAST_NAME;
    }
    private Data m_data = new Data();

    private CompanyManagerLead m_company_manager_lead = null;

    // NOTE: Do not save-replicate or special query the below state. It must
    // not (re)created during `*.GetSaveData`, and is only created prior to its
    // use.
    private LeagueBundle<PostSeasonStatus> m_post_season_status = null;

    /// <summary>
    /// Includes every valid league, locked or not, in LeagueManager's order.
    /// </summary>
    public static List<LeagueId> FindAvailableLeagues()
    {
      var available_leagues = new List<LeagueId>();

      LeagueManager.ForAllValidLeagues( (l_id) => {
        available_leagues.Add(l_id);
      });

      return available_leagues;
    }

    public static int GetIntroSeasonIndex()
    {
      // NOTE: Kept as the first season.
      return 0;
    }

    // NOTE: Intended to be non-save-replicated.
    private class ModData
    {
      public List<CareerProgress> careerProgresses;
      public HistoricSeasonBundle historicSeasonBundle;
      public TutorialManager tutorialManager;
      /// <summary>
      /// This default wallet is replaced in Activate. The wallet given to the manager lead and the
      /// progresses is that newer one.
      /// </summary>
      public IWallet wallet = new Wallet();
    }

    private ModData m_mod_data = new ModData();

    private const string DEFAULT_FIRST_NAME = "Race";
    private const string DEFAULT_LAST_NAME = "Driver";
    #endregion

    #region ICareerProgressSupplier Members

    ICareerProgress ICareerProgressSupplier
                   .GetCareerProgress(LeagueId league_id)
    {
      // Returns null for a league with no progress.
      return find_career_progress(league_id);
    }
    #endregion
  }
}
