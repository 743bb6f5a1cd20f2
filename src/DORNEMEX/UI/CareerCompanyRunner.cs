/*
 * Drives the career-company mode as a coroutine state machine. Run records the game mode, car
 * appearance and league that were current on entry, switches to career mode, then loops over STATE
 * values until EXIT. Each case shows a screen through MachUIWindowManager.DoScreen and picks the
 * next state from that screen's return value. A first-run path (intro movie, character creator,
 * logo, first series) or a load path leads to the home tab screen, where the player can race a
 * series through a nested CareerRunner, change options or branding, or start the post-season.
 * Post-season screens are chained by determine_post_season_state, and a shared loading indicator
 * is pushed before slow work and popped by screen transitions after a minimum display time.
 */
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Career_CarPreview;
using DORNEMEX.UI.Screens.Career_LogoSelection;
using DORNEMEX.UI.Screens.Career_PostSeasonConfirm;
using DORNEMEX.UI.Screens.Career_PostSeasonSplash;
using DORNEMEX.UI.Screens.Career_SeriesInvolvementSelection;
using DORNEMEX.UI.Screens.Career_SponsorSelection;
using DORNEMEX.UI.Screens.Career_TabRoot;
using DORNEMEX.UI.Screens.CareerCompany_EditActiveLeague;
using DORNEMEX.UI.Screens.CareerCompany_LeagueCareerSelection;
using DORNEMEX.UI.Screens.CareerCompany_ManagerAssignment;
using DORNEMEX.UI.Screens.Championship_TypePopup;
using DORNEMEX.UI.Screens.Common_CharacterCreator;
using DORNEMEX.UI.Screens.Common_PaintKit;
using DORNEMEX.UI.Screens.Options_AdjustSettings;
using DORNEMEX.UI.Screens.Options_TabRoot;
using DORNEMEX.Utility;
using DORNEMEX.Utility.MemCard;
using PaintKitBuilder = DORNEMEX.UI.TextureBuilder.TextureBuilder;

namespace DORNEMEX.UI
{
    /// <summary>
    /// Runs one visit to career-company mode. Run must be driven to completion as a coroutine,
    /// because the teardown that saves, deactivates the company and restores the previous mode,
    /// league and car appearance comes after the state loop.
    /// </summary>
    public class CareerCompanyRunner : AModeRunner
    {
        /// <summary>
        /// Minimum seconds the loading indicator stays visible after its most recent push. For
        /// example, with a push at time 10.0 and a transition starting at 10.3,
        /// stop_loading_indicator_in_transition waits until 10.75 before popping.
        /// </summary>
        private const float LOADING_SCREEN_MIN_DURATION = 0.75f;

        /// <summary>
        /// Captured at the start of Run and restored at its end, so leaving career mode returns to
        /// whatever was active before.
        /// </summary>
        private GSProxy.GameMode m_previous_game_mode;
        private CarAppearanceId m_previous_car_appearance;
        /// <summary>
        /// Set by start_loading_indicator and cleared by stop_loading_indicator;
        /// maybe_stop_loading_in_transition pops the indicator only while this is true.
        /// </summary>
        private bool m_loading_screen_is_up;
        /// <summary>
        /// Reset on every push, so a later push restarts the minimum display window measured
        /// against LOADING_SCREEN_MIN_DURATION.
        /// </summary>
        private float m_loading_screen_timer;
        /// <summary>
        /// Current outer-loop state; besides Run, set_postseason_header reads it to pick the top
        /// bar mode.
        /// </summary>
        private STATE m_state = STATE.START;
        /// <summary>
        /// The intro movie gets the skip flag only outside release builds.
        /// </summary>
        private bool video_is_skippable = !Policy.IsReleaseBuild();

        /// <summary>
        /// Shared top bar; the states push, replace and pop its heading and sub-headings as the
        /// player moves between screens.
        /// </summary>
        private static ModeTopBar top_bar
        {
            get { return BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance; }
        }

