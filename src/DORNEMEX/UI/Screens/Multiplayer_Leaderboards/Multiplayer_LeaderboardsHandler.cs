using System.Collections;
using System.Collections.Generic;
using DORNEMEX.Utility;
using System;
using System.Linq;
using DORNEMEX.Utility.Coroutines;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Multiplayer_Home;
using DORNEMEX.GameState;
using DORNEMEX.Types;

using ProductiveCoroutine_LCV  = DORNEMEX.Utility.Coroutines.ProductiveCoroutine<WebAPI.Responses.LeaderboardCheckValidityResponse>;
using ProductiveCoroutine_LQR  = DORNEMEX.Utility.Coroutines.ProductiveCoroutine<WebAPI.Responses.LeaderboardQueryResponse>;

namespace DORNEMEX.UI.Screens.Multiplayer_Leaderboards
{
  // Shown as tab on multiplayer home screen
  public class Multiplayer_LeaderboardsHandler : MachUI.AMachScreenHandler<Multiplayer_LeaderboardsReturn>
  {
    #region Private Data

    // local event timer
    const int START_SEARCH = 0;

    // The number of seconds between checks
    const float UPDATE_LEADERBOARD_DELAY = 150.0f;

    // The number of seconds to wait before accepting results
    const float LEADERBOARD_ACCEPTANCE_DELAY = 2f;

    // The number of seconds to timeout the countdown for updates
    const float UPDATE_LOCK_COUNTDOWN = 600f;

    /// <summary>
    /// LEADERBOARD moves the option selection. USER_SELECTION scrolls the entries and lets ACCEPT
    /// open a profile.
    /// </summary>
    enum ScreenState
    {
      LEADERBOARD,
      USER_SELECTION
    };

    ScreenState m_screen_state;
    bool m_should_exit;
    bool m_searched_leaderboard_entries_at_least_once;
    bool m_leaderboards_locked;
    bool m_users_found;
    bool m_we_are_live;
    bool m_we_doing_network_stuff;
    float m_leaderboard_lock_counter;
    /// <summary>
    /// Starts as HA_ERROR. Only CANCEL in the leaderboard view replaces it, with HA_BACK.
    /// </summary>
    Multiplayer_LeaderboardsReturn m_return_value = new Multiplayer_LeaderboardsReturn(HandlerAction.HA_ERROR);
    LeagueId m_last_series = LeagueId.Invalid;

    #endregion Private Data

    #region Coroutine Code

    public Multiplayer_LeaderboardsHandler() : base(typeof(Multiplayer_Leaderboards).ToString(), HandlerAction.HA_PRESENT) { }

    protected override void mach_init()
    {
      // called when screen first instantiated

      m_we_are_live = false;
      m_we_doing_network_stuff = false;

      base.mach_init();
    }

    protected override IEnumerator mach_transition_on()
    {
      // set things that are dependent on this screen;
      m_screen.DoImmediateAction("SetLeaderboardType", LeaderboardSearchParams.LeaderboardType.RACES);// the first in the sort dropdown list
      // The defaults must be set before run_tests_and_adjustments, which reads these payloads.
      m_screen.DoImmediateAction("SetTimeframe", LeaderboardHelper.Kind.Daily);

      // set off activity check
      yield return run_tests_and_adjustments();

      // display waiting graphic
      activate_waiting_display(true);

      // set the display to the correct state
      adjust_display(m_screen_state);

      // adust values to the correct things to make sure we are using the latest view
      adjust_display_type();

      // setup leaderboards
      yield return update_leaderboard();

      // The first query has already finished when the base transition runs.
      yield return base.mach_transition_on();

      // Set last, so screen_is_busy stays true and quitting stays blocked for the whole setup.
      m_we_are_live = true;
    }

