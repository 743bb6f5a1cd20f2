/*
 * Runs the create-lobby screen as a coroutine handler. On transition it fills the screen with
 * default session params and hides options the platform or policy doesn't support. It then loops
 * once per frame over input, sending navigation to the screen and re-running a chain of checks
 * after each change. m_saved_params plays two roles: during editing it is the last-seen snapshot
 * that each test_and_adjust method compares the screen against, so each acts only on a change; on
 * accept, grab_settings overwrites it with every screen value and it becomes the lobby params.
 * create_lobby then creates and joins the lobby, and any bounce error it collects is returned to
 * the caller as needs_to_drop_out.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Common_TrackSelection;
using DORNEMEX.GameState;
using DORNEMEX.Utility;
using DORNEMEX.NG;
using DORNEMEX.UI.TextureBuilder;

namespace DORNEMEX.UI.Screens.Multiplayer_CreateLobby
{
	/// <summary>
	/// Ends with HA_ACCEPT carrying lobby params, HA_BACK_ALT on cancel, or HA_EXIT from
	/// GetExitValue.
	/// </summary>
	public class Multiplayer_CreateLobbyHandler : AMachScreenHandler<Multiplayer_CreateLobbyReturn>
	{
		// ----- DATA MEMBERS -----

		NGMSessionCreateParams m_saved_params;
		/// <summary>
		/// Set only by the constructor, and used only to seed the tournament flag of the starting
		/// params.
		/// </summary>
		bool m_force_start_in_tournament;
		/// <summary>
		/// Raised by catch_bounce_error while the lobby is being created; copied into the accept
		/// return value.
		/// </summary>
		bool m_needs_to_drop_out;


		// ----- BASE CLASS IMPLEMENTATIONS -----

		protected override bool m_uses_screen_history_system
		{
			get
			{
				// Navigation back from this screen is not recorded in the screen history.
				return false;
			}
		}

		protected override IEnumerator mach_transition_on()
		{
			// Starts from the defaults, then overrides the league with the current league id and
			// the tournament flag with the constructor's choice.
			NGMSessionCreateParams start_params = get_default_settings();
			start_params.league = LeagueManager.GetCurrentLeagueId();
			start_params.is_tournament_session = m_force_start_in_tournament;
			m_screen.DoImmediateAction("InitializeButtons", start_params);

			// Runs before m_saved_params is assigned below, so the checks compare against whatever
			// it held before this transition.
			yield return run_tests_and_adjustments();

			// Hides rows the platform, invite manager or policy can't support, then refreshes the
			// scroll bar to fit the shorter list.
			if (!GSProxy.gameState.GetNetGameModel().DoesPlatformSupportChat())
			{
				m_screen.DoImmediateAction("SetOptionAsHidden", Multiplayer_CreateLobbyConstants.VOICE_OPTION_ID);
			}

			if (!PlatformProxy.platformUserFeatures.GetInviteManager().IsEnabled())
			{
				m_screen.DoImmediateAction("SetOptionAsHidden", Multiplayer_CreateLobbyConstants.PRIVACY_ID);
			}

			if (Policy.AreTournamentsDisabled())
			{
				m_screen.DoImmediateAction("SetOptionAsHidden", Multiplayer_CreateLobbyConstants.COMPETITION_ID);
			}

			m_screen.DoImmediateAction("UpdateScrollBar");

			m_saved_params = start_params;
			m_saved_params.league = LeagueId.Invalid;	// invalidate this league id so it gets properly set during the league test.

			// Because the saved league was just invalidated, this reapplies the league's max
			// player count.
			test_and_adjust_league();
			yield return base.mach_transition_on();
		}


		/* METHODS */

		static bool is_lan_kiosk_lobby_creator()
		{
			// The result becomes isKioskMode on the lobby params in create_lobby.
			return PlatformProxy.platformFeatures.GetCommandLineParams().IsLANKioskLobbyObserver();
		}

		/// <summary>
		/// Passed as the per-error callback to MultiplayerErrorHelper.ReportErrors.
		/// </summary>
		void catch_bounce_error(INetError e)
		{
			// Any one bounce error is enough, and the flag is never cleared.
			if (e.UserShouldGetBouncedToMainMenu())
			{
				m_needs_to_drop_out = true;
			}
		}

		IEnumerator handle_multiplayer_errors(INetGameModel ngm)
		{
			yield return MultiplayerErrorHelper.ReportErrors(ngm, catch_bounce_error);
		}

		IEnumerator create_and_join_lobby(NGMSessionCreateParams p)
		{
			INetGameModel ngm = GSProxy.gameState.GetNetGameModel();
			// Without a net game model no lobby is created and the coroutine ends silently.
			if (ngm==null)
				yield break;
			
			if( p.is_tournament_session == true )
			{
				// Only tournament sessions show the disclaimer, and they show it before the league
				// is switched.
				yield return MultiplayerUtil.ShowTournamentDisclaimer(p.league);
			}

			// The league must be set first, because the chassis whose paint kit texture is cached
			// comes from the current league; the lobby is created only after that texture update.
			LeagueManager.Instance.SetCurrentLeague(p.league);
			ChassisId chassisId = LeagueManager.GetCurrentLeagueChassisInfo().id;
			yield return TextureBuilder.TextureBuilder.Instance.UpdateCachedPaintKitTexture(chassisId);
			yield return ngm.CreateAndJoinLobby(p);
		}

		IEnumerator create_lobby(Multiplayer_CreateLobbyReturn ret)
		{
			// Switches the screen state before the null check, so the screen changes state even
			// when no lobby can be created.
			m_screen.DoImmediateAction("SwitchToCreateLobbyState");

			INetGameModel ngm = GSProxy.gameState.GetNetGameModel();
			if (ngm==null)
				yield break;
			
			ret.lobbyParams.isKioskMode = is_lan_kiosk_lobby_creator();
			
			yield return create_and_join_lobby( ret.lobbyParams );

			// Fetched again after the join; if the model is gone, nothing is configured and no
			// errors are reported.
			ngm = GSProxy.gameState.GetNetGameModel();
			if (ngm==null)
				yield break;
			
			// initial_cfg is pushed only when a connection exists; otherwise any errors on the
			// model are reported, which may set m_needs_to_drop_out.
			if (ngm.Connection() != null)
			{
				ngm.Connection().ConfigureSession( ret.lobbyParams.initial_cfg );
			}
			else if (ngm != null && ngm.HasError())
			{
				yield return handle_multiplayer_errors( ngm );
			}
		}


		// ----- METHODS -----

		protected override IEnumerator mach_update()
		{
			// Each frame handles at most one input, in the priority order of the branches; accept
			// and cancel both end the loop.
			bool should_exit = false;
			while (!should_exit)
			{
				if (m_input_state.ACCEPT_BTN)
				{
					Multiplayer_CreateLobbyReturn ret = new Multiplayer_CreateLobbyReturn(HandlerAction.HA_ACCEPT);

					ret.accept = true;
					// Reads every screen value into m_saved_params before it is copied into the
					// return value.
					grab_settings();
					ret.lobbyParams = m_saved_params;
					ret.needs_to_drop_out = false;

					yield return create_lobby(ret);

					// Reflects any bounce error caught during create_lobby.
					ret.needs_to_drop_out = m_needs_to_drop_out;
					SetReturnValue(ret);

					should_exit = true;
				}
				else if (m_input_state.CANCEL_BTN)
				{
					// Cancel returns without creating anything or reading settings.
					SetReturnValue(new Multiplayer_CreateLobbyReturn(HandlerAction.HA_BACK_ALT));
					should_exit = true;
				}
				else if (m_input_state.ALT2_BTN)
				{
					play_sound(HandlerAction.HA_OPTION);
					// After the defaults are written to the screen, the checks run again so
					// dependent rows such as tracks, flags and the player cap match them.
					yield return set_defaults();
					yield return run_tests_and_adjustments();
				}
				else if (m_input_state.UP)
				{
					m_screen.DoImmediateAction("SelectUp");
				}
				else if (m_input_state.DOWN)
				{
					m_screen.DoImmediateAction("SelectDown");
				}
				else if (m_input_state.RIGHT)
				{
					// Left and right change a value, so the action is awaited before the checks
					// compare it with m_saved_params.
					yield return m_screen.DoAction("SelectRight");
					yield return run_tests_and_adjustments();
				}
				else if (m_input_state.LEFT)
				{
					yield return m_screen.DoAction("SelectLeft");
					yield return run_tests_and_adjustments();
				}
				// Waits one frame per pass so input is polled again on the next frame.
				yield return null;
			}
		}

		/// <summary>
		/// The screen is named by the type name of Multiplayer_CreateLobby.
		/// </summary>
		public Multiplayer_CreateLobbyHandler( bool force_start_in_tournament, HandlerAction action_to_enter ) : base(typeof(Multiplayer_CreateLobby).ToString(), action_to_enter)
		{
			m_force_start_in_tournament = force_start_in_tournament;
		}

		public override Multiplayer_CreateLobbyReturn GetExitValue()
		{
			return new Multiplayer_CreateLobbyReturn(HandlerAction.HA_EXIT);
		}


		// ----- DEFAULT SETTING METHODS -----

		IEnumerator run_tests_and_adjustments()
		{
			// Competition runs first because switching tournament mode can hide rows and replace
			// m_saved_params; voice runs last, so turning chat on applies the 8-player cap after
			// any league cap set earlier in the same pass.
			yield return set_competition_options();
			test_and_adjust_league();
			test_and_adjust_event_set_options();
			test_and_adjust_length_options();
			test_adjust_physics_options();
			test_and_adjust_voice_options();
		}

		LeagueId get_chosen_league_from_screen()
		{
			return m_screen.GetValue<string, LeagueId>( "GetLeagueById", Multiplayer_CreateLobbyConstants.LEAGUE_ID );
		}

		void test_and_adjust_league()
		{
			// Acts only when the screen's league differs from the saved one.
			LeagueId chosen_league = get_chosen_league_from_screen();
			if( chosen_league != m_saved_params.league )
			{
				m_saved_params.league = chosen_league;

				// If the league manager isn't already on this league, it is switched and the track
				// categories are refreshed. Clearing the saved event set makes the event-set check
				// treat the current category as changed.
				if (!LeagueManager.Instance.CurrentLeagueMatches( chosen_league ))
				{
					LeagueManager.Instance.SetCurrentLeague( chosen_league );
					m_screen.DoImmediateAction("RefreshTrackCategories");
					//need to reset track category
					m_saved_params.eventSetResourceId = null;
					test_and_adjust_event_set_options();
				}

				// Runs on every league change, even when the league manager already matched.
				set_league_max_player_count( chosen_league );
			}
		}

		int get_multiplayer_car_count( LeagueId league )
		{
			// The default car count for multiplayer events from the league's pack-size rules; it
			// becomes the screen's max player count.
			return LeagueManager.Instance.GetLeagueInfo( league ).rules.packSize.GetDefaultCarCount( PackSizeRules.EventType.Multiplayer );
		}

		void set_league_max_player_count( LeagueId chosen_league )
		{
			int car_count = get_multiplayer_car_count( chosen_league );
			m_screen.DoImmediateAction( "AdjustMaxPlayerCount", car_count );
		}

		void test_and_adjust_length_options()
		{
			TrackSettingsConfig.RaceLengthType cur_length = m_screen.GetValue<string, TrackSettingsConfig.RaceLengthType>( "GetRacePayloadById", Multiplayer_CreateLobbyConstants.RACE_LENGTH_ID );
			// On any race length change, tire wear is forced to 1x and stages off, and both rows
			// are disabled and hidden.
			if( cur_length != m_saved_params.initial_cfg.raceLength )
			{
				m_screen.DoImmediateAction( "SetTireWear", TrackSettingsConfig.WearFactorType.WEAR_1X );
				m_screen.DoImmediateAction( "SetOptionAsDisabled", Multiplayer_CreateLobbyConstants.TIRE_WEAR_ID );

				m_screen.DoImmediateAction( "SetStages", false );
				m_screen.DoImmediateAction( "SetOptionAsDisabled", Multiplayer_CreateLobbyConstants.STAGE_OPTION_ID );
				m_screen.DoImmediateAction( "SetOptionAsHidden", Multiplayer_CreateLobbyConstants.STAGE_OPTION_ID );
				m_screen.DoImmediateAction( "SetOptionAsHidden", Multiplayer_CreateLobbyConstants.TIRE_WEAR_ID );

				// Below the minimum length for flags, flags are forced to NO_FLAGS and the row is
				// disabled; otherwise the row is enabled again.
				if (cur_length < TrackSettingsConfig.GetMinimumRaceLengthThatAllowsFlags())
				{
					m_screen.DoImmediateAction( "SetFlags", TrackSettingsConfig.FlagSettingsType.NO_FLAGS );
					m_screen.DoImmediateAction( "SetOptionAsDisabled", Multiplayer_CreateLobbyConstants.FLAG_OPTION_ID );
				}
				else
				{
					m_screen.DoImmediateAction( "SetOptionAsEnabled", Multiplayer_CreateLobbyConstants.FLAG_OPTION_ID );
				}

				m_saved_params.initial_cfg.raceLength = cur_length;
			}
		}


		void test_adjust_physics_options()
		{
			// Hides the driving aids row only when the player's aid settings aren't expert and the
			// row is still selectable.
			if( !DrivingAidHelper.AreDrivingAidsExpert( GSProxy.playerState.GetSettingsData() ) && m_screen.GetValue<string, bool>( "IsOptionSelectable", Multiplayer_CreateLobbyConstants.PHYSICS_ID )  )
			{
				m_screen.DoImmediateAction( "SetOptionAsHidden", Multiplayer_CreateLobbyConstants.PHYSICS_ID );
			}

			m_screen.DoImmediateAction( "UpdateScrollBar" );
		}

		void test_and_adjust_event_set_options()
		{
			string cur_event_set_id = m_screen.GetValue<string, string>( "GetTrackCategoryById", Multiplayer_CreateLobbyConstants.TRACK_CATEGORY_ID );
			bool isTournament = m_screen.GetValue<string, bool>( "GetBoolPayloadById", Multiplayer_CreateLobbyConstants.COMPETITION_ID);

			// Acts only when the screen's track category differs from the saved one; the saved id
			// is then updated, even in tournament mode.
			if( cur_event_set_id != m_saved_params.eventSetResourceId )
			{
				// Tournament sessions hide all three track rows.
				if( isTournament )
				{
					m_screen.DoImmediateAction( "SetOptionAsHidden", Multiplayer_CreateLobbyConstants.TRACK_CATEGORY_ID );
					m_screen.DoImmediateAction( "SetOptionAsHidden", Multiplayer_CreateLobbyConstants.TRACK_SELECTION_ID );
					m_screen.DoImmediateAction( "SetOptionAsHidden", Multiplayer_CreateLobbyConstants.TRACK_CATEGORY_SUB_ID );
				}
				else
				{
					LeagueId chosen_league = get_chosen_league_from_screen();
					IMultiplayerEventSet cur_set = MultiplayerUtil.FindEventSetGivenId(cur_event_set_id, chosen_league);

					// For a set not locked to one event, the sub row shows the set's description
					// in place of the track picker. The rows are swapped only if the picker is
					// currently visible.
					if (!cur_set.ShouldLockToSingleEvent())
					{
						if (m_screen.GetValue<string, bool>("IsOptionVisible", Multiplayer_CreateLobbyConstants.TRACK_SELECTION_ID))
						{
							m_screen.DoImmediateAction("SetOptionAsHidden", Multiplayer_CreateLobbyConstants.TRACK_SELECTION_ID);
							m_screen.DoImmediateAction("SetOptionAsVisible", Multiplayer_CreateLobbyConstants.TRACK_CATEGORY_SUB_ID);
						}

						m_screen.DoImmediateAction("SetCategorySubDisplay", cur_set.description);
					}
					else
					{
						// For a set locked to one event, the picker is shown in place of the sub
						// row and filled with the set's unlocked events for the chosen league.
						if (m_screen.GetValue<string, bool>("IsOptionVisible", Multiplayer_CreateLobbyConstants.TRACK_CATEGORY_SUB_ID))
						{
							m_screen.DoImmediateAction("SetOptionAsVisible", Multiplayer_CreateLobbyConstants.TRACK_SELECTION_ID);
							m_screen.DoImmediateAction("SetOptionAsHidden", Multiplayer_CreateLobbyConstants.TRACK_CATEGORY_SUB_ID);
						}

						List<IEventInfo> unlockedEvents = MultiplayerUtil.GetUnlockedEventsInEventSet(chosen_league, cur_set);
						m_screen.DoImmediateAction("SetTrackSelection", unlockedEvents);
					}
				}

				m_screen.DoImmediateAction("UpdateScrollBar");

				m_saved_params.eventSetResourceId = cur_event_set_id;
			}
		}

		void reset_player_count_max()
		{
			// Reads the same screen value as get_chosen_league_from_screen.
			LeagueId league = m_screen.GetValue<string, LeagueId>( "GetLeagueById", Multiplayer_CreateLobbyConstants.LEAGUE_ID );
			set_league_max_player_count( league );
		}

		void test_and_adjust_voice_options()
		{
			bool cur_chat = m_screen.GetValue<string, bool>( "GetBoolPayloadById", Multiplayer_CreateLobbyConstants.VOICE_OPTION_ID );
			// Acts only on a change of the voice option. For example, turning chat on sets the max
			// player count to 8, and turning it off restores the league default car count.
			if( cur_chat != m_saved_params.enableChat )
			{
				if( cur_chat )
				{
					m_screen.DoImmediateAction( "AdjustMaxPlayerCount", Multiplayer_CreateLobbyConstants.MAXIMUM_CHAT_PLAYERS );
				}
				else
				{
					reset_player_count_max();
				}

				m_saved_params.enableChat = cur_chat;
			}
		}

		IEnumerator set_competition_options()
		{
			bool isTournament =  m_screen.GetValue<string, bool>( "GetBoolPayloadById", Multiplayer_CreateLobbyConstants.COMPETITION_ID);

			if (isTournament != m_saved_params.is_tournament_session)
			{
				// Saved at once, so nested checks below see the new mode.
				m_saved_params.is_tournament_session = isTournament;

				if (isTournament)
				{
					// Entering tournament mode brings the league and event set up to date, hides
					// the track and race length rows, and forces flags off and damage off with
					// their rows disabled.
					test_and_adjust_league();
					test_and_adjust_event_set_options();
					m_screen.DoImmediateAction("SetOptionAsHidden", Multiplayer_CreateLobbyConstants.TRACK_CATEGORY_ID);
					m_screen.DoImmediateAction("SetOptionAsHidden", Multiplayer_CreateLobbyConstants.TRACK_SELECTION_ID);
					m_screen.DoImmediateAction("SetOptionAsHidden", Multiplayer_CreateLobbyConstants.TRACK_CATEGORY_SUB_ID);
					m_screen.DoImmediateAction("SetOptionAsHidden", Multiplayer_CreateLobbyConstants.RACE_LENGTH_ID);
					// Runs after the race length row is hidden, and acts only if the length
					// changed.
					test_and_adjust_length_options();

					m_screen.DoImmediateAction("SetFlags", TrackSettingsConfig.FlagSettingsType.NO_FLAGS);
					m_screen.DoImmediateAction("SetOptionAsDisabled", Multiplayer_CreateLobbyConstants.FLAG_OPTION_ID);

					m_screen.DoImmediateAction("SetOptionAsDisabled", Multiplayer_CreateLobbyConstants.RACE_LENGTH_ID);
					m_screen.DoImmediateAction("SetOptionAsHidden", Multiplayer_CreateLobbyConstants.TIRE_WEAR_ID);
					m_screen.DoImmediateAction("SetDamage", false);
					m_screen.DoImmediateAction("SetOptionAsDisabled", Multiplayer_CreateLobbyConstants.DAMAGE_ID);
				}
				else
				{
					// The category sub row is left to test_and_adjust_event_set_options, which
					// decides between it and the track picker.
					m_screen.DoImmediateAction("SetOptionAsVisible", Multiplayer_CreateLobbyConstants.TRACK_CATEGORY_ID);
					m_screen.DoImmediateAction("SetOptionAsVisible", Multiplayer_CreateLobbyConstants.TRACK_SELECTION_ID);					
					m_screen.DoImmediateAction("SetOptionAsVisible", Multiplayer_CreateLobbyConstants.RACE_LENGTH_ID);
					m_screen.DoImmediateAction("SetOptionAsVisible", Multiplayer_CreateLobbyConstants.DAMAGE_ID);
					m_screen.DoImmediateAction("SetOptionAsVisible", Multiplayer_CreateLobbyConstants.AI_OPPONENTS_ID);
					test_and_adjust_event_set_options();
					// Replaces the snapshot with a freshly constructed value, so the checks that
					// follow in run_tests_and_adjustments compare the league, event set, race
					// length and voice against blank values and will usually reapply them.
					m_saved_params = new NGMSessionCreateParams();
				}
				m_screen.DoImmediateAction("UpdateScrollBar");
				// Restored after the replacement, so the next pass doesn't see the mode as
				// changed.
				m_saved_params.is_tournament_session = isTournament;
			}
			// Finishes synchronously; it is a coroutine only so callers can yield on it.
			yield break;
		}

		IEnumerator set_defaults()
		{
			NGMSessionCreateParams def_params = get_default_settings();

			// Uses the league still shown on the screen, because SetLeague is applied just after.
			reset_player_count_max();

			m_screen.DoImmediateAction( "SetCompetition", def_params.is_tournament_session );
			m_screen.DoImmediateAction( "SetLeague", def_params.league );
			m_screen.DoImmediateAction( "SetLobbyType", def_params.session_type );
			// The event set is given to the screen as the object found from the default id, not as
			// the id.
			m_screen.DoImmediateAction( "SetEventSet", MultiplayerUtil.FindEventSetGivenId( def_params.eventSetResourceId, def_params.league ) );
			m_screen.DoImmediateAction( "SetRaceLength", def_params.initial_cfg.raceLength );

			m_screen.DoImmediateAction( "SetTireWear", def_params.initial_cfg.wearFactor );
			m_screen.DoImmediateAction( "SetPlayerCount", def_params.maxPlayers );
			m_screen.DoImmediateAction( "SetVoiceChat", def_params.enableChat );
			m_screen.DoImmediateAction( "SetAI", def_params.enableAI );
			m_screen.DoImmediateAction( "SetFlags", def_params.initial_cfg.flagSetting );
			// Stages are on only for more than one stage; the default empty configuration turns
			// them off.
			m_screen.DoImmediateAction( "SetStages", (def_params.initial_cfg.stageCfg.stage_cnt>1) );
			m_screen.DoImmediateAction( "SetAllowDrivingAids", def_params.forceSimPhysics );
			m_screen.DoImmediateAction( "SetCustomsAllowed", def_params.allowCustomSetups );
			m_screen.DoImmediateAction( "SetDamage", MultiplayerUtil.IsDamageEnabled( def_params.initial_cfg.damageMode ) );

			yield break;
		}

		NGMSessionCreateParams get_default_settings()
		{
			NGMSessionCreateParams def_params = new NGMSessionCreateParams();
			def_params.session_type = NetGameSessionType.NORMAL;
			def_params.enableAI = false;
			def_params.allowCustomSetups = false;
			// Takes the first multiplayer event set of the league data, so that list must not be
			// empty.
			def_params.eventSetResourceId = GameDataManager.GetLeagueData().multiplayerEventSets[0].resourceId;
			def_params.forceSimPhysics = false;
			def_params.isPrivate = false;
			def_params.league = LeagueManager.Instance.GetCurrentLeagueInfo().id;
			// The default of 20 players applies only until a league or voice check changes the
			// cap.
			def_params.maxPlayers = 20;
			def_params.enableChat = false;
			def_params.initial_cfg.raceLength = TrackSettingsConfig.RaceLengthType.LENGTH_2;
			def_params.initial_cfg.stageCfg = PhysType.StageConfiguration.CreateEmpty();
			def_params.initial_cfg.wearFactor = TrackSettingsConfig.WearFactorType.WEAR_1X;
			def_params.initial_cfg.flagSetting = TrackSettingsConfig.FlagSettingsType.NO_FLAGS;
			def_params.initial_cfg.damageMode = TrackSettingsConfig.DamageSettings.NO_DAMAGE;
			def_params.is_tournament_session = false;
			return def_params;
		}



		void grab_settings()
		{
			// grab all settings from the screen
			m_saved_params.session_type = m_screen.GetValue<string, NetGameSessionType>( "GetLobbyTypeById", Multiplayer_CreateLobbyConstants.LOBBY_TYPE_ID );
			m_saved_params.allowCustomSetups = m_screen.GetValue<string, bool>( "GetBoolPayloadById", Multiplayer_CreateLobbyConstants.CUSTOM_SETUP_ID );
			// The event set is looked up with the league still saved in m_saved_params; the league
			// is read from the screen only further down.
			m_saved_params.eventSetResourceId = m_screen.GetValue<string, string>( "GetTrackCategoryById", Multiplayer_CreateLobbyConstants.TRACK_CATEGORY_ID );

			// check if the event set locks to a single chosen event
			IMultiplayerEventSet eventset = MultiplayerUtil.FindEventSetGivenId( m_saved_params.eventSetResourceId, m_saved_params.league );
			if (eventset.ShouldLockToSingleEvent())
				m_saved_params.initial_cfg.eventId = m_screen.GetValue<string, EventId>( "GetEventIdById", Multiplayer_CreateLobbyConstants.TRACK_SELECTION_ID );
			else
			{
				// use the first event in the list
				List<TrackSelectionInfo> unlocked = TrackSelectionInfo.ConstructTrackList( GSProxy.gameState.GetGameDataProvider().eventList, false, null );
				// Otherwise the id is the first event of the first track built from the full event
				// list, so that list must yield at least one track with one event.
				m_saved_params.initial_cfg.eventId = unlocked[0].eventInfos[0].id;
			}

			m_saved_params.forceSimPhysics = m_screen.GetValue<string, bool>( "GetBoolPayloadById", Multiplayer_CreateLobbyConstants.PHYSICS_ID );
			m_saved_params.isPrivate = m_screen.GetValue<string, bool>( "GetBoolPayloadById", Multiplayer_CreateLobbyConstants.PRIVACY_ID );
			m_saved_params.league = m_screen.GetValue<string, LeagueId>( "GetLeagueById", Multiplayer_CreateLobbyConstants.LEAGUE_ID );
			m_saved_params.maxPlayers = m_screen.GetValue<string, int>( "GetPayloadById", Multiplayer_CreateLobbyConstants.MAX_PLAYER_COUNT_ID );
			m_saved_params.initial_cfg.raceLength = m_screen.GetValue<string, TrackSettingsConfig.RaceLengthType>( "GetRacePayloadById", Multiplayer_CreateLobbyConstants.RACE_LENGTH_ID );
			m_saved_params.initial_cfg.wearFactor = m_screen.GetValue<string, TrackSettingsConfig.WearFactorType>( "GetWearPayloadById", Multiplayer_CreateLobbyConstants.TIRE_WEAR_ID );

			// With stages on, the lap count comes from the chosen event and race length, and the
			// stage layout is built from those; otherwise the layout is empty.
			if( m_screen.GetValue<string, bool>( "GetBoolPayloadById", Multiplayer_CreateLobbyConstants.STAGE_OPTION_ID ) )
			{
				IEventInfo info = EventListUtil.GetEventInfo( m_saved_params.initial_cfg.eventId );
				int lap_cnt = MultiplayerUtil.GetLapCount( info, m_saved_params.initial_cfg.raceLength );
				m_saved_params.initial_cfg.stageCfg = PhysType.StageConfiguration.CreateFromEventInfo( info, lap_cnt );
			}
			else
			{
				m_saved_params.initial_cfg.stageCfg = PhysType.StageConfiguration.CreateEmpty();
			}

			m_saved_params.enableChat = m_screen.GetValue<string, bool>( "GetBoolPayloadById", Multiplayer_CreateLobbyConstants.VOICE_OPTION_ID );
			m_saved_params.enableAI = m_screen.GetValue<string, bool>( "GetBoolPayloadById", Multiplayer_CreateLobbyConstants.AI_OPPONENTS_ID );
						
			m_saved_params.initial_cfg.flagSetting = m_screen.GetValue<string, TrackSettingsConfig.FlagSettingsType>( "GetFlagSettingsById", Multiplayer_CreateLobbyConstants.FLAG_OPTION_ID );
			m_saved_params.is_tournament_session = m_screen.GetValue<string, bool>( "GetBoolPayloadById", Multiplayer_CreateLobbyConstants.COMPETITION_ID);

			bool damage = m_screen.GetValue<string, bool>( "GetBoolPayloadById", Multiplayer_CreateLobbyConstants.DAMAGE_ID );
			// Damage on maps to MultiplayerUtil.MP_DAMAGE_MODE and off maps to NO_DAMAGE.
			m_saved_params.initial_cfg.damageMode =  damage ? MultiplayerUtil.MP_DAMAGE_MODE : TrackSettingsConfig.DamageSettings.NO_DAMAGE;
		}
	}
}
