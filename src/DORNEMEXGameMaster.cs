/*
 * Runs one racing event. Startup pushes the track terrain, chassis, stage, heat and qualifying
 * setup into the native physics library through PhysDLL, then starts physics, creates the cars and
 * the viewport manager, and subscribes to the record provider's lap and race-over events. On each
 * frame, NotifyUpdate refreshes the physics packet, the deity message, the flag and stage status
 * and the cameras, in that order, so later steps read fresh data. NotifyContestOver and
 * NotifyEventOver close a session: they consolidate records and send results to result handlers,
 * standings, leaderboards and analytics. The constructor sets a static global that Destroy clears,
 * and most public methods are thin queries over the cached packet, deity message or viewport
 * manager.
 */
using System.Collections.Generic;
using DORNEMEX.GameState;
using static DORNEMEX.GameState.SeasonProgress;
using DORNEMEX.Game;
using DORNEMEX.Input;
using PhysType;
using DORNEMEX.Types;
using WebAPI;
using DORNEMEX.Globals;
using DORNEMEX;

public class DORNEMEXGameMaster
{
   ////////////////////////////////////////////////////////
   //  PHYSICS STATUS

   private static DORNEMEXGameMaster g_global;
   /// <summary>
   /// Car-list indices of the human players, in car-list order. A player's index is its position in
   /// this array, so player 0 is the first player car found, and an empty array means spectator
   /// mode.
   /// </summary>
   private int[] m_player_cars;
   /// <summary>
   /// True from the end of Startup until Destroy. NotifyUpdate does nothing while it is false.
   /// </summary>
   private bool m_enabled;
   private int m_ai_custom_strength;
   private CRecordProvider m_record;
   private LPhysicsPacket m_physics_packet;
   private LDeityMessage m_deity_msg;
   private StageStatus m_stage_status;
   private bool m_force_ai;
   /// <summary>
   /// Last flag seen in the deity message. RF_INVALID after Startup means no flag has been seen
   /// yet, so the first real flag is stored without raising FlagStateChangedEvent.
   /// </summary>
   private RaceFlag m_current_flag;
   private Overlay.ISeasonStandingState m_season_standing_state;
   private ICareerStatus m_career_status_state;
   /// <summary>
   /// Set once NotifyContestOver runs and cleared by NotifyNewRaceMode. It keeps
   /// NotifyAboutToRestartRaceMode from reporting the same contest twice.
   /// </summary>
   private bool m_did_notify_contest_over;
   /// <summary>
   /// Counts down once per unpaused NotifyUpdate. IsSafeToPause returns true only at zero, so after
   /// it is set to 1 at least one unpaused frame must pass first.
   /// </summary>
   private int m_countdown_to_safe_pause;
   /// <summary>
   /// When nonzero, the next NotifyUpdate whose physics tick differs from this value toggles pause
   /// and clears it back to zero.
   /// </summary>
   private int m_single_step_tick;
   private UnengagedPlayerDetector m_unengaged_player_detector;
   private DORNEMEXReplayHighlightsController m_replay_highlights_controller;
   private CleanDriverDetector m_player0_clean_driver_detector;

   /////////////////////////////////////////////////////////
   //  CAMERAS

   private ViewportManager m_viewport_mgr;

   ////////////////////////////////////////////////////////
   //  CONTEST SUMMARY
   public event System.Action AbandonModeEvent;
   public event System.Action CautionSkipped;
   public event System.Action<int,CamTypeProperties> CameraChangedEvent;
   public event System.Action<int, int> FocusCarChangedEvent;
   public event System.Action<RaceFlag> FlagStateChangedEvent;
   public event System.Action<RaceMode> ContestResultsAreReadyEvent;
   public event System.Action<RaceMode> RestartNewRaceModeEvent;
   public event System.Action AboutToRestartNewRaceModeEvent;

   ////////////////////////////////////////////////////////
   //  REPLAY SHUTTLE
   private bool m_replay_shuttle_enabled_in_blimpcam;
   ////////////////////////////////////////////////////////
   //  PRACTICE / QUALIFY GOALS

   private bool m_practice_goal_beaten;
   private bool m_qualify_goal_beaten;

   // Helper functions

   static private int[] find_player_cars(CarList cl)
   {
      // Collects, in ascending order, every car-list index whose car reports IsPlayerCar.
      System.Collections.Generic.List<int> found = new System.Collections.Generic.List<int>();
      for (int i=0;i<cl.Count();i++)
         if (cl[i].IsPlayerCar())
            found.Add(i);
      return found.ToArray();
   }
    
   static private LPhysicsPacket get_physics_packet(int num_viewports)
   {
      // get the basic physics packet
      LPhysicsPacket pp = new LPhysicsPacket();
      // The library fills the packet with one entry per viewport it supports. The array is then
      // cut down so callers see only the viewports in use; for example, 4 entries with 2 viewports
      // leave 2.
      PhysDLL.LMPhysicsGetPacket(pp, num_viewports);
      // shrink the viewport array if necessary
      if (num_viewports < pp.viewport.Length)
         System.Array.Resize<LViewportInfo>(ref pp.viewport, num_viewports);
      return pp;
   }

   ////////////////////////////////////////////////////////
   //  phys DLL wrapper
   private void update_deity_message()
   {
      // Fills the existing m_deity_msg object in place, so anyone holding the reference returned
      // by GetDeityMessage sees the update.
      PhysDLL.DeityGetMessage(m_deity_msg);
   }

   //--------------------------------------
   private void update_stage_status()
   {
      // The state is read before the refresh so the code can see the moment the stage turns
      // yellow, not every frame it stays yellow.
      StageState  prev_state = m_stage_status.state;
      PhysDLL.StageGetStatus(m_stage_status);
      // Fires only on a change into StageYellow. The placing list is built once per stage end and
      // handed to the stage result handler.
      if (prev_state != m_stage_status.state && m_stage_status.state == StageState.StageYellow)
      {
         IStageResultHandler handler = DORNEMEX.GameState.GSProxy.gameState.GetStageResultHandler();
         if (handler != null)
         {
            CarList cl = CarList.GetGlobal();
            LPlaceList place_list;

            PhysDLL.LMPhysicsGetPlaceList(out place_list);
            // Entry i holds the car in place i, with place 0 first, paired with that car's
            // participant id from the global car list.
            StageCarID[] car_placing = new StageCarID[place_list.cnt];
            for (int i = 0; i < place_list.cnt; ++i)
            {
               int car = place_list.car_by_place[i];

               car_placing[i].car = car;
               car_placing[i].participant_id = cl[car].passport.participant_id;
            }

            // Skipped when the game state has no stage result handler; the stage status is still
            // updated.
            handler.NotifyStageComplete(car_placing);
         }
      }
   }

   //--------------------------------------
   // Notifications

