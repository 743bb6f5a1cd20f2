/*
 * Moves the game between the menu UI and a race, and sets up the front end at startup.
 * UIRaceEntryPoint.DoRace drives the race trip in order. It saves ambient lighting and shows a
 * loading screen, then unloads the garage and builds the car list. It loads car appearances and
 * the race loader scene, then waits on a static flag until the overlay's leave-contest handler
 * clears it. After that it tears down race scenes and audio, restores lighting and input, hands
 * results to the caller and reloads the garage. UIReentryLoadScreenReleaser pops the loading entry
 * that the teardown pushes. The other MonoBehaviours handle startup ordering, menu direction
 * events, trial text, the heading bar and applying the movie material to a mesh.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using DORNEMEX.GameState;
using static DORNEMEX.GameState.Settings;
using DORNEMEX.Utility.Coroutines;
using DORNEMEX.Input;
using DORNEMEX.AudioSystem;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Attach;
using DORNEMEX.Types;
using DORNEMEX.CarManager;
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.Utility;
using DORNEMEX.Utility.AssetBundles;
using DORNEMEX.TrackSupport;
using Overlay;
using TMPro;

namespace DORNEMEX.UI
{
  public static class UIRaceEntryPoint
  {
    /// <summary>
    /// EMPTY_LOADER_SCENE is loaded on both the way in and the way out, replacing the current level
    /// each time; RACE_LOADER_SCENE is loaded last on the way in, after car appearances are ready.
    /// </summary>
    private const string RACE_LOADER_SCENE = "RaceLoader";
    private const string EMPTY_LOADER_SCENE = "EmptyScene";
    private const string ret_to_ui_level = "UILoaderReturnToUI";

    // Kiosk is essentially a command-line-ified autoplay.
    // Autoplay tends to get weird, fast.
    // Instead, just force the "default" loading screen.
    private static bool force_default_loading_screen()
    {
      // Either kiosk check alone is enough to return true; do_race_impl ORs this result with the
      // game state policy flag.
      IPlatformCommandLineParams cmd_line_par = PlatformProxy.platformFeatures.GetCommandLineParams();
      if (cmd_line_par.IsLANKioskClient())
      {
        return true;
      }
      if (cmd_line_par.IsLANKioskLobbyObserver())
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Returns season info only when the current event index is the last index of the schedule. For
    /// example, a 10-event schedule at index 9 yields the info, while index 8 yields null. It also
    /// returns null when there is no season progress.
    /// </summary>
    private static ISeasonInfo get_current_season_info()
    {
      ISeasonProgress season_progress = GSProxy.gameState.GetSeasonProgress();
      ISeasonInfo last_event_season_info = null;
      if (season_progress != null)
      {
        if (season_progress.GetSeasonSchedule().Count - 1 == season_progress.GetCurrentEventIdx())
        {
          last_event_season_info = season_progress.GetSeasonInfo();
        }
      }
      return last_event_season_info;
    }

    /// <summary>
    /// Added as a restrictor when the race is left; its MessagesAreAllowed always returns false.
    /// </summary>
    private class RaceMessageHalt : IMGIRaceMessageRelayRestrictor
    {
      bool IMGIRaceMessageRelayRestrictor.MessagesAreAllowed()
      {
        // Based on information that FEATURE_REQUEST-5912 has shared,
        //  We shouldn't be opening any messages beyond this point.
        return false;
      }
    }

    /// <summary>
    /// Shared between do_race_impl and raceday_exit_handler. do_race_impl sets it after the race
    /// loader scene loads and then polls it every frame. raceday_exit_handler clears it, which lets
    /// do_race_impl move on to teardown.
    /// </summary>
    private static bool m_pause_ui = false;

    /// <summary>
    /// Installed as OverlayHelper.LeaveContestHandler by do_race_impl. It only acts while the flag
    /// is set, so a call outside a race, or a second call, adds no further restrictor.
    /// </summary>
    private static void raceday_exit_handler()
    {
      if (m_pause_ui)
      {
        m_pause_ui = false;
        DORNEMEXRaceMessageRelayer.TryAddRestrictor(new RaceMessageHalt());
      }
    }

    // This is a hack.  It should go inside the spotter system.
    private static IEnumerator route_spotter_to_appropriate_audio_port(SpeakerOutput so)
    {
      // Routes the spotter mixer to the device matching so; any value outside the three cases
      // routes nothing. The trailing yield makes the caller's yield return wait one frame after
      // routing.
      IPlatformControllerAudio pi = PlatformProxy.platformUserFeatures.GetControllerAudio();
      switch (so)
      {
        case SpeakerOutput.CONTROLLER:
          pi.RouteMixerToController(Mixer.SPOTTER);
          break;
        case SpeakerOutput.HEADPHONES:
          pi.RouteMixerToHeadphones(Mixer.SPOTTER);
          break;
        case SpeakerOutput.SPEAKERS:
          pi.RouteMixerToSpeakers(Mixer.SPOTTER);
          break;
      }
      yield return null;
    }

    private static void unload_mp_car_appearances()
    {
      // Does nothing when the game state has no net game model.
      INetGameModel net_game_model = GSProxy.gameState.GetNetGameModel();
      if (net_game_model != null)
      {
        net_game_model.UnloadCustomCarAppearances();
      }
    }

    private static IEnumerator load_mp_car_appearances()
    {
      // Same null guard as the unload path; waits on whatever LoadCustomCarAppearances returns for
      // the current league id.
      INetGameModel net_game_model = GSProxy.gameState.GetNetGameModel();
      if (net_game_model != null)
      {
        var get_custom_time = net_game_model.LoadCustomCarAppearances(LeagueManager.GetCurrentLeagueId());
        yield return get_custom_time;
      }
    }

    private static IEnumerator load_car_appearances()
    {
      // Loads appearances in three passes, each awaited one at a time: multiplayer custom
      // appearances first, then player cars with LARGE pit crew options, then every other car
      // except the pace car with SMALL. For example, a list of [player, AI, pace car] loads the
      // player LARGE and the AI SMALL, and skips the pace car.
      CarList car_list = CarList.GetGlobal();
      
      yield return load_mp_car_appearances();

      int player_cnt = 0;
      for (int j = 0; j < car_list.Count(); ++j)
      {
        if (car_list[j].IsPlayerCar())
        {
          ++player_cnt;
          CarAppearanceId appear= car_list[j].passport.appearance_id;
          yield return CarAppearanceManager.LoadCarAppearance(appear, CarAppearanceLoader.PitCrewLoadOptions.LARGE);
        }
      }

      // player_cnt is reset to 0 and reused as the index for the second pass.
      player_cnt = 0;
      while (player_cnt < car_list.Count())
      {
        if (car_list[player_cnt].car_type != PhysType.CarType.PACE_CAR && !car_list[player_cnt].IsPlayerCar())
        {
          CarAppearanceId appear = car_list[player_cnt].passport.appearance_id;
          yield return CarAppearanceManager.LoadCarAppearance(appear, CarAppearanceLoader.PitCrewLoadOptions.SMALL);
        }
        ++player_cnt;
      }
    }

    private static IEnumerator leave_raceday()
    {
      // Teardown order matters. The reentry loading entry is pushed before the track objects are
      // hidden and the empty scene loads. "UIReentryLoader" is later popped by
      // UIReentryLoadScreenReleaser.
      PlatformProxy.platformFeatures.GetVsyncPolicy().NotifyLeaveTrack();
      // Sets the level scene to just be the reentry loader so the camera part of the scene doesn't
      //  overwrite the garage
      Globals.LoadingIndicator.SetLoadingIndicator(LoadingIndicatorFactory.CreateLoadingIndicator<LevelLoadingIndicator>(LoadingIndicatorFactory.IndicatorType.GENERIC));
      Globals.LoadingIndicator.PushLoad("UIReentryLoader");
      AssetBundleObjectImporter.GetObject<GameObject>("TrackMain").SetActive(false);
      // Every object tagged TrackSupport is deactivated, along with the TrackMain object from the
      // asset bundle importer.
      foreach (GameObject track_support_object in GameObject.FindGameObjectsWithTag("TrackSupport"))
      {
        track_support_object.SetActive(false);
      }
      BaseSingleton<NewsfeedManager>.Instance.FlushPendingAnalytics();
      // The empty scene replaces the race scenes before unused assets are unloaded, so the race
      // assets are no longer referenced by a loaded scene.
      yield return SceneManager.LoadSceneAsync(EMPTY_LOADER_SCENE);
      yield return Resources.UnloadUnusedAssets();

      // Do not free the spotter samples unless we are already routed to speakers.
      if (GSProxy.playerState.GetSettingsData().spotterOutput != SpeakerOutput.SPEAKERS)
      {
        // This mirrors the check in do_race_impl, where routing changed only for a non-SPEAKERS
        // setting; here it is sent back to speakers.
        yield return route_spotter_to_appropriate_audio_port(SpeakerOutput.SPEAKERS);
      }

      DORNEMEXAudio.UnloadRacedaySamples();
      DORNEMEXAudio.UnloadRacedayBanks();
      // Releases the spotter mixer lock taken in do_race_impl, after the raceday samples and banks
      // are gone.
      DORNEMEXAudio.mixerManager.UnlockMixer(Mixer.SPOTTER);
    }

    private static IEnumerator do_race_impl(IUIRaceEntryHandler rh, IEventInfo eventInfo)
    {
      // Runs the whole round trip from menu to race and back as one coroutine. Its single blocking
      // point is the m_pause_ui loop, and everything after that loop is teardown and the return to
      // the garage.
      MachUIWindowManager.StartTransitionOffs();
      // Fetched up front; its "PreRace_Fade" is popped only after the garage scene has been
      // unloaded.
      ScreenFader mui_fader = BaseMonoSingleton<UI_Attach, UI_Attach>.Instance.GetScreenFaderAttachPoint().GetComponent<ScreenFader>();

      // Initial lighting settings must be read before starting.
      AmbientMode ambient_mode = RenderSettings.ambientMode;
      // The four ambient values are restored after leave_raceday, since loading the race scenes
      // replaces the active RenderSettings.
      Color ambient_light_color = RenderSettings.ambientLight;
      Color ambient_equator_color = RenderSettings.ambientEquatorColor;
      Color ambient_ground_color = RenderSettings.ambientGroundColor;

      // Game_state.GetGameStatePolicy() is for enabling loading screen behavior based on kiosk mode.
      // Force the loading screens to default during kiosk mode.   It enables the loading periods to function properly.
      if (force_default_loading_screen() || GSProxy.gameState.GetGameStatePolicy().shouldUseDefaultLoadingScreen)
      {
        // Both branches push "RaceRunnerPreLoad", and the single PopLoad after the race loader
        // scene loads balances whichever branch ran.
        Globals.LoadingIndicator.SetLoadingIndicator(LoadingIndicatorFactory.CreateLoadingIndicator<LevelLoadingIndicator>(LoadingIndicatorFactory.IndicatorType.GENERIC));
        Globals.LoadingIndicator.PushLoad("RaceRunnerPreLoad");
      }
      else
      {
        LevelLoadingIndicator_Track track_loading_screen = LoadingIndicatorFactory.CreateLoadingIndicator<LevelLoadingIndicator_Track>(LoadingIndicatorFactory.IndicatorType.TRACK_LOADING);
        Globals.LoadingIndicator.SetLoadingIndicator(track_loading_screen);

        // In the track branch, the loading screen content is awaited here and its returnValue is
        // passed to the track loading screen before anything else unloads.
        DORNEMEXCoroutine<TrackLoadingScreenResults> track_loading_coroutine = TrackLoadingScreenProvider.LoadRandomLoadingScreenForTrack(eventInfo);
        Globals.LoadingIndicator.PushLoad("RaceRunnerPreLoad");
        yield return track_loading_coroutine.theCoroutine;
        
        track_loading_screen.SetInformation(track_loading_coroutine.returnValue);
      }

      yield return null;

      // Keeps waiting until both the transition-offs end and the last screen unload
      // finishes.
      while (MachUIWindowManager.TransitionOffsAreActive() || MachUIScreenLibrary.LastUnloadOpIsStillInProgress())
      {
        yield return null;
      }

      // Clean up trans-level movies.
      UIMovieController ui_movie_controller = BaseMonoSingleton<UI_Attach, UI_Attach>.Instance.GetVideoCanvasObject();
      // Remembered so that only a movie that was playing before the race is restarted when the
      // garage returns.
      bool movie_was_playing = false;
      if (ui_movie_controller != null)
      {
        movie_was_playing = ui_movie_controller.IsPlaying();
        if (movie_was_playing)
        {
          yield return ui_movie_controller.StopMovie();
        }
        ui_movie_controller.gameObject.SetActive(false);
      }

      yield return UIGarage.UnloadGarageScene();
      mui_fader.PopFader("PreRace_Fade");

      Settings.Data sd = GSProxy.playerState.GetSettingsData();

      PlatformProxy.platformUserFeatures.GetPresenceFeatures().SetUsersPresenceToRacing(eventInfo.track);

      // Installed before the race scenes load so that leaving the contest can clear m_pause_ui.
      OverlayHelper.LeaveContestHandler = raceday_exit_handler;

      // The options hub is created per event here. It is read for the multiplayer check and pack
      // size, and it is destroyed only after its results handler has been handed to rh.
      DORNEMEXOptionsHub.Create(eventInfo);
      UICar.Shutdown();
      yield return null;
      CarManager.CarManager.UnloadUnusedChassisForRace();
      // Loading the empty scene before the raceday banks means the menu level is gone while race
      // audio loads.
      yield return SceneManager.LoadSceneAsync(EMPTY_LOADER_SCENE);
      yield return DORNEMEXAudio.LoadRacedayBanks();
      yield return DORNEMEXAudio.mixerManager.LockMixer(Mixer.SPOTTER);

      // Only a non-SPEAKERS spotter setting is rerouted; leave_raceday sends it back.
      if (sd.spotterOutput != SpeakerOutput.SPEAKERS)
      {
        yield return route_spotter_to_appropriate_audio_port(sd.spotterOutput);
      }

      yield return DLCManager.UpdateDLC();

      // Add enough spots for all players, plus enough spots for AI to match what the player would see at this event.
      PackSizeRules.EventType event_type = PackSizeRules.EventType.Singleplayer;
      // Profiling takes precedence, then Multiplayer (more than one local player or a multiplayer
      // hub), and otherwise Singleplayer. For example, two local players with profiling on still
      // give Profiling.
      if (Policy.ProfileEachEvent())
      {
        event_type = PackSizeRules.EventType.Profiling;
      }
      // Exhibition race overrides to splitscreen type, but profiling overrides the splitscreen race type.
      else if (GSProxy.gameState.GetPlayerCount() > 1 || DORNEMEXOptionsHub.IsMultiplayer())
      {
        event_type = PackSizeRules.EventType.Multiplayer;
      }

      int participant_count = DORNEMEXOptionsHub.GetRealPackSizeForEvent(eventInfo, event_type);
      // The global car list is replaced with one sized by the hub's real pack size. This must
      // happen before appearances are unloaded and reloaded, because the loads read this list.
      CarList.GetGlobal().SetParticipants(GSProxy.gameState.MakeCarList(participant_count));

      // A race consumes a trial race only when the list holds at least one player car; the same
      // flag later decides whether trial info is shown.
      bool race_counts_as_trial = CarList.GetGlobal().CountPlayers() > 0;
      if (race_counts_as_trial)
      {
        yield return GameTrial.ConsumeRace();
      }

      // Cannot unload car appearances until we've made the list that decides which to unload.
      yield return CarAppearanceManager.UnloadAllCarAppearances();
      // Now it's good.
      yield return load_car_appearances();
      yield return Resources.UnloadUnusedAssets();
      // The race loader scene is loaded last, after appearances are in memory and unused assets
      // are freed.
      yield return SceneManager.LoadSceneAsync(RACE_LOADER_SCENE);

      yield return null;
      Globals.LoadingIndicator.PopLoad("RaceRunnerPreLoad");

      // Input stays in AT_TRACK mode until teardown switches it back to UI.
      InputSys.Global().SetUpdateMode(InputSystemUpdateModeType.AT_TRACK);

      DORNEMEXAudio.spotterPlayer.Start();

      // Use m_pause_ui to pause the UI until the RaceInterface pops up. Once the race is over, the UI will be paused again.
      m_pause_ui = true;

      // Polls once per frame until raceday_exit_handler clears the flag; nothing else in this
      // class clears it.
      while (m_pause_ui)
      {
        yield return null;
      }

      DORNEMEXAudio.spotterPlayer.Stop();

      // This tears down all the race-related stuff.
      yield return leave_raceday();

      InputSys.Global().SetUpdateMode(InputSystemUpdateModeType.UI);

      // Restores the lighting captured before the race scenes were loaded.
      RenderSettings.ambientMode = ambient_mode;
      RenderSettings.ambientLight = ambient_light_color;
      RenderSettings.ambientEquatorColor = ambient_equator_color;
      RenderSettings.ambientGroundColor = ambient_ground_color;

      DORNEMEXRenderPipeline gp = DORNEMEXRenderPipeline.TryGlobal();
      // TryGlobal may return null; in that case the lighting mode reset is skipped.
      if (gp != null)
      {
        gp.SetSceneLightingMode(DORNEMEXSceneLightingMode.Default);
      }

      MonoLazySingleton<DORNEMEXShadowQualitySettings>.Instance.ClearRacedaySettingsFlag();
      MonoLazySingleton<DORNEMEXShadowQualitySettings>.Instance.ApplyDefaultUISettings();

      PlatformProxy.platformUserFeatures.GetPresenceFeatures().SetUsersPresenceToInMenus(true);
      DORNEMEXAudio.musicPlayer.Play(4.5f);

      yield return Resources.UnloadUnusedAssets();

      // Results are read from the hub before Destroy, so this order must be kept.
      rh.HandleResults(DORNEMEXOptionsHub.GetGlobal().GetRaceResultsHandler());
      DORNEMEXOptionsHub.GetGlobal().Destroy();

      // Unload MP car appearances and reset profiles so that users could upload new a new appearance after going back to garage
      unload_mp_car_appearances();

      // We are back from raceday, reload league state in the car manager before returning to profile screens
      yield return CarManager.CarManager.ReloadAllLeaguesForFrontEnd();
      // League state and UI cars are reloaded before the garage scene, so the garage opens on
      // front-end data.
      yield return UICar.ReloadAfterReturningFromTrack();

      yield return UIGarage.LoadGarageScene();

      MonoLazySingleton<UISceneWrangler>.Instance.EnableScene();

      // OK, this is a little hacky.
      // Really, we want something that says the movie will be playing in a specific region.
      // For now, though, the garage is the only case where we actually have a full-screen movie playing.
      // This also means we don't have to worry about doing it in Update.
      if (ui_movie_controller != null)
      {
        // The movie object is reactivated and given one frame before PlayMovie.
        ui_movie_controller.gameObject.SetActive(true);
        yield return null;

        if (movie_was_playing)
        {
          ui_movie_controller.PlayMovie();
          // With the pre-decrement, the loop waits at most 499 frames for IsPlaying to become
          // true, then continues without it.
          int inf_loop_detector = 500;
          while (!ui_movie_controller.IsPlaying() && --inf_loop_detector > 0)
          {
            yield return null;
          }
        }
      }

      if (race_counts_as_trial)
      {
        // Shown only when this race consumed a trial race.
        yield return GameTrial.MaybeDisplayTrialInfo(true);
      }
    }

    public static IEnumerator DoRace(IUIRaceEntryHandler rh, IEventInfo eventInfo)
    {
      // The return value of LeagueIsUnlocked is not read here.
      InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.LeagueIsUnlocked(LeagueManager.GetCurrentLeagueId());

      // The effects mixer is held at relative volume 0 for the whole round trip and set back to
      // 1.0 once do_race_impl finishes.
      DORNEMEXAudio.mixerManager.SetVolumeRelative(Mixer.EFFECTS, 0.0f);
      yield return DORNEMEXCoroutine.StartCoroutine(do_race_impl(rh, eventInfo));
      DORNEMEXAudio.mixerManager.SetVolumeRelative(Mixer.EFFECTS, 1.0f);
    }
  }

  public class UIReentryLoadScreenReleaser : MonoBehaviour
  {
    /// <summary>
    /// Pops the "UIReentryLoader" entry pushed in leave_raceday. This happens one second plus a
    /// frame after Start, or when the object is destroyed if that comes first. m_popped keeps it to
    /// a single TryPopLoad.
    /// </summary>
    bool m_popped;

    void pop()
    {
      if (!m_popped)
      {
        Globals.LoadingIndicator.TryPopLoad("UIReentryLoader");
        m_popped = true;
      }
    }

    IEnumerator Start()
    {
      yield return new WaitForSeconds(1.0f);
      yield return null;
      pop();
    }

    void OnDestroy()
    {
      pop();
    }
  }


  public class UIW_MenuJoystick : MonoBehaviour
  {
    public event System.Action e_onJoystickUp;
    public event System.Action e_onJoystickDown;
    public event System.Action e_onJoystickLeft;
    public event System.Action e_onJoystickRight;

    void Update()
    {
      // Need this application play check to stop errors
      if (Application.isPlaying)
      {
        // Reads player 0 each frame. Several directions hit in the same frame raise several
        // events, in the order up, right, down, left, and an event with no subscribers is skipped.
        var pci = InputSys.Global().GetPlayerControls(0);
        if (pci.ButtonHit(GameDigitalControlType.UI_UP))
        {
          if (e_onJoystickUp != null)
          {
            e_onJoystickUp.Invoke();
          }
        }
        if (pci.ButtonHit(GameDigitalControlType.UI_RIGHT))
        {
          if (e_onJoystickRight != null)
          {
            e_onJoystickRight.Invoke();
          }
        }
        if (pci.ButtonHit(GameDigitalControlType.UI_DOWN))
        {
          if (e_onJoystickDown != null)
          {
            e_onJoystickDown.Invoke();
          }
        }
        if (pci.ButtonHit(GameDigitalControlType.UI_LEFT))
        {
          if (e_onJoystickLeft != null)
          {
            e_onJoystickLeft.Invoke();
          }
        }
      }
    }
  }

  public class LoadUIScene : MonoBehaviour
  {
    /// <summary>
    /// Both movie and UI init references must be set in the inspector, because Update dereferences
    /// them without checks.
    /// </summary>
    [SerializeField]
    private string m_sceneName = null;
    [SerializeField]
    private PlayIntroMovie m_movie_play = null;
    [SerializeField]
    private UIInit m_uiinit = null;

    IEnumerator Start()
    {
      // Make sure the game services are inited before going to the menu. Otherwise, things will break hard and the app
      // will crash without us understanding why.
      while (!Globals.AppManager.IsInited())
      {
        yield return null;
      }

      if (PlatformProxy.platformFeatures.GetCommandLineParams().ShouldResetGraphics())
      {
        Resolution[] resolutions = Screen.resolutions;
        // Takes the last entry of Screen.resolutions as the maximum and applies it fullscreen.
        int max_resolution_index = resolutions.Length - 1;

        // Go ahead and start in fullscreen at the max resolution to allow users to adjust down if desired.
        Screen.SetResolution(resolutions[max_resolution_index].width, resolutions[max_resolution_index].height, true);
      }
    }

    void Update()
    {
      // The target scene loads only once both the intro movie has finished and the UI init
      // component reports ready.
      if (m_movie_play.IsMovieDone() && m_uiinit.IsInited())
      {
        SceneManager.LoadScene(m_sceneName);
      }
    }
  }

  public class PlayIntroMovie : MonoBehaviour
  {
    /// <summary>
    /// Set one frame after the movie ends, or after that single frame when the intro is skipped;
    /// LoadUIScene polls it through IsMovieDone.
    /// </summary>
    bool is_movie_done = false;
    bool has_started_movie = false;

    bool should_play_intro()
    {
      // The intro is skipped when a pending invite is reported, so the menu is reached without
      // waiting on the movie.
      if (PlatformProxy.SneakIsInvitePendingPotentiallyBeforeUserBegun())
      {
        return false;
      }
      return true;
    }

    IEnumerator play_intro_movie()
    {
      if (should_play_intro())
      {
        yield return BaseSingleton<MoviePlayer>.Instance.PlayFullscreenMovie("Intros/GameIntro", MoviePlayer.PlaybackFlags.ALLOW_SKIP);
      }
      
      yield return null;
      is_movie_done = true;
    }

    void Update()
    {
      // The coroutine is started from the first Update rather than from Start, and
      // has_started_movie keeps it to one start.
      if (!has_started_movie)
      {
        has_started_movie = true;
        StartCoroutine(play_intro_movie());
      }
    }

    public bool IsMovieDone()
    {
      return is_movie_done;
    }
  }

  public class TrialPlatformTweaker : MonoBehaviour
  {
    [SerializeField]
    private ButtonPrompt m_accept_button = null;

    [SerializeField]
    private TextMeshProUGUI m_upsell_txt = null;

    // Use this for initialization
    void Start()
    {
      // Trial popups can happen very early, before a marketplace is available.
      IPlatformMarketplace marketplace = PlatformProxy.platformUserFeatures.GetMarketplace();
      // With no marketplace, both texts are left as they are; each target field is optional and
      // filled only when set.
      if (marketplace == null)
      {
        return;
      }
      if (m_accept_button != null)
      {
        string button_text = string.Format("Go to {0}", marketplace.GetMarketplaceName());
        m_accept_button.SetButtonPromptText(button_text);
      }
      if (m_upsell_txt != null)
      {
        string trial_warning = string.Format("You have no more races available.\nTo continue playing, please purchase the full version of {0} in the {1}.", Util.GetProductName(), marketplace.GetMarketplaceName());
        m_upsell_txt.text = trial_warning;
      }
    }
  }

  public class CoreRunner : MonoPersistentLazySingleton<CoreRunner>
  {
    /// <summary>
    /// m_allow_disable is set on a clean exit from Run or when the application quits.
    /// </summary>
    bool m_allow_disable = false;
    bool run_once = true;

    public IEnumerator Run()
    {
      // Each startup step is wrapped in its own push/pop loading entry. DLC is mounted before the
      // spotter is reset and before MainRunner runs.
      Globals.LoadingIndicator.PushLoad("DLC Mounting");
      yield return PlatformProxy.platformFeatures.GetDLCLoader().MountAllDLC();
      Globals.LoadingIndicator.PopLoad("DLC Mounting");

      Globals.LoadingIndicator.PushLoad("SpotterManager Loading");
      DORNEMEXAudio.spotterPlayer.SetToDefault();
      Globals.LoadingIndicator.PopLoad("SpotterManager Loading");

      MainRunner mr = new MainRunner();
      yield return mr.Run();

      // All DORNEMEX engine stuff has stopped executing. The following action will issue a clean exit message.
      Globals.MessageRelay.OnCleanExit();
      m_allow_disable = true;
      Application.Quit();
      yield return null;
    }

    void Update()
    {
      // Run starts on the first frame the car manager is ready; run_once stops it from starting
      // again.
      if (run_once && CarManager.CarManager.IsReady())
      {
        StartCoroutine(Run());
        run_once = false;
      }
    }

    // Mark that it is okay to disable and destroy.
    void OnApplicationQuit()
    {
      m_allow_disable = true;
    }

    void OnDisable()
    {
    }
  }

  // This is the top bar that contains the back button and so on
  public class ModeTopBar : MonoSingleton<ModeTopBar>
  {
    // This is the parent the horizontal layout
    [SerializeField]
    private CanvasGroup SubMode_CanvasGroup = null;

    [SerializeField]
    private CanvasGroup m_title_text_canvas_group = null;
    [SerializeField]
    CanvasGroup m_grunge_canvas_group = null;
    [SerializeField]
    CanvasGroup m_scrim_canvas_group = null;
    [SerializeField]
    CanvasGroup m_blur_canvas_group = null;

    /// <summary>
    /// OFF hides the bar, and any other mode shows it. ON_WITH_SCRIM and ON_WITH_BLUR also fade in
    /// their own canvas group in Update.
    /// </summary>
    public enum BarMode
    {
      OFF,
      ON,
      ON_WITH_SCRIM,
      ON_WITH_BLUR
    };
    private DORNEMEXAnimationSystem m_anim_system = new DORNEMEXAnimationSystem();

    private BarMode m_current_mode = BarMode.OFF;
    private float m_bar_fade_amt = 0.0f;
    /// <summary>
    /// Seconds for a full 0 to 1 fade. At 60 fps each frame adds about 0.111, so a full fade takes
    /// about 9 frames.
    /// </summary>
    private const float TIME_TO_FADE = 0.15f;

    /// <summary>
    /// The child animators are heading slots filled left to right. m_curr_header_idx is the next
    /// free slot and so the count shown. Slots below m_small_header_idx are shrunk "old" entries,
    /// and slots from there up to the current index are shown large.
    /// </summary>
    private Animator[] m_header_animators = null;
    private int m_curr_header_idx = 0;
    private int m_small_header_idx = 0;

    // Use this for initialization
    void Start()
    {
      // Get the components need to be used in this script
      m_header_animators = GetComponentsInChildren<Animator>();

      m_curr_header_idx = 0;

      // Grunge and scrim start hidden; the blur group keeps its scene alpha until Update fades it.
      m_grunge_canvas_group.alpha = 0.0f;
      m_scrim_canvas_group.alpha = 0.0f;
    }

    public void SetMode(BarMode new_mode)
    {
      m_current_mode = new_mode;
      // The fade amount jumps straight to its end value, so the bar's alpha changes at once rather
      // than over TIME_TO_FADE; scrim and blur still fade gradually in Update.
      m_bar_fade_amt = m_current_mode != BarMode.OFF ? 1.0f : 0.0f;

    }

    public IEnumerator SetStartingMode(BarMode bar_mode, string root_heading, string first_screen_heading)
    {
      SetMode(bar_mode);

      // Headings are only added when none exist and the root text is non-empty. With a first
      // screen heading this fills three slots (root, separator, sub); without one it fills just
      // the root.
      if (!has_heading() && root_heading != "")
      {
        if (first_screen_heading != "")
        {
          StartHeading(root_heading, first_screen_heading);
        }
        else
        {
          StartHeading(root_heading);
        }
      }
      yield return null;
    }

    private void add_next_header_string(string new_string, bool start_small)
    {
      // Set the new text
      m_header_animators[m_curr_header_idx].GetComponent<TextMeshProUGUI>().text = new_string;

      // Add an animation sequence for it and start it
      DORNEMEXAnimator new_item = new DORNEMEXAnimator(m_header_animators[m_curr_header_idx], start_small ? "ZeroToOldCategory" : "NewCategory");
      m_anim_system.PlayDecoration(new_item);

      // Determine our next indices
      ++m_curr_header_idx;
      // A small entry moves the small index up to the new count, so everything added so far counts
      // as old. For example, StartHeading(root, sub) ends with small index 2 and current index 3.
      if (start_small)
      {
        m_small_header_idx = m_curr_header_idx;
      }

      return;
    }

    public void StartHeading(string root_screen_name)
    {
      add_heading(root_screen_name, false);
    }

    public void StartHeading(string root_screen_name, string first_sub_screen_name)
    {
      add_heading(root_screen_name, true);
      add_separator(true);
      add_heading(first_sub_screen_name, false);
    }

    public void AddNewSubHeading(string new_sub_heading)
    {
      // Shrinks the entries currently shown large before appending. For example, from small 2 and
      // current 3, slot 2 shrinks, the separator takes slot 3 and the new heading takes slot 4,
      // giving small 4 and current 5.
      shrink_old_headers();

      add_separator(true);
      add_heading(new_sub_heading, false);
    }

    public void ChangeLatestSubHeading(string new_sub_heading)
    {
      // Get tear off the separator and the old sub-heading
      for (int i = 0; i < 2; ++i)
      {
        --m_curr_header_idx;
        if (m_curr_header_idx < 0)
        {
          m_curr_header_idx = 0;
        }
      }

      // Tear down all the smalls.
      shrink_old_headers();

      // Add them both back
      add_separator(true);
      add_heading(new_sub_heading, false);
    }

    public void RemoveLatestSubHeading()
    {
      // Tear off the separator and the old sub-heading
      --m_small_header_idx;
      if (m_small_header_idx < 0)
      {
        m_small_header_idx = 0;
      }
      for (int i = m_small_header_idx; i < m_curr_header_idx; ++i)
      {
        List<IAnimatableSequenceBlock> blocks = new List<IAnimatableSequenceBlock>();
        DORNEMEXAnimator new_item = new DORNEMEXAnimator(m_header_animators[i], (i == m_small_header_idx) ? "OldCategoryGoesAway" : "NewCategoryGoesAway");
        blocks.Add(new DORNEMEXAnimSequenceAnimator(new_item, blocks_until_done: true));
        DORNEMEXAnimSequence disappearing_anims = new DORNEMEXAnimSequence(blocks, false);
        m_anim_system.PlayDecoration(disappearing_anims);
      }

      // Finds the last separator below the small index; it stays 0 when there is none. When it is
      // above 0, the slot after it becomes the first large entry, clamped so it never passes the
      // current index.
      int rollback_idx = 0;
      for (int i = 0; i < m_small_header_idx; ++i)
      {
        if (m_header_animators[i].GetComponent<TextMeshProUGUI>().text == "/")
        {
          rollback_idx = i;
        }
      }

      m_curr_header_idx = m_small_header_idx;
      m_small_header_idx = rollback_idx;

      if (m_small_header_idx > 0)
      {
        ++m_small_header_idx;
      }

      if (m_small_header_idx > m_curr_header_idx)
      {
        m_small_header_idx = m_curr_header_idx;
      }

      for (int i = m_small_header_idx; i < m_curr_header_idx; ++i)
      {
        DORNEMEXAnimator new_item = new DORNEMEXAnimator(m_header_animators[i], "OldToNewCategory");
        m_anim_system.PlayDecoration(new_item);
      }
    }

    public void RemoveAllHeadings()
    {
      // Old entries below the small index play the old go-away animation and the rest play the new
      // one; both indices reset so the next heading starts at slot 0.
      for (int i = 0; i < m_curr_header_idx; ++i)
      {
        List<IAnimatableSequenceBlock> blocks = new List<IAnimatableSequenceBlock>();
        // Should only play the fade if its not the last one to go away
        DORNEMEXAnimator new_item = new DORNEMEXAnimator(m_header_animators[i], (i < m_small_header_idx) ? "OldCategoryGoesAway" : "NewCategoryGoesAway");
        blocks.Add(new DORNEMEXAnimSequenceAnimator(new_item, blocks_until_done: true));
        DORNEMEXAnimSequence disappearing_anims = new DORNEMEXAnimSequence(blocks, false);
        m_anim_system.PlayDecoration(disappearing_anims);
      }

      m_small_header_idx = 0;
      m_curr_header_idx = 0;
    }

    public void RefreshAllHeadings()
    {
      // Builds, for each shown entry, the animation its state would use when added. It calls
      // SkipToEnd on that sequence instead of playing it through the animation system.
      for (int i = 0; i < m_curr_header_idx; ++i)
      {
        List<IAnimatableSequenceBlock> blocks = new List<IAnimatableSequenceBlock>();
        DORNEMEXAnimator new_item = new DORNEMEXAnimator(m_header_animators[i], (i < m_small_header_idx) ? "ZeroToOldCategory" : "NewCategory");
        blocks.Add(new DORNEMEXAnimSequenceAnimator(new_item, blocks_until_done: true));
        DORNEMEXAnimSequence disappearing_anims = new DORNEMEXAnimSequence(blocks, false);
        disappearing_anims.SkipToEnd();
      }
    }


    public IEnumerator FadeHeadings(bool fade_in)
    {
      // Steps once immediately, then keeps stepping each frame while the alpha is strictly between
      // 0 and 1. If the alpha is already at the target, it returns without yielding.
      float fade_amount = m_title_text_canvas_group.alpha;
      fade_stuff(fade_in, ref fade_amount);

      m_title_text_canvas_group.alpha = fade_amount;

      while (fade_amount > 0.0f && fade_amount < 1.0f)
      {
        fade_stuff(fade_in, ref fade_amount);
        m_title_text_canvas_group.alpha = fade_amount;

        yield return null;
      }
    }

    private void add_separator(bool start_small)
    {
      add_next_header_string("/", start_small);
    }

    private void add_heading(string new_heading, bool start_small)
    {
      add_next_header_string(new_heading, start_small);
    }
    public bool HasHeading()
    {
      return has_heading();
    }

    /// <summary>
    /// Returns the current count minus one, so no headings gives -1 and three slots give 2.
    /// </summary>
    public int GetHeadingVisibleCount()
    {
      // Can only have one of these
      return m_curr_header_idx - 1;
    }

    private bool has_heading()
    {
      return m_curr_header_idx > 0;
    }

    private void shrink_old_headers()
    {
      for (int i = m_small_header_idx; i < m_curr_header_idx; ++i)
      {
        DORNEMEXAnimator new_item = new DORNEMEXAnimator(m_header_animators[i], "NewToOldCategory");
        m_anim_system.PlayDecoration(new_item);
      }

      m_small_header_idx = m_curr_header_idx;
    }

    private static void fade_stuff(bool should_fade_on, ref float fade_amt)
    {
      // Fade on
      if (should_fade_on)
      {
        // Are we fading on?
        if (fade_amt < 1.0f)
        {
          // Moves toward the target by deltaTime over TIME_TO_FADE and clamps to the 0 to 1 range.
          fade_amt += Time.deltaTime / TIME_TO_FADE;
          if (fade_amt > 1.0f)
          {
            fade_amt = 1.0f;
          }
        }
      }
      else
      {
        if (fade_amt > 0.0f)
        {
          fade_amt -= Time.deltaTime / TIME_TO_FADE;
          if (fade_amt < 0.0f)
          {
            fade_amt = 0.0f;
          }
        }
      }
    }

    private static void fade_canvas_group(CanvasGroup cg, bool should_fade_on)
    {
      // Fade on
      if (should_fade_on)
      {
        // Are we fading on?
        if (cg.alpha < 1.0f)
        {
          // Fixed rate of 4 per second, so a full fade takes about 0.25 seconds regardless of
          // TIME_TO_FADE.
          cg.alpha += Time.deltaTime * 4.0f;
          if (cg.alpha > 1.0f)
          {
            cg.alpha = 1.0f;
          }
        }
      }
      else
      {
        if (cg.alpha > 0.0f)
        {
          cg.alpha -= Time.deltaTime * 4.0f;
          if (cg.alpha < 0.0f)
          {
            cg.alpha = 0.0f;
          }
        }
      }
    }

    void Update()
    {
      // Update the fading
      fade_stuff(m_current_mode == BarMode.OFF ? false : true, ref m_bar_fade_amt);
      SubMode_CanvasGroup.alpha = m_bar_fade_amt;
      fade_canvas_group(m_blur_canvas_group, m_current_mode == BarMode.ON_WITH_BLUR);
      fade_canvas_group(m_scrim_canvas_group, m_current_mode == BarMode.ON_WITH_SCRIM);
    }
  }

  [RequireComponent(typeof(MeshRenderer))]
  public class UIMovieApplyToMaterial : MonoBehaviour
  {
    MeshRenderer m_mesh_renderer;

    private void Awake()
    {
      m_mesh_renderer = GetComponent<MeshRenderer>();
    }

    private void Update()
    {
      UIMovieController movie_controller = BaseMonoSingleton<UI_Attach, UI_Attach>.Instance.GetVideoCanvasObject();
      if (movie_controller != null && m_mesh_renderer != null)
      {
        // Reassigned every frame, so the mesh follows whichever movie material the controller
        // currently returns. Assigning sharedMaterial avoids creating a per-renderer material
        // copy.
        m_mesh_renderer.sharedMaterial = movie_controller.GetMovieMaterial();
      }
    }
  }
}
