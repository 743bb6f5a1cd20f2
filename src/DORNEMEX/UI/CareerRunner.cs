/*
 * Runs career mode as a coroutine state machine in which Run loops over STATE until EXIT, and each
 * case yields to screens, saves, garage view loads or a race and then picks the next state. START
 * shows the garage and, on the intro path, saves, shows headlines and goes straight to RACE. HOME
 * shows the tab root and routes its selection. RACE fakes or runs a race, commits or cancels the
 * results, plays post-event videos, updates rewards and then chooses HOME, INTRO_SPONSORS_AWARDED
 * or EXIT. m_state is also set by do_headlines_intro, and m_race_return is filled by the race or
 * create_fake_race_return and read by update_rewards. The loading indicator flag and timer let
 * screen transitions keep the indicator visible for at least LOADING_SCREEN_MIN_DURATION seconds.
 */
using System.Collections;
using System.Collections.Generic;

using DORNEMEX.AudioSystem;
using DORNEMEX.Game;
using DORNEMEX.GameState;
using DORNEMEX.Globals;
using DORNEMEX.Types;
using DORNEMEX.UI.Attach;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens;
using DORNEMEX.UI.Screens.Career_CarPreview;
using DORNEMEX.UI.Screens.Career_NewsHeadlines;
using DORNEMEX.UI.Screens.Career_TabRoot;
using DORNEMEX.UI.Screens.Common_CharacterCreator;
using DORNEMEX.UI.Screens.Common_PaintKit;
using DORNEMEX.UI.Screens.Options_TabRoot;
using DORNEMEX.UI.Screens.Popups.Career_SponsorImpressed;

using DORNEMEX.Utility;
using DORNEMEX.Utility.MemCard;

using UnityEngine;

namespace DORNEMEX.UI {
    //-----------------------------------------------------------------------------
    // CareerRunner
    //-----------------------------------------------------------------------------
    public class CareerRunner : AModeRunner {
        /// <summary>
        /// Steps of Run's loop; reaching EXIT ends the loop, and Run then saves once more before
        /// finishing.
        /// </summary>
        private enum STATE {
            HOME,
            START,
            RACE,
            PAINT_KIT,
            PAINT_SCHEME_SELECTION,
            INTRO_SPONSORS_AWARDED,
            CHARACTER_CREATOR,
            OPTIONS,
            EXIT,
        }

        /// <summary>
        /// Current step of Run; reset to START on every Run, and also set to EXIT by
        /// do_headlines_intro, which Run checks after that coroutine returns.
        /// </summary>
        private STATE m_state = STATE.START;
        /// <summary>
        /// Results of the latest race, real or fabricated; update_rewards dereferences it, so every
        /// RACE branch sets it before update_rewards runs, and it is cleared again after each tab
        /// root visit.
        /// </summary>
        private RaceResultsHandler m_race_return;