   // Flag helpers
   private void update_flag_status()
   {
      // Must run after update_deity_message so the flag comes from this frame's message.
      RaceFlag flag = m_deity_msg.race_flag;

      if (m_current_flag == flag)
         return;

      bool notify = (m_current_flag != RaceFlag.RF_INVALID);
      m_current_flag = flag;

      // With no subscribers besides the no-op one added in Startup, raising the event directly
      // cannot throw on a null delegate.
      if (notify)
         FlagStateChangedEvent(m_current_flag);
   }

   static private int make_random_seed()
   {
      // A zero seed makes every start use the same seed.
      if (DORNEMEX.Policy.ForceConsistentStart())
         return 0;
      System.Random dice = new System.Random();
      // Packs two draws in the range 0 to 65534 into the low and high 16 bits of one seed.
      return dice.Next(65535) | (dice.Next(65535) << 16);
   }

   private void notify_race_over(int car, int laps_down, int laps_led, float racetime, int current_place)
   {
      DORNEMEX.GameState.INetGameModel model = DORNEMEX.GameState.GSProxy.gameState.GetNetGameModel();
      if (model == null)
         return;
      DORNEMEX.GameState.INetGameConnection connection = model.Connection();
      if (connection == null)
         return;
      // Returns -1 for AI cars and 1 or more for extra local players, so only player 0's finishing
      // time is sent to the connection.
      int player_idx = GetPlayerIndex(car);
      if (player_idx != 0) // only the first player submits race times
         return;
      // Requires both a net game model and its connection; without either, the race time is
      // dropped without any error.
      connection.SubmitRaceTime(racetime, laps_down, current_place);
   }

   private void notify_new_lap(int car, int lap, float time, int pos)
   {
      // A negative index means an AI car, whose laps are not tracked here.
      int player_idx = GetPlayerIndex(car);
      // only record and analyze player laps
      if (player_idx < 0)
         return;
      // don't do anything on the first "new lap", since that's just spawning and rolling into
      // the loop
      if (lap == 0)
         return;
      LeagueId league = LeagueManager.GetCurrentLeagueId();
      TrackRecord tr = DORNEMEX.GameState.GSProxy.playerState.GetTrackRecord(league, 
         DORNEMEXOptionsHub.GetGlobal().GetEventInfo().track.id, player_idx);
      // A stored fastest lap of about zero counts as unset, so the first counted lap always
      // replaces it; after that only a faster time does.
      if (UnityEngine.Mathf.Approximately(tr.fastest_lap, 0.0f) || tr.fastest_lap > time)
         tr.fastest_lap = time;
      if (player_idx == 0)
      {
         // The clean-driver rating is taken and reset every lap for player 0, so each submitted
         // lap carries the rating for that lap alone. The reset happens even when there is no
         // connection.
         int rating = m_player0_clean_driver_detector.GetRating();
         m_player0_clean_driver_detector.Reset();
         var model = DORNEMEX.GameState.GSProxy.gameState.GetNetGameModel();
         if (model != null)
         {
            var connection = model.Connection();
            if (connection != null)
               connection.SubmitLapTime(time, rating);
         }
      }
   }