        public override IEnumerator Run()
        {
            // Taken before the mode is switched to CAREER, so the teardown can put back the exact
            // previous mode.
            m_previous_game_mode = GSProxy.GetCurrentGameMode();
            m_previous_car_appearance = BaseMonoSingleton<UICar, UICar>.Instance.GetDesiredCarAppearance();
            // When the UI car has no desired appearance, the first selected driver's appearance is
            // stored instead, so the teardown always has an appearance to restore.
            if (m_previous_car_appearance == null)
            {
                m_previous_car_appearance = GSProxy.gameState.GetSelectedDrivers()[0].appearance_id;
            }
            GSProxy.SetCurrentGameMode(GSProxy.GameMode.CAREER);
            BaseMonoSingleton<UICar, UICar>.Instance.SetCustomDriverNamesEnabled(true);
            m_state = STATE.START;

            // The league current on entry; states below change the current league freely, and the
            // teardown sets this one back.
            LeagueId old_league = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id;
            // The hireable manager seen at the last snapshot. HOME compares the current hireable
            // manager against it to flag a new one; the snapshot is refreshed after start-up,
            // after a series run and when the post-season starts.
            ICompanyManager previous_hireable = null;
            ICareerCompany career_company = null;

            while (m_state != STATE.EXIT)
            {
                switch (m_state)
                {
                    case STATE.START:
                    {
                        career_company = get_career_company();
                        // Read before the company is activated; true skips the intro screens and
                        // goes straight to clean-up.
                        bool has_a_career = career_company.IsCareerInProgress();
                        bool exit_start_loop = false;
                        START_STATE start_state = START_STATE.LOAD_CAREER;
                        // Inner loop over start sub-states. It ends only through
                        // CLEAN_UP_AND_PROCEED, which leads to HOME or the post-season, or
                        // BACK_OUT, which leads to EXIT.
                        while (!exit_start_loop)
                        {
                            switch (start_state)
                            {
                                case START_STATE.LOAD_CAREER:
                                    start_loading_indicator();
                                    // The next sub-state is chosen before the yields below, and
                                    // the company is activated on both paths before any company
                                    // screen runs.
                                    start_state = has_a_career ? START_STATE.CLEAN_UP_AND_PROCEED : START_STATE.CHARACTER_CREATOR;
                                    prepare_career_cars();
                                    yield return prepare_for_career_company();
                                    break;
                                case START_STATE.CHARACTER_CREATOR:
                                {
                                    yield return BaseSingleton<MoviePlayer>.Instance.PlayFullscreenMovie("Career/CareerMode_Intro",
                                        video_is_skippable ? MoviePlayer.PlaybackFlags.ALLOW_SKIP : default(MoviePlayer.PlaybackFlags));
                                    // Built with both flags true here, whereas the
                                    // CHARACTER_CREATOR state builds it with both flags false.
                                    Common_CharacterCreatorHandler intro_creator_handler = new Common_CharacterCreatorHandler(true, true);
                                    yield return MachUIWindowManager.DoScreen(intro_creator_handler, null);
                                    start_state = START_STATE.LOGO_SELECTION;
                                    break;
                                }
                                case START_STATE.LOGO_SELECTION:
                                {
                                    Career_LogoSelectionHandler intro_logo_handler = new Career_LogoSelectionHandler();
                                    yield return MachUIWindowManager.DoScreen(intro_logo_handler, null);
                                    Career_LogoSelectionReturn intro_logo_return = intro_logo_handler.GetReturnValue();
                                    // Declining keeps the existing brand; the intro moves on to
                                    // series selection either way.
                                    if (intro_logo_return.accept)
                                    {
                                        get_career_company().SetCompanyBrand(intro_logo_return.teamName, intro_logo_return.selectedLogo);
                                    }
                                    start_state = START_STATE.INTRO_SERIES_SELECTION;
                                    break;
                                }
                                case START_STATE.INTRO_SERIES_SELECTION:
                                {
                                    CareerCompany_EditActiveLeagueHandler edit_league_handler = new CareerCompany_EditActiveLeagueHandler();
                                    yield return MachUIWindowManager.DoScreen(edit_league_handler, null);
                                    CareerCompany_LeagueCareerSelectionReturn ls_return = edit_league_handler.GetReturnValue();
                                    // Any selection other than SEASON_SELECTED backs out of the
                                    // mode without creating the career.
                                    if (ls_return.selection == CareerCompany_LeagueCareerSelectionReturn.ReturnValue.SEASON_SELECTED)
                                    {
                                        // Order matters here: the intro league is set, all career
                                        // progresses are initialized, the progress for the chosen
                                        // league is started, and only then is the new career
                                        // saved.
                                        start_loading_indicator();
                                        career_company.SetIntroLeague(ls_return.league_selection);
                                        yield return career_company.InitializeCareerProgresses();
                                        career_company.MaybeStartCareerProgress(ls_return.league_selection);
                                        yield return MemCardSystem.Save();
                                        start_state = START_STATE.CLEAN_UP_AND_PROCEED;
                                    }
                                    else
                                    {
                                        start_state = START_STATE.BACK_OUT;
                                    }
                                    break;
                                }
                                case START_STATE.CLEAN_UP_AND_PROCEED:
                                {
                                    // Set to HOME first; it is replaced below when the loaded
                                    // career is in its post-season.
                                    m_state = STATE.HOME;
                                    top_bar.StartHeading(career_company.GetCompanyName());
                                    // During the post-season no car is shown. Otherwise the league
                                    // of the highest joined team becomes current (only when it
                                    // differs) and its career car is prepared.
                                    bool show_car = !is_in_post_season();
                                    if (show_car)
                                    {
                                        LeagueId highest_league = career_company.GetLeagueIdForHighestJoinedTeam();
                                        if (!InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.CurrentLeagueMatches(highest_league))
                                        {
                                            InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.SetCurrentLeague(highest_league);
                                        }
                                        yield return prepare_career_car(highest_league);
                                    }
                                    yield return load_office_garage_view(show_car);
                                    // A career resumed in its post-season goes straight into the
                                    // post-season flow; from START, determine_post_season_state
                                    // always returns PS_SERIES_INVOLVEMENT.
                                    if (is_in_post_season())
                                    {
                                        m_state = determine_post_season_state(STATE.START, true, null);
                                    }
                                    // Snapshot taken so that the first HOME visit does not flag a
                                    // manager who was already hireable when the career loaded.
                                    previous_hireable = career_company.GetCompanyManagerLead().GetHireableCompanyManager();
                                    exit_start_loop = true;
                                    break;
                                }
                                case START_STATE.BACK_OUT:
                                    // Backing out of the intro skips HOME and runs the teardown
                                    // below the loop.
                                    m_state = STATE.EXIT;
                                    exit_start_loop = true;
                                    break;
                            }
                        }
                        break;
                    }
                    case STATE.HOME:
                    {
                        top_bar.SetMode(ModeTopBar.BarMode.ON_WITH_BLUR);
                        ICompanyManager hireable = career_company.GetCompanyManagerLead().GetHireableCompanyManager();
                        // True only when a hireable manager exists and differs from the snapshot.
                        // Because HOME does not refresh the snapshot, the flag stays true on every
                        // HOME visit until a series run or the post-season start refreshes it.
                        bool new_hireable = hireable != null && previous_hireable != hireable;
                        // The transition enumerator is created here but runs lazily, so
                        // m_loading_screen_is_up is read when DoScreen advances it, not at this
                        // line.
                        CareerCompany_TabRootHandler tab_root_handler = new CareerCompany_TabRootHandler(CareerTabStartScreen.DEFAULT, maybe_stop_loading_in_transition(), new_hireable);
                        yield return MachUIWindowManager.DoScreen(tab_root_handler, null);
                        switch (tab_root_handler.GetReturnValue().selection)
                        {
                            // NONE leaves m_state at HOME, so the loop shows the home screen
                            // again.
                            case CareerCompany_TabRootReturn.ReturnValue.NONE:
                                break;
                            case CareerCompany_TabRootReturn.ReturnValue.EXIT:
                                m_state = STATE.EXIT;
                                break;
                            case CareerCompany_TabRootReturn.ReturnValue.LEAGUE_CAREER:
                            {
                                ICareerCompany selected_company = get_career_company();
                                LeagueId selected_league = tab_root_handler.GetReturnValue().selected_league;
                                CareerProgressSummary series_summary = selected_company.GetCareerProgressSummary(selected_league);
                                // The series short name is pushed as a sub-heading before the
                                // series run.
                                top_bar.AddNewSubHeading(InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(selected_league).shortName);
                                // A loading indicator is pushed, the chosen league becomes current
                                // and its progress is started if needed, then the next pass runs
                                // the series.
                                m_state = STATE.RUN_SERIES_INSTANCE;
                                start_loading_indicator();
                                prepare_for_career(series_summary);
                                // The driver name is refreshed only when the name builder already
                                // exists.
                                if (BaseMonoSingleton<CustomDriverNameBuilder, CustomDriverNameBuilder>.isInstantiated)
                                {
                                    yield return BaseMonoSingleton<CustomDriverNameBuilder, CustomDriverNameBuilder>.Instance.MaybeUpdateDriverName();
                                }
                                break;
                            }
                            case CareerCompany_TabRootReturn.ReturnValue.OPTIONS:
                                // The indicator pushed here is popped by the options screen's
                                // transition.
                                start_loading_indicator();
                                m_state = STATE.OPTIONS;
                                break;
                            case CareerCompany_TabRootReturn.ReturnValue.START_POST_SEASON:
                                // Starts the post-season unless it is already running, always
                                // continues at series involvement, refreshes the hireable
                                // snapshot, then saves.
                                m_state = determine_postseason_start();
                                previous_hireable = career_company.GetCompanyManagerLead().GetHireableCompanyManager();
                                yield return MemCardSystem.Save();
                                break;
                            case CareerCompany_TabRootReturn.ReturnValue.CHANGE_TEAM_NAME:
                                m_state = STATE.LOGO_SELECTION;
                                break;
                        }
                        break;
                    }
                    case STATE.RUN_SERIES_INSTANCE:
                    {
                        CareerRunner career_runner = new CareerRunner();
                        // The nested runner owns the whole series visit; control comes back here
                        // only when it finishes.
                        yield return DoRunner(career_runner);
                        m_state = STATE.HOME;
                        previous_hireable = career_company.GetCompanyManagerLead().GetHireableCompanyManager();
                        // On the intro path, a series that ends in the post-season goes straight
                        // into the post-season flow instead of back to the home screen.
                        if (career_company.ShouldTakeIntroPath() && career_company.IsInPostseason())
                        {
                            m_state = determine_postseason_start();
                        }
                        break;
                    }
                    case STATE.CHARACTER_CREATOR:
                    {
                        // The character creator runs with the top bar off and non-career scene
                        // objects on. Afterwards those objects are turned off again, garage mode
                        // is left, and the office view is reloaded without a car before returning
                        // HOME.
                        top_bar.SetMode(ModeTopBar.BarMode.OFF);
                        Common_CharacterCreatorHandler character_creator_handler = new Common_CharacterCreatorHandler(false, false);
                        yield return prepare_background_for_character_creator();
                        yield return MachUIWindowManager.DoScreen(character_creator_handler, null);
                        start_loading_indicator();
                        cleanup_after_character_creator();
                        yield return UICar.GetGarageScriptCoordinator().LeaveMode();
                        yield return load_office_garage_view(false);
                        m_state = STATE.HOME;
                        break;
                    }
                    case STATE.LOGO_SELECTION:
                    {
                        // Headings are cleared for the logo screen and rebuilt afterwards from the
                        // company name, which may have just changed.
                        top_bar.RemoveAllHeadings();
                        Career_LogoSelectionHandler logo_handler = new Career_LogoSelectionHandler();
                        yield return MachUIWindowManager.DoScreen(logo_handler, null);
                        Career_LogoSelectionReturn logo_return = logo_handler.GetReturnValue();
                        start_loading_indicator();
                        // Only an accepted brand change is applied and saved. Either way the
                        // indicator is up when HOME is shown, and HOME's transition pops it.
                        if (logo_return.accept)
                        {
                            get_career_company().SetCompanyBrand(logo_return.teamName, logo_return.selectedLogo);
                            yield return MemCardSystem.Save();
                        }
                        top_bar.StartHeading(career_company.GetCompanyName());
                        m_state = STATE.HOME;
                        break;
                    }
                    case STATE.OPTIONS:
                    {
                        // The OPTIONS sub-heading lives only for this screen and is removed after
                        // the options screen.
                        top_bar.AddNewSubHeading("OPTIONS");
                        top_bar.SetMode(ModeTopBar.BarMode.ON_WITH_SCRIM);
                        Options_TabRootHandler options_handler = new Options_TabRootHandler(ScreenSource.CAREER);
                        yield return MachUIWindowManager.DoScreen(options_handler, maybe_stop_loading_in_transition());
                        m_state = STATE.HOME;
                        // Pushed so that the indicator covers the return to the home screen, whose
                        // transition pops it.
                        start_loading_indicator();
                        top_bar.RemoveLatestSubHeading();
                        break;
                    }
                    case STATE.PS_SPLASH:
                    {
                        ILeagueInfo splash_league_info = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo();
                        // Forced update, because each planned series in turn has its own splash
                        // and the series sub-heading must change to it.
                        set_postseason_header(splash_league_info, true);
                        yield return update_paint_job(false);
                        Career_PostSeasonSplashHandler ps_splash = new Career_PostSeasonSplashHandler(null);
                        List<IEnumerator> splash_transitions = new List<IEnumerator>();
                        splash_transitions.Add(maybe_stop_loading_in_transition());
                        // The transitions run together through ParallelCoroutine; only the
                        // indicator pop is in the list here.
                        yield return MachUIWindowManager.DoScreen(ps_splash, ParallelCoroutine.StartCoroutine(splash_transitions));
                        // Only an exit action of HA_ACCEPT_NO_ANIM moves on to season selection;
                        // any other exit leaves the mode.
                        m_state = determine_post_season_state(m_state, ps_splash.GetReturnValue().actionToExit == HandlerAction.HA_ACCEPT_NO_ANIM, null);
                        break;
                    }
                    case STATE.PS_CAR_PREVIEW:
                    {
                        ILeagueInfo preview_league_info = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo();
                        LeagueId preview_league = preview_league_info.id;
                        set_postseason_header(preview_league_info, false);
                        start_loading_indicator();
                        // Makes the planned series' league current before its car is prepared and
                        // shown.
                        test_proper_post_season_league(get_post_season_planned_status());
                        yield return prepare_career_car(preview_league);
                        yield return update_career_car(preview_league);
                        CarAppearanceId player_appearance = get_career_progress().GetPlayerCarAppearance(preview_league);
                        Career_CarPreviewReturn car_preview_return = new Career_CarPreviewReturn(HandlerAction.HA_ACCEPT);
                        // The preview screen is shown only for the career car or an appearance
                        // with several paint jobs; any other car is auto-advanced as FORWARD.
                        if (player_appearance == CarAppearanceId.CAREER_ID || CareerProgressUtil.CarAppearanceHasMultiplePaintJobs(player_appearance))
                        {
                            UIGarageScene garage_scene = UIGarage.GetGarageUIScript();
                            // Paint-kit lighting is switched on only while the snapshot is
                            // generated, then the championship animation is restored.
                            garage_scene.SwitchToPaintKitLightingAndEffects();
                            yield return SnapshotHelper.GenerateSnapshot(preview_league);
                            garage_scene.SwitchToChampionshipAnim();
                            List<IEnumerator> preview_transitions = new List<IEnumerator>();
                            preview_transitions.Add(maybe_stop_loading_in_transition());
                            Career_CarPreviewHandler car_preview = new Career_CarPreviewHandler(HandlerAction.HA_ACCEPT);
                            yield return MachUIWindowManager.DoScreen(car_preview, ParallelCoroutine.StartCoroutine(preview_transitions));
                            car_preview_return = car_preview.GetReturnValue();
                        }
                        else
                        {
                            car_preview_return.returnValue = Career_CarPreviewReturn.ReturnValue.FORWARD;
                        }
                        // Any return value other than the enum's zero value counts as moving
                        // forward; the zero value leads to EXIT.
                        bool preview_move_forward = car_preview_return.returnValue != default(Career_CarPreviewReturn.ReturnValue);
                        // The player's car number is updated whether or not the player moves
                        // forward.
                        yield return get_career_company().UpdatePlayerCarNumForSeries();
                        // EDIT leads to PAINT_KIT. Any other forward result accepts the paint job
                        // for the current league and leads to PS_AWARD_STAR, and a non-forward
                        // result leads to EXIT.
                        m_state = determine_post_season_state(m_state, preview_move_forward, car_preview_return);
                        if (car_preview_return.returnValue == Career_CarPreviewReturn.ReturnValue.EDIT)
                        {
                            // The office view is reloaded with the car before the paint kit state
                            // runs.
                            yield return load_office_garage_view(true);
                        }
                        break;
                    }
                    case STATE.PAINT_KIT:
                    {
                        start_loading_indicator();
                        top_bar.SetMode(ModeTopBar.BarMode.OFF);
                        LeagueId paint_league = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id;
                        ICareerPlayerState player_state = get_career_player_progress();
                        // The sponsor's paint-kit logo indexes of the player's team are passed to
                        // the paint kit.
                        SponsorDisplay sponsor_display = player_state.GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague(paint_league).sponsor;
                        yield return UICar.GetGarageScriptCoordinator().LeaveMode();
                        IChassisInfo chassis = LeagueManager.GetChassisForLeague(paint_league);
                        ManufacturerId manufacturer = chassis.GetDefaultManufacturer().id;
                        // The paint kit opens on the league's chassis with that chassis' default
                        // manufacturer.
                        Common_PaintKitHandler paint_kit_handler = new Common_PaintKitHandler(chassis.id, manufacturer, 0, sponsor_display.paintKitSponsorLogoIdxs, true, false, true);
                        yield return MachUIWindowManager.DoScreen(paint_kit_handler, prepare_background_for_paint_kit());
                        start_loading_indicator();
                        // The career appearance is unloaded and set again, so any paint kit edits
                        // show on the car.
                        CarAppearanceManager.UnloadCarAppearance(CarAppearanceId.CAREER_ID);
                        yield return UICar.SetCarAppearance(CarAppearanceId.CAREER_ID, null);
                        yield return cleanup_after_paint_kit();
                        // An EXIT selection means the player left the paint kit without accepting.
                        bool paint_kit_exited = paint_kit_handler.GetReturnValue().selection == Common_PaintKitReturn.ReturnValue.EXIT;
                        m_state = STATE.HOME;
                        yield return UICar.GetGarageScriptCoordinator().LeaveMode();
                        yield return load_office_garage_view(true);
                        // Outside the post-season the flow simply returns HOME. Inside it, an
                        // accepted edit commits the paint job and car number and leads to
                        // PS_AWARD_STAR, while an exit returns to PS_CAR_PREVIEW.
                        if (is_in_post_season())
                        {
                            if (!paint_kit_exited)
                            {
                                get_career_company().AcceptPaintJob(InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id);
                                yield return get_career_company().UpdatePlayerCarNumForSeries();
                            }
                            m_state = determine_post_season_state(STATE.PAINT_KIT, !paint_kit_exited, null);
                        }
                        break;
                    }
                    case STATE.PS_SERIES_INVOLVEMENT:
                    {
                        ICareerCompany involvement_company = get_career_company();
                        // Passing null removes the series sub-heading, since involvement covers
                        // all series.
                        set_postseason_header(null, false);
                        // The post-season statuses are initialized when none exist yet or none of
                        // them is planned.
                        if (needs_post_season_plan())
                        {
                            involvement_company.InitPostSeasonStatus();
                        }
                        int possible_series_participation_count = 0;
                        LeagueBundle<bool> possible_plan = new LeagueBundle<bool>();
                        LeagueBundle<PostSeasonStatus> full_plan = involvement_company.GetAllPostSeasonStatus();
                        // Each unlocked league whose post-season state is not complete is counted
                        // and marked true in the plan. For example, three unlocked leagues with
                        // one complete give a count of 2, so the selection screen is shown.
                        LeagueManager.ForAllValidLeagues(series =>
                        {
                            if (InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.LeagueIsUnlocked(series))
                            {
                                bool can_participate = full_plan.GetByLeague(series).state != PostSeasonState.PSS_COMPLETE;
                                if (can_participate)
                                {
                                    possible_series_participation_count++;
                                }
                                possible_plan.SetByLeague(series, can_participate);
                            }
                        });
                        // With zero or one possible series there is no choice to make: the plan is
                        // stored directly and the flow moves forward.
                        if (possible_series_participation_count > 1)
                        {
                            List<IEnumerator> involvement_transitions = new List<IEnumerator>();
                            involvement_transitions.Add(maybe_stop_loading_in_transition());
                            Career_SeriesInvolvementSelectionHandler series_involvement = new Career_SeriesInvolvementSelectionHandler();
                            yield return MachUIWindowManager.DoScreen(series_involvement, ParallelCoroutine.StartCoroutine(involvement_transitions));
                            m_state = determine_post_season_state(m_state, series_involvement.GetReturnValue().accept, null);
                            // The splash screen's transition pops the indicator, so it is pushed
                            // here before the splash is shown.
                            if (m_state == STATE.PS_SPLASH)
                            {
                                start_loading_indicator();
                            }
                        }
                        else
                        {
                            involvement_company.SetPostSeasonStatusPlan(possible_plan);
                            m_state = determine_post_season_state(m_state, true, null);
                        }
                        involvement_company.GetCurrentPostSeasonPlannedStatus();
                        break;
                    }
                    case STATE.PS_SEASON_SELECTION:
                    {
                        LeagueId season_league = LeagueManager.GetCurrentLeagueId();
                        ISeasonList season_list = GSProxy.gameState.GetGameDataProvider().careerSeasonDefinition.GetByLeague(season_league);
                        // The popup starts on the first season of the league's career season list.
                        Championship_TypePopupHandler season_type_handler = new Championship_TypePopupHandler(season_league, ((IDataList<ISeasonInfo, SeasonId>)season_list)[0].id, season_list, false);
                        yield return MachUIWindowManager.DoScreen(season_type_handler, null);
                        bool season_selected = season_type_handler.GetReturnValue().selection == Championship_TypePopupReturn.ReturnValue.SEASON_SELECTED;
                        SeasonId selected_season = season_selected ? season_type_handler.GetReturnValue().season_selection : null;
                        if (season_selected)
                        {
                            career_company.AcceptSeason(season_league, selected_season);
                        }
                        // A declined popup goes back to the splash for the same series.
                        m_state = determine_post_season_state(m_state, season_selected, null);
                        break;
                    }
                    case STATE.SPONSOR_SELECTION:
                    {
                        ILeagueInfo sponsor_league_info = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo();
                        set_postseason_header(sponsor_league_info, false);
                        Career_SponsorSelectionHandler sponsor_handler = new Career_SponsorSelectionHandler();
                        yield return MachUIWindowManager.DoScreen(sponsor_handler, null);
                        Career_SponsorSelectionReturn sponsor_return = sponsor_handler.GetReturnValue();
                        if (sponsor_return.accept)
                        {
                            SponsorId selected_sponsor = sponsor_return.selectedSponsor;
                            ICareerCompany owner_company = get_career_company();
                            LeagueId current_league = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id;
                            // A team the player already owns in this league continues with the
                            // chosen sponsor; otherwise a new team is started under the company's
                            // name and logo.
                            if (get_career_progress().HasPlayerOwnedTeamInLeague(current_league))
                            {
                                owner_company.ContinuePlayerOwnedTeam(current_league, selected_sponsor);
                            }
                            else
                            {
                                owner_company.StartPlayerOwnedTeam(owner_company.GetCompanyName(), owner_company.GetCompanyLogo(), current_league, selected_sponsor);
                            }
                        }
                        // A declined sponsor screen goes back to season selection.
                        m_state = determine_post_season_state(m_state, sponsor_return.accept, null);
                        break;
                    }
                    case STATE.PS_MGR_ASSIGNMENT:
                    {
                        // Starts as an accepted, non-cancelled return, so the flow moves forward
                        // when no manager type has unassigned managers.
                        CareerCompany_ManagerAssignmentReturn assignment_return = new CareerCompany_ManagerAssignmentReturn(HandlerAction.HA_ACCEPT, true);
                        // Walks every manager type from BUSINESS to TECHNICAL inclusive, relying
                        // on their enum order.
                        for (CompanyManagerType manager_type = CompanyManagerType.BUSINESS; manager_type <= CompanyManagerType.TECHNICAL; manager_type++)
                        {
                            if (CareerProgressUtil.GetUnassignedPostseasonManagers(manager_type).Count > 0)
                            {
                                CareerCompany_ManagerAssignmentHandler mgr_assignment_handler = new CareerCompany_ManagerAssignmentHandler(manager_type);
                                yield return MachUIWindowManager.DoScreen(mgr_assignment_handler, null);
                                // A later screen's result replaces an earlier one; a type with no
                                // unassigned managers keeps the previous result.
                                assignment_return = mgr_assignment_handler.GetReturnValue();
                            }
                            if (assignment_return.Canceled())
                            {
                                // This break leaves only the for loop. A cancelled result is then
                                // judged by determine_post_season_state, which goes back to
                                // SPONSOR_SELECTION when it is not accepted.
                                break;
                            }
                        }
                        m_state = determine_post_season_state(m_state, assignment_return.Accepted(), null);
                        break;
                    }
                    case STATE.PS_AWARD_STAR:
                        // The indicator is popped before the star-awarding coroutine runs.
                        stop_loading_indicator();
                        yield return CareerProgressUtil.CheckForStarAwarding();
                        // After star awarding, the flow moves to the next planned series' splash
                        // or, when none are left, to the confirm screen.
                        m_state = determine_post_season_state(m_state, true, null);
                        break;
                    case STATE.POST_SEASON_CONFIRM:
                    {
                        set_postseason_header(null, false);
                        ICareerCompany confirm_company = get_career_company();
                        Career_PostSeasonConfirmHandler post_season_confirm_handler;
                        // When series are available to race, or in a demo build, confirming starts
                        // the new season and anything else leaves the mode.
                        if (confirm_company.AreSeriesAvailableToRace() || Policy.IsDemoBuild())
                        {
                            post_season_confirm_handler = new Career_PostSeasonConfirmHandler(HandlerAction.HA_PRESENT, false);
                            yield return MachUIWindowManager.DoScreen(post_season_confirm_handler, null);
                            if (post_season_confirm_handler.GetReturnValue().returnValue == Career_PostSeasonConfirmReturn.ReturnValue.CONFIRM)
                            {
                                yield return start_new_season();
                                top_bar.RemoveLatestSubHeading();
                                m_state = STATE.HOME;
                            }
                            else
                            {
                                m_state = STATE.EXIT;
                            }
                        }
                        else
                        {
                            // Adding a series is offered when any league that is not complete
                            // either already has a player-owned team or has a new-team cost no
                            // greater than the company's money. For example, a cost of 500 with
                            // 400 money and no owned team does not count.
                            bool possible_to_add_series = false;
                            confirm_company.GetAllPostSeasonStatus().DoForAllLeagues(pss =>
                            {
                                if (pss.state != PostSeasonState.PSS_COMPLETE)
                                {
                                    LeagueId pss_league = pss.league;
                                    possible_to_add_series = possible_to_add_series
                                        || confirm_company.GetCareerProgressByLeague(pss_league).HasPlayerOwnedTeamInLeague(pss_league)
                                        || !(CareerProgressUtil.CalculateNewTeamCost(pss_league) > confirm_company.GetMoney());
                                }
                            });
                            post_season_confirm_handler = new Career_PostSeasonConfirmHandler(HandlerAction.HA_PRESENT, possible_to_add_series);
                            yield return MachUIWindowManager.DoScreen(post_season_confirm_handler, null);
                            if (post_season_confirm_handler.GetReturnValue().returnValue == Career_PostSeasonConfirmReturn.ReturnValue.CONFIRM)
                            {
                                yield return start_new_season();
                                top_bar.RemoveLatestSubHeading();
                                m_state = STATE.HOME;
                            }
                            else if (post_season_confirm_handler.GetReturnValue().returnValue == Career_PostSeasonConfirmReturn.ReturnValue.ADD_SERIES)
                            {
                                // Choosing to add a series refreshes the paint job with the real
                                // car shown and goes back to series involvement.
                                yield return update_paint_job(true);
                                m_state = STATE.PS_SERIES_INVOLVEMENT;
                            }
                            else
                            {
                                m_state = STATE.EXIT;
                            }
                        }
                        break;
                    }
                }
            }

            top_bar.RemoveAllHeadings();
            start_loading_indicator();
            // The company is fetched again for the teardown, which runs whichever state ended the
            // loop.
            career_company = get_career_company();
            // Saves on exit only when the app is not returning to a screen, the company is active
            // and the career is not in its post-season.
            if (!ApplicationState.ShouldReturnToScreen() && career_company.IsActivated() && !career_company.IsInPostseason())
            {
                yield return MemCardSystem.Save();
            }
            if (career_company.IsActivated())
            {
                career_company.Deactivate();
            }
            // Teardown order: leave garage mode, restore non-career scene objects, turn off career
            // paint kits, unload unused assets, and only then restore the league, game mode,
            // driver names and car appearance.
            yield return UICar.GetGarageScriptCoordinator().LeaveMode();
            MonoLazySingleton<UISceneWrangler>.Instance.TurnOnNonCareerUIObjects();
            BaseMonoSingleton<PaintKitBuilder, PaintKitBuilder>.Instance.SwitchToCareerMode(false);
            yield return UnityEngine.Resources.UnloadUnusedAssets();
            InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.SetCurrentLeague(old_league);
            GSProxy.SetCurrentGameMode(m_previous_game_mode);
            BaseMonoSingleton<UICar, UICar>.Instance.SetCustomDriverNamesEnabled(false);
            if (BaseMonoSingleton<CustomDriverNameBuilder, CustomDriverNameBuilder>.isInstantiated)
            {
                yield return BaseMonoSingleton<CustomDriverNameBuilder, CustomDriverNameBuilder>.Instance.MaybeUpdateDriverName();
            }
            yield return UICar.SetCarAppearance(m_previous_car_appearance, null);
        }