        /// <summary>
        /// Yields nested IEnumerators and Coroutines, so it relies on a runner that steps into
        /// nested enumerators; after the loop it removes the latest subheading, shows the loading
        /// indicator and saves.
        /// </summary>
        public override System.Collections.IEnumerator Run() {
            // Carries a SIM_RACE choice from HOME into RACE; it is cleared once the race step
            // finishes.
            bool sim_race = false;
            // Set in RACE when a different hireable manager appears, handed to the next tab root,
            // then cleared.
            bool new_manager_available = false;
            m_state = STATE.START;
            // Tab the tab root opens on; set to ABOUT before the character creator or paint kit so
            // the return lands there, and reset to DEFAULT after every tab root visit.
            CareerTabStartScreen tab_start_screen = CareerTabStartScreen.DEFAULT;
            // Filled in START and refreshed at the end of RACE; RACE reads its hireable manager
            // before that refresh, so START must run first.
            ICareerCompany career_company = null;
            while (m_state != STATE.EXIT) {
                switch (m_state) {
                    case STATE.START:
                        // HOME is set first so the non-intro path falls through to HOME; the intro
                        // path below overrides it with RACE, or headlines may set EXIT.
                        m_state = STATE.HOME;
                        // Garage view without the car; the car's paint job is applied by the intro
                        // path or by HOME.
                        yield return load_office_garage_view(false);
                        ICareerProgress career_progress = get_career_progress();
                        career_company = get_career_company();
                        LeagueId current_league = LeagueManager.GetCurrentLeagueId();
                        // Intro path: save, paint the car for the current league without the real
                        // car, and drop the loading indicator so the headlines are visible.
                        if (career_company.ShouldTakeIntroPath()) {
                            yield return MemCardSystem.Save();
                            yield return update_paint_job(false, current_league);
                            stop_loading_indicator();
                            yield return do_headlines_intro(current_league, career_progress);
                            // When the player backs out of the headlines, neither pre-season
                            // notification is sent and the loop ends.
                            if (m_state != STATE.EXIT) {
                                career_progress.NotifyPreSeasonComplete();
                                career_progress.NotifyReadyToRace();
                                m_state = STATE.RACE;
                            }
                        }
                        break;

                    case STATE.HOME:
                        // Reuses the variable declared in the START case, since all switch
                        // sections share one scope.
                        career_progress = get_career_progress();
                        ILeagueInfo league_info = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo();
                        // Passing no league override makes update_paint_job use the current league
                        // from the career status packet.
                        yield return update_paint_job(true);

                        BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance.SetMode(ModeTopBar.BarMode.ON_WITH_BLUR);
                        // The heading is started only once; later HOME visits keep the existing
                        // heading stack.
                        if (!BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance.HasHeading()) {
                            BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance.StartHeading(get_career_company().GetCompanyName());
                            BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance.AddNewSubHeading(league_info.shortName);
                        }

                        // Series intro movies play before the tab root appears.
                        yield return maybe_do_series_intros();

                        Career_TabRootHandler tab_root_handler = new Career_TabRootHandler(tab_start_screen, new_manager_available);
                        // The transition routine drops the loading indicator after its minimum
                        // duration, but only when the indicator is up; otherwise null is passed.
                        yield return MachUIWindowManager.DoScreen(tab_root_handler, maybe_stop_loading_in_transition());
                        m_race_return = null;
                        new_manager_available = false;
                        tab_start_screen = CareerTabStartScreen.DEFAULT;

                        Career_TabRootReturn career_root_return = tab_root_handler.GetReturnValue();
                        // NONE is treated the same as EXIT and ends career mode.
                        switch (career_root_return.selection) {
                            case Career_TabRootReturn.ReturnValue.EXIT:
                            case Career_TabRootReturn.ReturnValue.NONE:
                                m_state = STATE.EXIT;
                                break;

                            case Career_TabRootReturn.ReturnValue.RACE:
                            case Career_TabRootReturn.ReturnValue.SIM_RACE:
                                sim_race = (career_root_return.selection == Career_TabRootReturn.ReturnValue.SIM_RACE);
                                // If we don't have a chassis picked for the given league, we need to autopick one
                                ITeamDisplay team = get_career_player_progress().GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague(InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id);
                                // A player-owned team races as is; otherwise AutoPickRaceChassis
                                // picks a chassis for the current league with 0 as its second
                                // argument, and both routes go to RACE.
                                if (team != null && team.isPlayerOwned) {
                                    m_state = STATE.RACE;
                                } else {
                                    career_progress.AutoPickRaceChassis(InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id, 0);
                                    m_state = STATE.RACE;
                                }
                                break;

                            case Career_TabRootReturn.ReturnValue.CHARACTER_CREATOR:
                                start_loading_indicator();
                                tab_start_screen = CareerTabStartScreen.ABOUT;
                                m_state = STATE.CHARACTER_CREATOR;
                                break;

                            case Career_TabRootReturn.ReturnValue.PAINTKIT:
                                tab_start_screen = CareerTabStartScreen.ABOUT;
                                // With more than one paint job for the current league the scheme
                                // preview opens; otherwise the paint kit opens directly.
                                if (CareerProgressUtil.HasMultiplePaintjobs(InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id))
                                    m_state = STATE.PAINT_SCHEME_SELECTION;
                                else
                                    m_state = STATE.PAINT_KIT;

                                break;
                            case Career_TabRootReturn.ReturnValue.OPTIONS:
                                m_state = STATE.OPTIONS;
                                // The indicator is pushed here and later dropped by the options
                                // screen's transition.
                                start_loading_indicator();
                                break;
                        }
                        break;
                    case STATE.RACE:
                        start_loading_indicator();
                        // Progress is saved before the race starts.
                        yield return MemCardSystem.Save();
                        ICareerProgress progress = get_career_progress();
                        progress.UpdateChassisForRace();
                        // Snapshot of the hireable manager before the race, compared afterwards to
                        // detect a newly available one.
                        ICompanyManager previous_hireable = career_company.GetCompanyManagerLead().GetHireableCompanyManager();

                        LeagueId league = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id;
                        ICareerPlayerState playerState = progress.GetCareerPlayerState();
                        int rivalRanking = -1;
                        // The ranking comes from the active hot seat team when the player's hot
                        // seat league is the current league, otherwise from the player's own team;
                        // a ranking of 3 selects CC_C, 4 selects CC_B, and any other value selects
                        // NONE.
                        if (playerState.PlayerIsInHotSeatLeague() && playerState.GetHotSeatLeague() == league)
                            rivalRanking = playerState.GetActiveHotSeat().team.ranking;
                        else
                            rivalRanking = playerState.GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague(league).ranking;
                        var phraseOverride = SpotterPhraseOverride.NONE;
                        if (rivalRanking == 3) {
                            phraseOverride = SpotterPhraseOverride.CC_C;
                        } else if (rivalRanking == 4) {
                            phraseOverride = SpotterPhraseOverride.CC_B;
                        }
                        DORNEMEXAudio.spotterPlayer.phraseOverride = phraseOverride;

                        // Event index before the race; comparing it with the index afterwards
                        // tells whether the event was counted.
                        int tempSeasonIndex = SeasonProgressUtil.GetValidCurrentEventIndex();

                        // should_fake_race returns false, so only a SIM_RACE selection simulates
                        // here.
                        sim_race = sim_race || should_fake_race();
                        // Season skip fabricates a result and jumps to post-season; a sim on an
                        // unfinished season fabricates a result and fakes the race; everything
                        // else, including a sim requested after the season is finished, runs a
                        // real race.
                        if (should_fake_season()) {
                            create_fake_race_return();
                            GSProxy.gameState.GetCareerProgress().SkipToPostSeason();
                        } else if (sim_race && !GSProxy.gameState.GetSeasonProgress().IsSeasonFinished()) {
                            create_fake_race_return();
                            progress.FakeRace();
                        } else {
                            SimpleUIRaceEntryHandler race_handler = new SimpleUIRaceEntryHandler();
                            List<SeasonEvent> schedule = GSProxy.gameState.GetSeasonProgress().GetSeasonSchedule();
                            // The next event is the schedule entry at the current event index.
                            IEventInfo nextEvent = schedule[GSProxy.gameState.GetSeasonProgress().GetCurrentEventIdx()].eventInfo;
                            // The garage mode is left and the indicator dropped so the race entry
                            // screens are visible.
                            yield return UICar.GetGarageScriptCoordinator().LeaveMode();
                            stop_loading_indicator();
                            yield return UIRaceEntryPoint.DoRace(race_handler, nextEvent);
                            m_race_return = race_handler.results;
                            start_loading_indicator();
                            int newSeasonIndex = SeasonProgressUtil.GetValidCurrentEventIndex();
                            // Results are committed when the event index moved, or when it stayed
                            // the same on a finished season; otherwise the practice payout is
                            // cancelled. Example: index 5 to 6 commits, while 5 to 5 with the
                            // season unfinished cancels.
                            if (tempSeasonIndex != newSeasonIndex ||
                                (tempSeasonIndex == newSeasonIndex && GSProxy.gameState.GetSeasonProgress().IsSeasonFinished())) {
                                GSProxy.gameState.GetStandingsResultsHandler().CommitRaceResults(m_race_return);
                            } else {
                                get_career_player_progress().CancelPracticePayout();
                            }
                            // After a real race the garage is reloaded with the car shown.
                            yield return load_office_garage_view(true);
                            MonoLazySingleton<UISceneWrangler>.Instance.TurnOffNonCareerUIObjects();
                        }
                        sim_race = false;

                        // if they've completed the whole season (or post season), after the race is over go to the EXIT state, which will put up the intro for next year, if appropriate
                        bool advanced = (tempSeasonIndex != SeasonProgressUtil.GetValidCurrentEventIndex());
                        ISeasonProgress seasonProgress = GSProxy.gameState.GetSeasonProgress();
                        // True when the pre-race index was the last schedule slot, e.g. index 9 in
                        // a 10-event schedule, so a finished season still plays videos even though
                        // the index cannot advance.
                        bool wasLast = (tempSeasonIndex == (seasonProgress.GetSeasonSchedule().Count - 1));
                        if (advanced || (wasLast && seasonProgress.IsSeasonFinished())) {
                            yield return show_post_event_videos();
                        }
                        DORNEMEXAudio.spotterPlayer.phraseOverride = SpotterPhraseOverride.NONE;

                        // Reads m_race_return, which each branch above has set.
                        update_rewards();
                        ICompanyManager new_manager = career_company.GetCompanyManagerLead().GetHireableCompanyManager();
                        // True only when a hireable manager exists and is a different reference
                        // from the one captured before the race.
                        new_manager_available = new_manager != null && (previous_hireable != new_manager);

                        BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance.RefreshAllHeadings();

                        // Counted event on the intro path goes to INTRO_SPONSORS_AWARDED, counted
                        // event otherwise saves and returns HOME, and an uncounted event on the
                        // intro path exits; the loading indicator stays up on the HOME routes
                        // until HOME's transition drops it.
                        int new_valid_event_index = SeasonProgressUtil.GetValidCurrentEventIndex();
                        m_state = STATE.HOME;
                        career_company = get_career_company();
                        if (tempSeasonIndex != new_valid_event_index ||
                            (tempSeasonIndex == new_valid_event_index && GSProxy.gameState.GetSeasonProgress().IsSeasonFinished())) {
                            if (career_company.ShouldTakeIntroPath()) {
                                m_state = STATE.INTRO_SPONSORS_AWARDED;
                            } else {
                                yield return MemCardSystem.Save();
                            }
                        } else {
                            if (career_company.ShouldTakeIntroPath()) {
                                m_state = STATE.EXIT;
                                stop_loading_indicator();
                            }
                            m_race_return = null;
                        }

                        break;

                    case STATE.CHARACTER_CREATOR:
                        // The top bar is hidden and non-career scene objects are turned on for the
                        // creator's background, then turned off again after it closes.
                        BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance.SetMode(ModeTopBar.BarMode.OFF);
                        Common_CharacterCreatorHandler character_creator = new Common_CharacterCreatorHandler(false, false);
                        yield return prepare_background_for_character_creator();
                        yield return MachUIWindowManager.DoScreen(character_creator, null);
                        start_loading_indicator();
                        cleanup_after_character_creator();
                        yield return UICar.GetGarageScriptCoordinator().LeaveMode();
                        // Reloads the garage with the car shown before returning HOME.
                        yield return load_office_garage_view(true);

                        m_state = STATE.HOME;
                        break;

                    case STATE.INTRO_SPONSORS_AWARDED:
                        career_progress = get_career_progress();
                        List<RecentlyEarnedSponsor> recently_earned_sponsors_for_popup = career_progress.GetRecentlyEarnedSponsors();
                        // The popup shows only when sponsors were earned, and its transition is
                        // what drops the loading indicator.
                        if (recently_earned_sponsors_for_popup.Count > 0) {
                            Career_SponsorImpressedHandler si_handler = new Career_SponsorImpressedHandler(recently_earned_sponsors_for_popup, false, HandlerAction.HA_PRESENT);
                            yield return MachUIWindowManager.DoScreen(si_handler, stop_loading_indicator_in_transition());
                        }
                        // Marks the event complete and starts the post-season before the save
                        // below, then leaves career mode.
                        career_progress.NotifyEventComplete();
                        m_race_return = null;
                        get_career_company().StartPostSeason();
                        yield return MemCardSystem.Save(); // save here, because if they kill the app before this at season end, they can get the 'reset' vids played again
                        m_state = STATE.EXIT;
                        break;

                    //Options
                    case STATE.OPTIONS:
                        // Pushes the OPTIONS subheading, which is removed after the options screen
                        // returns so the heading stack stays balanced.
                        BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance.AddNewSubHeading("OPTIONS");
                        BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance.SetMode(ModeTopBar.BarMode.ON_WITH_SCRIM);
                        Options_TabRootHandler options_handler = new Options_TabRootHandler(Screens.Options_AdjustSettings.ScreenSource.CAREER);
                        yield return MachUIWindowManager.DoScreen(options_handler, maybe_stop_loading_in_transition());
                        // The indicator goes back up while HOME refreshes the garage.
                        start_loading_indicator();
                        BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance.SetMode(ModeTopBar.BarMode.ON_WITH_BLUR);
                        m_state = STATE.HOME;
                        BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance.RemoveLatestSubHeading();
                        break;

                    case STATE.PAINT_KIT:
                        start_loading_indicator();
                        BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance.SetMode(ModeTopBar.BarMode.OFF);
                        LeagueId current_league_id = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id;
                        ICareerPlayerState playerProgress = get_career_player_progress();
                        // The paint kit gets its sponsor logo indices from the player's team in
                        // the current league.
                        SponsorDisplay currentSponsor = playerProgress.GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague(current_league_id).sponsor;

                        yield return UICar.GetGarageScriptCoordinator().LeaveMode();
                        IChassisInfo chassis = LeagueManager.GetChassisForLeague(current_league_id);
                        ManufacturerId currentManufacturerId = chassis.GetDefaultManufacturer().id;
                        // Opens the paint kit for the league's chassis with its default
                        // manufacturer; the background routine turns on the non-career scene
                        // objects while the screen opens.
                        Common_PaintKitHandler paint_kit = new Common_PaintKitHandler(chassis.id, currentManufacturerId, 0, currentSponsor.paintKitSponsorLogoIdxs, true, false, false);
                        yield return MachUIWindowManager.DoScreen(paint_kit, prepare_background_for_paint_kit());
                        start_loading_indicator();

                        // The career car appearance is unloaded and set again so paint changes
                        // show on the garage car.
                        CarAppearanceManager.UnloadCarAppearance(CarAppearanceId.CAREER_ID);
                        yield return UICar.SetCarAppearance(CarAppearanceId.CAREER_ID, null);

                        yield return cleanup_after_paint_kit();
                        paint_kit.GetReturnValue();

                        m_state = STATE.HOME;
                        // Leaves the garage mode again and reloads the garage view with the car
                        // before HOME runs.
                        yield return UICar.GetGarageScriptCoordinator().LeaveMode();
                        yield return load_office_garage_view(true);
                        break;
                    case STATE.PAINT_SCHEME_SELECTION:
                        // The scheme preview returns straight to HOME without touching the loading
                        // indicator or top bar.
                        Career_CarPreviewHandler carPreview = new Career_CarPreviewHandler(HandlerAction.HA_PRESENT);
                        yield return MachUIWindowManager.DoScreen(carPreview, null);
                        m_state = STATE.HOME;
                        break;

                }

            }

            // Removes the latest subheading on leaving, then saves with the indicator up.
            BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance.RemoveLatestSubHeading();
            start_loading_indicator();
            yield return MemCardSystem.Save();
        }