   /// <summary>
   /// Called by NotifyContestOver only after a race that was not abandoned and whose record has
   /// already been consolidated. It feeds the same race into the result handler, season standings,
   /// scenarios, AI anger, leaderboards and analytics.
   /// </summary>
   private void update_race_results()
   {      
      // so much to be done, so lets get moving!
      if (IsSpectatorMode())
         return;
      
      ////////////////////////////////////////////////////
      //  SETUP

      int player = GetPlayerCar(0);
      DORNEMEXOptionsHub hub = DORNEMEXOptionsHub.GetGlobal();
      CarList cl = CarList.GetGlobal();
      CRecordProvider record = DORNEMEXProviderManager.GetGlobal().GetRecordProvider();
      DORNEMEXTrackRatingController rating = hub.GetTrackRatingController();
      DORNEMEX.Game.RaceResultsHandler rr_handler = hub.GetRaceResultsHandler();

      // Places are zero-based, so place 0 is the win, both here and for isWinner below.
      int place = record.GetPlaceByCar(player);
      rating.UpdateRatings(record.GetBestLapTimeByCar(player), place == 0);

      DORNEMEX.Game.PlayerRaceResult.PRInput rr_params = new DORNEMEX.Game.PlayerRaceResult.PRInput();

      rr_params.car = player;
      rr_params.track_rating = rating.GetReturnRating();
      rr_params.track_length = hub.GetEventInfo().track.trackLength;

      
      // And if this is a heats event, then load the next heat

      string heat_name = null;
      // With heats active, the stage name is read before HMAdvance so it names the heat just
      // raced. Stats are only staged here, and the final stats come later from
      // update_end_of_race_heat_results.
      if (PhysDLL.HMHeatsAreActive())
      {
         heat_name = DORNEMEX.HeatHelper.GetStageName(PhysDLL.HMGetCurrentStageIdx());

         PhysDLL.HMAdvance();
         Overlay.OverlayHelper.SkipPlayerlessHeats();

         // [DORNEMEX::BUG 29224] No stats should update until all the results are final. For that we need to move through all
         // heats first before finalizing the results.

         // Notify the race result handler that the FINISH_RACE stage is complete
         rr_handler.NotifyRaceFinishedWithoutUpdatingPlayerStats(new DORNEMEX.Game.RaceCarPassportListSupplier(cl), record, rr_params, record.GetDamageReportByPlayer(0));
      }
      else
      {
         // Notify the race result handler that the FINISH_RACE stage is complete
         rr_handler.NotifyRaceFinished(new DORNEMEX.Game.RaceCarPassportListSupplier(cl), record, rr_params, record.GetDamageReportByPlayer(0));

         // notify SPR stuff
         if (m_season_standing_state.HasSeasonProgress())
         {
            IStageResultHandler stage_result_handler = DORNEMEX.GameState.GSProxy.gameState.GetStageResultHandler();
            List<DORNEMEX.GameState.ISPParticipantRaceResults> spr_results_list = new List<DORNEMEX.GameState.ISPParticipantRaceResults>();
            // Builds one standings entry per racing car, in finishing order. Laps completed are
            // the deity lap count minus laps down; for example, 200 laps with 3 down gives 197.
            for (int i = 0; i < cl.GetRacingCarCount(); i++)
            {
               int car = record.GetCarByPlace(i);

               // Reads each car's qualifying result so the standings entry also carries its
               // qualifying place.
               PhysDLL.QMGetQualifyResult(out DetailedQualifyResult rs, car);

               SPParticipantRaceResults result = new SPParticipantRaceResults(cl[car].passport.participant_id
                  , cl[car].passport.persona_id
                  , stage_result_handler.FindTotalAccruedStagePoints(cl[car].passport.participant_id)
                  , stage_result_handler.FindTotalStageWins(cl[car].passport.participant_id) // This win will still be pending notification at this point
                  , record.GetLapsLedByCar(car)
                  , m_deity_msg.num_laps - record.GetLapsDownByCar(car)
                  , record.GetPlaceByCar(car)
                  , rs.place
                  , record.GetBestLapTimeByCar(car)
                  , rating.GetRecentSpeedRating()
                  , 0);

               spr_results_list.Add(result);
            }

            // These results are submitted only when the season standing state reports season
            // progress; otherwise standings are not touched.
            DORNEMEX.GameState.GSProxy.gameState.GetStandingsResultsHandler().SubmitRaceResults(spr_results_list.ToArray());
         }
      }

      // scenario stuff
      DORNEMEXScenario scenario = hub.GetScenario();
      // Only in the game project and only when the scenario's own CheckResult passes is the
      // scenario marked complete.
      if (DORNEMEX.Globals.AppManager.AppRunModeIsGameProject()
          && scenario != null && scenario.CheckResult())
      {
         IScenarioManager sm = DORNEMEX.GameState.GSProxy.gameState.GetScenarioManager();
         // The completed-scenario notice is sent only the first time; repeat completions just set
         // the flag again.
         if (!sm.IsCurrentScenarioComplete())
         {
            // Notify the race result handler that the COMPLETED_SCEANRIO stage is complete
            rr_handler.NotifyCompletedScenario();
         }
         sm.SetCurrentScenarioCompleted();
      }

      // get incident data for AI drivers on finish
      IParticipantAngerCoordinator pac = DORNEMEX.GameState.GSProxy.gameState.GetParticipantAngerCoordinator();
      if (pac != null)
      {
         // Every car in the list, not only racing cars, is asked whether an angry incident fired,
         // and that result is passed to the anger coordinator.
         for (int i = 0; i < cl.Count(); i++)
         {
            AIIncidentType ait = PhysDLL.AIIsAngryIncidentTriggered(i);
            pac.NotifyIncidentOccurred(cl[i].passport.participant_id, ait);
         }
      }

      LeagueId league = LeagueManager.GetCurrentLeagueId();
      var connection = DORNEMEX.GameState.GSProxy.gameState.GetNetGameModel();
      // Leaderboard data is sent only when a net game model with a live connection exists. The
      // same model is reused further down for the lobby settings fallback.
      if (connection != null && connection.Connection() != null)
      {
         LeaderboardHelper.DrivingAidsMode drivingAids = DrivingAidHelper.AreDrivingAidsExpert(
            DORNEMEX.GameState.GSProxy.playerState.GetSettingsData()
         ) ? LeaderboardHelper.DrivingAidsMode.EXPERT : LeaderboardHelper.DrivingAidsMode.NORMAL;

         float bestLapTime = record.GetBestLapTimeByCar(player);
         // A best lap above this threshold is sent as -1.
         if (bestLapTime > 1.7014117e+38f)
         {
            bestLapTime = -1;
         }

         bool isWinner = record.GetPlaceByCar(player) == 0;

         connection.SubmitLeaderboardData( hub.GetEventInfo().track.id
                                         , league
                                         , drivingAids
                                         , bestLapTime
                                         , isWinner);
      }

      // Collect data for analytics before updating player stats so we can get player progress
      // before this race.
      if (DORNEMEX.Globals.AppManager.AppRunModeIsGameProject()
         && !DORNEMEX.PlatformProxy.platformFeatures.GetCommandLineParams().IsAutomatedQATest())
      {
         IGameState gameState = DORNEMEX.GameState.GSProxy.gameState;
         var analytics = new PostRaceAnalyticsData();

         // The user id is the hash code of player 0's name, not the name itself.
         analytics.user_id = DORNEMEX.GameState.GSProxy.GetPlayerName(0).GetHashCode();
         analytics.platform = DORNEMEX.PlatformProxy.platformFeatures.GetPlatformType().platform.ToString();
         analytics.gamestate_name = gameState.GetAnalyticsName();
         analytics.league = league.ToString();
         if (hub.GetScenario() != null)
            analytics.event_name = hub.GetScenario().m_display.friendlyName;
         else
            analytics.event_name = hub.GetEventInfo().resourceId;
         analytics.track_name = hub.GetEventInfo().track.trackName;
         analytics.heat_name = heat_name;
         analytics.is_showcase = hub.GetIsShowcase();

         // player settings
         GarageSetupManager.EditorInfo info = DORNEMEXProviderManager.GetGlobal().GetGarageSetupManager().GetCurrentSetupInfo(0);
         analytics.setup_name = info.name;
         analytics.car_appearance_id = cl[player].passport.appearance_id.ToString();
         analytics.camera_type = m_viewport_mgr.GetUserPreferredCameraType(0).ToString();

         DORNEMEX.GameState.TrackSettings.Data trackSettings = gameState.GetTrackSettingsData();

         // Track settings are preferred. Without them, the cached lobby info from the net game
         // model fills only race length, flags and damage, and the custom-AI and AI-factor fields
         // stay unset.
         if (trackSettings != null)
         {
            analytics.settings = new PostRaceAnalyticsData.Settings();
            analytics.settings.race_length = trackSettings.raceLength.ToString();
            analytics.settings.ai_factor = trackSettings.aiFactor.ToString();
            analytics.settings.custom_ai = trackSettings.custom_ai;
            analytics.settings.flags = trackSettings.flag.ToString();
            analytics.settings.damage = trackSettings.damage.ToString();
         }
         else
         {
            DORNEMEX.GameState.INetLobby lobby = connection != null ? connection.GetCachedGameInfo() : null;

            if (lobby != null)
            {
               analytics.settings = new PostRaceAnalyticsData.Settings();
               analytics.settings.race_length = lobby.raceLength.ToString();
               analytics.settings.flags = lobby.flagSetting.ToString();
               analytics.settings.damage = lobby.damageMode.ToString();
            }
         }

         analytics.ai_strength = m_ai_custom_strength;

         // get qualifying place and add 1 to player finishing place
         PhysDLL.QMGetQualifyResult(out DetailedQualifyResult r, player);
         // The qualifying place is stored as returned, while the finishing place below is made
         // one-based; for a winner, place 0 becomes finish_pos 1.
         analytics.start_pos = r.place;
         // An invalid qualifying result is reported as -1 instead of its lap time.
         analytics.qualify_time = r.is_valid ? r.lap_time : -1f;
         analytics.finish_pos = place + 1;

         // Unlike the leaderboard value, this best lap is sent without the -1 substitution.
         analytics.fastest_lap = record.GetBestLapTimeByCar(player);
         analytics.total_races = DORNEMEX.GameState.GSProxy.playerState.GetPlayerTotalRacesAcrossLeagues(0);
         DORNEMEX.Input.IPlayerControls controls = DORNEMEX.InputSys.Global().GetPlayerControls(0);
         if (controls != null)
         {
            analytics.steering_wheel = controls.HasWheel();
            IMGIInputDevice device = controls.GetPrimaryDevice();
            if (device != null)
            {
               analytics.controller_name = device.GetName();
            }
         }

         // Notify backend of race completion status
         DORNEMEX.Types.BaseSingleton<NewsfeedManager>.Instance.SubmitPostRaceAnalytics(analytics);
      }
   }