        /// <summary>
        /// Pushes the indicator, starts the new season and saves, then pushes again so the
        /// indicator is still up when HOME's transition pops all loads.
        /// </summary>
        private IEnumerator start_new_season()
        {
            start_loading_indicator();
            yield return get_career_company().StartNewSeason();
            yield return MemCardSystem.Save();
            start_loading_indicator();
        }

        /// <summary>
        /// Fades the career car camera with true, sets the car appearance, then fades with false.
        /// </summary>
        private static IEnumerator update_career_car(LeagueId league)
        {
            yield return UICar.GetGarageScriptCoordinator().FadeCareerCarCamera(true);
            // An invalid league, or a league without a player appearance, falls back to the career
            // appearance id.
            CarAppearanceId appearance = league == LeagueId.Invalid ? CarAppearanceId.CAREER_ID : get_career_progress().GetPlayerCarAppearance(league);
            if (appearance == null)
            {
                appearance = CarAppearanceId.CAREER_ID;
            }
            yield return UICar.SetCarAppearance(appearance, null);
            yield return UICar.GetGarageScriptCoordinator().FadeCareerCarCamera(false);
        }

        /// <summary>
        /// Makes the summary's league current, then starts its career progress if needed.
        /// </summary>
        private static void prepare_for_career(CareerProgressSummary series_summary)
        {
            LeagueId league = series_summary.leagueId;
            InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.SetCurrentLeague(league);
            get_career_company().MaybeStartCareerProgress(league);
        }

