/*
 * Drives replay recording and playback every fixed tick. While recording, it asks each registered
 * IReplayableElement to record the tick. During playback, it applies shuttle, fast-forward, rewind
 * and pause input, loops the replay when it reaches the end, and then asks the elements to play
 * the tick back. Race-mode restarts from the game master, hooked up by NotifyAwake, decide between
 * starting a new recording and keeping the existing data. NotifyUpdate folds camera requests made
 * during the frame into one TV camera configuration and then clears them. In screenshot builds, a
 * debug key shuttles the replay and captures a PNG on a later update.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using DORNEMEX;

public class DORNEMEXReplayController
{
  /// <summary>
  /// Background reads no replay input and only keeps the replay looping. Interactive and
  /// HighlightMode read buttons in update_replay_controls, and only Interactive reads the analog
  /// shuttle.
  /// </summary>
  public enum PlaybackMode
  {
    Interactive,	// Player may control the playback.
    Background,		// Playback is disabled.
    HighlightMode,  // Player can jump between racing highlight moments.
  };

  /// <summary>
  /// Decides what NotifyFixedUpdate does: StartNewRecording records each tick, RetainExistingData
  /// does nothing, and Playback plays back.
  /// </summary>
  public enum Mode
  {
    Playback,
    StartNewRecording,
    RetainExistingData
  };

  /// <summary>
  /// Set by the constructor and cleared by Destroy; the most recently constructed controller is the
  /// global one.
  /// </summary>
  private static DORNEMEXReplayController g_global;
  private List<IReplayableElement> m_elements;
  private DORNEMEXReplayController.Mode m_mode;
  private bool m_enable_controls;
  private DORNEMEXReplayController.PlaybackMode m_playback_mode;
  /// <summary>
  /// Highest tick played since the last rewind. Replaying a tick at or below it, as after shuttling
  /// back, turns skids off for that tick.
  /// </summary>
  private int m_replay_furthest_watched_tick;
  private bool m_skids_allowed;

  public event System.Action<Mode> StatusListener;
  public event System.Action<float> ShuttleListener;
  public event System.Action PlaybackRestartedListener;

  #region Screenshot capture

  private static bool should_setup_screenshot()
  {
    // True only in screenshot builds, and only on the frame the debug S key goes down.
    return DORNEMEX.Policy.IsScreenshotBuild()
      && DORNEMEX.InputSys.Global().Debug_GetKeyDown(DORNEMEX.Input.DORNEMEXKeyCode.S);
  }

  private static DORNEMEX.MotionBlurSettings get_motion_blur_settings()
  {
    DORNEMEX.DORNEMEXCamera camera;
    var raceCameras = DORNEMEX.Types.BaseMonoSingleton<RaceCameras.RaceCameraPackage, RaceCameras.RaceCameraPackage>.Instance;
    // Returns null when the first race camera has no DORNEMEXCamera component.
    if (raceCameras.GetCamera(0).TryGetComponent<DORNEMEX.DORNEMEXCamera>(out camera))
    {
      return camera.GetPostFXSettings().motionBlur;
    }

    return null;
  }

  private bool m_waiting_for_screenshot = false;
  private int m_target_screenshot_tick;

  /// <summary>
  /// Subscribed to the relayer's per-update event by update_replay_shuttle. It keeps running each
  /// update until the tick reaches the target, then unsubscribes itself.
  /// </summary>
  private void listen_to_take_screenshot()
  {
    int currentTick = DORNEMEXGameMaster.GetGlobal().GetPhysicsPacket().gameinfo.tick;
    if (currentTick >= m_target_screenshot_tick)
    {
      string basedir = DORNEMEX.PlatformProxy.platformFeatures.GetLocalStorage().GetLocator(DORNEMEX.LocalStorageType.USER).GetSubdir("Screenshots");
      if (!System.IO.Directory.Exists(basedir))
      {
        System.IO.Directory.CreateDirectory(basedir);
      }

      string destFilepath;
      int i = 0;
      // Picks the first unused name among screenshot0.png, screenshot1.png and so on, so existing
      // captures are never overwritten.
      do
      {
        destFilepath = System.IO.Path.Combine(basedir, $"screenshot{i}.png");
        ++i;
      } while (System.IO.File.Exists(destFilepath));

      UnityEngine.ScreenCapture.CaptureScreenshot(destFilepath);

      DORNEMEX.Types.MonoLazySingleton<DORNEMEX.TrackSupport.DORNEMEXRaceMessageRelayer>.Instance.e_OnUpdate -= listen_to_take_screenshot;
      m_waiting_for_screenshot = false;
    }
  }

  #endregion

  //----------------------------------------------------------------------------
  // PRIVATE METHODS
  //----------------------------------------------------------------------------


  private void update_replay_shuttle(DORNEMEXPauseController pc)
  {
    // The screenshot path pauses, shuttles by a fixed -1 and resumes, then returns before analog
    // shuttle input is read for this tick.
    if (should_setup_screenshot() && !m_waiting_for_screenshot)
    {
      int currentTick = DORNEMEXGameMaster.GetGlobal().GetPhysicsPacket().gameinfo.tick;

      DORNEMEX.MotionBlurSettings motionBlur = get_motion_blur_settings();
      // Changes the live settings of the first race camera; nothing here restores the value after
      // the capture.
      motionBlur.shutterAngle = 100f; // Good value: 100f;

      // Setup capture screenshot callback and wait
      m_target_screenshot_tick = currentTick;
      m_waiting_for_screenshot = true;
      DORNEMEX.Types.MonoLazySingleton<DORNEMEX.TrackSupport.DORNEMEXRaceMessageRelayer>.Instance.e_OnUpdate += listen_to_take_screenshot;

      float magnitude = -1f;

      pc.Pause();

      PhysDLL.PhysReplayShuttle(magnitude);
      ShuttleListener(magnitude);

      PhysDLL.PhysReplayResume();
      pc.Unpause();
      return;
    }

    if (DORNEMEXGameMaster.GetGlobal().ShouldEnableReplayShuttleControls() == false)
      return;

    float raw_analog = DORNEMEX.InputSys.Global().GetPlayerControls(0).GetGameControllerState().GetAnalog(DORNEMEX.Input.GameAnalogControlType.REPLAY_SHUTTLE);

    float f_analog = DORNEMEXMath.SignOf(raw_analog) * DORNEMEXMath.Map(0.25f, 1.0f, 0.0f, 1.0f, DORNEMEXMath.Abs(raw_analog));
    if (DORNEMEXMath.Abs(f_analog) > 0.001f)
    {
      pc.Pause();

      const float SECONDS_PER_TICK = (1.0f / 60.0f);
      float speed_multiply = 10;
      // The step grows with the square of the input and keeps its sign: f_analog 0.5 gives 1/60 *
      // 10 * 0.25 ≈ 0.042, and full deflection gives 10/60 ≈ 0.167.
      float magnitude = SECONDS_PER_TICK * speed_multiply * DORNEMEXMath.Square(f_analog) * DORNEMEXMath.SignOf(f_analog);

      // ShuttleListener hears only the shuttles the physics side accepted.
      if (PhysDLL.PhysReplayShuttle(magnitude))
        ShuttleListener(magnitude);
    }
  }

  private void skip_replay_to_beginning()
  {
    PhysDLL.PhysReplayRewind();
    // Resetting the furthest tick to -1 makes the next played tick count as new, so skids come
    // back on.
    m_replay_furthest_watched_tick = -1;
    m_skids_allowed = true;
  }

  private static void update_highlight_mode_controls(DORNEMEX.Input.IPlayerControls playcon)
  {
    // Forward wins when both buttons are hit in the same frame.
    bool ff_hit = playcon.ButtonHit(DORNEMEX.Input.GameDigitalControlType.REPLAY_FF);
    bool rew_hit = playcon.ButtonHit(DORNEMEX.Input.GameDigitalControlType.REPLAY_REW);

    if (ff_hit || rew_hit)
      DORNEMEXGameMaster.GetGlobal().GetReplayHighlightsController().SkipToClip(ff_hit ? 1 : -1);
  }

  private void update_replay_controls()
  {
    var pause_con = DORNEMEXPauseController.GetGlobal();
    DORNEMEX.Input.IPlayerControls playcon = DORNEMEX.InputSys.Global().GetPlayerControls(0);

    if (DORNEMEXGameMaster.GetGlobal().ShouldEnableReplayShuttleControls())
    {
      switch (m_playback_mode)
      {
        case DORNEMEXReplayController.PlaybackMode.Interactive:
          {
            if (playcon.ButtonHit(DORNEMEX.Input.GameDigitalControlType.REPLAY_FF))
            {
              // Fast-forward leaves the game paused through the pause controller.
              PhysDLL.PhysReplayFastForward();
              pause_con.Pause();
            }
            else if (playcon.ButtonHit(DORNEMEX.Input.GameDigitalControlType.REPLAY_REW))
            {
              skip_replay_to_beginning();

              this.PlaybackRestartedListener();
            }
          }
          break;

        case PlaybackMode.HighlightMode:
          {
            update_highlight_mode_controls(playcon);
          }
          break;
      }
    }

    // Pause toggling works in every playback mode that reaches here, but it is ignored once the
    // replay is at its end.
    if (playcon.ButtonHit(DORNEMEX.Input.GameDigitalControlType.REPLAY_PAUSE) && !PhysDLL.PhysReplayIsAtEnd())
      pause_con.TogglePaused();
  }

  private void notify_restart_new_race_mode(PhysType.RaceMode rm)
  {
    // Burnout and sleepy practice keep the current recording, and any other race mode starts a new
    // one. StatusListener is raised even when the mode has not changed.
    bool practicing = rm == PhysType.RaceMode.VRM_BURNOUT_MODE
      || rm == PhysType.RaceMode.VRM_SLEEPY_PRACTICE;
    m_mode = practicing ? Mode.RetainExistingData : Mode.StartNewRecording;
    StatusListener(m_mode);
  }

  private void ensure_replay_keeps_running(DORNEMEXPauseController pc)
  {
    // At the end, the replay loops from the start. Otherwise a paused replay is unpaused, which
    // keeps a Background replay running.
    if (PhysDLL.PhysReplayIsAtEnd())
    {
      skip_replay_to_beginning();
      PhysDLL.PhysReplayResume();
    }
    else if (pc.IsPaused())
    {
      pc.Unpause();
    }
  }

  //----------------------------------------------------------------------------
  // PUBLIC METHODS
  //----------------------------------------------------------------------------

  public DORNEMEXReplayController()
  {
    g_global = this;
    m_elements = new List<IReplayableElement>(256);
    m_mode = Mode.StartNewRecording;
    m_playback_mode = PlaybackMode.Interactive;

    m_replay_furthest_watched_tick = -1;
    m_skids_allowed = true;

    PlaybackRestartedListener += () => { }; // needed otherwise it nulls the delegate when this event is invoked without listeners.
    ShuttleListener += (float f) => { };
    StatusListener += (Mode x) => { };
  }

  public void NotifyAwake()
  {
    // Until this runs, race-mode restarts do not switch between recording modes.
    DORNEMEXGameMaster.GetGlobal().RestartNewRaceModeEvent += notify_restart_new_race_mode;
  }

  public void Destroy()
  {
    g_global = null;
  }

  public static DORNEMEXReplayController TryGlobal()
  {
    return g_global;
  }

  public static DORNEMEXReplayController GetGlobal()
  {
    // Asserts that the controller exists; TryGlobal returns null instead of asserting.
    DORNEMEXDebug.Assert(g_global != null);
    return g_global;
  }

  /// IReplayableElement(en)s add themselves to this list with their Awake() functions
  /// playback mode events are passed to the elements via the list, in order Updates occur.
  public void Register(IReplayableElement e)
  {
    m_elements.Add(e);
  }

  public void StartPlaybackMode(DORNEMEXReplayController.PlaybackMode playback_mode)
  {
    DORNEMEXPauseController pc = DORNEMEXPauseController.GetGlobal();

    // Playback may not be started twice and is for single player only. The whole switch happens
    // between Pause and Unpause.
    DORNEMEXDebug.Assert(IsPlaybackMode() == false);
    DORNEMEXDebug.Assert(DORNEMEXOptionsHub.IsMultiplayer() == false);

    pc.Pause();

    m_playback_mode = playback_mode;

    m_mode = Mode.Playback;
    StatusListener(m_mode);

    // Starts the replay, rewinds it and resumes it, and resets furthest-tick tracking the same way
    // skip_replay_to_beginning does.
    PhysDLL.PhysReplayPlayBegin();
    PhysDLL.PhysReplayRewind();
    PhysDLL.PhysReplayResume();
    m_replay_furthest_watched_tick = -1;
    m_skids_allowed = true;

    pc.Unpause();
  }

  public bool IsPlaybackMode()
  {
    return m_mode == Mode.Playback;
  }

  public bool SkidsAllowed()
  {
    return m_skids_allowed;
  }

  public void SetPlaybackMode(DORNEMEXReplayController.PlaybackMode m)
  {
    m_playback_mode = m;
  }

  public void HighlightModeShuttle(float amt)
  {
    DORNEMEXPauseController pc = DORNEMEXPauseController.GetGlobal();
    // Pauses, shuttles by amt and resumes. The flag it sets stays true until NotifyFixedUpdate
    // clears it at the start of the next tick.
    pc.Pause();
    if (PhysDLL.PhysReplayShuttle(amt))
      ShuttleListener(amt);

    PhysDLL.PhysReplayResume();
    pc.Unpause();
    m_did_highlight_shuttle = true;
  }

  private bool m_switch_tv_cam = false;
  private bool m_inhibit_tv_camera_change = false;
  private bool m_did_highlight_shuttle = false;

  public void NotifyFixedUpdate(int tick)
  {
    // Per-tick flags reset first, so skids are on and the highlight flag is clear unless playback
    // below turns skids off.
    m_skids_allowed = true;
    m_did_highlight_shuttle = false;

    if (m_mode == Mode.RetainExistingData)
      return;

    if (m_mode == Mode.StartNewRecording)
    {
      for (int i = 0; i < m_elements.Count; ++i)
        m_elements[i].UpdateRecording(tick);

      return;
    }

    // m_mode == Mode.Playback

    if (tick > m_replay_furthest_watched_tick)
      m_replay_furthest_watched_tick = tick;
    else
      m_skids_allowed = false;

    DORNEMEXPauseController pc = DORNEMEXPauseController.GetGlobal();

    // HighlightMode takes no action here; its jumps come from update_replay_controls and
    // HighlightModeShuttle.
    switch (m_playback_mode)
    {
      case DORNEMEXReplayController.PlaybackMode.Interactive:
        {
          update_replay_shuttle(pc);

          if (!pc.IsPaused())
            ensure_replay_keeps_running(pc);
        }
        break;

      case DORNEMEXReplayController.PlaybackMode.Background:
        {
          ensure_replay_keeps_running(pc);
        }
        break;
    }

    // Elements play back in registration order, after shuttle and loop handling for this tick.
    for (int i = 0; i < m_elements.Count; ++i)
      m_elements[i].UpdatePlayback(tick);
  }

  public void NotifyUpdate()
  {
    // Only after everyone else has received notification of update.
    switch (m_mode)
    {
      case Mode.Playback:
        {
          if (DORNEMEXReplayController.PlaybackMode.Background != m_playback_mode)
            update_replay_controls();

          // Any mode other than Interactive restricts the TV camera to ClassicOnly.
          bool free_camera = m_playback_mode != PlaybackMode.Interactive;
          uint config = 0;

          if (free_camera)
          {
            config |= PhysType.TVCamFlags.ClassicOnly;
          }

          if (m_switch_tv_cam)
          {
            config |= PhysType.TVCamFlags.SwitchCamera;
          }

          if (m_inhibit_tv_camera_change)
          {
            config |= PhysType.TVCamFlags.PreserveCurrentOrigin;
          }

          // Requests from SwitchTVCamera and InhibitTVCameraChange are applied here and then
          // cleared. Outside playback they are neither applied nor cleared, so they stay pending.
          PhysDLL.CameraConfigureTV(config);

          m_switch_tv_cam = false;
          m_inhibit_tv_camera_change = false;
          }
          break;
      } // switch
    } // NotifyUpdate

    public void SwitchTVCamera()
    {
      m_switch_tv_cam = true; // apply next frame....
    }

    public void InhibitTVCameraChange()
    {
      m_inhibit_tv_camera_change = true;
    }

    public bool DidHighlightShuttle()
    {
      // True only between a HighlightModeShuttle call and the start of the next fixed update.
      return m_did_highlight_shuttle;
    }

}