   //--------------------------------------
   private void update_viewport_mgr()
   {
      // notify camera system of updates
      m_viewport_mgr.Update(m_physics_packet, 
                            (int vp, CamTypeProperties ct) => { CameraChangedEvent(vp, ct); },
                            (int vp, int focus_car) => { FocusCarChangedEvent(vp, focus_car); });
   }

   //--------------------------------------
   private void set_goal_position(ICareerStatus career_status)
   {
      // Always pushes the practice goal place, so the qualifying code holds the practice target
      // unless GetPracticeQualifyGoalTime changes it for a moment.
      PhysDLL.QMSetGoalPlace(GetPracticeGoalPosition());
   }

   /// <summary>
   /// Called from NotifyEventOver once heats have been advanced. It reports the consolidated
   /// results of all heats as one race.
   /// </summary>
   private void update_end_of_race_heat_results()
   {
      DORNEMEXOptionsHub hub = DORNEMEXOptionsHub.GetGlobal();
      CarList cl = CarList.GetGlobal();
      DORNEMEX.Game.RaceResultsHandler rr_handler = hub.GetRaceResultsHandler();
      DORNEMEXTrackRatingController rating = hub.GetTrackRatingController();
      CRecordProvider record = DORNEMEXProviderManager.GetGlobal().GetRecordProvider();

      DORNEMEXHeatRecords heats = new DORNEMEXHeatRecords();
      // Nothing is reported unless the heat records can be consolidated.
      if (heats.CollectConsolidatedResults())
      {
         // In spectator mode this falls back to car 0 so the result input still names a car; the
         // race-finished notice itself is still skipped for spectators.
         int player = GetPlayerCarOrAnyCar(0);

         DORNEMEX.Game.PlayerRaceResult.PRInput rr_params = new DORNEMEX.Game.PlayerRaceResult.PRInput();

         rr_params.car = player;
         rr_params.track_rating = rating.GetReturnRating();
         rr_params.track_length = hub.GetEventInfo().track.trackLength;

         int num_qualify_dash = DORNEMEX.HeatHelper.GetNumberOfStagesByType(HeatRules.SimpleStageType.QUALIFY_DASH);
         // The last QUALIFY_DASH stage in sequence is the one checked for player participation.
         int stage_qualify_dash = DORNEMEX.HeatHelper.FindStageByTypeAndSequence(HeatRules.SimpleStageType.QUALIFY_DASH, num_qualify_dash - 1);
         rr_params.raced_in_qualify_dash = DORNEMEX.HeatHelper.IsAnyPlayerParticipatingInStage(stage_qualify_dash);

         int num_mains = DORNEMEX.HeatHelper.GetNumberOfStagesByType(HeatRules.SimpleStageType.MAIN);
         // Mains are read from the last in sequence backwards: the last is treated as the A main,
         // the one before as the B main, and the one before that as the C main. Example: with 3
         // mains, sequences 2, 1 and 0 map to A, B and C.
         int stage_a_main = DORNEMEX.HeatHelper.FindStageByTypeAndSequence(HeatRules.SimpleStageType.MAIN, num_mains - 1);
         rr_params.raced_in_a_main = DORNEMEX.HeatHelper.IsAnyPlayerParticipatingInStage(stage_a_main);

         if (num_mains > 1)
         {
            int stage_b_main = DORNEMEX.HeatHelper.FindStageByTypeAndSequence(HeatRules.SimpleStageType.MAIN, num_mains - 2);
            rr_params.raced_in_b_main = DORNEMEX.HeatHelper.IsAnyPlayerParticipatingInStage(stage_b_main);

            if (num_mains > 2)
            {
               int stage_c_main = DORNEMEX.HeatHelper.FindStageByTypeAndSequence(HeatRules.SimpleStageType.MAIN, num_mains - 3);
               rr_params.raced_in_c_main = DORNEMEX.HeatHelper.IsAnyPlayerParticipatingInStage(stage_c_main);
            }
         }

         // Notify the race result handler that the FINISH_RACE stage is complete
         if (!IsSpectatorMode())
            rr_handler.NotifyRaceFinished(new DORNEMEX.Game.RaceCarPassportListSupplier(cl), heats, rr_params, record.GetDamageReportByPlayer(0));

         // notify SPR stuff
         DORNEMEX.GameState.IStandingsResultsHandler spr = DORNEMEX.GameState.GSProxy.gameState.GetStandingsResultsHandler();
         if (spr != null)
         {
            DORNEMEX.Game.IRaceRecordSupplier raceRecordSupplier = heats;
            List<DORNEMEX.GameState.ISPParticipantRaceResults> spr_results_list = new List<DORNEMEX.GameState.ISPParticipantRaceResults>();
            for (int i = 0; i < cl.GetRacingCarCount(); i++)
            {
               int car = raceRecordSupplier.GetCarByPlace(i);

               // The loop tries stage indices stage_a_main, stage_a_main - 1 and so on, and
               // records j for the first main the car ran in: 0 for the A main, 1 for the B main.
               // A car in no main keeps 999.
               int stage_idx = 999;    // Start at an arbitrarily high value in case the car raced in no main
               for (int j = 0; j < num_mains; ++j) { if (PhysDLL.HMIsCarParticipatingInStage(stage_a_main - j, car)) { stage_idx = j; break; } }

               PhysDLL.QMGetQualifyResult(out DetailedQualifyResult rs, car);

               // Accrued points, stage wins and best lap are passed as zero here, unlike the
               // per-race standings entries built in update_race_results.
               SPParticipantRaceResults result = new SPParticipantRaceResults( cl[car].passport.participant_id
                  , cl[car].passport.persona_id
                  , 0 // This resets the accrued points we would normally grab in update_race_results()
                  , 0 // This resets the stage wins we would normally grab in update_race_results()
                  , raceRecordSupplier.GetLapsLedByCar(car)
                  , m_deity_msg.num_laps - raceRecordSupplier.GetLapsDownByCar(car)
                  , raceRecordSupplier.GetPlaceByCar(car)
                  , rs.place
                  , 0f
                  , rating.GetRecentSpeedRating()
                  , stage_idx
                  );

               spr_results_list.Add(result);
            }

            // Standings are submitted whenever a standings handler exists, including in spectator
            // mode.
            spr.SubmitRaceResults(spr_results_list.ToArray());
         }      
      }
   }

   //--------------------------------------
   //
   static public DORNEMEXGameMaster TryGlobal() 
   { 
      // May return null before construction or after Destroy. Use GetGlobal where an instance must
      // exist.
      return g_global; 
   }

   static public DORNEMEXGameMaster GetGlobal() 
   { 
      // Asserts that an instance exists but still returns g_global, which can be null.
      DORNEMEXDebug.Assert(g_global!=null);
      return g_global; 
   }