        /// <summary>
        /// Activates the company with the leagues CareerCompany.FindAvailableLeagues reports.
        /// </summary>
        private static IEnumerator prepare_for_career_company()
        {
            ICareerCompany company = get_career_company();
            yield return company.Activate(CareerCompany.FindAvailableLeagues());
        }

        private static void prepare_career_cars()
        {
            BaseMonoSingleton<PaintKitBuilder, PaintKitBuilder>.Instance.SwitchToCareerMode(true);
        }

        /// <summary>
        /// Builds the player's saved paint kit for the given league's chassis from the player's
        /// current team. It starts from the stored definition for that chassis with the team
        /// sponsor's manufacturer, forces sponsor logos into every decal slot hidden for career,
        /// saves the result, then loads the saved kits and disables the paint kit again.
        /// </summary>
        private static IEnumerator prepare_career_car(LeagueId league)
        {
            PaintKitBuilder pkb = BaseMonoSingleton<PaintKitBuilder, PaintKitBuilder>.Instance;
            pkb.SwitchToCareerMode(true);
            ITeamDisplay team = get_career_player_progress().GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague(league);
            ChassisId chassis_id = LeagueManager.GetChassisForLeague(league).id;
            PaintKitBuilder.PaintKitDefinition paint_kit_def = new PaintKitBuilder.PaintKitDefinition(team.sponsor.manufacturer.id, chassis_id);
            paint_kit_def.CopyPaintKitDefinition(GSProxy.playerState.GetPaintKitDefinition(chassis_id));
            // Set again after the copy so the sponsor's manufacturer is what gets saved.
            paint_kit_def.manufacturer = team.sponsor.manufacturer.id;
            yield return pkb.EnablePaintKit(chassis_id, null, PaintKitBuilder.PaintkitMode.CareerSinglePlayer);
            pkb.SelectDesiredDecalSet(paint_kit_def);
            // For each slot flagged hide_for_career, a decal counts as a sponsor logo only when it
            // is in set 0 and its index is one of the sponsor's logo indexes; anything else is
            // replaced with set 0 and the sponsor's first logo index.
            for (int slot = 0; slot < pkb.GetTotalCarDecalSlots(); slot++)
            {
                if (pkb.GetCarDecalSlotInfo(slot).hide_for_career)
                {
                    bool is_sponsor_logo = false;
                    int logo_idx = paint_kit_def.decals[slot].sfd_idx_in_set;
                    int logo_set = paint_kit_def.decals[slot].sfd_set;
                    for (int i = 0; i < team.sponsor.paintKitSponsorLogoIdxs.Length; i++)
                    {
                        if (logo_idx == team.sponsor.paintKitSponsorLogoIdxs[i] && logo_set == 0)
                        {
                            is_sponsor_logo = true;
                        }
                    }
                    if (!is_sponsor_logo)
                    {
                        paint_kit_def.decals[slot].sfd_set = 0;
                        paint_kit_def.decals[slot].sfd_idx_in_set = team.sponsor.paintKitSponsorLogoIdxs[0];
                    }
                }
            }
            // Stored before LoadSavedPaintKits, so that call works from the adjusted definition.
            GSProxy.playerState.SetPaintKitDefinition(paint_kit_def);
            yield return pkb.LoadSavedPaintKits(chassis_id, PaintKitBuilder.PaintkitMode.CareerSinglePlayer);
            yield return pkb.DisablePaintKit();
        }