    protected override IEnumerator mach_update()
    {
      bool did_yield = false;

      // timer so we update the leaderboards automatically
      float leaderboard_update_counter = 0.0f;

      // The timeout for the whole system in case the user walks away.
      float overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;

      while (!m_should_exit)
      {
        did_yield = false;

        // Only one input is handled per pass; the order of this chain sets priority, e.g. ACCEPT
        // wins over CANCEL.
        if (m_input_state.ACCEPT_BTN)
        {
          switch (m_screen_state)
          {
            case ScreenState.LEADERBOARD:
              break;

            case ScreenState.USER_SELECTION:
              {
                play_sound(HandlerAction.HA_ACCEPT);

                // An empty selection falls back to the LEADERBOARD state instead of opening a
                // profile.
                string account_id = m_screen.GetValue<string>("GetSelectedUser");
                
                // user selected so view info
                if (!string.IsNullOrEmpty(account_id))
                {
                  yield return update_yield(view_user_info(account_id), ref did_yield);
                }
                else // if the user selection failed just go back to the leaderboards
                {
                  m_screen_state = Multiplayer_LeaderboardsHandler.ScreenState.LEADERBOARD;
                  adjust_display(m_screen_state);
                }
              }
              break;

            default:
              break;
          }

          // Every handled input resets the 600-second idle countdown. Once it drops below zero, no
          // unlock or automatic refresh happens until the next input.
          overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
        }
        else if (m_input_state.CANCEL_BTN)
        {
          switch (m_screen_state)
          {
            case ScreenState.LEADERBOARD:
              m_return_value = new Multiplayer_LeaderboardsReturn(HandlerAction.HA_BACK);
              SetReturnValue(m_return_value);
              m_should_exit = true;
              break;

            case ScreenState.USER_SELECTION :
              {
                play_sound(HandlerAction.HA_BACK);

                // cancel out of the user selection state
                m_screen_state = Multiplayer_LeaderboardsHandler.ScreenState.LEADERBOARD;
                adjust_display(m_screen_state);
                overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
              }
              break;

            default:
              break;
          }
        }
        else if (m_input_state.ALT2_BTN)
        {
          overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
        }
        else if ((m_users_found) && (m_input_state.ALT1_BTN))
        {
          if (m_screen_state == Multiplayer_LeaderboardsHandler.ScreenState.LEADERBOARD)
          {
            play_sound(HandlerAction.HA_OPTION);
            m_screen_state = Multiplayer_LeaderboardsHandler.ScreenState.USER_SELECTION;
            adjust_display(m_screen_state);
          }

          overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
        }
        else if (m_input_state.UP)
        {
          switch (m_screen_state)
          {
            case ScreenState.LEADERBOARD:
              m_screen.DoImmediateAction("SelectUp");
              break;

            case ScreenState.USER_SELECTION :
              m_screen.DoImmediateAction("ScrollUp");
              break;

            default:
              break;
          }

          overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
        }
        else if (m_input_state.DOWN)
        {
          switch (m_screen_state)
          {
            case ScreenState.LEADERBOARD:
              m_screen.DoImmediateAction("SelectDown");
              break;

            case ScreenState.USER_SELECTION :
              m_screen.DoImmediateAction("ScrollDown");
              break;

            default:
              break;
          }

          overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
        }
        else if (m_input_state.LEFT_BUMPER)
        {
          // just keep resetting the global delay
          overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
        }
        else if (m_input_state.RIGHT_BUMPER)
        {
          // just keep resetting the global delay
          overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
        }
        else if (m_input_state.LEFT)
        {
          // LEFT/RIGHT only change options in LEADERBOARD state. In USER_SELECTION they just reset
          // the idle countdown.
          if (m_screen_state == ScreenState.LEADERBOARD)
          {
            // set activity display
            yield return m_screen.DoAction("SelectLeft");

            // reset leaderboard display
            lock_leaderboards();

            // Runs after lock_leaderboards so the waiting display is up while the title, option
            // visibility and track list follow the new selection. The query itself is left to the
            // lock timer.
            yield return run_tests_and_adjustments();
          }

          // just keep resetting the global delay
          overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
        }
        else if (m_input_state.RIGHT)
        {
          if (m_screen_state == ScreenState.LEADERBOARD)
          {
            // set activity display
            yield return m_screen.DoAction("SelectRight");

            // reset leaderboard display
            lock_leaderboards();

            yield return run_tests_and_adjustments();
          }

          // just keep resetting the global delay
          overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
        }

        // Don't update anything after the lock count has been exhausted
        if (overall_update_lock_countdown_counter >= 0f)
        {
          {
            // check if we havent waited the required lock time yet
            if (m_leaderboard_lock_counter >= LEADERBOARD_ACCEPTANCE_DELAY)
            {
              // if we have unlock them
              if (m_leaderboards_locked)
              {
                // run leaderboards right away
                leaderboard_update_counter = UPDATE_LEADERBOARD_DELAY;
  
                // Setting the update counter to the full delay makes the check below query at
                // once. Each LEFT/RIGHT press zeroes the lock counter, so the query runs 2 seconds
                // after the last press rather than once per press.
                m_leaderboards_locked = false;
              }
            }
            else
            {
              m_leaderboard_lock_counter += UnityEngine.Time.deltaTime;
            }
  
            // check if we are stagged to update leaderboards
            if ((leaderboard_update_counter >= UPDATE_LEADERBOARD_DELAY) && (!m_leaderboards_locked))
            {
              // update_yield sets did_yield when it yields, so the frame wait at the end of the
              // pass is skipped.
              yield return update_yield(update_leaderboard(), ref did_yield);
              // Zeroed only after the query finishes, so the 150-second interval counts from
              // completion, not from the start of the request.
              leaderboard_update_counter = 0f;
            }
            else
            {
              leaderboard_update_counter += UnityEngine.Time.deltaTime;
            }
  
            // reduce overall counter by the time taken
            overall_update_lock_countdown_counter -= UnityEngine.Time.deltaTime;
          }
        }

        // Hit network to check if we still have a valid connection
        var net_game_model = GSProxy.gameState.GetNetGameModel();
        // Checked every pass. A missing or failing net model ends the loop without SetReturnValue
        // being called here.
        if ((net_game_model == null) || net_game_model.HasError())
        {
          m_should_exit = true;
        }

        // Each pass takes at least one frame, but no extra frame is added after a pass that
        // already yielded.
        if (did_yield == false)
        {
          yield return null;
        }
      } // while(!m_should_exit)
    }//end mach_update()