   //----------------------------------------------
   // 

   static private void push_qualifycfg_to_dll()
   {
      QualifyRules qr = DORNEMEXOptionsHub.GetGlobal().GetQualifyRules();
      // QMInit comes first, then rounds are added in list order, so the qualifying code sees them
      // in the configured sequence.
      PhysDLL.QMInit(qr.sort_by_practice_time, qr.qualify_type);
      for (int i=0;i<qr.rounds.Count;i++)
         PhysDLL.QMInitAddRound(qr.rounds[i].Export());
   }

   static private void push_heatcfg_to_dll()
   {
      // HMInit runs even when there are no heat rules, so the heat stage list is reset for events
      // without heats.
      PhysDLL.HMInit();
      HeatRules hr = DORNEMEXOptionsHub.GetGlobal().GetHeatRules();
      if (hr != null)
      {
         for (int i = 0; i < hr.GetStageCount(); i++)
            PhysDLL.HMInitAddStage(hr.stages[i].Export());
      }
   }

   static private void push_stagecfg_to_dll()
   {
      StageConfiguration cfg = DORNEMEXOptionsHub.GetGlobal().GetStageConfiguration();
      // The stage configuration is checked only by a debug assertion before it is passed by
      // reference to the library.
      DORNEMEXDebug.Assert(cfg.IsValid());
      PhysDLL.StageConfigure(ref cfg);
   }

   static private void push_chassis_to_dll()
   {
      ILeagueInfo league_info = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo();

      NextChassis.NSExport.Chassis native_chs = new NextChassis.NSExport.Chassis();
      // The league's chassis is exported into a native structure, and its info block is sent
      // first.
      league_info.chassisInfo.chassis.Export(native_chs);
      NextChassis.NSExport.NS_SetChassisInfo(native_chs.info);
      // Set up suspension from the exported chassis
      for(int i = 0; i < 4; ++i)
      {
         NextChassis.NSExport.FrameworkDWBConfig dwb = native_chs.suspension.GetQCByIdx(i).dwb;
         dwb.cookie = 305446639;
         NextChassis.NSExport.NS_SetDWBConfiguration(i, dwb);
      }

      league_info.chassisInfo.chassis.InitializeDLLCameraSystem();
   }

   static private void push_track_terrain_property_to_dll(TrackPhysicsAsset.TrackSpline ts)
   {
      TrackTerrainProperties ttp = TrackTerrainProperties.Construct();
      ttp.prop = ts.prop;
      for (int i = 0; i < ttp.normalized_latitude.Length; ++i)
      {
         // Samples the latitude curve at evenly spaced points from 1 down toward 0. Example: with
         // 4 slots, i = 0 to 3 gives 1.0, 0.75, 0.5 and 0.25, so the inside edge is sampled and
         // exact 0 never is.
         float normalized_lateral_position 
            = 1.0f - ((float)i / (float)ttp.normalized_latitude.Length); // 0 is outside to 1 is inside
         ttp.normalized_latitude[i] = ts.latitude.Evaluate(normalized_lateral_position);
      }
      PhysDLL.ILResAddTrackTerrainProperties(ttp);
   }
   
   //----------------------------------------------
   //
   static private void push_track_terrain_properties_to_dll()
   {
      TrackPhysicsAsset tpa = DORNEMEXOptionsHub.GetGlobal().GetEventInfo().track.raceTrackData.track_physics;
      for (int i = 0; i < tpa.racetrack_terrain.Count; ++i)
      {
         push_track_terrain_property_to_dll(tpa.racetrack_terrain[i]);
      }

      for (int i = 0; i < tpa.noise.Count; ++i)
      {
         var n = tpa.noise[i];
         // Bump length is converted from feet to meters, while bump height is passed in inches as
         // stored.
         const float feet_to_meter = 0.3048f;
         PhysDLL.CarAddTerrainNoise(n.bump_length_feet * feet_to_meter, n.bump_height_inches);
      }
   }

   // ------------------------------------------------
   // game logic

   //----------------------------------------------
   // Start, end

