/*
 * Drives the quick race and split screen flow as a state machine inside Run: series selection,
 * then driver selection for each player in turn, then track selection. From track selection the
 * player races, starts a challenge, opens options or visits the store. A counted race is recorded
 * and saved, and with more than one player a running total is shown before returning to track
 * selection. m_race_return carries the last results into track selection and the rolling season
 * update. Top bar sub headings are added on each step forward and removed on each step back.
 */
using UnityEngine;
using DORNEMEX.UI.Attach;
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.Game;
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Common_DriverSelection;
using DORNEMEX.UI.Screens.Common_LeagueSelection;
using DORNEMEX.UI.Screens.Common_PaintKit;
using DORNEMEX.UI.Screens.Common_CharacterCreator;
using DORNEMEX.UI.Screens.Common_TrackSelection;
using DORNEMEX.UI.Screens.SplitScreen_RollingSeasonUpdate;
using DORNEMEX.UI.Screens.Options_TabRoot;
using DORNEMEX.UI.Screens.Options_AdjustSettings;
using DORNEMEX.Utility.MemCard;
using WebAPI;

namespace DORNEMEX.UI
{

// Quick Race mode runner
public class RaceRunner : AModeRunner
{
    // STATE
    private enum STATE
    {
        /// <summary>
        /// Series selection entered moving forward at the start of the mode.
        /// </summary>
        LEAGUE_SELECT_FROM_START,
        /// <summary>
        /// Series selection reached by backing out of driver selection.
        /// </summary>
        LEAGUE_SELECT_FROM_END,
        /// <summary>
        /// Driver selection starting at the first player.
        /// </summary>
        DRIVER_SELECT_LOOP_START_FROM_BEGINNING,
        /// <summary>
        /// Driver selection starting at the last player, used when backing out of track selection.
        /// </summary>
        DRIVER_SELECT_LOOP_START_FROM_END,
        TRACK_SELECT,
        RACE,
        CHALLENGE,
        /// <summary>
        /// Split screen running total shown after a counted race.
        /// </summary>
        SS_ROLLING_SEASON_UPDATE,
        OPTIONS,
        EXIT
    };

    // MEMBERS
    private const string RET_TO_UI_SCENE = "UILoaderReturnToUI";
    private const int BACK = -1;
    /// <summary>
    /// Number of local players. Above 1 means split screen, which turns on rolling season tracking
    /// and the running total screen.
    /// </summary>
    private int m_player_cnt;
    /// <summary>
    /// Quick race player index taken from the last results and handed to track selection after a
    /// race.
    /// </summary>
    private int m_control_player;
    /// <summary>
    /// Results of the latest counted race. It is null before any race, after an uncounted race, and
    /// once track selection has taken the results.
    /// </summary>
    private RaceResultsHandler m_race_return;
    /// <summary>
    /// Set when a challenge was run, after which the mode exits; callers read it through
    /// GetWasInChallenge.
    /// </summary>
    private bool m_was_in_challenge;

    ////////////////////////////////////////////////////////////////////////////////////
    public RaceRunner(int player_cnt)
    {
        m_player_cnt = player_cnt;
        m_race_return = null;
    }

    ////////////////////////////////////////////////////////////////////////////////////
    public bool GetWasInChallenge()
    {
        return m_was_in_challenge;
    }

    ////////////////////////////////////////////////////////////////////////////////////
    private static void fake_race_fade_popper() 
    {
        // Looks up the screen fader under the UI attach point and pops the fader named
        // PreRace_Fade.
        BaseMonoSingleton<UI_Attach, UI_Attach>.Instance.GetScreenFaderAttachPoint().GetComponent<ScreenFader>().PopFader("PreRace_Fade");
    }

    ////////////////////////////////////////////////////////////////////////////////////
    private bool do_alternate_debug_race_actions(IEventInfo eventInfo)
    {
        return false;
    }

    ////////////////////////////////////////////////////////////////////////////////////
    private static int get_quickrace_player_index(ParticipantId p)
    {
        // Returns the position of p in QUICKRACE_PLAYER_ID, which the caller uses as the player
        // index; participants that are not quick race players get -1.
        for (int i = 0; i < ParticipantId.QUICKRACE_PLAYER_ID.Length; ++i)
        {
            if (p == ParticipantId.QUICKRACE_PLAYER_ID[i])
            {
                return i;
            }
        }

        // should not happen
        return -1;
    }

