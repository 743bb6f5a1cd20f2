/*
 * Runs the game's front end as a coroutine-driven state machine that moves between title, intro,
 * main menu, demo and exit until the player quits. Run loads the garage scene once, then loops and
 * handles the current state on each pass. It shows screens through MachUIWindowManager.DoScreen,
 * or hands control to nested runners through DoRunner. It resumes only when each of them finishes.
 * The title pass may switch the game year, runs load_masking behind a loading screen, and may
 * offer a season choice. The main menu pass turns the grid menu's selection into a runner or
 * screen. prep_for_leave_game_to_title undoes the user session and scenario loading before going
 * back to the title.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using DORNEMEX.Globals;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Common_Title;
using DORNEMEX.UI.Screens.Common_GridMainMenu;

using DORNEMEX.Utility.MemCard;
using DORNEMEX.AudioSystem;

using DORNEMEX.GameState;
using DORNEMEX.CarManager;
using DORNEMEX.Types;

using DORNEMEX.UI.TextureBuilder;

using DORNEMEX.UI.Screens.Common_LoadingAssets;
using DORNEMEX.UI.Screens.Common_Demo;
using DORNEMEX.UI.Screens.Common_CharacterCreator;
using DORNEMEX.UI.Screens.Common_News;
using DORNEMEX.UI.Screens.Common_TrophyGrid;
using DORNEMEX.UI.Screens.Common_PaintKit;
using DORNEMEX.UI.Screens.Popups.BasicPopup;
using DORNEMEX.UI.Screens.Intro_ChooseSeason;
using Policy = DORNEMEX.Policy;


namespace DORNEMEX.UI
{
    // --------------------------------------------------------------------------------------------
    // MainRunner
    // --------------------------------------------------------------------------------------------
    public class MainRunner : AModeRunner
    {
        /// <summary>
        /// States of the loop in Run. Each pass handles exactly one state and sets the next, and
        /// the loop ends only when the state becomes EXIT.
        /// </summary>
        enum STATE
        {
            TITLE = 0,
            INTRO = 1,
            MAINMENU = 2,
            DEMO = 3,
            EXIT = 4,
        }

        /// <summary>
        /// Returns false, so Run always shows the title screen and picks its next state through the
        /// non-demo branches.
        /// </summary>
        static bool is_demo_build()
        { 
            return false; 
        }
        
        /// <summary>
        /// Returns false, so Run shows the season chooser screen rather than forcing the FUTURE
        /// choice.
        /// </summary>
        static bool is_forced_future_season()
        { 
           return false;
        }

        /// <summary>
        /// Tells us to skip the main menu and go directly to Multiplayer.
        /// Drive a command line flag from platform features.
        /// </summary>
        /// <returns></returns>
        static bool is_fast_track_to_mp()
        { 
            
            // Reads the multiplayer jump flag from the platform's command-line parameters. Run
            // checks it in should_show_intro, in the fast-track test before the grid menu, and
            // again after the menu to override the selection.
            return PlatformProxy.platformFeatures.GetCommandLineParams()
                .ShouldJumpDirectlyToMultiplayer();
        }
        /// <summary>
        /// The intro is allowed only when neither the multiplayer fast track nor an automated
        /// policy is active. Run also requires that the player state has not yet shown the intro.
        /// </summary>
        static bool should_show_intro()
        {
            return (!is_fast_track_to_mp() && !Policy.IsAutomated());
        }

        // Headless multiplayer test build.
        static bool is_headless_multiplayer_test()
        {
            // When this command-line flag is set, Run turns on forced AI driving before anything
            // else loads.
            return PlatformProxy.platformFeatures.GetCommandLineParams()
                .IsHeadlessMultiplayerTestBuild();
        }
                


        // --- INTERNAL_COROUTINES -------------------------------------------------------
        // Load various things we need.
        IEnumerator load_masking()
        {
            // Runs under the loading-assets screen during the title pass. UserBegin is skipped
            // during a game-year switch, and prep_for_leave_game_to_title skips UserEnd under the
            // same condition, so begin and end stay paired across a year change.
            if (!ApplicationState.IsSwitchingGameYear())
            {
                yield return PlatformProxy.UserBegin();
            }           
            // Marks the users as being in the menus, since this coroutine always leads to the main
            // menu or intro.
            PlatformProxy.platformUserFeatures.GetPresenceFeatures()
                .SetUsersPresenceToInMenus(true);

            // Puts UI focus on player 0 before any later screen takes input.
            DORNEMEX.UI.MachUI.MachUIWindowManager.SetFocusPlayer(0);

            // The loads run in sequence, each finishing before the next starts: DLC, memory card,
            // scenarios, then the outfit. The spotter settings read below come after the memory
            // card load.
            yield return DLCManager.ForceUpdateDLC();

            yield return MemCardSystem.Load();
            yield return ScenarioWarehouse.LoadAllScenarios();
            yield return load_outfit();

            // The driver-name update runs only when that singleton already exists, and is
            // otherwise skipped.
            if (BaseMonoSingleton<CustomDriverNameBuilder, CustomDriverNameBuilder>.isInstantiated)
            { yield return BaseMonoSingleton<CustomDriverNameBuilder, CustomDriverNameBuilder>.Instance.MaybeUpdateDriverName(); }

            // Walks the spotter list until it finds the one named in the settings. Each entry
            // before the match resets to default, and the match becomes current. With [A, B, C]
            // and setting B, A calls SetToDefault, then B is set and the loop stops. If nothing
            // matches, the default stays; with an empty list, neither call is made.
            var spotters = DORNEMEXAudio.spotterPlayer.GetAllSpotters();
            for (int i = 0; i < spotters.Count; i++)
            {
                string s = spotters[i];
                if (s == GSProxy.playerState.GetSettingsData().spotter)
                {
                    DORNEMEXAudio.spotterPlayer.SetCurrentSpotter(s);
                    break;
                }
                else
                {
                    DORNEMEXAudio.spotterPlayer.SetToDefault();
                }
            }
        }
        /// <summary>
        /// Decides whether leaving the game ends at the title. NONE returns true before the
        /// year-switch test, so it wins even during a switch. Otherwise a year switch returns
        /// false, TITLE returns true, and every other screen returns false.
        /// </summary>
        static bool is_final_destination_title_screen()
        {
            var x = ApplicationState.GetScreenToReturnTo();
            if (x == ApplicationState.ScreenState.NONE)
            { return true; }

            if (ApplicationState.IsSwitchingGameYear())
            { return false; }

            if (x == ApplicationState.ScreenState.TITLE)
            { return true; }
            
            return false;
        }

        // --- INTERNAL_COROUTINES -------------------------------------------------------
        IEnumerator prep_for_leave_game_to_title()
        {
            // Skipping UserEnd during a year switch mirrors load_masking, which skips UserBegin
            // then.
            if (!ApplicationState.IsSwitchingGameYear())
            { 
                // --- platform_user_features --------------------------------------------------
                yield return PlatformProxy.UserEnd();
            }
            // Device associations are cleared only on non-PC platforms, and only when the title is
            // the final destination.
            if (!PlatformProxy.platformFeatures.GetPlatformType().isPC && is_final_destination_title_screen())
            { InputSys.Global().ClearAllDeviceAssociations(); }
            // Drops the loaded save data and screen history. It then unloads the scenarios that
            // load_masking loaded, so the next title pass can load them fresh.
            MemCardSystem.ResetSaveData();
            
            BaseSingleton<UIScreenHistory>.Instance.ClearAll();
            yield return ScenarioWarehouse.UnloadAllScenarios();
        }

        /// <summary>
        /// Scans every valid league for one whose chassis id matches. The loop has no early exit,
        /// so the last matching league wins, and the result is null when none match. The MY_CARS
        /// case uses this when the paint kit switches series.
        /// </summary>
        static LeagueId get_league_for_chassis (ChassisId chassis_id)
        {
            LeagueId ret = null;

            LeagueManager.ForAllValidLeagues((id) =>
            {
                if (LeagueManager.GetChassisForLeague(id).id == chassis_id)
                {
                    ret = id;
                }
            }
            );

            return ret;
        }

        /// <summary>
        /// Main loop of the front end. It returns only after the state reaches EXIT and the garage
        /// scene is unloaded.
        /// </summary>
        public override IEnumerator Run() 
        {
            // Every run starts at the title.
            STATE state = STATE.TITLE;

            // Forced AI driving is set once here, for the headless multiplayer test or when the
            // policy demands it.
            if (is_headless_multiplayer_test() || Policy.ForceAI())
            {
                GSProxy.SetForceAIDriving(true);
            }

            // The garage scene stays loaded for the whole loop and is unloaded only after EXIT.
            yield return UIGarage.LoadGarageScene();

            // Carries context into the next grid menu display. It is set to CAREER after career
            // mode, CHALLENGES after a race run from challenges, and MULTIPLAYER on a fast track.
            // It is reset to NONE once the menu has shown.
            Common_GridMainMenuReturn.ReturnValue previous_screen = 
                Common_GridMainMenuReturn.ReturnValue.NONE;

            while (state != STATE.EXIT)
            {
                // Each pass resets the game mode to the main menu; the DEMO branch overrides it
                // for the race.
                GSProxy.SetCurrentGameMode(GSProxy.GameMode.MAIN_MENU);

                if      (state == STATE.TITLE)
                { 
                    // The top bar is switched on for the title pass.
                    BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance
                        .SetMode(ModeTopBar.BarMode.ON);

                    // --- LOAD_YEAR  -------------------------------------------------------------
                    if (ApplicationState.IsSwitchingGameYear())
                    {
                        // A year switch shuts the UI car down before changing the year. It then
                        // resets the car loaders and reloads the UI car for the new data, and
                        // clears the screen history.
                        UICar.Shutdown();
                        yield return LazySingleton<GameYearManager>.Instance
                            .SetCurrentYear(ApplicationState.GetDesiredGameYear());

                        yield return CarManager.CarManager.ResetLoaders();
                        yield return UICar.ReloadForGameDataChange();
                        BaseSingleton<UIScreenHistory>.Instance.ClearAll();
                    }
                    // -----------------------------------------------------------------------------
                    
                    
                    {
                        // Quitting from the title sets EXIT, and continue skips loading and every
                        // later step of this pass.
                        var handler = new Common_TitleHandler();
                        if (!is_demo_build())
                        {
                            yield return MachUIWindowManager.DoScreen(handler);
                            if (handler.GetReturnValue().please_quit)
                            {
                                state = STATE.EXIT;
                                continue;
                            }
                        }      
                        // --- LOAD_ASSETS_AND_MASKS  ---------------------------------------------    
                        {
                            // load_masking() creates the coroutine here without running it. The
                            // loading screen drives it to completion before DoScreen returns.
                            var load_masked_handler = new Common_LoadingAssetsHandler(load_masking());
                            yield return MachUIWindowManager.DoScreen(load_masked_handler);
                        }

                        // A pending invitation or party skips the season chooser and goes straight
                        // on to choosing the next state.
                        var invite_manager = PlatformProxy.platformUserFeatures.GetInviteManager();
                        bool should_fast_track = 
                            invite_manager.HasInvitation() || invite_manager.HasParty();
                            
                        if (!should_fast_track)
                        {
                            // The season chooser runs only when a future year exists, no year
                            // switch is in progress, and the streaming install is complete.
                            if (   GameYearManager.FutureYearIsAvailable()
                                && !ApplicationState.IsSwitchingGameYear() 
                                && PlatformProxy.platformFeatures.GetStreamingInstall()
                                    .IsInstallComplete())
                            {
                                ApplicationState.EnterScreen(ApplicationState.ScreenState.MAIN_MENU);
                                // The current year is read before the choice so the two can be
                                // compared below.
                                GameYearManager.GameYear cur_year = LazySingleton<GameYearManager>
                                    .Instance.GetCurrentYear();

                                Intro_ChooseSeasonReturn.ReturnValue choice;
                                if (is_forced_future_season())
                                {
                                    choice = Intro_ChooseSeasonReturn.ReturnValue.FUTURE;
                                }
                                else
                                {
                                    var season_handler = new Intro_ChooseSeasonHandler();
                                    yield return MachUIWindowManager.DoScreen(season_handler);

                                    choice = season_handler.GetReturnValue().selection;
                                }

                                // A year change is requested only when the choice differs from the
                                // current year. Choosing PRESENT while in FUTURE requests PRESENT,
                                // and the reverse requests FUTURE. Both then continue with state
                                // MAINMENU. A choice equal to the current year falls through to
                                // the normal next-state selection.
                                if (choice == Intro_ChooseSeasonReturn.ReturnValue.PRESENT 
                                    && cur_year == GameYearManager.GameYear.FUTURE)
                                {
                                    ApplicationState.SwitchGameYearAndReturnToMainMenu(
                                        GameYearManager.GameYear.PRESENT);
                                    state = STATE.MAINMENU;
                                    continue;
                                }
                                else if (   choice == Intro_ChooseSeasonReturn.ReturnValue.FUTURE 
                                        && cur_year == GameYearManager.GameYear.PRESENT )
                                {
                                    ApplicationState.SwitchGameYearAndReturnToMainMenu(
                                        GameYearManager.GameYear.FUTURE);
                                    state = STATE.MAINMENU;
                                    continue;
                                }
                            }
                        }
                            
                        
                        // Picks the next state in order: demo, quit, intro if it has not been
                        // shown yet, and otherwise the main menu. Since is_demo_build returns
                        // false, the first branch is not taken here.
                        if (is_demo_build())
                        {
                            var selectedCarAppearanceId = GSProxy.gameState.GetSelectedDrivers()[0]
                                .appearance_id;

                            yield return UICar.SetCarAppearance(selectedCarAppearanceId);
                            state = STATE.DEMO;
                        }
                        else if (handler.GetReturnValue().please_quit)
                        { state = STATE.EXIT; }
                        else if (should_show_intro() 
                            && (!GSProxy.playerState.GetHasShownIntro()))
                        { state = STATE.INTRO; }
                        else
                        {
                            // Slam in appearance in case we played the Intro
                            var selectedCarAppearanceId = GSProxy.gameState.GetSelectedDrivers()[0]
                                .appearance_id;

                            // The car appearance is applied from the first selected driver, which
                            // the intro may have changed.
                            yield return UICar.SetCarAppearance(selectedCarAppearanceId);
                            state = STATE.MAINMENU;
                        }
                    }
                    // A critical save error tears down the session and restarts the title pass,
                    // whatever next state was chosen above. Trial info is skipped.
                    if (ApplicationState.GetErrorState() == 
                            ApplicationState.ErrorState.CRITICAL_SAVE_ERROR)
                    {
                        yield return prep_for_leave_game_to_title();
                        state = STATE.TITLE;
                        continue;
                    }
                    // Trial info is shown at the end of every title pass that is not restarted or
                    // quit.
                    yield return GameTrial.MaybeDisplayTrialInfo(true);
                }
                else if (state == STATE.INTRO)
                {
                    // The intro runs with the top bar hidden. The intro always leads to the main
                    // menu.
                    BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance
                        .SetMode(ModeTopBar.BarMode.OFF);

                    ApplicationState.EnterScreen(ApplicationState.ScreenState.MAIN_MENU);
                    var intro_runner = new IntroRunner();
                    yield return DoRunner(intro_runner);
                    state = STATE.MAINMENU;
                }
                else if (state == STATE.MAINMENU)
                {
                    // Hide notification now that we've clicked into the game.
                    DLCNotificationUI.ClearDisplayedFlag();
                    // DLC is updated each time the main menu state is entered.
                    yield return DLCManager.UpdateDLC();

                    BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance
                        .SetMode(ModeTopBar.BarMode.ON);
                    // Marks the main menu screen as current, then applies the default UI shadow
                    // settings before any menu shows.
                    ApplicationState.EnterScreen(ApplicationState.ScreenState.MAIN_MENU);
                    MonoLazySingleton<DORNEMEXShadowQualitySettings>.Instance.ApplyDefaultUISettings();
                    // Under the profiling policy, every event is quick-raced once instead of
                    // showing the menu. The state stays MAINMENU, so the next pass checks
                    // ProfilingIsComplete again.
                    if (Policy.ProfileEachEvent() && !TrackProfiler.ProfilingIsComplete())
                    {
                        TrackProfiler.InitProfileLog();
                        // Run QuickRace once for each item in the AIEntryList
                        yield return RaceRunner.QuickRaceAllEvents();

                        TrackProfiler.NotifyProfilingComplete();
                    }
                    else
                    {
                        // The fast track applies only when there is no screen to return to.
                        bool endPresence = ApplicationState.ShouldReturnToScreen() == false;
                        Common_GridMainMenuReturn retval;
                        var invite_manager = PlatformProxy.platformUserFeatures.GetInviteManager();
                        bool should_fast_track = 
                            invite_manager.HasInvitation() || invite_manager.HasParty();

                        // The fast track skips the grid menu entirely. It pops every loading
                        // indicator and builds a MULTIPLAYER return value by hand, so the switch
                        // below starts multiplayer.
                        if (endPresence
                            && (should_fast_track ||
                                    is_fast_track_to_mp()))
                        {
                            DORNEMEX.Globals.LoadingIndicator.PopAllLoad();
                            retval = new Common_GridMainMenuReturn(HandlerAction.HA_UNPRESENT);
                            retval.selection = 
                                Common_GridMainMenuReturn.ReturnValue.MULTIPLAYER;
                            previous_screen = Common_GridMainMenuReturn.ReturnValue.MULTIPLAYER;
                        }
                        else
                        {
                            // After career mode, DoScreen also gets a coroutine that pops the
                            // loading indicators during the transition. In every other case it
                            // gets null.
                            var handler = new Common_GridMainMenuHandler(previous_screen);
                            bool from_career = previous_screen == 
                                Common_GridMainMenuReturn.ReturnValue.CAREER;

                            yield return MachUIWindowManager.DoScreen
                                (
                                    handler,
                                    from_career ? stop_career_loading_indicator_in_transition() : null
                                );

                            // previous_screen applies to one menu display only.
                            previous_screen = Common_GridMainMenuReturn.ReturnValue.NONE;
                            retval = handler.GetReturnValue();

                            // When the command line allows only career mode, every menu result
                            // becomes CAREER, including NONE, so the title is never reached this
                            // way.
                            if (PlatformProxy.platformFeatures.GetCommandLineParams()
                                .IsOnlyCareerModeAllowed())
                            { 
                                retval.selection = 
                                    Common_GridMainMenuReturn.ReturnValue.CAREER; 
                            }
                        }



                        // Any real selection marks the app as past the main menu; NONE leaves the
                        // screen state as is.
                        if (retval.selection != Common_GridMainMenuReturn.ReturnValue.NONE)
                        { ApplicationState.EnterScreen(ApplicationState.ScreenState.BEYOND_MAIN_MENU); }

                        // The multiplayer fast-track flag overrides whatever was chosen, on every
                        // pass, and also sets the frame rate target.
                        if (is_fast_track_to_mp())
                        {
                            retval.selection = 
                                Common_GridMainMenuReturn.ReturnValue.MULTIPLAYER;
                            Application.targetFrameRate = 60;
                        }

                        // Every case except NONE and the two year switches sets MAINMENU and
                        // returns to the menu. NONE goes back to the title after teardown. The
                        // year-switch cases only request the switch and leave the state at
                        // MAINMENU.
                        switch (retval.selection)
                        {
                            case Common_GridMainMenuReturn.ReturnValue.NONE:
                                yield return prep_for_leave_game_to_title();
                                state = STATE.TITLE;
                                break;

                            case Common_GridMainMenuReturn.ReturnValue.RACE:
                            {
                                BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance
                                    .SetMode(ModeTopBar.BarMode.ON);
                                // A single-player race.
                                int player_count = 1;
                                var raceRunner = new RaceRunner(player_count);

                                yield return DoRunner(raceRunner);
                                // A race started from challenges sets previous_screen, so the next
                                // menu display gets CHALLENGES.
                                if (raceRunner.GetWasInChallenge())
                                {
                                   previous_screen = Common_GridMainMenuReturn.ReturnValue 
                                        .CHALLENGES;
                                }
                                state = STATE.MAINMENU;
                                break;
                            }

                            case Common_GridMainMenuReturn.ReturnValue.RACE_SPLITSCREEN:
                            {
                                BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance
                                    .SetMode(ModeTopBar.BarMode.ON);

                                // The split-screen race runs with two players.
                                var raceRunner = new RaceRunner(2);
                                yield return DoRunner(raceRunner);
                                state = STATE.MAINMENU;

                                break;
                            }

                            case Common_GridMainMenuReturn.ReturnValue.CHALLENGES:
                            {
                                BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance
                                    .SetMode(ModeTopBar.BarMode.ON);

                                var challengeRunner = new ChallengeRunner();
                                yield return DoRunner(challengeRunner);
                                state = STATE.MAINMENU;

                                break;
                            }

                            case Common_GridMainMenuReturn.ReturnValue.CHAMPIONSHIP:
                            {
                                BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance
                                    .SetMode(ModeTopBar.BarMode.ON);

                                var championshipRunner = new ChampionshipRunner();
                                yield return DoRunner(championshipRunner);
                                state = STATE.MAINMENU;

                                break;
                            }

                            case Common_GridMainMenuReturn.ReturnValue.CAREER:
                            {
                                // Disable Updating of DLC packs in this mode.
                                DLCManager.EnableUpdatingDLC(false);

                                BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance
                                    .SetMode(ModeTopBar.BarMode.ON);

                                // DLC updating stays off for the whole career run and is turned
                                // back on after it returns.
                                var careerRunner = new CareerCompanyRunner();
                                yield return DoRunner(careerRunner);

                                // Remember if we came here from career mode to handle the case where 
                                // The LoadingIndicator should be cleared. This prevents the spin indicator 
                                // from persisting until the Common_Title screen has been reached. 
                                previous_screen = Common_GridMainMenuReturn.ReturnValue.CAREER;

                                // Restore DLC updating
                                DLCManager.EnableUpdatingDLC(true);

                                state = STATE.MAINMENU;
                                break;
                            }

                            case Common_GridMainMenuReturn.ReturnValue.MULTIPLAYER:
                            {
                                BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance
                                    .SetMode(ModeTopBar.BarMode.ON);
                                var runner = new MultiplayerRunner();
                                yield return DoRunner(runner);
                                // The network disconnect handler is removed once the multiplayer
                                // runner returns.
                                PlatformProxy.platformFeatures.GetNetworkConnectionManager()
                                    .UninstallDisconnectHandler();
                                state = STATE.MAINMENU;
                                break;
                            }

                            case Common_GridMainMenuReturn.ReturnValue.NEWS_FEED:
                            {
                                // The news screen opens only when there are news items. Otherwise
                                // an accept-only popup reports that there is no content.
                                if (BaseSingleton<NewsfeedManager>.Instance.Items().Count > 0)
                                {
                                    var handler = new Common_NewsHandler(retval.news_article_highlighted);
                                    // SetStartingMode returns a loading event that DoScreen runs
                                    // during the transition. The headings are removed after the
                                    // screen closes.
                                    var loadingEvent = BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance
                                                        .SetStartingMode(ModeTopBar.BarMode.ON, "NEWS FEED", "");
                                    yield return MachUIWindowManager.DoScreen(handler, loadingEvent);
                                    BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance.RemoveAllHeadings();
                                }
                                else
                                {
                                    var handler = new BasicPopupHandler
                                    (
                                        HandlerAction.HA_ACCEPT,
                                        "News Feed",
                                        "No content available.",
                                        "Accept", "", true
                                    );

                                    yield return MachUIWindowManager.DoScreen(handler);
                                }

                                state = STATE.MAINMENU;
                                break;
                            }

                            case Common_GridMainMenuReturn.ReturnValue.TROPHIES:
                            {
                                // Like the news screen, the trophy room is shown with a heading
                                // whose loading event runs during the transition, and the heading
                                // is removed afterwards.
                                var handler = new Common_TrophyGridHandler();
                                var loadingEvent = BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance
                                                    .SetStartingMode(ModeTopBar.BarMode.ON, "TROPHY ROOM", "");
                                yield return MachUIWindowManager.DoScreen(handler, loadingEvent);
                                BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance.RemoveAllHeadings();
                                state = STATE.MAINMENU;
                                break;
                            }

                            case Common_GridMainMenuReturn.ReturnValue.OPTIONS:
                            {
                                BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance
                                    .SetMode(ModeTopBar.BarMode.ON);

                                // Options run as a nested runner with the top bar on, then return
                                // to the menu.
                                var optionsRunner = new OptionsRunner();
                                yield return DoRunner(optionsRunner);
                                state = STATE.MAINMENU;
                                break;
                            }

                            case Common_GridMainMenuReturn.ReturnValue.MY_DRIVER:
                            {
                                BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance
                                    .SetMode(ModeTopBar.BarMode.OFF);

                                // The character creator is shown with the top bar hidden.
                                var handler = new Common_CharacterCreatorHandler(true, false);
                                yield return MachUIWindowManager.DoScreen(handler);
                                state = STATE.MAINMENU;
                                break;
                            }

                            case Common_GridMainMenuReturn.ReturnValue.MY_CARS:
                            {
                                BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance
                                    .SetMode(ModeTopBar.BarMode.OFF);

                                // The paint kit reopens in a loop for as long as the player
                                // switches series and make. It starts from the current league's
                                // chassis and the saved manufacturer. Its fifth argument compares
                                // the model with the saved manufacturer, so on the first pass it
                                // is true.
                                bool working_on_car = true;
                                var paintkit_chassis = LeagueManager.GetCurrentLeagueChassisInfo().id;
                                var paintkit_car_model = 
                                    GSProxy.playerState.GetPaintKitDefinition(paintkit_chassis).manufacturer;
                                while (working_on_car)
                                {
                                    var handler = new Common_PaintKitHandler
                                        ( 
                                            paintkit_chassis, 
                                            paintkit_car_model,
                                            -1, 
                                            new int[1]{-1}, 
                                            paintkit_car_model == GSProxy.playerState.GetPaintKitDefinition(paintkit_chassis).manufacturer,
                                            true, false 
                                        );
                                    yield return MachUIWindowManager.DoScreen(handler);

                                    if (handler.GetReturnValue().selection == 
                                            Common_PaintKitReturn.ReturnValue.SWITCH_SERIES_AND_MAKE)
                                    {
                                        // The league is looked up from the chosen chassis and
                                        // becomes current. The next loop pass then opens the kit
                                        // on that chassis and make.
                                        var new_league = get_league_for_chassis(handler
                                            .GetReturnValue().chassis_selected);

                                        InterfaceSingleton<LeagueManager, ILeagueManager>.Instance
                                            .SetCurrentLeague(new_league);
                                            
                                        paintkit_chassis = handler.GetReturnValue().chassis_selected;
                                        paintkit_car_model = handler.GetReturnValue().mfr_selected;
                                    }
                                    else
                                    {
                                        working_on_car = false;
                                        // On any other result the loop ends. The custom appearance
                                        // id is built from the current league's chassis.
                                        var appearance_id = 
                                            CarAppearanceId.GetLocalCustomAppearanceId
                                            (
                                                ChassisManager.GetChassisInfo
                                                (  
                                                    LeagueManager.GetCurrentLeagueChassisInfo().id 
                                                )
                                            );

                                        // The appearance is unloaded first, then set again on the
                                        // UI car.
                                        CarAppearanceManager.UnloadCarAppearance(appearance_id);
                                        yield return UICar.SetCarAppearance(appearance_id);
                                    }
                                }
                                state = STATE.MAINMENU;
                                break;
                            }

                            case Common_GridMainMenuReturn.ReturnValue.DLC_PACKS:
                            {
                                BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance
                                    .SetMode(ModeTopBar.BarMode.ON);

                                // The store runs under a STORE heading, which is removed when it
                                // returns.
                                BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance
                                    .StartHeading("STORE", "AVAILABLE DLC PACKS");
                                yield return StoreRunner.RunStore();
                                BaseMonoSingleton<ModeTopBar, ModeTopBar>.Instance
                                    .RemoveAllHeadings();

                                state = STATE.MAINMENU;
                                break;
                            }

                            case Common_GridMainMenuReturn.ReturnValue.SWITCH_TO_PRESENT:
                            {
                                // The state is not changed, so the loop comes back to the main
                                // menu, with the switch requested through ApplicationState.
                                ApplicationState.SwitchGameYearAndReturnToMainMenu(
                                    GameYearManager.GameYear.PRESENT);
                                break;
                            }

                            case Common_GridMainMenuReturn.ReturnValue.SWITCH_TO_FUTURE:
                            {
                                ApplicationState.SwitchGameYearAndReturnToMainMenu(
                                    GameYearManager.GameYear.FUTURE);
                                break;
                            }
                        }
                    }
                }
                else if (state == STATE.DEMO)
                {
                    // The demo screen runs in quick-race mode. Quitting ends the loop; otherwise
                    // the chosen persona drives a race.
                    GSProxy.SetCurrentGameMode(GSProxy.GameMode.QUICK_RACE);
                    var handler = new Common_DemoHandler();
                    yield return MachUIWindowManager.DoScreen(handler);
                    if (handler.GetReturnValue().please_quit)
                    {
                        state = STATE.EXIT;
                    }
                    else
                    {
                        var entryHandler = new SimpleUIRaceEntryHandler();
                        Common_DemoReturn demo = handler.GetReturnValue();
                        var selectedDrivers = GSProxy.gameState.GetSelectedDrivers();
                        var appearance = CarAppearanceManager
                            .GetDefaultCarAppearanceForPersona(demo.demo_info.persona.id);

                        // Slot 0 of the selected drivers gets the demo persona with its default
                        // appearance before the race starts.
                        selectedDrivers.Set(0, demo.demo_info.persona.id, appearance);

                        yield return UIRaceEntryPoint.DoRace(entryHandler, demo.demo_info.eventInfo);
                    }
                }
                // Waits one frame after every pass.
                yield return null;
            }        
            
            // Counterpart of LoadGarageScene at the start of Run.
            yield return UIGarage.UnloadGarageScene();
        }

        /// <summary>
        /// Enables the texture builder in outfit mode, loads the saved outfit, then disables it
        /// again. The load has to sit between the enable and the disable.
        /// </summary>
        IEnumerator load_outfit()
        {
            var pkb = BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance;

            yield return pkb.EnablePaintKit (null,null, TextureBuilder.TextureBuilder.PaintkitMode.OutfitBuilder);
            
            yield return pkb.LoadSavedOutfit (TextureBuilder.TextureBuilder.PaintkitMode.OutfitBuilder);

            yield return pkb.DisablePaintKit();

        }

        /// <summary>
        /// Pops all loading indicators, then finishes at once. DoScreen receives this after career
        /// mode, so the career spinner is gone when the menu appears.
        /// </summary>
        IEnumerator stop_career_loading_indicator_in_transition()
        {
            DORNEMEX.Globals.LoadingIndicator.PopAllLoad();
            yield break;
        }
    }
}