   public void Startup(string track_name, GameOptions go, CRecordProvider recordp, string driving_backwards_rule)
   {
      // so that we can unsubscribe while running the event
      CameraChangedEvent += (int vp, CamTypeProperties ct) => { };
      FocusCarChangedEvent += (int vp, int car) => { };
      CautionSkipped += () => { };
      AbandonModeEvent += () => { };
      AboutToRestartNewRaceModeEvent += () => { };      
      RestartNewRaceModeEvent += (RaceMode x) => { };
      FlagStateChangedEvent += (RaceFlag x) => { };
      ContestResultsAreReadyEvent += (RaceMode x) => { };

      if (DORNEMEX.Globals.AppManager.AppRunModeIsGameProject())
      {
         m_season_standing_state = new Overlay.DORNEMEXRealSeasonStandingState();
         m_career_status_state = new DORNEMEXRealCareerStatusState();
      }
      else
      {
         m_season_standing_state = new Overlay.DORNEMEXFakeSeasonStandingState();
         m_career_status_state = new DORNEMEXFakeCareerStatusState();
      }

      // All track, chassis, stage, heat and qualifying setup is pushed before PhysicsBegin below.
      push_track_terrain_properties_to_dll();
      push_chassis_to_dll();
      push_stagecfg_to_dll();
      push_heatcfg_to_dll();
      push_qualifycfg_to_dll();
      
      m_current_flag = RaceFlag.RF_INVALID;
      m_did_notify_contest_over = false;
      m_replay_shuttle_enabled_in_blimpcam = false;

      CarList cl = CarList.GetGlobal();
      // The player list must exist before the viewport manager, IsSpectatorMode and GetPlayerCount
      // are used below.
      m_player_cars = find_player_cars(cl);
      m_viewport_mgr = new ViewportManager(GetPlayerCount(), IsSpectatorMode(), GetDefaultFocusCar);
      // Starts at 1 so IsSafeToPause stays false until one unpaused update has run.
      m_countdown_to_safe_pause = 1;

      // For scenario mode, we are testing
      if (DORNEMEXOptionsHub.GetGlobal().GetScenario() != null)
      {
         // Update race length as per scenario 
         go.field_type = FieldType.FI_SCENARIO;
         // The scenario lap count replaces the race laps in the options before they reach
         // PhysicsBegin.
         go.race_laps = DORNEMEXOptionsHub.GetGlobal().GetScenario().GetLapCount();
      }

      // must init physics before we can get the deity message, or call TransitionReloadTimes
      PhysDLL.PhysicsBegin(go, track_name, driving_backwards_rule, make_random_seed());
      // record the fact that the custom ai strength has been custom set
      m_ai_custom_strength = go.ai_custom_strength;
      // Flush the current scenario completed flag
      if( DORNEMEXOptionsHub.GetGlobal().GetScenario() != null )
         DORNEMEXOptionsHub.GetGlobal().GetScenario().FlushCompleteScenario();

      // Create cars.  Must do this before starting the timer, otherwise we risk having to skip
      // frames
      DORNEMEXCarCreator.CreateCars(cl);

      // The simulation starts unpaused and in raceday mode once the cars exist.
      PhysDLL.PhysicsStart();
      PhysDLL.PhysicsUnpause();
      PhysDLL.PhysicsSetRaceday(true);
      // Built after physics starts; it is updated in NotifyUpdate.
      m_unengaged_player_detector = new UnengagedPlayerDetector(this);

      // init tracking
      ForceAllCameras(CameraTypeEnum.CAMERA_FINISHLINE);      
      // m_enabled is set before the first packet and message reads so HasPhysicsStarted reflects a
      // running simulation.
      m_enabled = true;
      m_record = recordp;
      // Depends on m_viewport_mgr, created above, for the viewport count.
      m_physics_packet = get_physics_packet(GetMaxViewports());
      update_viewport_mgr();
      m_deity_msg = new LDeityMessage();
      update_deity_message();
      m_stage_status = new StageStatus();
      update_stage_status();

      // event handlers
      m_record.NewLapEvent += notify_new_lap;
      m_record.RaceOverEvent += notify_race_over;
      // AI takes over the player cars when the game state, the test runner or the automated-QA
      // command line asks for it.
      if (DORNEMEX.GameState.GSProxy.GetForceAIDriving() || DORNEMEX.AutomatedTest.TestRunner.ShouldForceAI() || DORNEMEX.PlatformProxy.platformFeatures.GetCommandLineParams().IsAutomatedQATest())
      {
         m_force_ai = true;
         PhysDLL.PlayerCarForceAI(m_force_ai);
      }

      // determine the level of bad blood between cars
      DORNEMEX.GameState.IParticipantAngerCoordinator anger_coordinator = DORNEMEX.GameState.GSProxy.gameState.GetParticipantAngerCoordinator();

      for (int i = 0; i < cl.Count(); i++)
      {
         // Mad participants are set to hate player 0's car. The spectator check comes first
         // because m_player_cars is empty when there are no players.
         if (!IsSpectatorMode() && anger_coordinator != null && anger_coordinator.IsParticipantStartingThisRaceMad(cl[i].passport.participant_id))
            PhysDLL.AISetHatingCar(i, m_player_cars[0]);
         var draftBuddyConfig = DORNEMEX.GameState.GSProxy.gameState.GetDraftBuddyConfiguration(cl[i].passport.persona_id);
         // Every car gets draft-buddy thresholds from its persona, whether or not it is a player.
         PhysDLL.AIConfigureDraftBuddy(i, draftBuddyConfig.vs_player_active_t, draftBuddyConfig.vs_player_inactive_t);
      }

      // The replay shuttle is on only when more than one player is present.
      bool replay_shuttle_enabled = (GetPlayerCount() > 1);
      m_replay_highlights_controller = new DORNEMEXReplayHighlightsController(replay_shuttle_enabled, cl.GetRacingCarCount());
      m_player0_clean_driver_detector = new CleanDriverDetector();
      // The clean-driver detector is always created, but it is given a car only when a player
      // exists.
      if (GetPlayerCount() > 0)
         m_player0_clean_driver_detector.Init(GetPlayerCar(0));

      // Apply the chassis and track default assists at the same time to avoid double-applying
      DrivingAidManager.ApplyDrivingAids(InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().chassisInfo.GetUIDrivingAidsAsset(), DORNEMEXOptionsHub.GetGlobal().GetEventInfo().track.trackType);

      // abandoned practice should keep updating goal time
      set_goal_position(m_career_status_state);    
   }

   //--------------------------------------
   public void Destroy()
   {
      // Physics is stopped and ended before the handlers are removed. A later NotifyUpdate returns
      // early because m_enabled is false.
      PhysDLL.PhysicsStop();
      PhysDLL.PhysicsEnd();      
      m_enabled = false;
      g_global = null;

      m_record.NewLapEvent -= notify_new_lap;
      m_record.RaceOverEvent -= notify_race_over;
   }

   //--------------------------------------
   //
   public void NotifyUpdate()
   {
      if (!m_enabled)
         return;
      // Each step depends on the one before it: the camera update needs the new packet, and the
      // flag check needs the new deity message.
      m_physics_packet = get_physics_packet(GetMaxViewports());
      update_deity_message();
      m_record.DispatchNotifications();
      update_flag_status();
      update_stage_status();
      update_viewport_mgr();
      m_unengaged_player_detector.Update();
      // Single-step support: once the tick moves past the stored one, pause is toggled again and
      // the stored tick is cleared.
      if (m_single_step_tick != 0 && m_single_step_tick != m_physics_packet.gameinfo.tick)
      {
         DORNEMEXPauseController.GetGlobal().TogglePaused();
         m_single_step_tick = 0;
      }

      // Only decrement safe pause countdown if we're currently unpaused
      if (!DORNEMEXPauseController.GetGlobal().IsPaused() && m_countdown_to_safe_pause > 0)
         m_countdown_to_safe_pause--;
   }

   //--------------------------------------
   //
   public bool HasPhysicsStarted()
   {
      return m_enabled;
   }

   //--------------------------------------
   //
   public LPhysicsPacket GetPhysicsPacket()
   {
      return m_physics_packet;
   }

   public void NotifyCautionSkipped()
   {
      CautionSkipped();
   }

   //--------------------------------------
   public StageStatus GetStageStatus()
   {
      return m_stage_status;
   }

   //--------------------------------------
   //
   public bool IsPlayerCar(int car_idx)
   {      
      // Player cars map to indices 0 and up; any other car gives -1.
      return GetPlayerIndex(car_idx) != -1;
   }

   //--------------------------------------
   //
   public int GetPlayerIndex(int car_idx)
   {
      for (int i = 0; i < m_player_cars.Length; ++i)
         if (m_player_cars[i] == car_idx)
            return i;      
      return -1;
   }

   //--------------------------------------
   //
   public int GetPlayerCar(int player_idx)
   {
      // No bounds check: an index at or beyond GetPlayerCount throws, which is why
      // GetPlayerCarOrAnyCar exists.
      return m_player_cars[player_idx];
   }

   //--------------------------------------
   //
   public int GetPlayerCarOrAnyCar(int player_idx)
   {
      // Example: in spectator mode, player 0 gets car 0 instead of an index error.
      if (player_idx >= GetPlayerCount())
         return 0;
      return GetPlayerCar(player_idx);
   }

   //--------------------------------------
   //
   public int GetPlayerCount()
   {
      return m_player_cars.Length;
   }

   //--------------------------------------
   //
   public bool IsSpectatorMode()
   {
      return GetPlayerCount() == 0;
   }
   
   //--------------------------------------
   //
   public RaceFlag GetRaceFlag()
   {
      return m_current_flag;
   }