        //------------------------------
        private void update_rewards() {
            // Needs a non-null m_race_return; a RecentFinishPlace of 0 also reports the
            // FIRST_CAREER_WIN award.
            GSProxy.UpdateRaceCompleteData(m_race_return);
            GSProxy.ClearCacheWinsAtCurrentTrack();
            AwardManager.CheckForGenericAwards(m_race_return.GetPlayerResult());
            if (m_race_return.GetPlayerResult().RecentFinishPlace == 0) {
                AwardManager.NotifyAwardCompleted(AwardType.FIRST_CAREER_WIN);
            }
        }

        private void create_fake_race_return() {
            // Builds results for the previous event; a negative index is clamped to 0, so with no
            // previous event (-1) the first scheduled event is used. The track record is read for
            // the current league and that track with 0, and the "PreRace_Fade" fader is popped.
            int previous_event_index = SeasonProgressUtil.GetValidPreviousEventIndex();
            IEventInfo event_info = GSProxy.gameState.GetSeasonProgress().GetSeasonSchedule()[previous_event_index < 0 ? 0 : previous_event_index].eventInfo;
            TrackId track_id = event_info.track.id;
            LeagueId league_id = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id;
            TrackRecord track_record = GSProxy.playerState.GetTrackRecord(league_id, track_id, 0);
            m_race_return = new RaceResultsHandler(track_id, event_info.id, track_record);
            BaseMonoSingleton<UI_Attach, UI_Attach>.Instance.GetScreenFaderAttachPoint().GetComponent<ScreenFader>().PopFader("PreRace_Fade");
        }