        private static ICareerCompany get_career_company()
        {
            return GSProxy.gameState.GetCareerCompany();
        }

        private static ICareerProgress get_career_progress()
        {
            return GSProxy.gameState.GetCareerProgress();
        }

        /// <summary>
        /// Pushes the "CareerSetup" load and restarts the minimum display timer, so a push made
        /// shortly before a transition keeps the indicator up for the full 0.75 seconds.
        /// </summary>
        private void start_loading_indicator()
        {
            Globals.LoadingIndicator.PushLoad("CareerSetup");
            m_loading_screen_is_up = true;
            m_loading_screen_timer = UnityEngine.Time.time;
        }

        /// <summary>
        /// Pops every pending load, not just one, so several earlier pushes are cleared by a single
        /// call.
        /// </summary>
        private void stop_loading_indicator()
        {
            Globals.LoadingIndicator.PopAllLoad();
            m_loading_screen_is_up = false;
        }

        /// <summary>
        /// Waits frame by frame until the minimum display time since the last push has passed, then
        /// pops the indicator.
        /// </summary>
        private IEnumerator stop_loading_indicator_in_transition()
        {
            while (UnityEngine.Time.time - m_loading_screen_timer < LOADING_SCREEN_MIN_DURATION)
            {
                yield return null;
            }
            stop_loading_indicator();
        }