   //--------------------------------------
   //
   public Overlay.ISeasonStandingState GetSeasonStandingState()
   {
      return m_season_standing_state;
   }

   //--------------------------------------
   //
   public ICareerStatus GetCareerStatus()
   {
      return m_career_status_state;      
   }

   //--------------------------------------
   //
   public DORNEMEXReplayHighlightsController GetReplayHighlightsController()
   {
      return m_replay_highlights_controller;
   }

   //--------------------------------------
   //
   public float GetApproxTimeToGreen()
   {
      return m_physics_packet.gameinfo.approximate_time_to_green;
   }

   //--------------------------------------
   //
   public bool IsSafeToPause()
   {
      return m_countdown_to_safe_pause == 0;
   }

   public float GetYellowFlagAutoSkipTimeRemaining()
   {
      // Negative remaining time from the packet is clamped to 0.
      return DORNEMEXMath.Max(0f, m_physics_packet.gameinfo.time_to_syf);      
   }

   //--------------------------------------
   /// <summary>
   /// Checks if any human player needs to be disconnected for driving backwards.
   /// </summary>
   /// <returns>True if any human player needs to be disconnected; False, otherwise</returns>
   public bool ShouldPlayerBeDisconnectedForDrivingBackwards()
   {
      if (!HasPhysicsStarted())
         return false;
      // True as soon as any player car is flagged by the PhysX provider for driving backwards.
      for (int i=0; i < m_player_cars.Length; ++i)
         if (DORNEMEXPhysXProvider.GetGlobal().ShouldPlayerDisconnectForDrivingBackwards(m_player_cars[i]))
            return true;
      return false;
   }

   //--------------------------------------
   /// <summary>
   /// Checks if the human player needs to be disconnected for being unengaged.
   /// </summary>
   /// <returns>True if the player needs to be disconnected; False, otherwise</returns>
   public bool ShouldPlayerBeDisconnectedForBeingUnengaged()
   {
      if (!HasPhysicsStarted())
         return false;
      if (IsSpectatorMode())
         return false;
      // Before physics starts or with no players, the answer is always false without asking the
      // detector.
      return m_unengaged_player_detector.ShouldPlayerBeDisconnected();
   }

   //--------------------------------------
   //
   public LDeityMessage GetDeityMessage()
   {
      return m_deity_msg;
   }

   //--------------------------------------
   //
   public bool IsContestTimeLimited()
   {
      // A lap count above 1000 is taken to mean a timed contest; for example, 1001 returns true
      // and 1000 returns false.
      return m_deity_msg.num_laps > 1000; // days, baby!
   }

   //--------------------------------------
   //
   public int GetNumLaps()
   {
      return m_deity_msg.num_laps;
   }

   //--------------------------------------
   //
   public float GetTimeRemaining()
   {
      return m_deity_msg.time_remaining;
   }

   //--------------------------------------
   //
   public float GetHardTimeRemaining()
   {
      return m_deity_msg.hard_time_remaining;
   }

   //--------------------------------------
   //
   public bool HasBeatenPracticeGoal()
   {
      return m_practice_goal_beaten;
   }

   //--------------------------------------
   //
   public bool HasBeatenQualifyGoal()
   {
      return m_qualify_goal_beaten;
   }

   //--------------------------------------
   //
   public void ClearBeatPracticeAndQualifyGoals()
   {
      // Goal flags persist across sessions until cleared here. NotifyContestOver reads them and
      // clears only the qualify flag, and only on an abandoned qualify.
      m_practice_goal_beaten = false;
      m_qualify_goal_beaten = false;
   }
   
   //--------------------------------------
   //
   public void BeatPracticeGoal()
   {
      m_practice_goal_beaten = true;
   }

   //--------------------------------------
   //
   public void BeatQualifyGoal()
   {
      m_qualify_goal_beaten = true;
   }


   public DORNEMEXGameMaster()
   {
      // Each new instance replaces the global, and the latest construction wins.
      g_global = this;
   }

   //--------------------------------------
   //
   public int GetDefaultFocusCar(int viewport_idx)
   {
      // The first viewports follow the players in order. Example with 2 players and 40 racing
      // cars: viewport 1 gives player 1's car, viewport 3 gives car 3, and viewport 50 gives car
      // 0.
      if (viewport_idx < m_player_cars.Length)
         return m_player_cars[viewport_idx]; // note viewport index is player index
      if (viewport_idx < CarList.GetGlobal().GetRacingCarCount())
         return viewport_idx; // this is invalid, but not completely off base
      return 0; // won't go too far wrong from here!
   }

   //--------------------------------------
   //
   public void NotifyAboutToRestartRaceMode()
   {
      // A contest not yet reported is closed as abandoned before the restart, so goals are not
      // credited and its records are discarded.
      AboutToRestartNewRaceModeEvent();
      
      if (!m_did_notify_contest_over)
         NotifyContestOver("NotifyAboutToRestartRaceMode", true);

      m_single_step_tick = 0;
   }

   //---------------------------------------
   //
   public enum UnforceType 
   {
      ReturnToPlayerCamera, ReturnToPreviousCamera, RetainCurrentCamera
   }

   //--------------------------------------
   //
   public void NotifyContestOver(string whom, bool abandoned)
   {
      // The flag is set first, so a restart during or after this call does not report the contest
      // again.
      m_did_notify_contest_over = true;
      PhysDLL.PhysicsPostRace();
      RaceMode rm = PhysDLL.GetRaceMode();
      if (!abandoned)
      {
         // Goal credit is given only for sessions that ended normally.
         var goal_states = new { practice = HasBeatenPracticeGoal(), qualify = HasBeatenQualifyGoal() };

         if (goal_states.practice)
            DORNEMEXOptionsHub.GetGlobal().GetRaceResultsHandler().NotifyCompletedPracticeGoal();
         if (goal_states.qualify)
            DORNEMEXOptionsHub.GetGlobal().GetRaceResultsHandler().NotifyCompletedQualifyGoal();
      }

      if (rm == RaceMode.RM_QUALIFY)
         PhysDLL.QMNotifyQualifyStageIsComplete(abandoned);

      // An abandoned qualify loses its goal credit because the qualifying results were not stored.
      if (abandoned && rm == RaceMode.RM_QUALIFY)
         m_qualify_goal_beaten = false; // don't take badge credit if the results weren't stored
      
      // Heats start only after a completed qualify in an event with heats enabled, and heats
      // without players are skipped right away.
      if (rm == RaceMode.RM_QUALIFY && !abandoned && AreHeatsEnabled())
      {
         PhysDLL.HMActivateHeats();
         Overlay.OverlayHelper.SkipPlayerlessHeats();
      }

      if (abandoned)
      {
         // An abandoned race also invalidates the current heat stage results before the record
         // drops its results.
         if (rm == RaceMode.RM_RACE)
            PhysDLL.HMInvalidateCurrentStageResults();
         m_record.AbandonResults();
         AbandonModeEvent();           
      }
      else
      {                    
         // The race record is consolidated before ContestResultsAreReadyEvent fires and before
         // update_race_results reads places and laps from it.
         if (rm == RaceMode.RM_RACE)
            m_record.ConsolidateRaceResults();
         ContestResultsAreReadyEvent(rm);            
         if (rm == RaceMode.RM_RACE)
            update_race_results();
      }
   }