        /// <summary>
        /// Returning false keeps RACE from simulating unless SIM_RACE was chosen.
        /// </summary>
        private bool should_fake_race() {
            return false;
        }

        /// <summary>
        /// Returning false keeps RACE from taking the season-skip branch.
        /// </summary>
        private bool should_fake_season() {
            return false;
        }

        /// <summary>
        /// Sets the next state before handing the handler to DoScreen, so the state is already
        /// chosen when the returned Coroutine runs.
        /// </summary>
        Coroutine HandleScreen(IScreenHandler handler,
                               STATE nextState) {
            m_state = nextState;
            return DoScreen(handler);
        }

        private ICareerCompany get_career_company() {
            return GSProxy.gameState.GetCareerCompany();
        }

        private ICareerProgress get_career_progress() {
            return GSProxy.gameState.GetCareerProgress();
        }

        private void start_loading_indicator() {
            // Pushes a "CareerSetup" load and records when it went up, for the minimum display
            // time.
            LoadingIndicator.PushLoad("CareerSetup");
            m_loading_screen_is_up = true;
            m_loading_screen_timer = Time.time;
        }

        private void stop_loading_indicator() {
            // Pops every pushed load at once, so several start calls are cleared by one stop.
            LoadingIndicator.PopAllLoad();
            m_loading_screen_is_up = false;
        }