    //--------------------------------------------------------------------------
    private static bool should_skip_league_select_screen()
    {
        Policy.IsDemoBuild();
        return false;
    }

    ////////////////////////////////////////////////////////////////////////////////////
    private void update_quickrace_rolling_season()
    {
        // Rolling season totals are kept only in split screen.
        if (m_player_cnt <= 1)
        {
            return;
        }

        IRollingSeasonTracker tracker = GSProxy.gameState.GetRollingSeasonTracker();

        // Walks the results in list order and adds each result from a quick race player to the
        // tracker, with its index i and the race's track. Example: for results [AI,
        // QUICKRACE_PLAYER_ID[1], QUICKRACE_PLAYER_ID[0]], both players are added, at indices 1
        // and 2, and m_control_player ends as 0.
        for(int i = 0; i < m_race_return.GetResultCount(); ++i)
        {
            RaceResultsHandler.RaceFinishResult r = m_race_return.GetResult(i);
            int player_idx = get_quickrace_player_index(r.passport.participant_id);
            if (player_idx >= 0)
            {
                IStageResultHandler stageResults = GSProxy.gameState.GetStageResultHandler();
                tracker.AddResult(r.passport.participant_id, m_race_return.TrackId, i, stageResults);
                
                // want the last picked player since since results do not record orig participant
                m_control_player = player_idx;
            }
        }
    }

    ////////////////////////////////////////////////////////////////////////////////////
    // DEBUG TOOL
    private static IEnumerator goto_all_events_for_league(LeagueId league)
    {
        // Makes the league current, then races each of its events one after another, skipping
        // events hidden from event choosers.
        UIUtility.UI_SetCurrentLeague(league);

        EventList event_list = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueDataProvider(league).eventList;
        int count = event_list.Count;
        for (int i = 0; i < count; ++i)
        {
            IEventInfo eventInfo = event_list[i];
        
            if (eventInfo.isHiddenFromEventChoosers)
                continue;

            yield return UIRaceEntryPoint.DoRace(new SimpleUIRaceEntryHandler(), eventInfo);
        }
    }

    ////////////////////////////////////////////////////////////////////////////////////
    // DEBUG TOOL
    public static IEnumerator QuickRaceAllEvents()
    {
        // Forces quick race mode with one player, then runs every event of every league in the
        // order GetOrderedLeagues returns.
        GSProxy.SetCurrentGameMode(GSProxy.GameMode.QUICK_RACE);
        GSProxy.gameState.GetQuickRace().SetPlayerCount(1);

        List<LeagueId> leagues = LeagueManager.GetOrderedLeagues();
        int league_count = leagues.Count;

        for (int i = 0; i < league_count; ++i)
        {
            yield return goto_all_events_for_league(leagues[i]);
        }
    }

    ////////////////////////////////////////////////////////////////////////////////////
    public static bool is_locked_to_single_track()
    {
        return false;
    }