   //--------------------------------------
   //
   public void NotifyEventOver()
   {
      // Without active heats this does nothing. With them, the heat is advanced before the
      // consolidated heat results are collected.
      if (AreHeatsActive())
      {
         PhysDLL.HMAdvance();
         Overlay.OverlayHelper.SkipPlayerlessHeats();

         update_end_of_race_heat_results();
      }
   }

   //--------------------------------------
   //
   public void NotifyKeyEvent()
   {
      // Player 0's viewport is told of the key event, with its default focus car as the fallback.
      m_viewport_mgr.NotifyKeyEvent(0, GetDefaultFocusCar(0));
   }

   //--------------------------------------
   //
   public void NotifyNewRaceMode(RaceMode rm_option)
   {
      m_did_notify_contest_over = false;
      RestartNewRaceModeEvent(rm_option);
      // Make sure we're safe to pause at least once
      m_countdown_to_safe_pause = 1;

      IStageResultHandler handler = DORNEMEX.GameState.GSProxy.gameState.GetStageResultHandler();
      if (handler != null)
         handler.NotifyRestartNewRaceMode(rm_option);

      // A lap's clean-driving rating does not carry over into the new mode.
      m_player0_clean_driver_detector.Reset();
   }

   //--------------------------------------
   //
   public void ReloadAiSkill(int skill)
   {
      // Stored so post-race analytics report the strength actually in use.
      m_ai_custom_strength = skill;
      PhysDLL.PhysTaskReloadAISkill(AIStrength.AI_CUSTOM, skill);
   }

   //--------------------------------------
   //
   public bool IsFocusCar(int car_idx)
   {
      return m_viewport_mgr.IsFocusCar(car_idx);
   }

   //--------------------------------------
   //
   public int GetFocusCar(int viewport)
   {
      return m_viewport_mgr.GetFocusCar(viewport);
   }

   //--------------------------------------
   //
   public void AdvanceFocusCar(int viewport, int delta)
   {
      m_viewport_mgr.AdvanceFocusCar(viewport, delta);
   }

   //--------------------------------------
   //
   public CamTypeProperties GetCameraProperties(int viewport)
   {
      return m_viewport_mgr.GetCameraProperties(viewport);
   }

   //--------------------------------------
   //
   public int GetMaxViewports()
   {
      return m_viewport_mgr.GetMaxViewports();
   }

   //--------------------------------------
   /*
    * Retrieves physics stats for the viewport
    */
   public LCarStats GetFocusCarStats(int viewport)
   {
      return m_viewport_mgr.GetFocusCarStats(viewport);
   }

   //--------------------------------------
   //
   public bool CanCycleView()
   {
      return m_viewport_mgr.CanCycleView();
   }

   //--------------------------------------
   //
   public void NotifyCycleView(int viewport)
   {      
      AdvanceCameraType(viewport, 1);
   }

   //--------------------------------------
   //
   public void AdvanceCameraType(int viewport, int delta)
   {
      m_viewport_mgr.AdvanceCameraType(viewport, delta);
   }

   //--------------------------------------
   //
   public void SetFocusCar(int viewport, int car_idx)
   {
      m_viewport_mgr.SetFocusCar(viewport, car_idx);
   }

   //--------------------------------------
   //
   public void UnforceCamera(int viewport, UnforceType t)
   {
      m_viewport_mgr.UnforceCamera(viewport, t);
   }

   //--------------------------------------
   //
   public void ForceCamera(int viewport, CameraTypeEnum c)
   {
      m_viewport_mgr.ForceCamera(viewport, c);
   }

   public void UnforceAllCameras(UnforceType t)
   {
      m_viewport_mgr.UnforceAllCameras(t);
   }
   
   public void ForceAllCameras(CameraTypeEnum c)
   {
      m_viewport_mgr.ForceAllCameras(c);
   }

   //--------------------------------------
   //
   public int GetCurrentViewportCount()
   {
      return m_viewport_mgr.GetCurrentViewportCount();
   }

   //--------------------------------------
   //
   public bool AreHeatsEnabled()
   {
      return PhysDLL.HMHeatsAreEnabled();
   }

   //--------------------------------------
   // Are they enabled and have not been completed?
   // This doesn't tell if the total number of phys stages >0.
   public bool AreHeatsActive()
   {
      return PhysDLL.HMHeatsAreActive();
   }

   //--------------------------------------
   //
   public bool AreAnyHeatsRemaining()
   {
      // Example: with 3 stages, pending stage 2 gives true and pending stage 3 gives false.
      // Inactive heats always give false.
      if (PhysDLL.HMHeatsAreActive())
      {
         int pending_stage = PhysDLL.HMGetPendingStageIdx();
         int stage_count = DORNEMEX.HeatHelper.GetStageCount();
         return pending_stage < stage_count;
      }
      return false;
   }

   //--------------------------------------
   //

   private int get_goal_position(int def_val)
   {
      // Career progress replaces the default: 4 for practice and 0 for qualify.
      if (m_career_status_state.HasCareerProgress())
         return m_career_status_state.GetPracticeQualifyGoalPos();
      return def_val;
   }

   public int GetPracticeGoalPosition()
   {
      return get_goal_position(4);
   }

   public int GetQualifyGoalPosition()
   {
      return get_goal_position(0);
   }

   public float GetPracticeQualifyGoalTime()
   {
      // return the proper target
      bool is_qualify = PhysDLL.GetRaceMode() == RaceMode.RM_QUALIFY;
      // The qualify goal place is set only long enough to read its goal time, then set back to the
      // practice place that set_goal_position left there.
      if (is_qualify)
         PhysDLL.QMSetGoalPlace(GetQualifyGoalPosition());
      float goal_time = PhysDLL.QMGetGoalTime();
      if (is_qualify)
         PhysDLL.QMSetGoalPlace(GetPracticeGoalPosition());
      return goal_time;
   }

   //--------------------------------------
   //

   public bool ShouldEnableBlimpcamYawControls()
   {
      return !m_replay_shuttle_enabled_in_blimpcam;
   }

   //--------------------------------------
   //

   public bool ShouldEnableReplayShuttleControls()
   {
      // The shuttle controls are on whenever viewport 0's camera does not use blimp controls, or
      // when the blimp-cam shuttle flag is set, which also turns off blimp yaw controls.
      return !GetGlobal().GetCameraProperties(0).ShouldEnableBlimpControls()
             || m_replay_shuttle_enabled_in_blimpcam;
   }
}