        /// <summary>
        /// Used as a DoScreen transition: it runs the timed pop when the indicator is up, and
        /// otherwise yields null, which waits one frame.
        /// </summary>
        private IEnumerator maybe_stop_loading_in_transition()
        {
            yield return m_loading_screen_is_up ? stop_loading_indicator_in_transition() : null;
        }

        private static ICareerPlayerState get_career_player_progress()
        {
            return get_career_progress().GetCareerPlayerState();
        }

        /// <summary>
        /// LeagueId.Invalid means the league that is current when the coroutine runs.
        /// </summary>
        private IEnumerator update_paint_job(bool show_real_car, LeagueId league_override)
        {
            LeagueId league = league_override != LeagueId.Invalid ? league_override : LeagueManager.GetCurrentLeagueId();
            yield return CareerProgressUtil.UpdatePaintJob(league, show_real_car);
        }

        private IEnumerator update_paint_job(bool show_real_car)
        {
            yield return update_paint_job(show_real_car, LeagueId.Invalid);
        }

        /// <summary>
        /// Puts the garage camera in championship mode, hides non-career scene objects, then
        /// refreshes the paint job for the league.
        /// </summary>
        private IEnumerator load_office_garage_view(bool show_car, LeagueId league_override)
        {
            yield return UICar.GetGarageScriptCoordinator().SetMode(UICarCameraMode.CHAMPIONSHIP);
            MonoLazySingleton<UISceneWrangler>.Instance.TurnOffNonCareerUIObjects();
            yield return update_paint_job(show_car, league_override);
        }

