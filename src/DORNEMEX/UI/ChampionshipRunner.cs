/*
 * Runs championship mode as a coroutine state machine kept in m_state, starting at season
 * selection and looping until EXIT. Continuing a season sets the league and current championship
 * and goes to the home tab screen; creating one goes through driver selection, begins the
 * championship for the first selected driver, and saves. From home, a race runs the current
 * scheduled event, commits standings, plays milestone movies and checks awards, then shows the
 * schedule update screen or returns home. The selected season slot, season id and last race
 * results are shared between states through fields, and the current championship is cleared when
 * Run ends.
 */
using System.Collections;
using DORNEMEX.GameState;
using MGIUI = DORNEMEX.UI;
using DORNEMEX.Types;
using DORNEMEX.Utility.MemCard;
using DORNEMEX.UI.Screens.Championship_ChampionshipSelection;
using DORNEMEX.UI.Screens.Championship_TabRoot;

namespace DORNEMEX.UI
{
public class ChampionshipRunner : AModeRunner
{
	enum STATE
	{
		HOME,
		RACE,
		CHAMPIONSHIP_PROGRESSION,
		DRIVER_SELECT,
		CHAMPIONSHIP_SELECT,
		VIEW_STANDINGS,
		OPTIONS,
		EXIT
	}

	public override IEnumerator Run()
	{
		GSProxy.SetCurrentGameMode(GSProxy.GameMode.CHAMPIONSHIP);
		
		GSProxy.gameState.GetChampionship().NotifyEnteringChampionshipMode();
		// Set here as well as by the field initializer, so every Run starts at season selection.
		m_state = STATE.CHAMPIONSHIP_SELECT;

		while ( m_state != ChampionshipRunner.STATE.EXIT )
		{
			switch ( m_state )
			{
				case STATE.CHAMPIONSHIP_SELECT:
				
				// The previously chosen season id is passed in; it is cleared whenever a season is
				// left from home.
				Championship_ChampionshipSelectionHandler selectionHandler = new Championship_ChampionshipSelectionHandler(m_selected_season_id);
				
				yield return MGIUI.MachUI.MachUIWindowManager.DoScreen( selectionHandler, ModeTopBar.Instance.SetStartingMode(ModeTopBar.BarMode.ON, "CHAMPIONSHIP", "SEASON SELECT"));

				Championship_ChampionshipSelectionReturn r = selectionHandler.GetReturnValue();
				// Any other nextScreen leaves m_state as it is and the selection screen repeats.
				switch ( r.nextScreen )
				{
					case Championship_ChampionshipSelectionReturn.NEXT_SCREEN.CONTINUE:
					{
						m_state = STATE.HOME;
						m_selected_season_slot_idx = r.selection;
						m_selected_season_id = r.selectedSeasonId;
						// The season header is added before continue_season and stays in the top
						// bar through home; leaving via NONE or END_SEASON removes it as the
						// latest subheading.
						add_new_season_header();
						yield return continue_season();
						break;
					}						
					case Championship_ChampionshipSelectionReturn.NEXT_SCREEN.CREATE:
					{
						m_selected_season_slot_idx = r.selection;
						m_selected_season_id = r.selectedSeasonId;
						m_state = STATE.DRIVER_SELECT;
						// Only the league is set now; the championship itself begins after a
						// driver is chosen.
						set_league();
						break;
					}
					case Championship_ChampionshipSelectionReturn.NEXT_SCREEN.EXIT:
					{
						ModeTopBar.Instance.RemoveAllHeadings();
						m_state = STATE.EXIT;
						break;
					}
				}
				break;

				case STATE.DRIVER_SELECT:
				yield return DLCManager.UpdateDLC();

				ModeTopBar.Instance.SetMode( ModeTopBar.BarMode.ON );
				yield return UICar.GetGarageScriptCoordinator().SetMode(UICarCameraMode.DRIVERSELECT);

				//run our selection screen
				DORNEMEX.UI.Screens.Common_DriverSelection.Common_DriverSelectionHandler handler = 
					new DORNEMEX.UI.Screens.Common_DriverSelection.Common_DriverSelectionHandler(0, MGIUI.MachUI.HandlerAction.HA_PRESENT);

				yield return MGIUI.MachUI.MachUIWindowManager.DoScreen(handler);
				switch ( handler.GetReturnValue().selection )
				{
					case DORNEMEX.UI.Screens.Common_DriverSelection.Common_DriverSelectionReturn.ReturnValue.STORE:
					{
						// After the store, m_state is still DRIVER_SELECT, so driver selection is
						// shown again.
						yield return StoreRunner.RunStore();
						break;
					}					
					case DORNEMEX.UI.Screens.Common_DriverSelection.Common_DriverSelectionReturn.ReturnValue.FORWARD:
					{
						// start_season begins and selects the championship before the season
						// progress is fetched and the game is saved.
						yield return start_season();

						add_new_season_header();
						

						//Initializes the season progress
						GSProxy.gameState.GetSeasonProgress();
						
						yield return MemCardSystem.Save();

						m_state = STATE.HOME;
						break;
					}					
					// Backing out leaves the garage camera mode and returns to season selection
					// without beginning a championship.
					default:
						yield return UICar.GetGarageScriptCoordinator().LeaveMode();
						m_state = STATE.CHAMPIONSHIP_SELECT;
					break;
				}					

				break;

				case STATE.HOME:
				ModeTopBar.Instance.SetMode( ModeTopBar.BarMode.ON );
				yield return UICar.GetGarageScriptCoordinator().SetMode(UICarCameraMode.CHAMPIONSHIP);

				//run our selection screen
				Championship_TabRootHandler tabRootHandler = new Championship_TabRootHandler(m_selected_season_id);
				yield return MGIUI.MachUI.MachUIWindowManager.DoScreen(tabRootHandler);

				Championship_TabRootReturn tabRootReturn = tabRootHandler.GetReturnValue();
				
				// Cleared on each home visit so results are only carried from RACE to
				// CHAMPIONSHIP_PROGRESSION.
				m_race_return = null;
				switch ( tabRootReturn.selection )
				{
					case Championship_TabRootReturn.ReturnValue.COMPETITION:
					{
						// Competition mode stays enabled through the race and is cleared
						// afterwards in RACE.
						CompetitionMode.EnableCompetitionMode();
						yield return UICar.GetGarageScriptCoordinator().LeaveMode();
						m_state = STATE.RACE;
						break;
					}					
					case Championship_TabRootReturn.ReturnValue.RACE:
					{	
						yield return UICar.GetGarageScriptCoordinator().LeaveMode();
						m_state = STATE.RACE;
						break;
					}
					case Championship_TabRootReturn.ReturnValue.NONE:
					case Championship_TabRootReturn.ReturnValue.END_SEASON:
					{
						yield return UICar.GetGarageScriptCoordinator().LeaveMode();

						// Removes the season header added on CONTINUE or FORWARD, then re-enters
						// the mode as Run does at its start.
						ModeTopBar.Instance.RemoveLatestSubHeading();
						
						m_selected_season_id = null;
						m_state = STATE.CHAMPIONSHIP_SELECT;

						GSProxy.gameState.GetChampionship().NotifyEnteringChampionshipMode();
						break;
					}
					case Championship_TabRootReturn.ReturnValue.OPTIONS:
					{
						m_state = STATE.OPTIONS;
						break;
					}
				}					
	
				break;

				case STATE.VIEW_STANDINGS: 
				{
					ModeTopBar.Instance.AddNewSubHeading("SEASON STANDINGS");
					MGIUI.Screens.Common_SeasonStandings.Common_SeasonStandingsHandler season_standings_handler =
						new DORNEMEX.UI.Screens.Common_SeasonStandings.Common_SeasonStandingsHandler(
							DORNEMEX.Utility.SeasonProgressUtil.GetSeasonInfoBeforeSeasonProgressCreation(m_selected_season_id).leagueType
							, false 
							, m_home_selected_race_idx
							);
					yield return MGIUI.MachUI.MachUIWindowManager.DoScreen( season_standings_handler );
					ModeTopBar.Instance.RemoveLatestSubHeading();
					m_state = STATE.HOME;
					break;
				}

				case STATE.RACE:
					ISeasonProgress seasonProgress = GSProxy.gameState.GetSeasonProgress();
					// Event index before the race; comparing it with the index after the race
					// tells whether the season advanced.
					int tempSeasonIndex = DORNEMEX.Utility.SeasonProgressUtil.GetValidCurrentEventIndex();

					SimpleUIRaceEntryHandler race_handler = new SimpleUIRaceEntryHandler();
					yield return UIRaceEntryPoint.DoRace
					(
						race_handler,
						seasonProgress.GetSeasonSchedule()[seasonProgress.GetCurrentEventIdx()].eventInfo
					) ;
	
					m_race_return = race_handler.results;

					// Standings only changes data in a limited number of circumstances.
					int currentSeasonIndex = DORNEMEX.Utility.SeasonProgressUtil.GetValidCurrentEventIndex();
					// && binds tighter than ||, so results are committed when the index changed,
					// or when it did not change but the season is finished; e.g. index 3 before
					// and 4 after commits, 3 and 3 mid-season does not.
					if( tempSeasonIndex != currentSeasonIndex
						|| tempSeasonIndex == currentSeasonIndex && GSProxy.gameState.GetSeasonProgress().IsSeasonFinished()
						)
					{
						GSProxy.gameState.GetStandingsResultsHandler().CommitRaceResults(m_race_return);
					}

					bool previous_event_is_current_event = tempSeasonIndex == DORNEMEX.Utility.SeasonProgressUtil.GetValidCurrentEventIndex();
					// True when the race was the schedule's final event, e.g. index 9 in a
					// 10-event schedule.
					bool previous_event_was_last_event = tempSeasonIndex == seasonProgress.GetSeasonSchedule().Count - 1;

					// Same kind of test as the standings commit, but using the last-event flag;
					// videos play before the header update and award checks.
					if( previous_event_is_current_event == false
						|| previous_event_was_last_event == true && seasonProgress.IsSeasonFinished()
						)
					{
						yield return show_post_event_videos();
					}

					// Update the championship after the race
					GSProxy.gameState.GetChampionship().UpdateHeader();
					
					GSProxy.UpdateRaceCompleteData(m_race_return);

					//get rid of caches since we don't all the data calculated during the street race
					GSProxy.ClearCacheWinsAtCurrentTrack();
					// Reads m_race_return's player result, so it must follow the race that set
					// m_race_return.
					AwardManager.CheckForGenericAwards( m_race_return.GetPlayerResult() );
					
					CompetitionMode.ClearCompetitionMode();
	
					// On advance or season end the results go on to the schedule update screen and
					// the game is saved; otherwise they are dropped and home is shown again.
					if( previous_event_is_current_event == false
						|| previous_event_was_last_event == true && seasonProgress.IsSeasonFinished()
						)
					{
						m_state = STATE.CHAMPIONSHIP_PROGRESSION;

						GSProxy.gameState.GetSeasonProgress();
						yield return MemCardSystem.Save();
					}					
					else
					{
						m_race_return = null;
						m_state = STATE.HOME;
					}

					ModeTopBar.Instance.RefreshAllHeadings();

					break;

				case STATE.CHAMPIONSHIP_PROGRESSION:
					yield return UICar.GetGarageScriptCoordinator().SetMode(UICarCameraMode.CHAMPIONSHIP);

					MGIUI.Screens.Championship_SeasonScheduleUpdate.Championship_SeasonScheduleUpdateHandler scheduleUpdateHandler = 
						new MGIUI.Screens.Championship_SeasonScheduleUpdate.Championship_SeasonScheduleUpdateHandler(m_race_return);
					
					yield return MGIUI.MachUI.MachUIWindowManager.DoScreen(scheduleUpdateHandler);
					m_state = STATE.HOME;
					break;
				
				case STATE.OPTIONS:
				{
					// Options push a subheading and a scrim bar mode, and both are undone once the
					// screen closes.
					ModeTopBar.Instance.AddNewSubHeading("OPTIONS");
					ModeTopBar.Instance.SetMode( ModeTopBar.BarMode.ON_WITH_SCRIM );

					var optionsHandler = new DORNEMEX.UI.Screens.Options_TabRoot.Options_TabRootHandler( DORNEMEX.UI.Screens.Options_AdjustSettings.ScreenSource.CHAMPIONSHIP );
					yield return MGIUI.MachUI.MachUIWindowManager.DoScreen( optionsHandler );

					ModeTopBar.Instance.SetMode( ModeTopBar.BarMode.ON );
					m_state = STATE.HOME;
					ModeTopBar.Instance.RemoveLatestSubHeading();
					
					break;
				}
			}
		}
		
		// Reached only after season selection returns EXIT, the one place m_state becomes EXIT.
		GSProxy.gameState.GetChampionship().ClearCurrentChampionship();
		
		yield return null;
	}
	