        private IEnumerator stop_loading_indicator_in_transition() {
            // Waits whole frames until the indicator has been up for 0.75 seconds. Example: shown
            // at 10.2 and screen ready at 10.5, it drops at the first frame at or after 10.95.
            while ((Time.time - m_loading_screen_timer) < LOADING_SCREEN_MIN_DURATION) {
                yield return null;
            }
            stop_loading_indicator();
        }

        private IEnumerator maybe_stop_loading_in_transition() {
            // Returns null when no indicator is up, so the screen gets no transition routine.
            return m_loading_screen_is_up ? stop_loading_indicator_in_transition() : null;
        }

        private ICareerPlayerState get_career_player_progress() {
            return get_career_progress().GetCareerPlayerState();
        }

        private IEnumerator show_post_event_videos() {
            ICareerProgress progress = get_career_progress();
            LeagueId league = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id;
            ISeasonProgressPlayerViewModel viewModel = GSProxy.gameState.GetSeasonProgressPlayerViewModel();
            // Only the first matching branch plays; a championship win plays two movies back to
            // back, and the bracket checks go from 12 to 8 to 6.
            if (viewModel.JustWonChampionship(league)) {
                string name = MovieLibrary.GetChampionshipWonName(league);
                yield return BaseSingleton<MoviePlayer>.Instance.PlayFullscreenMovie(name, MoviePlayer.PlaybackFlags.ALLOW_SKIP);
                name = MovieLibrary.GetCareerChampionshipWonName(league);

                yield return BaseSingleton<MoviePlayer>.Instance.PlayFullscreenMovie(name, MoviePlayer.PlaybackFlags.ALLOW_SKIP);
            } else if (viewModel.JustMadeChampionshipRace()) {
                string name = "Season/Season_SizzlerVideo_AdvancedToChampionship";
                yield return BaseSingleton<MoviePlayer>.Instance.PlayFullscreenMovie(name, MoviePlayer.PlaybackFlags.ALLOW_SKIP);
            } else if (progress.JustMadeThePlayoffs()) {
                string name = "Season/Season_SizzlerVideo_MadePlayoffs";
                yield return BaseSingleton<MoviePlayer>.Instance.PlayFullscreenMovie(name, MoviePlayer.PlaybackFlags.ALLOW_SKIP);
            } else if (progress.JustMadeBracketX(12)) {
                yield return BaseSingleton<MoviePlayer>.Instance.PlayFullscreenMovie("Season/Season_SizzlerVideo_AdvancedToRoundOf12", MoviePlayer.PlaybackFlags.ALLOW_SKIP);
            } else if (progress.JustMadeBracketX(8)) {
                yield return BaseSingleton<MoviePlayer>.Instance.PlayFullscreenMovie("Season/Season_SizzlerVideo_AdvancedToRoundOf8", MoviePlayer.PlaybackFlags.ALLOW_SKIP);
            } else if (progress.JustMadeBracketX(6)) {
                yield return BaseSingleton<MoviePlayer>.Instance.PlayFullscreenMovie("Season/Season_SizzlerVideo_AdvancedToRoundOf6", MoviePlayer.PlaybackFlags.ALLOW_SKIP);
            } else if (progress.JustWonShowcase()) {
                yield return BaseSingleton<MoviePlayer>.Instance.PlayFullscreenMovie(MovieLibrary.GetCareerSeriesShowcaseWinName(league), MoviePlayer.PlaybackFlags.ALLOW_SKIP);
            } else if (progress.JustGotFirstWinInSeries(league)) {
                yield return BaseSingleton<MoviePlayer>.Instance.PlayFullscreenMovie(MovieLibrary.GetCareerSeriesFirstWinName(league), MoviePlayer.PlaybackFlags.ALLOW_SKIP);
            }
        }