    protected override string get_tab_name()
    {
      return "LEADERBOARDS";
    }

    protected override bool should_allow_quit()
    {
      // Quitting needs a finished setup, no request in progress, and the plain leaderboard view.
      return ((m_we_are_live) && (m_we_doing_network_stuff == false) && (m_screen_state == ScreenState.LEADERBOARD));
    }

    protected override bool screen_is_busy()
    {
      return (!m_we_are_live || m_we_doing_network_stuff);
    }
    
    public override Multiplayer_LeaderboardsReturn GetExitValue()
    {
      return new Multiplayer_LeaderboardsReturn(HandlerAction.HA_EXIT);
    }

    void adjust_display(ScreenState desired_state)
    {
      switch (desired_state)
      {
        case ScreenState.LEADERBOARD:
          m_screen.DoImmediateAction<string>("SetBackButtonText", "Back");
          m_screen.DoImmediateAction<bool>("DisplayUserButton", m_users_found);
          m_screen.DoImmediateAction<bool>("DisplayAcceptButton", false);
          m_screen.DoImmediateAction<bool>("ActivateLeaderboardDisplay", false);
          m_screen.DoImmediateAction<bool>("EnableLeaderboardUserSelection", false);
          break;

        case ScreenState.USER_SELECTION:
          m_screen.DoImmediateAction<string>("SetBackButtonText", "Cancel");
          m_screen.DoImmediateAction<bool>("DisplayUserButton", false);
          m_screen.DoImmediateAction<bool>("DisplayAcceptButton", true);
          m_screen.DoImmediateAction<string>("SetAcceptButtonText", "View User");
          m_screen.DoImmediateAction<bool>("ActivateLeaderboardDisplay", true);
          m_screen.DoImmediateAction<bool>("EnableLeaderboardUserSelection", true);
          break;

        default:
          break;
      }
    }

