/*
 * Runs challenge mode as a coroutine state machine: Run loops over STATE values until EXIT,
 * showing the source (pack) selection screen, the challenge selection screen and races, and each
 * screen's return value picks the next state. The scenario manager from game state holds the
 * current pack and scenario across those steps. m_race_return carries the last race's results into
 * the next challenge selection screen. After a real race, record_race_results checks awards and
 * saves, and check_for_videos may play a movie once every challenge in a standard pack is
 * complete.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using DORNEMEX.AudioSystem;

using DORNEMEX.Game;

using MGIUI = DORNEMEX.UI;
using DORNEMEX.Utility.Coroutines;
using DORNEMEX.Utility.MemCard;

using DORNEMEX.GameState;

using DORNEMEX.Utility;

using DORNEMEX.Types;
using DORNEMEX.UI.Attach;
using DORNEMEX.UI.Elements;

using DORNEMEX.Input;

using DORNEMEX.Platform;

using DORNEMEX.UI.Screens.Challenge_SourceSelection;
using Challenge_SourceSelectionHandler = DORNEMEX.UI.Screens.Challenge_SourceSelection.Challenge_SourceSelectionHandler;

using DORNEMEX.UI.Screens.Challenge_Selection;
using Challenge_SelectionHandler = DORNEMEX.UI.Screens.Challenge_Selection.Challenge_SelectionHandler;
using Challenge_SelectionReturn = DORNEMEX.UI.Screens.Challenge_Selection.Challenge_SelectionReturn;

using SpotterPhraseOverride = DORNEMEX.AudioSystem.SpotterPhraseOverride;

namespace DORNEMEX.UI
{
public class ChallengeRunner : AModeRunner
{
	/// <summary>
	/// States of Run's loop; in this runner STORE shows nothing and leads straight back to
	/// SOURCE_SELECTION.
	/// </summary>
	enum STATE
	{
		START,
		CHALLENGE_SELECTION,
		SOURCE_SELECTION,
		RACE,
		STORE,
		EXIT
   }
	
	public ChallengeRunner() { }
	/// <summary>
	/// Supplying a scenario index makes Run skip the selection screens and race that scenario of
	/// pack 0 first.
	/// </summary>
	public ChallengeRunner( int selectedScenario ) { m_outside_selected_scenario = selectedScenario; }

	/// <summary>
	/// Results of the last race, handed to the challenge selection screen and then cleared; null
	/// when there is nothing to pass on.
	/// </summary>
	RaceResultsHandler m_race_return;

	/// <summary>
	/// -1 means no preselected scenario; any other value starts Run in RACE and is passed once to
	/// the challenge selection screen.
	/// </summary>
	int m_outside_selected_scenario = -1;
	
	public override IEnumerator Run()
	{
		GSProxy.SetCurrentGameMode(GSProxy.GameMode.CHALLENGES);
		
		UIUtility.UI_SetCurrentLeague(LeagueManager.Instance.GetDefaultLeagueId());
		
		// Marketing builds reload the mappings of virtual PC controller 0 when on PC, and always
		// start at scenario 0.
		if(Policy.IsMarketingBuild())
		{
			if(PlatformProxy.platformFeatures.GetPlatformType().isPC)
			{
				DORNEMEX.Platform.PC.IPCPlatformFeatures pc_features = PlatformProxy.platformFeatures as DORNEMEX.Platform.PC.IPCPlatformFeatures;
				if(pc_features != null)
				{
					DORNEMEX.Platform.PC.IVirtualPCController controller = pc_features.GetPCControllerManager().GetVirtualController(0);
					if(controller != null)
						controller.LoadMappings();
				}
			}
			
			m_outside_selected_scenario = 0;
		}
		
		STATE state;
		if(m_outside_selected_scenario == -1)
		{
			state = STATE.START;
		}
		else
		{
			state = STATE.RACE;
            
            // The preselected index is a scenario of pack 0, so the pack is set before the
            // scenario.
            IScenarioPack pack = ScenarioWarehouse.GetScenarioPack(0);
            IScenarioManager sm = get_scenario_manager();
            sm.SetCurrentPack(pack);
			sm.SetCurrentScenario(m_outside_selected_scenario);
		}
		
		while(state != STATE.EXIT)
		{
			switch(state)
			{
				case STATE.START:
				{
					state = STATE.SOURCE_SELECTION;
					break;
				}
				case STATE.SOURCE_SELECTION:
				{
					// DLC is refreshed each time before the source screen is built.
					yield return DLCManager.UpdateDLC();
		
					DORNEMEX.UI.Screens.Challenge_SourceSelection.Challenge_SourceSelectionHandler source_selection_handler = new Challenge_SourceSelectionHandler();
					yield return MachUI.MachUIWindowManager.DoScreen(source_selection_handler);

					switch ( source_selection_handler.GetReturnValue().selection )
					{
						case Challenge_SourceSelectionReturn.ReturnValue.STORE:
							state = STATE.STORE;
							break;

						case Challenge_SourceSelectionReturn.ReturnValue.SELECT_CHALLENGE:
							get_scenario_manager().SetCurrentPack(source_selection_handler.GetReturnValue().scenario_selection);
							state = STATE.CHALLENGE_SELECTION;
							break;

						case Challenge_SourceSelectionReturn.ReturnValue.EXIT:
							state = STATE.EXIT;
							break;
						
						default:
							state = STATE.EXIT;
							break;						
					}

					break;
				}
				case STATE.CHALLENGE_SELECTION:
				{
					Challenge_SelectionHandler handler = new DORNEMEX.UI.Screens.Challenge_Selection.Challenge_SelectionHandler(m_race_return, m_outside_selected_scenario);
					yield return MachUI.MachUIWindowManager.DoScreen(handler);
					// Clearing the results and the preselected scenario here means they reach only
					// this one visit of the selection screen.
					m_race_return = null;
					
					m_outside_selected_scenario = -1;
					
					DORNEMEX.UI.Screens.Challenge_Selection.Challenge_SelectionReturn r = handler.GetReturnValue();
					// Any other next_state leaves state unchanged, so the selection screen is
					// shown again on the next pass.
					switch ( r.next_state )
					{
						case Challenge_SelectionReturn.STATE.NONE:
						{
							state = STATE.SOURCE_SELECTION;
							break;
						}
						case Challenge_SelectionReturn.STATE.RACE:
						{
							state = STATE.RACE;
							break;
						}
					}

					break;
				}
				case STATE.RACE:
				{
                    SimpleUIRaceEntryHandler race_handler = new SimpleUIRaceEntryHandler();

                    IScenarioManager sm = get_scenario_manager();
					sm.PrepareToLaunchScenario();
					
                    DORNEMEXScenario current_scenario = sm.GetCurrentScenario();
                    IScenarioPack current_scenario_pack = sm.GetCurrentPack();
                    // Taken before the race; e.g. 9 of 10 scenarios completed gives true, so this
                    // race may be the one that finishes the pack.
                    bool almost_complete = sm.GetCompletedScenarioCount(current_scenario_pack.id) == current_scenario_pack.GetNumberOfScenarios() - 1;
                    
                    // Holding either shift key skips the race: the scenario is marked completed
                    // and a new results handler notified of completion is stored as the race
                    // return.
                    if( InputSys.Global().Debug_GetKeyDown(DORNEMEXKeyCode.LEFT_SHIFT) ||
						InputSys.Global().Debug_GetKeyDown(DORNEMEXKeyCode.RIGHT_SHIFT) )
					{
						sm.SetCurrentScenarioCompleted();

						// This is a pseduo-hack.
                        m_race_return = new RaceResultsHandler();
						m_race_return.NotifyCompletedScenario();
                        
						sm.NotifyReturnedFromScenario();
                        
						BaseMonoSingleton<UI_Attach, UI_Attach>.Instance.GetScreenFaderAttachPoint().GetComponent<ScreenFader>().PopFader("PreRace_Fade");
					}
					else
					{
						IEventInfo ev = GSProxy.gameState.GetGameDataProvider().eventList.GetById(current_scenario.GetEventId());
						int finishPosThreshold = current_scenario.GetWinningFinishPositionThreshold();
						DORNEMEXSpotterPlayer sp = DORNEMEXAudio.spotterPlayer;
						// Thresholds of 10, 5 and 1 select matching spotter phrases for the race;
						// any other value clears the override, and it is reset to NONE after the
						// race.
						switch (finishPosThreshold)
						{
							case 10:
								sp.phraseOverride = SpotterPhraseOverride.CH_TOP10;
								break;
							case 5:
								sp.phraseOverride = SpotterPhraseOverride.CH_TOP5;
								break;
							case 1:
								sp.phraseOverride = SpotterPhraseOverride.CH_WIN;
								break;
							default:
								sp.phraseOverride = SpotterPhraseOverride.NONE;
								break;
						}
						
						yield return UIRaceEntryPoint.DoRace
						(
							race_handler,
							ev
						);
						
						m_race_return = race_handler.results;
                        
						DORNEMEXAudio.spotterPlayer.phraseOverride = SpotterPhraseOverride.NONE;
                        
						sm.NotifyReturnedFromScenario();

						// record_race_results reads the player result from m_race_return, which is
						// set just above from the race handler.
						yield return DORNEMEXCoroutine<DORNEMEXCoroutineNoReturnVal>.Start("record_race_results", record_race_results()).theCoroutine;
					}

					// The video check runs only when the pack had one scenario left before this
					// race and the current scenario is now complete; check_for_videos still
					// verifies every scenario.
					if(m_race_return != null && almost_complete && sm.IsCurrentScenarioComplete())
						yield return check_for_videos();
					
					// If the current scenario is still incomplete, no results are passed to the
					// selection screen.
					if(!sm.IsCurrentScenarioComplete())
						m_race_return = null;
					
					state = STATE.CHALLENGE_SELECTION;
					break;
				}
				case STATE.STORE:
				{
					state = STATE.SOURCE_SELECTION;
					break;
				}
			}
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Clears cached track wins, checks generic awards against the player's result in
	/// m_race_return, then saves; m_race_return must not be null here.
	/// </summary>
	IEnumerator record_race_results()
	{
		// Get rid of caches since we don't all the data calculated during the street race.
		GSProxy.ClearCacheWinsAtCurrentTrack();
		AwardManager.CheckForGenericAwards( m_race_return.GetPlayerResult() );

		yield return MemCardSystem.Save();
	}

    IEnumerator check_for_videos()
	{
		IScenarioManager sm = get_scenario_manager();
		IScenarioPack current_scenario_pack = sm.GetCurrentPack();
		
		// We only want to play this movie when finishing the standard challenges.
		if(current_scenario_pack.scenarioSet != ScenarioSet.Standard)
			yield break;
		
		// We have to check if all the challenges are complete
		int count = current_scenario_pack.GetNumberOfScenarios();
		// Stops at the first incomplete scenario, so the movie and save happen only when all count
		// scenarios are completed.
		for(int i=0; i<count; i++)
			if(!sm.IsScenarioCompleted(current_scenario_pack.id, i))
				yield break;

		// The player may skip the movie; the save runs after the movie coroutine finishes.
		yield return BaseSingleton<MoviePlayer>.Instance.PlayFullscreenMovie(
			"Challenges/Challenges_Sizzler_AllChallengesComplete",
			MoviePlayer.PlaybackFlags.ALLOW_SKIP
		);
		
		yield return MemCardSystem.Save();
	}
	
	/// <summary>
	/// Fetched from game state on each call rather than cached in a field.
	/// </summary>
	IScenarioManager get_scenario_manager()
	{
		return GSProxy.gameState.GetScenarioManager();
	}
}
}