	/// <summary>
	/// Begins a championship in the chosen slot for the first entry of the selected drivers, using
	/// its base persona and appearance, then makes it current.
	/// </summary>
	IEnumerator start_season()
	{
		ISelectedDriverInfo driverInfo = GSProxy.gameState.GetSelectedDrivers()[0];
		GSProxy.gameState.GetChampionship().BeginChampionship(m_selected_season_slot_idx, m_selected_season_id, driverInfo.base_persona_id, driverInfo.appearance_id);
		yield return set_season();
	}
	
	/// <summary>
	/// For an existing season only the league and current championship are set; nothing new is
	/// begun.
	/// </summary>
	IEnumerator continue_season()
	{
		set_league();
		yield return set_season();
	}

	void set_league()
	{
		// Uses season info that can be read before season progress exists, since CREATE calls this
		// before any championship is begun.
		ISeasonInfo seasonInfo = DORNEMEX.Utility.SeasonProgressUtil.GetSeasonInfoBeforeSeasonProgressCreation(m_selected_season_id);
		UIUtility.UI_SetCurrentLeague(seasonInfo.leagueType);
	}
	
	IEnumerator set_season()
	{
		// The current championship is chosen by slot index, so m_selected_season_slot_idx must be
		// set first; it is -1 until a season is selected.
		yield return GSProxy.gameState.GetChampionship().SetCurrentChampionship(m_selected_season_slot_idx);
	}
	