    // Does some quick tests to make sure that leaderboards are set-up correctly
    IEnumerator run_tests_and_adjustments()
    {
      // set off network callbacks to check user
      m_we_doing_network_stuff = true;

      string normal_display_string = "";
      string timeframe_display_string = "";
      bool   show_track            = false;

      switch (m_screen.GetValue<LeaderboardSearchParams.LeaderboardType>("GetLeaderboardTypePayload"))
      {
        case LeaderboardSearchParams.LeaderboardType.FASTESTLAP:
          normal_display_string = "Fastest Lap";
          show_track            = true;
          
          // turn on any tailored tweaks - for now just the leagues
          if (!m_screen.GetValue<string, bool>("IsOptionSelectable", "Series"))
          {
            // these should be shown
            m_screen.DoImmediateAction<string>("SetOptionAsVisible", Multiplayer_LeaderboardConstants.SERIES_ID);
            m_screen.DoImmediateAction<string>("SetOptionAsVisible", Multiplayer_LeaderboardConstants.TRACK_ID);
          }

          // The track list is rebuilt only when the series changes. m_last_series starts as
          // Invalid, so the first FASTESTLAP pass always builds it.
          if (m_last_series != m_screen.GetValue<LeagueId>("GetSeriesTypePayload"))
          {
            m_last_series = m_screen.GetValue<LeagueId>("GetSeriesTypePayload");

            // Only the capacity comes from the track count. make_sorted_league_track_list fills
            // the list.
            List<ITrackInfo> track_list = new List<ITrackInfo>(InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueDataProvider(m_last_series).trackList.Count);
            make_sorted_league_track_list(m_last_series, track_list);

            // update the UI with the new list
            m_screen.DoImmediateAction<List<ITrackInfo>>("SetTrackOptions", track_list);
          }
          var tik = m_screen.GetValue<TrackId>("GetTrackIdPayload");
          var track_info = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueDataProvider().trackList.GetById(tik);
          
          // Change display to show the track logo
          if (track_info != null)
          {
            if((track_info.logoTexture != null))
            {
              m_screen.DoImmediateAction<UnityEngine.Sprite>("SetTitleTrackImage", track_info.logoTexture);
              m_screen.DoImmediateAction<bool>("DisplayTitleImage", true);
            }
            else
            {
              m_screen.DoImmediateAction<bool>("DisplayTitleImage", false);
            }
          }
          
          break;

        case LeaderboardSearchParams.LeaderboardType.RACES:
          normal_display_string = "Races Raced";
          // hide the league and track fields since they don't exist for this
          if (m_screen.GetValue<string, bool>("IsOptionSelectable", "Series"))
          {
            // these shouldn't have been shown
            m_screen.DoImmediateAction<string>("SetOptionAsHidden", Multiplayer_LeaderboardConstants.SERIES_ID);
            m_screen.DoImmediateAction<string>("SetOptionAsHidden", Multiplayer_LeaderboardConstants.TRACK_ID);
          }
          m_screen.DoImmediateAction<bool>("DisplayTitleImage", false);
          break;

        case LeaderboardSearchParams.LeaderboardType.WINS:
          normal_display_string = "Races Won";
          // hide the league and track fields since they don't exist for this
          if (m_screen.GetValue<string, bool>("IsOptionSelectable", "Series"))
          {
            // these shouldn't have been shown
            m_screen.DoImmediateAction<string>("SetOptionAsHidden", Multiplayer_LeaderboardConstants.SERIES_ID);
            m_screen.DoImmediateAction<string>("SetOptionAsHidden", Multiplayer_LeaderboardConstants.TRACK_ID);
          }

          m_screen.DoImmediateAction<bool>("DisplayTitleImage", false);
          break;

        default:
          break;
      }

      timeframe_display_string = LeaderboardHelper.GetKindPublicString(m_screen.GetValue<LeaderboardHelper.Kind>("GetTimeframePayload"));

      // change category desplay
      adjust_display_type();

      var ti = m_screen.GetValue<TrackId>("GetTrackIdPayload");
      var track_info_two = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueDataProvider().trackList.GetById(ti);
      string track_name = "";
      if (track_info_two != null)
      {
        // The track name appears in the title only for FASTESTLAP. The other categories get an
        // empty string.
        track_name = show_track ? track_info_two.trackName : "";
      }

      m_screen.DoImmediateAction<string>("SetTitleTimeAndCategoryframe", (timeframe_display_string + " " + normal_display_string));
      m_screen.DoImmediateAction<string>("SetTitleTrackName", track_name);
      
      // Cleared before the yield break, because this method never waits on the network.
      m_we_doing_network_stuff = false;

      yield break;
    }
        