    ////////////////////////////////////////////////////////////////////////////////////
    // MODE RUNNER ENTRY POINT
    ////////////////////////////////////////////////////////////////////////////////////
    public override IEnumerator Run()
    {
        // Mode and player count are set on the game state before any screen runs.
        GSProxy.SetCurrentGameMode(GSProxy.GameMode.QUICK_RACE);
        GSProxy.gameState.GetQuickRace().SetPlayerCount(m_player_cnt);

        IEventInfo eventInfo = null;
        int selectedScenario = -1;
        STATE state = STATE.LEAGUE_SELECT_FROM_START;

        // When the streaming install is not complete, all menus are skipped. The install's event
        // is raced at once and the mode exits after it.
        bool is_install_complete = PlatformProxy.platformFeatures.GetStreamingInstall().IsInstallComplete();

        if (!is_install_complete)
        {
            eventInfo = GSProxy.GetStreamingInstallEventInfo();
            state = STATE.RACE;
        }


        // DO MODE
        while (state != STATE.EXIT)
        {
            switch (state)
            {
            case STATE.LEAGUE_SELECT_FROM_START:
            case STATE.LEAGUE_SELECT_FROM_END:
            {
                if(should_skip_league_select_screen())
                {
                    // Backing into a skipped series selection leaves the mode, while coming
                    // forward uses the default league.
                    if(state == STATE.LEAGUE_SELECT_FROM_END)
                    {
                        state = STATE.EXIT;
                    }
                    else
                    {
                        UIUtility.UI_SetCurrentLeague(InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetDefaultLeagueId());
                        state = STATE.DRIVER_SELECT_LOOP_START_FROM_BEGINNING;
                    }                   
                    
                    break;
                }

                // The screen is told whether it was entered moving forward or by backing out of
                // driver selection.
                Common_LeagueSelectionHandler cls_handler = new Common_LeagueSelectionHandler(state == STATE.LEAGUE_SELECT_FROM_START ? HandlerAction.HA_FORWARD : HandlerAction.HA_BACK);
                // The top bar title reads SPLIT SCREEN with more than one player, else QUICK RACE.
                yield return MachUIWindowManager.DoScreen(cls_handler, ModeTopBar.Instance.SetStartingMode(ModeTopBar.BarMode.ON, (m_player_cnt > 1) ? "SPLIT SCREEN" : "QUICK RACE", "SERIES SELECTION"));

                LeagueId selected_league = cls_handler.GetReturnValue().selection;
                // After the store the state is left unchanged, so series selection shows again.
                if (cls_handler.GetReturnValue().goto_store)
                {
                    yield return StoreRunner.RunStore();
                }
                else if (selected_league == LeagueId.Invalid)
                {
                    // An invalid league means the player backed out of the mode.
                    ModeTopBar.Instance.RemoveAllHeadings();
                    state = STATE.EXIT;
                }
                else
                {
                    UIUtility.UI_SetCurrentLeague(selected_league);
                    state = STATE.DRIVER_SELECT_LOOP_START_FROM_BEGINNING;
                    // This sub heading is removed again when driver selection backs out past the
                    // first player.
                    ModeTopBar.Instance.AddNewSubHeading("DRIVER SELECTION");
                }
            }
            break;

            case STATE.DRIVER_SELECT_LOOP_START_FROM_BEGINNING:
            case STATE.DRIVER_SELECT_LOOP_START_FROM_END:
                yield return DLCManager.UpdateDLC();
                // Forward entry starts with player 0, while backing in starts with the last
                // player, m_player_cnt - 1.
                int cur_player_idx = (state == STATE.DRIVER_SELECT_LOOP_START_FROM_BEGINNING ? 0 : m_player_cnt - 1);

                // Shows one selection screen per pass. The store and editor choices keep
                // cur_player_idx, so the same player's screen comes back afterwards.
                while (true)
                {
                    // The garage camera enters driver select mode before the screen and leaves it
                    // afterwards, whatever the player chose.
                    yield return UICar.GetGarageScriptCoordinator().SetMode(UICarCameraMode.DRIVERSELECT);

                    // The direction given to each screen comes from how the loop was entered, not
                    // from the last step within it.
                    HandlerAction start = (state == STATE.DRIVER_SELECT_LOOP_START_FROM_BEGINNING) ? HandlerAction.HA_FORWARD : HandlerAction.HA_BACK;
                    Common_DriverSelectionHandler ds_handler = new Common_DriverSelectionHandler(cur_player_idx, (m_player_cnt > 1), start);
                    yield return MachUIWindowManager.DoScreen(ds_handler);

                    yield return UICar.GetGarageScriptCoordinator().LeaveMode();

                    Common_DriverSelectionReturn.ReturnValue ret = ds_handler.GetReturnValue().selection;
                    if (ret == Common_DriverSelectionReturn.ReturnValue.STORE)
                    {
                        yield return StoreRunner.RunStore();
                    }
                    else if (ret == Common_DriverSelectionReturn.ReturnValue.PAINTKIT_EDITOR)
                    {
                        // The paint kit and outfit editors open for the persona chosen on the
                        // driver screen.
                        Common_PaintKitHandler pkh = new Common_PaintKitHandler(ds_handler.GetReturnValue().selected_persona_id, true);
                        yield return MachUIWindowManager.DoScreen(pkh);
                    }
                    else if (ret == Common_DriverSelectionReturn.ReturnValue.OUTFIT_EDITOR)
                    {
                        Common_CharacterCreatorHandler cch = new Common_CharacterCreatorHandler(ds_handler.GetReturnValue().selected_persona_id, false);
                        yield return MachUIWindowManager.DoScreen(cch);
                    }
                    else
                    {
                        // Any return other than FORWARD steps back one player.
                        bool is_forward = (ret == Common_DriverSelectionReturn.ReturnValue.FORWARD);
                        cur_player_idx += (is_forward ? 1 : -1);

                        // Backing out past player 0 removes the driver heading and returns to
                        // series selection.
                        if (cur_player_idx < 0)
                        {
                            ModeTopBar.Instance.RemoveLatestSubHeading();
                            state = STATE.LEAGUE_SELECT_FROM_END;
                            break;
                        }
                        else if (cur_player_idx == m_player_cnt)
                        {
                            break;
                        }
                    }
                }

                // The inner break only left the while loop, so this leaves the switch and keeps
                // the league select state.
                if (state == STATE.LEAGUE_SELECT_FROM_END)
                    break;

                state = STATE.TRACK_SELECT;
                ModeTopBar.Instance.AddNewSubHeading("TRACK SELECTION");
            break;

            case STATE.TRACK_SELECT:
                // DLC is refreshed before each track selection, including returns from races, the
                // store and options.
                yield return DLCManager.UpdateDLC();
                if (is_locked_to_single_track())
                {
                    bool found = false;
                    foreach (IEventInfo evt in GSProxy.gameState.GetGameDataProvider().eventList)
                    {
                        if (evt.track.trackName == "Asparagus")
                        {
                            state = STATE.RACE;
                            eventInfo = evt;
                            found = true;
                            break;
                        }
                    }

                    if (found) break;
                }
                else
                {
                    Common_TrackSelectionHandler ts_handler;
                    // After a counted race, the screen is built from the last results and the
                    // control player. m_race_return is then cleared so those results are handed
                    // over only once.
                    if (m_race_return == null)
                    {
                        ts_handler = new Common_TrackSelectionHandler((m_player_cnt > 1));
                    }
                    else
                    {
                        ts_handler = new Common_TrackSelectionHandler(m_race_return, (m_player_cnt > 1), m_control_player);
                        m_race_return = null;
                    }

                    yield return MachUIWindowManager.DoScreen(ts_handler);

                    Common_TrackSelectionReturn nextstateInfo = ts_handler.GetReturnValue();

                    // Backing out pops the track heading and returns to the last player's driver
                    // screen.
                    if (nextstateInfo.next_state == Common_TrackSelectionReturn.STATE.BACK)
                    {
                        state = STATE.DRIVER_SELECT_LOOP_START_FROM_END;
                        ModeTopBar.Instance.RemoveLatestSubHeading();
                    }
                    else if (nextstateInfo.next_state == Common_TrackSelectionReturn.STATE.GOTO_STORE)
                    {
                        yield return StoreRunner.RunStore();
                        state = STATE.TRACK_SELECT;
                    }
                    else if ((nextstateInfo.next_state == Common_TrackSelectionReturn.STATE.ACCEPT) || (nextstateInfo.next_state == Common_TrackSelectionReturn.STATE.COMPETITION))
                    {
                        state = STATE.RACE;
                        // ACCEPT and COMPETITION both race the chosen event. COMPETITION also
                        // turns on competition mode, which is cleared when the race ends.
                        eventInfo = EventListUtil.GetEventInfo(nextstateInfo.eventID);

                        if (nextstateInfo.next_state == Common_TrackSelectionReturn.STATE.COMPETITION)
                        {
                            CompetitionMode.EnableCompetitionMode();
                        }
                    }
                    else if (nextstateInfo.next_state == Common_TrackSelectionReturn.STATE.CHALLENGE)
                    {
                        // The chosen scenario index is kept for the challenge runner.
                        state = STATE.CHALLENGE;
                        selectedScenario = nextstateInfo.scenarioIdx;
                    }
                    else if (nextstateInfo.next_state == Common_TrackSelectionReturn.STATE.OPTIONS)
                    {
                        state = STATE.OPTIONS;
                    }
                }
                
            break;
            

            case STATE.RACE:
                if (!do_alternate_debug_race_actions(eventInfo))
                {
                    SimpleUIRaceEntryHandler race_handler = new SimpleUIRaceEntryHandler();
                    // The handler receives the results when the race finishes, and they are then
                    // kept in m_race_return.
                    yield return UIRaceEntryPoint.DoRace(race_handler, eventInfo);
                    m_race_return = race_handler.results;
                }

                // Competition mode is cleared after every race, whether or not it was turned on.
                CompetitionMode.ClearCompetitionMode();

                // A race that did not raise the race count is not recorded. m_race_return becomes
                // null, so no awards are checked, no running total is shown and track selection
                // starts fresh; the save below runs either way.
                int races_incremented = m_race_return.GetPlayerResult().GetRacesIncrease();
                if (races_incremented > 0)
                {
                    GSProxy.CachePlayerRacesAtTrack(m_race_return.TrackId);
                    GSProxy.UpdateRaceCompleteData(m_race_return);
                    // The rolling season update reads m_race_return, so it runs only for a counted
                    // race.
                    update_quickrace_rolling_season();

                }
                else
                {
                    m_race_return = null;
                }

                // do a save NOW. 
                yield return MemCardSystem.Save();

                if (m_race_return != null)
                {
                    // Awards are checked only for a counted race, and only after the save.
                    AwardManager.CheckForGenericAwards(m_race_return.GetPlayerResult());
                }

                
                ModeTopBar.Instance.RefreshAllHeadings();

                // A race run during the install ends the mode instead of going back to the menus.
                if (!is_install_complete)
                {
                    ModeTopBar.Instance.RemoveAllHeadings();
                    state = STATE.EXIT;
                }
                else if (m_player_cnt > 1 && m_race_return != null)
                {
                    // Split screen with a counted race shows the running total before track
                    // selection.
                    state = STATE.SS_ROLLING_SEASON_UPDATE;
                }
                else if (is_locked_to_single_track())
                {
                    // Single-track mode returns to driver selection at the last player.
                    state =  STATE.DRIVER_SELECT_LOOP_START_FROM_END;
                }
                else
                {
                    state = STATE.TRACK_SELECT;
                }
            break;
            

            case STATE.CHALLENGE:
                // The challenge runs as a nested runner. Afterwards the mode is set back to quick
                // race, the headings are cleared and the whole quick race mode exits.
                ChallengeRunner chr = new ChallengeRunner(selectedScenario);
                yield return DoRunner(chr);
                GSProxy.SetCurrentGameMode(GSProxy.GameMode.QUICK_RACE);
                ModeTopBar.Instance.RemoveAllHeadings();
                state = STATE.EXIT;
                m_was_in_challenge = true;
            break;
            

            case STATE.SS_ROLLING_SEASON_UPDATE:
                // The RUNNING TOTAL heading is shown only while the update screen is up.
                ModeTopBar.Instance.AddNewSubHeading("RUNNING TOTAL");
                SplitScreen_RollingSeasonUpdateHandler ss_handler = new SplitScreen_RollingSeasonUpdateHandler();
                yield return MachUIWindowManager.DoScreen(ss_handler);
                ModeTopBar.Instance.RemoveLatestSubHeading();
                state = STATE.TRACK_SELECT;
            break;

            case STATE.OPTIONS:
                ModeTopBar.Instance.AddNewSubHeading("OPTIONS");
                // Options are shown over a scrim. The plain bar is restored when they close, and
                // the flow returns to track selection.
                ModeTopBar.Instance.SetMode(ModeTopBar.BarMode.ON_WITH_SCRIM);
                Options_TabRootHandler options_handler = new Options_TabRootHandler(ScreenSource.RACE);
                yield return MachUIWindowManager.DoScreen(options_handler);
                ModeTopBar.Instance.SetMode(ModeTopBar.BarMode.ON);
                state = STATE.TRACK_SELECT;
                ModeTopBar.Instance.RemoveLatestSubHeading();
            break;
            }
        }
    }
}

} // End namespace