	void create_fake_race_return()
	{
		int PreviousEventIndex = DORNEMEX.Utility.SeasonProgressUtil.GetValidPreviousEventIndex();

		IEventInfo eventInfo = GSProxy.gameState.GetSeasonProgress().GetSeasonSchedule()[PreviousEventIndex < 0 ? 0 : PreviousEventIndex].eventInfo;
		
		var trackId = eventInfo.track.id;
		var leagueId = LeagueManager.Instance.GetCurrentLeagueInfo().id;
		var prev_record = GSProxy.playerState.GetTrackRecord( leagueId, trackId, 0 );
		m_race_return = new DORNEMEX.Game.RaceResultsHandler( trackId, eventInfo.id, prev_record );						// FAKE MY WAY TO GLORY BWAHAHA
		BaseMonoSingleton<DORNEMEX.UI.Attach.UI_Attach, DORNEMEX.UI.Attach.UI_Attach>.Instance.GetScreenFaderAttachPoint().GetComponent<DORNEMEX.UI.Elements.ScreenFader>().PopFader("PreRace_Fade");
	}
	
	IEnumerator show_post_event_videos()
	{
		// At most one movie plays, checked in order: championship won, championship race reached,
		// playoffs, then the round of 12, 8 and 6 brackets; every one is skippable.
		ISeasonProgressPlayerViewModel viewModel = GSProxy.gameState.GetSeasonProgressPlayerViewModel();
		LeagueId currentLeagueId = LeagueManager.GetCurrentLeagueId();
		
		if( viewModel.JustWonChampionship(currentLeagueId) )
		{
			// Only the championship-won movie name depends on the league; the others are fixed
			// paths.
			string desiredMovie = MovieLibrary.GetChampionshipWonName(currentLeagueId);
			yield return BaseSingleton<MoviePlayer>.Instance.PlayFullscreenMovie( 
				desiredMovie
				, MoviePlayer.PlaybackFlags.ALLOW_SKIP );
		}
		else if( viewModel.JustMadeChampionshipRace() )
		{
			string desiredMovie = "Season/Season_SizzlerVideo_AdvancedToChampionship";
			yield return BaseSingleton<MoviePlayer>.Instance.PlayFullscreenMovie( 
				desiredMovie
				, MoviePlayer.PlaybackFlags.ALLOW_SKIP );
		}
		else if( viewModel.JustMadePlayoffs() )
		{
			string desiredMovie = "Season/Season_SizzlerVideo_MadePlayoffs";
			yield return BaseSingleton<MoviePlayer>.Instance.PlayFullscreenMovie( 
				desiredMovie
				, MoviePlayer.PlaybackFlags.ALLOW_SKIP );
		}
		else if( viewModel.JustMadeBracketX(12) )
		{
			yield return BaseSingleton<MoviePlayer>.Instance.PlayFullscreenMovie( 
				"Season/Season_SizzlerVideo_AdvancedToRoundOf12"
				, MoviePlayer.PlaybackFlags.ALLOW_SKIP );
		}
		else if( viewModel.JustMadeBracketX(8) )
		{
			yield return BaseSingleton<MoviePlayer>.Instance.PlayFullscreenMovie( 
				"Season/Season_SizzlerVideo_AdvancedToRoundOf8"
				, MoviePlayer.PlaybackFlags.ALLOW_SKIP );
		}
		else if( viewModel.JustMadeBracketX(6) )
		{
			yield return BaseSingleton<MoviePlayer>.Instance.PlayFullscreenMovie( 
				"Season/Season_SizzlerVideo_AdvancedToRoundOf6"
				, MoviePlayer.PlaybackFlags.ALLOW_SKIP );
		}
	}