    /// <summary>
    /// Fills and returns the passed list. It holds one entry per track of each event that passes
    /// IsEventAvailableToPurchase, with duplicates skipped, sorted by track name.
    /// </summary>
    static List<ITrackInfo> make_sorted_league_track_list(LeagueId league, List<ITrackInfo> track_list)
    {
      EventList league_eventList = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueDataProvider(league).eventList;

      for (int i = 0; i < league_eventList.Count; ++i)
      {
        IEventInfo event_info = league_eventList[i];

        // If the event IS available in some way, then add its track to the list.
        if (DORNEMEX.Utility.EventUtil.IsEventAvailableToPurchase(event_info))
        {
          if (track_list.Contains(event_info.track) == false)
          {
            track_list.Add(event_info.track);
          }
        }
      }

      track_list.Sort(compare_track_info);

      return track_list;
    }

    /// <summary>
    /// Ordinal-free string.Compare: ordering follows the current culture, and a null name sorts
    /// first.
    /// </summary>
    static int compare_track_info(ITrackInfo a, ITrackInfo b)
    {
      return string.Compare(a.trackName, b.trackName);
    }
    
    void adjust_display_type()
    {
      var display_type = m_screen.GetValue<LeaderboardSearchParams.LeaderboardType>("GetLeaderboardTypePayload");

      m_screen.DoImmediateAction<LeaderboardSearchParams.LeaderboardType>("SetLeaderboardDisplay", display_type);
    }

    string convert_track_id_to_string(TrackId ti)
    {
      if (ti == null)
      {
        return null;
      }

      return GSProxy.gameState.GetGameDataProvider().trackList.GetById(ti).trackName;
    }