        private IEnumerator update_paint_job(bool show_real_car, LeagueId league_override) {
            // LeagueId.Invalid means no override, so the current league from the career status
            // packet is used.
            LeagueId league = league_override != LeagueId.Invalid ? league_override : get_career_progress().GetCareerStatusPacket().currentLeague;
            yield return CareerProgressUtil.UpdatePaintJob(league, show_real_car);
        }

        private IEnumerator update_paint_job(bool show_real_car) {
            return update_paint_job(show_real_car, LeagueId.Invalid);
        }

        private IEnumerator load_office_garage_view(bool show_car, LeagueId league_override) {
            // Sets the CHAMPIONSHIP camera mode and hides non-career objects; the car's paint job
            // is updated only when show_car is true.
            yield return UICar.GetGarageScriptCoordinator().SetMode(UICarCameraMode.CHAMPIONSHIP);
            MonoLazySingleton<UISceneWrangler>.Instance.TurnOffNonCareerUIObjects();
            if (show_car) {
                yield return update_paint_job(show_car, league_override);
            }
        }

        private IEnumerator load_office_garage_view(bool show_car) {
            return load_office_garage_view(show_car, LeagueId.Invalid);
        }

        private IEnumerator prepare_background_for_paint_kit() {
            // Turns on the non-career objects that cleanup_after_paint_kit turns off again.
            MonoLazySingleton<UISceneWrangler>.Instance.TurnOnNonCareerUIObjects();
            yield break;
        }