        private IEnumerator load_office_garage_view(bool show_car)
        {
            yield return load_office_garage_view(show_car, LeagueId.Invalid);
        }

        private bool is_in_post_season()
        {
            return get_career_company().IsInPostseason();
        }

        /// <summary>
        /// Starts the post-season only when it is not already running, so repeated calls do not
        /// restart it; the flow always continues at series involvement.
        /// </summary>
        private STATE determine_postseason_start()
        {
            ICareerCompany company = get_career_company();
            if (!company.IsInPostseason())
            {
                company.StartPostSeason();
            }
            return STATE.PS_SERIES_INVOLVEMENT;
        }

        /// <summary>
        /// True when there are no statuses at all or no league in the ordered list is planned; a
        /// single planned league makes it false.
        /// </summary>
        private bool needs_post_season_plan()
        {
            LeagueBundle<PostSeasonStatus> statuses = get_career_company().GetAllPostSeasonStatus();
            if (statuses == null)
            {
                return true;
            }
            List<LeagueId> leagues = LeagueManager.GetOrderedLeagues();
            for (int i = 0; i < leagues.Count; i++)
            {
                if (statuses.GetByLeague(leagues[i]).isPlanned)
                {
                    return false;
                }
            }
            return true;
        }

        private bool more_plans_to_enact()
        {
            return CareerProgressUtil.GetPostseasonPlansLeftToEnactCount() > 0;
        }

        /// <summary>
        /// Makes the given status' league current, changing it only when it differs.
        /// </summary>
        private void test_proper_post_season_league(PostSeasonStatus p)
        {
            if (!InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.CurrentLeagueMatches(p.league))
            {
                InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.SetCurrentLeague(p.league);
            }
        }

        /// <summary>
        /// Builds the post-season heading stack: the company name, then a "Season N Setup"
        /// sub-heading, then the series name. For example, with only the company heading shown, one
        /// call adds the season line and, given a league, the series line, giving three visible
        /// headings.
        /// </summary>
        private void set_postseason_header(ILeagueInfo league_info, bool force_update_series = false)
        {
            ICareerCompany company = get_career_company();
            if (!top_bar.HasHeading())
            {
                top_bar.StartHeading(get_career_company().GetCompanyName());
            }
            if (top_bar.GetHeadingVisibleCount() < 2)
            {
                top_bar.AddNewSubHeading(string.Format("Season {0} Setup", company.GetSeasonCount()));
            }
            if (league_info != null)
            {
                string series_heading = string.Format("{0}", league_info.shortName);
                if (top_bar.GetHeadingVisibleCount() < 3)
                {
                    top_bar.AddNewSubHeading(series_heading);
                }
                else if (force_update_series)
                {
                    top_bar.ChangeLatestSubHeading(series_heading);
                }
            }
            else if (top_bar.GetHeadingVisibleCount() >= 3)
            {
                top_bar.RemoveLatestSubHeading();
            }
            top_bar.SetMode(ModeTopBar.BarMode.ON_WITH_BLUR);
            // The car preview overrides the blurred bar with plain ON.
            if (m_state == STATE.PS_CAR_PREVIEW)
            {
                top_bar.SetMode(ModeTopBar.BarMode.ON);
            }
        }