    // Called to make a network request and update the leaderboards
    IEnumerator update_leaderboard()
    {
      // set off network callbacks to check user
      m_we_doing_network_stuff = true;

      // validate and save off user info
      var net_model = GSProxy.gameState.GetNetGameModel();
      // Every early exit clears the network flag. Otherwise screen_is_busy would stay true and
      // quitting would stay blocked.
      if (net_model == null)
      {
        // network get handle failed.
        m_we_doing_network_stuff = false;
        yield break;
      }

      if (net_model.HasError())
      {
        // net game model has problems connecting (like no network)
        m_we_doing_network_stuff = false;
        yield break;
      }
      
      // Only the first query hides the waiting display this way. activate_waiting_display(false)
      // also sets the flag, so later refreshes skip this.
      if (m_searched_leaderboard_entries_at_least_once == false)
      {
        // make sure we say that this has happened at least once
        activate_waiting_display(false);
      }

      TrackId track_id       = m_screen.GetValue<TrackId>("GetTrackIdPayload");
      LeagueId league_id     = m_screen.GetValue<LeagueId>("GetSeriesTypePayload");
      // The driving-aid mode is part of the lap board name, so expert and casual lap times come
      // from separate boards.
      var driving_aids_value = DrivingAidHelper.AreDrivingAidsExpert(GSProxy.playerState.GetSettingsData()) ? LeaderboardHelper.DrivingAidsMode.Expert : LeaderboardHelper.DrivingAidsMode.Casual;

      string lb_name = null;
      var board_type = m_screen.GetValue<LeaderboardSearchParams.LeaderboardType>("GetLeaderboardTypePayload");
      switch (board_type)
      {
        case LeaderboardSearchParams.LeaderboardType.FASTESTLAP:
          lb_name = LeaderboardHelper.GetBestLapTimeName(track_id, league_id, driving_aids_value);
          
          // get and set the personal best
          int user = 0;
          var track_record = GSProxy.playerState.GetTrackRecord(league_id, track_id, user);
          var personal_best = track_record.fastest_lap;
          // Only lap boards show a personal best. The other categories pass -1f, the same value
          // used to reset the display while waiting.
          m_screen.DoImmediateAction<float>("SetPersonalBest", personal_best);
          break;

        case LeaderboardSearchParams.LeaderboardType.RACES:
          lb_name = LeaderboardHelper.GetRacesCompletedName();
          m_screen.DoImmediateAction<float>("SetPersonalBest", -1f);
          break;

        case LeaderboardSearchParams.LeaderboardType.WINS:
          lb_name = LeaderboardHelper.GetWinsName();
          m_screen.DoImmediateAction<float>("SetPersonalBest", -1f);
          break;

        default:
          break;
      }


      var timeframe = m_screen.GetValue<LeaderboardHelper.Kind>("GetTimeframePayload");
      // Requests entries from position START_SEARCH (0) up to MAX_USERS, so the top ten at most.
      var get_leaderboards = new ProductiveCoroutine_LQR(net_model.LeaderboardQuery(lb_name, timeframe, START_SEARCH, Multiplayer_LeaderboardConstants.MAX_USERS));
      yield return get_leaderboards;

      if (get_leaderboards.HasValue())
      {
        var leaderboard_result = get_leaderboards.Value();
        {
          // set new leaderboard set
          LeaderboardEntryInfo new_entry = new LeaderboardEntryInfo(leaderboard_result.entries, board_type);
          m_screen.DoImmediateAction<LeaderboardEntryInfo>("SetLeaderboards", new_entry);
          // An empty entries array leaves the user button hidden and ALT1 disabled.
          m_users_found = (leaderboard_result.entries.Length > 0);
        }
      }
      else
      {
        // empty data
        LeaderboardEntryInfo new_entry = new LeaderboardEntryInfo(null, board_type);
        m_screen.DoImmediateAction<LeaderboardEntryInfo>("SetLeaderboards", new_entry);

        m_users_found = false;
      }

      m_screen.DoImmediateAction<bool>("DisplayUserButton", m_users_found);
      m_we_doing_network_stuff = false;
    }

    /// <summary>
    /// The call runs within one frame, so the network flag is set and cleared before anything can
    /// read it.
    /// </summary>
    IEnumerator view_user_info(string user)
    {
      m_we_doing_network_stuff = true;

      // hand off to platform tools for leaderboard displays
      PlatformProxy.platformUserFeatures.GetPlayerTools().ViewPlayerInfo(user);

      m_we_doing_network_stuff = false;

      yield break;
    }

    // Resets lock information
    void lock_leaderboards()
    {
      // Restarts the 2-second acceptance wait. The loop then unlocks and queries at once.
      m_leaderboard_lock_counter = 0f;
      m_leaderboards_locked      = true;

      // reset the display
      activate_waiting_display(true);
    }

    // Shows or hides the waiting display
    void activate_waiting_display(bool activate)
    {
      m_screen.DoImmediateAction<bool>("DisplayWaiting", activate);

      /// you might be wondering why this variable is set here, well it for the cases where we are calling
      /// this fucntion to display the waiting ui.
      m_searched_leaderboard_entries_at_least_once = !activate;

      // if activating waiting display then in this case this is a new leaderboard collection,
      // so set the user's info to default
      if (activate)
      {
        // A new collection drops the previous users, so user selection stays off until entries
        // arrive.
        m_users_found = false;
        m_screen.DoImmediateAction<bool>("DisplayUserButton", false); // no user found so no user button

        m_screen.DoImmediateAction<float>("SetPersonalBest", -1f);
      }
    }

    static UnityEngine.Sprite get_car_num_image(PersonaId p_id)
    {
      // Null and INVALID_PERSONA_ID give null without any lookup.
      if ((p_id == null) || (p_id == PersonaId.INVALID_PERSONA_ID))
      {
        return null;
      }

      return PersonaAssetWarehouse.GetCarNumberImageByPersonaId(p_id);
    }
    #endregion
  }
}