        private IEnumerator cleanup_after_paint_kit() {
            MonoLazySingleton<UISceneWrangler>.Instance.TurnOffNonCareerUIObjects();
            yield break;
        }

        private IEnumerator prepare_background_for_character_creator() {
            // Pairs with cleanup_after_character_creator, which turns the same objects off.
            MonoLazySingleton<UISceneWrangler>.Instance.TurnOnNonCareerUIObjects();
            yield break;
        }

        private void cleanup_after_character_creator() {
            MonoLazySingleton<UISceneWrangler>.Instance.TurnOffNonCareerUIObjects();
        }

        private IEnumerator maybe_do_series_intros() {
            ICareerProgress career_progress = get_career_progress();
            List<LeagueId> leagues = LeagueManager.GetOrderedLeagues();
            // Walks the ordered leagues from last to first; with 3 leagues it checks indices 2, 1,
            // then 0, playing each intro that ShouldStartSeriesIntro allows.
            for (int i = 0; i < leagues.Count; i++) {
                LeagueId league = leagues[leagues.Count - 1 - i];
                if (career_progress.ShouldStartSeriesIntro(league)) {
                    yield return do_series_intro(league, career_progress);
                }
            }
        }

        private IEnumerator do_headlines_intro(LeagueId league, ICareerProgress career_progress) {
            // Headlines are built for today's event; backing out sets EXIT, and any other exit
            // marks the league's series intro as started.
            EventId pre_event = career_progress.GetCurrentEventDay().todaysEvent.id;

            Career_NewsHeadlinesHandler news_headlines = new Career_NewsHeadlinesHandler(league, pre_event);
            yield return MachUIWindowManager.DoScreen(news_headlines, maybe_stop_loading_in_transition());
            if (news_headlines.GetReturnValue().actionToExit == HandlerAction.HA_BACK) {
                m_state = STATE.EXIT;
            } else {
                career_progress.NotifySeriesIntroStarted(league);
            }
        }

        private IEnumerator do_series_intro(LeagueId league, ICareerProgress career_progress) {
            // Paints the car for that league without the real car, drops the indicator, plays the
            // intro movie, then marks the intro started.
            yield return update_paint_job(false, league);

            stop_loading_indicator();
            yield return BaseSingleton<MoviePlayer>.Instance.PlayFullscreenMovie(MovieLibrary.GetCareerSeriesIntroName(league), MoviePlayer.PlaybackFlags.ALLOW_SKIP);
            career_progress.NotifySeriesIntroStarted(league);
        }
        /// <summary>
        /// Time the indicator was last shown, used by stop_loading_indicator_in_transition.
        /// </summary>
        private float m_loading_screen_timer;
        /// <summary>
        /// Whether start_loading_indicator has run since the last stop; decides whether screens get
        /// the delayed-stop transition.
        /// </summary>
        private bool m_loading_screen_is_up;
        private const float LOADING_SCREEN_MIN_DURATION = 0.75f; // make sure we show the loading indicator for a bit

        private bool video_is_skippable = !Policy.IsReleaseBuild();
    }
    //-----------------------------------------------------------------------------
}