        /// <summary>
        /// Used as the paint kit screen's transition; it shows non-career objects and finishes at
        /// once.
        /// </summary>
        private IEnumerator prepare_background_for_paint_kit()
        {
            MonoLazySingleton<UISceneWrangler>.Instance.TurnOnNonCareerUIObjects();
            yield break;
        }

        /// <summary>
        /// Counterpart of prepare_background_for_paint_kit; the two are kept in pairs, like the
        /// character creator pair below.
        /// </summary>
        private IEnumerator cleanup_after_paint_kit()
        {
            MonoLazySingleton<UISceneWrangler>.Instance.TurnOffNonCareerUIObjects();
            yield break;
        }

        private IEnumerator prepare_background_for_character_creator()
        {
            MonoLazySingleton<UISceneWrangler>.Instance.TurnOnNonCareerUIObjects();
            yield break;
        }

        private void cleanup_after_character_creator()
        {
            MonoLazySingleton<UISceneWrangler>.Instance.TurnOffNonCareerUIObjects();
        }

        private PostSeasonStatus get_post_season_planned_status()
        {
            return get_career_company().GetCurrentPostSeasonPlannedStatus();
        }

        /// <summary>
        /// Transition table for the post-season flow. Forward steps go SERIES_INVOLVEMENT, SPLASH,
        /// SEASON_SELECTION, SPONSOR_SELECTION, MGR_ASSIGNMENT, CAR_PREVIEW, optionally PAINT_KIT,
        /// then AWARD_STAR. Backward steps return one stage, while backing out of involvement,
        /// splash or car preview exits.
        /// </summary>
        private STATE determine_post_season_state(STATE previous_state, bool move_forward = true, HandlerReturn ret_val = null)
        {
            switch (previous_state)
            {
                case STATE.HOME:
                case STATE.START:
                    return STATE.PS_SERIES_INVOLVEMENT;
                case STATE.PS_CAR_PREVIEW:
                    if (move_forward)
                    {
                        // When called from PS_CAR_PREVIEW with move_forward true, ret_val must be
                        // a Career_CarPreviewReturn.
                        if ((ret_val as Career_CarPreviewReturn).returnValue == Career_CarPreviewReturn.ReturnValue.EDIT)
                        {
                            return STATE.PAINT_KIT;
                        }
                        LeagueId league = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id;
                        get_career_company().AcceptPaintJob(league);
                        return STATE.PS_AWARD_STAR;
                    }
                    return STATE.EXIT;
                case STATE.PAINT_KIT:
                    return move_forward ? STATE.PS_AWARD_STAR : STATE.PS_CAR_PREVIEW;
                case STATE.PS_AWARD_STAR:
                    return determine_if_done_or_move_to_next_series();
                case STATE.PS_SERIES_INVOLVEMENT:
                    if (move_forward)
                    {
                        // Involvement goes to the confirm screen when series can already be raced
                        // or no plans are left; otherwise the first planned series' league becomes
                        // current and its splash is shown.
                        if (get_career_company().AreSeriesAvailableToRace() || !more_plans_to_enact())
                        {
                            return STATE.POST_SEASON_CONFIRM;
                        }
                        test_proper_post_season_league(get_post_season_planned_status());
                        return STATE.PS_SPLASH;
                    }
                    return STATE.EXIT;
                case STATE.PS_SPLASH:
                    return move_forward ? STATE.PS_SEASON_SELECTION : STATE.EXIT;
                case STATE.PS_SEASON_SELECTION:
                    return move_forward ? STATE.SPONSOR_SELECTION : STATE.PS_SPLASH;
                case STATE.SPONSOR_SELECTION:
                    return move_forward ? STATE.PS_MGR_ASSIGNMENT : STATE.PS_SEASON_SELECTION;
                case STATE.PS_MGR_ASSIGNMENT:
                    return move_forward ? STATE.PS_CAR_PREVIEW : STATE.SPONSOR_SELECTION;
                // Any state outside the post-season chain maps to HOME.
                default:
                    return STATE.HOME;
            }
        }

        /// <summary>
        /// Loops back to the splash for the next planned series, making its league current, until
        /// no plans are left; then goes to the confirm screen.
        /// </summary>
        private STATE determine_if_done_or_move_to_next_series()
        {
            if (more_plans_to_enact())
            {
                test_proper_post_season_league(get_post_season_planned_status());
                return STATE.PS_SPLASH;
            }
            return STATE.POST_SEASON_CONFIRM;
        }

        /// <summary>
        /// Sub-steps of the START state handled by the inner loop in Run.
        /// </summary>
        private enum START_STATE
        {
            START_SETTINGS_MENU_FROM_BEGINNING = 0,
            START_SETTINGS_MENU_FROM_END = 1,
            ADJUST_SETTINGS = 2,
            LOAD_CAREER = 3,
            CHARACTER_CREATOR = 4,
            LOGO_SELECTION = 5,
            INTRO_SERIES_SELECTION = 6,
            CLEAN_UP_AND_PROCEED = 7,
            BACK_OUT = 8,
        }

        /// <summary>
        /// Outer states of Run; the loop exits only on EXIT.
        /// </summary>
        private enum STATE
        {
            HOME = 0,
            START = 1,
            RUN_SERIES_INSTANCE = 2,
            PAINT_KIT = 3,
            PS_SERIES_INVOLVEMENT = 4,
            PS_SEASON_SELECTION = 5,
            SPONSOR_SELECTION = 6,
            PS_MGR_ASSIGNMENT = 7,
            PS_CAR_PREVIEW = 8,
            PS_AWARD_STAR = 9,
            PS_SPLASH = 10,
            POST_SEASON_CONFIRM = 11,
            CHARACTER_CREATOR = 12,
            OPTIONS = 13,
            LOGO_SELECTION = 14,
            EXIT = 15,
        }
    }
}