	void add_new_season_header()
	{
		ISeasonInfo seasonInfo = DORNEMEX.Utility.SeasonProgressUtil.GetSeasonInfoBeforeSeasonProgressCreation(m_selected_season_id);
		var leagueInfo = LeagueManager.Instance.GetLeagueInfo( seasonInfo.leagueType );
		// The heading is the league acronym and the upper-cased season name, e.g. acronym ABC and
		// season Spring give ABC - SPRING.
		ModeTopBar.Instance.AddNewSubHeading( leagueInfo.acronym + " - " + seasonInfo.seasonName.ToUpper() );
	}
	
	UnityEngine.Coroutine HandleScreen(DORNEMEX.UI.Screens.IScreenHandler handler, STATE nextState)
	{
		m_state = nextState;
		return DoScreen(handler);
	}

	STATE m_state = STATE.CHAMPIONSHIP_SELECT;
	/// <summary>
	/// -1 until a season is picked on the selection screen.
	/// </summary>
	int m_selected_season_slot_idx = -1;
	/// <summary>
	/// Last race results, set in RACE and read by the award check and the progression screen;
	/// cleared on each home visit.
	/// </summary>
	DORNEMEX.Game.RaceResultsHandler m_race_return;
	SeasonId m_selected_season_id;
	int m_home_selected_race_idx;
}
}
