using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.NG;
using WebAPI.Net;

namespace DORNEMEX.GameState
{
	/// <summary>
	/// Client-side state for one online session. m_game holds lobby data and m_round holds the
	/// current round. FixedUpdate drives m_state, and background coroutines keep pulling data and
	/// pushing user state while connected.
	/// </summary>
	public class NetGameConnection : INetGameConnection
	{
		/// <summary>
		/// Usual path: UNCONNECTED, LOBBY, SHOULD_LOAD, SYNCHRONIZING, RACING, POSTRACE, then back
		/// to LOBBY through NotifyEnteredLobby.
		/// </summary>
		public enum ClientState
		{
			UNCONNECTED = 0,

			LOBBY = 1,              // The Gamedata pull operation is robust only out of the LOBBY state.

			SHOULD_LOAD = 2,        // Further down the road, SHOULD_LOAD and SYNCHRONIZING should probably be one state.

			SYNCHRONIZING = 3,
			RACING = 4,

			POSTRACE = 5,           // Between races, stay in POSTRACE until everyone is back in the the lobby.
		};

		// ------------ Game State -------------

		INetBridge m_ng;

		GameData m_game;				// Synchobj (visible across lobby, game, and postrace)
		GameData m_round;				// Synchobj (while racing)
		ClientState m_state;			// always set possibly regardless of synchobjs...

		string m_checked_round;     // The round Id we already talked to the platform about, and possibly requested a pull for.
		string m_spectate_round;    // The round ID of a round that is available for spectating

		bool m_is_spectator;    // This client is an unready participant

		// The UI thread periodically updates the gamedata.

		int m_gamestate_request_idx;
		/// <summary>
		/// Set to the request count whenever a complete game-data pull lands. Compared against
		/// m_lobby_timer_op_inhibited_idx.
		/// </summary>
		int m_gamestate_response_idx;
		/// <summary>
		/// While this is greater than m_gamestate_response_idx, lobby timer permission is None.
		/// Starting at 1 against a response index of 0 blocks timer operations until the first game
		/// data arrives.
		/// </summary>
		int m_lobby_timer_op_inhibited_idx;

		/// <summary>
		/// Used wherever chat is inhibited, in place of the lobby or in-game channel.
		/// </summary>
		private const int CHAT_CHANNEL_NULL = 255;
		private const int CHAT_CHANNEL_LOBBY = 0;
		private const int CHAT_CHANNEL_IN_GAME = 1;

		class GameData
		{
			public NetLobby game_info;
			public List<NetUser> users;
		};

		/// <summary>
		/// The platform only sees LOBBY until the client is racing. INVALID ends the push_userstate
		/// loop.
		/// </summary>
		private static NetGameUserState convert_to_ng_userstate(ClientState cs)
		{
			switch (cs)
			{
				case ClientState.UNCONNECTED: return NetGameUserState.INVALID;
			  	case ClientState.LOBBY: return NetGameUserState.LOBBY;
			  	case ClientState.SHOULD_LOAD: return NetGameUserState.LOBBY;
			  	case ClientState.SYNCHRONIZING: return NetGameUserState.LOBBY;
			  	case ClientState.RACING: return NetGameUserState.LOADED_AND_SYNCED;
			  	case ClientState.POSTRACE: return NetGameUserState.FINISHED;
			}
			return NetGameUserState.INVALID;
		}

		// ------------ Operations -------------

		// Dispatch an async operation, wait for it to finish, and then use the result of the operation
		// to initiate the next operation.
		private static IEnumerator do_the_thing<T> (DORNEMEX.NG.INetBridgeOp<T> o, System.Action<T> success, System.Action failure) where T : class
		{
			yield return o;

			T result = o.GetResult();

			if (result != null)
			{
				if (success != null)
				{
					success(result);
				}
			}
			else
			{
				if (failure != null)
				{
					failure();
				}
			}
		}

		// Run an operation, and then wait some seconds.
		private static IEnumerator do_then_wait (float seconds, IEnumerator e)
		{
			yield return e;
			yield return new WaitForSeconds(seconds);
		}

		// Wait some seconds, and then run an operation.
		private static IEnumerator wait_then_do (float seconds, IEnumerator e)
		{
			yield return new WaitForSeconds(seconds);
			yield return e;
		}

		// Start a coroutine under the given name.
		private static void run(string name, IEnumerator e)
		{
			global::DORNEMEX.Utility.Coroutines.DORNEMEXCoroutine<DORNEMEX.Utility.Coroutines.DORNEMEXCoroutineNoReturnVal>.Start(name, e);
		}

		private static bool i_am_participant(NetGameUserInfoList ul)
		{
			for (int i = 0; i < ul.users.Count; i++)
			{
				if (ul.users[i].isLocalUser)
				{
					return true;
				}
			}
			return false;
		}

		// -------------- Driver / Car Assignment ---------------

		private static CarAppearanceId fixup_car_appearance(CarAppearanceId app_id, IPersona persona)
		{
			// The centralized custom appearance stuff can help with these cases, so they don't need
			// fixups here.
			if (CarAppearanceId.IsNetCustomAppearanceId(app_id))
			{
				return app_id;
			}
			if (CarAppearanceId.IsLocalCustomAppearanceId(app_id))
			{
				return app_id;
			}
			if (!CarAppearanceManager.IsValidCarAppearanceForAnyPersona(app_id))
			{
				// Fall back to the persona's default appearance.
				return CarAppearanceManager.GetDefaultCarAppearanceForPersona(persona.id);
			}
			return CarAppearanceManager.FixupAgeRestrictedCarAppearance(app_id, persona.id);
		}

		/// <summary>
		/// The first participants.Count entries are the humans, in list order. The rest, up to
		/// pad_pack_to_size, are AI. With 3 participants padded to 8, slots 3..7 are owned by
		/// participants 0,1,2,0,1, use personas pm[3..7 % pm.Count], and get participant ids
		/// -3..-7. Always returns true.
		/// </summary>
		private static bool make_car_list(List<CarEntry> dst_cl, List<IPersona> dst_pl, List<NetUser> participants, int pad_pack_to_size)
		{
			IPersonaList pm = GameDataManager.GetLeagueData().personaList;
			IPersona default_persona = pm[0];
			int i;
			for (i = 0; i < participants.Count; i++)
			{
				NetUser u = participants[i];
				// Custom persona ids are indexed by position in the participant list.
				PersonaId pid = PersonaId.CustomPersonaIds[i];
				IPersona p = u.valid ? pm.GetById(u.basePersonaId) : default_persona;
				if (p == null)
				{
					p = default_persona;
				}

				CarAppearanceId raw_app_id = NetCustomCarAppearanceManager.TranslateCarAppearanceId(u);
				CarAppearanceId app_id = fixup_car_appearance(raw_app_id, p);
				CarPassport cp = new CarPassport(pid, u.participantId, app_id);

				PlayerPersona.PlayerPersonaConfig cfg;
				cfg = new PlayerPersona.PlayerPersonaConfig();
				cfg.handle = u.name;
				cfg.is_verified_player = u.isVerifiedUser;
				cfg.base_persona = p;

				dst_pl.Add(new PlayerPersona(pid, cfg));

				if (u.isLocalUser)
				{
					// The local human always takes player index 0.
					dst_cl.Add(new PlayerCarEntry(0, cp));
				}
				else
				{
					dst_cl.Add(new NetCarEntry(u.mpIdx, cp, NetCarEntry.DriverType.HUMAN));
				}
			}
			// Nothing is padded when pad_pack_to_size is not above the participant count.
			for (; i < pad_pack_to_size; i++)
			{
				// Slots are assigned modulo participants.Count, so padding needs at least one
				// participant.
				NetUser u = participants[i % participants.Count];

				IPersona p = pm[i % pm.Count];
				dst_pl.Add(p);

				CarAppearanceId raw_app_id = CarAppearanceManager.GetDefaultCarAppearanceForPersona(p.id);
				ParticipantId pad_pid = new ParticipantId(-i);
				CarPassport cp = new CarPassport(p.id, pad_pid, raw_app_id);

				// The owning client runs its own AI cars locally. Every other client sees them as
				// non-human net cars under the owner's mpIdx.
				if (u.isLocalUser)
				{
					dst_cl.Add(new AICarEntry(cp));
				}
				else
				{
					dst_cl.Add(new NetCarEntry(u.mpIdx, cp, NetCarEntry.DriverType.NONHUMAN));
				}
			}
			return true;
		}

		IPersona INetGameConnection.GetAIPersona(int i)
		{
			IPersonaList pm = GameDataManager.GetLeagueData().personaList;
			// Uses the same wrap as padding slot i in make_car_list, so index i here matches that
			// slot's persona.
			return pm[i % pm.Count];
		}

		// -------- UI Facade ------------

		// Default to using the track setting corresponding to the event
		// selected from the basic legacy menu. Fix this if this is contraindicated by other
		// race length choices.
		private static int get_num_laps(IEventInfo ei, TrackSettingsConfig.RaceLengthType rl)
		{
			int lap_override = PlatformProxy.platformFeatures.GetCommandLineParams().GetMultiplayerRaceLapsOverride();
			if (lap_override > 0)
			{
				return lap_override;
			}
			TrackSettingsConfig.RaceLengthInfo rle = TrackSettingsConfig.GetRaceLengthInfo(rl);
			return rle.GetLapCountForEvent(ei).GetMainEventLaps();
		}

		private static int get_num_laps(NetLobby l)
		{
			return get_num_laps(EventListUtil.GetEventInfo(l.eventId), l.raceLength);
		}

		private static bool physdll_is_live()
		{
			return DORNEMEXGameMaster.TryGlobal() != null;
		}

		/// <summary>
		/// Second stage of a game-data pull. It replaces m_game wholesale, marks the pull as
		/// answered for the lobby timer, then schedules the next pull, which keeps the loop going.
		/// A result arriving after disconnect is dropped, and the loop ends there.
		/// </summary>
		private System.Action<NetGameSessionInfo> handle_complete_game_data(NetGameUserInfoList ul)
		{
			return delegate (NetGameSessionInfo gi)
			{
				if (!IsConnected())
				{
					return;
				}

				m_game = new GameData();
				m_game.game_info = new NetLobby(gi);
				m_game.users = NetUser.ConvertToList(ul.users, m_game.game_info.masterUserId, -1);
				m_game.users = NetUser.Sort(m_game.users);

				m_gamestate_response_idx = m_gamestate_request_idx;
				retry_gamedata_pull();

				return;
			};
		}

		private static bool users_are_equal(NetUser a, NetGameUserInfo b)
		{
			// Operation responses seem to lack some information, so we use plain old MPIDX to
			// determine matches.
			return a.mpIdx == b.mpIdx;
		}

		private static bool is_user_in_list(NetUser a, NetGameUserInfoList ul)
		{
			for (int i = 0; i < ul.users.Count; i++)
			{
				if (users_are_equal(a, ul.users[i]))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// First stage of a game-data pull: the user list, then the session info. Each pull bumps
		/// the request index once.
		/// </summary>
		private void handle_game_users (NetGameUserInfoList ul)
		{
			if (!IsConnected())
			{
				return;
			}
			if (!m_ng.IsInGameSession())
			{
				return;
			}

			m_gamestate_request_idx++;

			run("pull-gamedata-1", do_the_thing(m_ng.GetCurrentGameSessionInfo(),
			                                    handle_complete_game_data(ul),
			                                    retry_failed_gamedata_pull));
		}

		/// <summary>
		/// Both the success and failure paths come through here, so only one pull chain runs: every
		/// 2 s in LOBBY or POSTRACE, every 20 s otherwise.
		/// </summary>
		private void retry_gamedata_pull()
		{
			float delay;
			if (m_state == ClientState.POSTRACE || m_state == ClientState.LOBBY)
			{
				delay = 2;
			}
			else
			{
				// Outside the lobby this is only a background periodic update, so pull less often.
				delay = 20;
			}
			run("retry-pull-gamedata", wait_then_do(delay, pull_gamedata()));
		}

		private void retry_failed_gamedata_pull()
		{
			// Just reroll the server call request after waiting a moment.
			retry_gamedata_pull();
		}
		/// <summary>
		/// Returns null once disconnected or out of session. No further retry is scheduled, so the
		/// recurring chain stops.
		/// </summary>
		private IEnumerator pull_gamedata()
		{
			if (!IsConnected())
			{
				return null;
			}
			if (!m_ng.IsInGameSession())
			{
				return null;
			}

			// Because data is only used in basic legacy menus, we don't need a unique subgroup
			// ID for this call, the default is fine
			return do_the_thing(m_ng.GetUserInfoForCurrentGameSession(NetGameModel.GetTournamentUserSubgroup()),
			                    handle_game_users,
			                    retry_failed_gamedata_pull);
		}

		private void start_recurring_pull_game_data()
		{
			if (!IsConnected())
			{
				return;
			}
			run("pull-gamedata-0", pull_gamedata());
		}

		/// <summary>
		/// Polls every 2 s and sends only when the mapped state changes. userdata goes with the
		/// first completed send and is null afterwards. last_state advances only inside the
		/// callback. Stops on disconnect, on leaving the session, or on an INVALID mapping.
		/// </summary>
		private IEnumerator push_userstate(NetGameUserConfigParams userdata)
		{
			NetGameUserState last_state = NetGameUserState.INVALID;
			while (IsConnected() && m_ng.IsInGameSession())
			{
				NetGameUserState ngs = convert_to_ng_userstate(m_state);
				if (ngs == NetGameUserState.INVALID)
				{
					yield break;
				}
				if (last_state != ngs)
				{
					yield return m_ng.SetUserData(ngs, userdata, delegate(WebAPI.IWWWResult wr)
					{
						last_state = ngs;
						userdata = null;
					});
				}
				yield return new WaitForSeconds(2);
			}
		}

		private void start_recurring_push_userstate(NetGameUserConfigParams userdata)
		{
			run("push-userinfo", push_userstate(userdata));
		}


		private static bool is_chat_inhibited_on_loading_screen()
		{
			return Policy.IsPS4();
		}

		private static bool is_chat_inhibited_when_spectating()
		{
			// Spectator voice chat is permitted on Xbox because we are trying to make TC work autonomously
			// for xbone, without Xone CDC.
			return Policy.IsPS4();
		}

		private static bool is_spectator_mode_enabled_at_all()
		{
			// This spectator mode feature is always enabled, no need to expose a toggle for QA
			// or TC on the platform, since it works
			return true;
		}

		/// <summary>
		/// Spectators never join the in-game channel. They are moved to the lobby channel, or to no
		/// channel where spectator chat is inhibited. Lobby and null requests pass through
		/// unchanged.
		/// </summary>
		private void set_chat_channel (int c)
		{
			if (m_is_spectator)
			{
				if (c == CHAT_CHANNEL_IN_GAME)
				{
					c = CHAT_CHANNEL_LOBBY;

					if (is_chat_inhibited_when_spectating())
					{
						c = CHAT_CHANNEL_NULL;
					}
				}
			}

			CryptoDLL.UpdateChatEnvironment (new CryptoDLL.ChatEnvironment(c));
		}

		/// <summary>
		/// The loading-screen rule is applied first, then the spectator rules inside
		/// set_chat_channel.
		/// </summary>
		private void set_chat_channel_for_loading_screen (int actual_channel_desired)
		{
			if (is_chat_inhibited_on_loading_screen())
			{
				actual_channel_desired = CHAT_CHANNEL_NULL;
			}

			// The rules about whether or not the spectate channel can be unlocked are in set_chat_channel
			set_chat_channel(actual_channel_desired);
		}

		/// <summary>
		/// -1 when there is no game data or the local user is not listed.
		/// </summary>
		private int get_my_mpidx()
		{
			if (m_game == null)
			{
				return -1;
			}
			for (int i = 0; i < m_game.users.Count; i++)
			{
				NetUser u = m_game.users[i];
				if (u.isLocalUser)
				{
					return u.mpIdx;
				}
			}
			return -1;
		}

		/// <summary>
		/// Participants move to SHOULD_LOAD, which makes IsTimeToGoToTrack true. Non-participants
		/// keep their state and only record the round id, which can_spectate later matches against
		/// m_round.
		/// </summary>
		private System.Action<NetGameSessionInfo> handle_complete_round_data(NetGameUserInfoList ul)
		{
			return delegate (NetGameSessionInfo gi)
			{
				if (!IsConnected())
				{
					return;
				}

				m_round = new GameData();
				m_round.game_info = new NetLobby(gi);
				m_round.users = NetUser.ConvertToList(ul.users, m_round.game_info.masterUserId, get_my_mpidx());

				if (i_am_participant(ul))
				{
					m_state = ClientState.SHOULD_LOAD;
					set_chat_channel_for_loading_screen(CHAT_CHANNEL_IN_GAME);
				}
				else
				{
					// Kick off the spectate flow!
					m_spectate_round = m_round.game_info.roundId;
				}
				return;
			};
		}

		/// <summary>
		/// Second stage of a round pull: round info for the session's current round id.
		/// </summary>
		private void handle_round_participant_list (NetGameUserInfoList ul)
		{
			if (!IsConnected())
			{
				return;
			}
			if (!m_ng.IsInGameSession())
			{
				return;
			}
			run("get-round-info", do_the_thing(m_ng.GetRoundInfo(m_game.game_info.roundId), handle_complete_round_data(ul), null));
		}

		/// <summary>
		/// First stage of a round pull: the participant list for m_checked_round.
		/// </summary>
		private void start_pull_round_data()
		{
			if (!m_ng.IsInGameSession())
			{
				return;
			}

			// This also uses the gamedata subgroup ID, as the methods are entirely the same.
			run("get-participant-info", do_the_thing(m_ng.GetParticipantInfoForRound(m_checked_round, NetGameModel.GetTournamentUserSubgroup()), handle_round_participant_list, null));
		}

		private NetGameSessionState get_game_status()
		{
			if (m_game == null)
			{
				return NetGameSessionState.INVALID;
			}
			return m_game.game_info.status;
		}

		/// <summary>
		/// Pull only while the platform session is loading or racing, and only for a round id not
		/// already checked. Each round is therefore requested once.
		/// </summary>
		private bool should_pull_new_round_data()
		{
			NetGameSessionState ngss = get_game_status();
		  	if(ngss != NetGameSessionState.LOAD_AND_SYNC && ngss != NetGameSessionState.RACING)
			{
				return false;
			}
			return m_checked_round != m_game.game_info.roundId;
		}

		private void clear_game_data()
		{
			m_game = m_round = null;
			// Placeholder round id, so the first real round compares as unchecked unless its id is
			// this literal.
			m_checked_round = "invalid";
		}

		/// <summary>
		/// UNCONNECTED ends the push loop and the pull chain, and makes late callbacks discard
		/// their results.
		/// </summary>
		private void be_disconnected()
		{
			m_state = ClientState.UNCONNECTED;
			clear_game_data();
			if(physdll_is_live())
			{
				PhysDLL.MultiNotifyDisconnection();
			}
		}

		private void submit_race_configuration_opinion(float ghostcar_time)
		{
			if (m_round == null)
			{
				return;
			}
			if (!m_ng.IsInGameSession())
			{
				return;
			}

			run("racecfg-opine", m_ng.SetRaceConfigurationOpinion(get_num_laps(m_round.game_info), ghostcar_time));
		}

		private void notify_round_end()
		{
			// If this client is observing, don't notify the platform.
			if (m_is_spectator)
			{
				return;
			}

			IPlatformRoundHook hook = m_ng.GetPlatform().RoundHook();
			if (hook == null)
			{
				return;
			}
			hook.NotifyRoundEnd();
		}

		private void notify_round_start()
		{
			if (m_is_spectator)
			{
				return;
			}

			IPlatformRoundHook hook = m_ng.GetPlatform().RoundHook();
			if (hook == null)
			{
				return;
			}
			hook.NotifyRoundStart();
		}

		private void submit_connection_info(string gameId, string roundId, int twoway)
		{
			if (m_is_spectator)
			{
				// There's no need to submit connection info if the user is a spectator
				return;
			}
			WebAPI.ConnectionInfoMessage info = new WebAPI.ConnectionInfoMessage();
			info.game_id = gameId;
			info.round_id = roundId;
			info.twoway = twoway;
			run("conn-info", m_ng.ReportConnectionInfo(info));
		}
	
		/// <summary>
		/// Sends a live status packet when the interval has elapsed or the race flag changes, but
		/// only on the client responsible for live info. next_update_t starts at 0, so the first
		/// responsible frame sends at once. Ends when the state leaves RACING/POSTRACE, the session
		/// ends, or the physics master is gone.
		/// </summary>
		private IEnumerator update_live_data(int update_interval_s)
		{
			float next_update_t = 0;
			DORNEMEXGameMaster gm = DORNEMEXGameMaster.GetGlobal();
			PhysType.RaceFlag last_flag = gm.GetRaceFlag();
			FrameworkNetPacket tmp_packet = new FrameworkNetPacket();

			while (true)
			{
				// Send data every update interval, and whenever the race flag changes.

				yield return null;

				if ( (m_state != ClientState.RACING && m_state != ClientState.POSTRACE) || !m_ng.IsInGameSession() || !physdll_is_live() )
				{
					break;
				}

				if (PhysDLL.MultiIsResponsibleForLiveInfo())
				{
					float now = Time.time;

					PhysType.RaceFlag now_flag = gm.GetRaceFlag();

					if (next_update_t > now)
					{
						if (last_flag == now_flag)
						{
							continue;
						}
					}
					last_flag = now_flag;

					// And don't use delta-T in case the software can't technically run on time...
					next_update_t = now + update_interval_s;

					// Step 1. Make the thing.
				  	if (PhysDLL.MultiGetLiveStatusPacket(tmp_packet))
					{
						// Step 2. Actually send the thing.
						CryptoDLL.LiveStatusSendPacket(tmp_packet);
					}
				}
			}
		}

	  	// -------- API -------------

		public NetGameConnection(INetBridge nb, NetGameUserConfigParams ud)
		{
			m_ng = nb;
			clear_game_data();
			m_state = ClientState.UNCONNECTED;

			m_gamestate_request_idx = 0;
			m_gamestate_response_idx = 0;
			m_lobby_timer_op_inhibited_idx = 1;

		  	// Outside a session the client stays UNCONNECTED and neither loop starts.
		  	if (m_ng.IsInGameSession())
			{
				m_state = ClientState.LOBBY;
				start_recurring_push_userstate(ud);
				start_recurring_pull_game_data();
			}
		}

		public void Destroy()
		{
			be_disconnected();
		}

		// TRUE if we got everything we absolutely need from the platform to run an online game.
		// See GetRoundUsers for a way to detect whether a participants list has, in fact, successfully been fetched.
		public bool HasEssentialGameData()
		{
			return m_game != null;
		}

		// You can only actually configure the session while you are the MASTER user.
		public IEnumerator MakeConfigureSessionProcess(NGMSessionConfigureParams cfg)
		{
			if (!m_ng.IsInGameSession())
			{
				return null;
			}
			NetGameSetGameInfoParams ngp = new NetGameSetGameInfoParams();

			ngp.eventId = cfg.eventId;
			ngp.raceLength = cfg.raceLength;
			ngp.wearFactor = cfg.wearFactor;
			ngp.stageCfg = cfg.stageCfg;
			ngp.flagSetting = cfg.flagSetting;
			ngp.damageMode = cfg.damageMode;
			IEventInfo ei = EventListUtil.GetEventInfo(ngp.eventId);

			ngp.numLaps = get_num_laps(ei, cfg.raceLength);
			ngp.friendlyTrackName = ei.track.trackName;

			return m_ng.SetGameInfo(ngp);
		}

		public bool IsConnected()
		{
			return m_state != ClientState.UNCONNECTED;
		}

		public INetLobby GetOfficialRoundInfo()
		{
			if (m_round == null)
			{
				return null;
			}
			return m_round.game_info;
		}

		public bool CreateCarAndPersonaLists(List<CarEntry> dst_cl, List<IPersona> dst_pl, int pad_pack_with_ai_to_size)
		{
			// Without round data, do not attempt to provide a list now.
			return m_round != null && make_car_list(dst_cl, dst_pl, m_round.users, pad_pack_with_ai_to_size);
		}

		public List<NetUser> GetRoundUsers()
		{
			if (m_round != null)
			{
				return m_round.users;
			}
			return null;
		}

		public string GetRoundID()
		{
			if(m_round != null)
			{
				return m_round.game_info.roundId;
			}
			return null;
		}

		public void Update()
		{
			// Losing the session at any point drops straight to UNCONNECTED.
			if (!m_ng.IsInGameSession())
			{
				be_disconnected();
				return;
			}
		}

		public void FixedUpdate()
		{
			if (!m_ng.IsInGameSession())
			{
				be_disconnected();
				return;
			}

			switch (m_state)
			{
				case ClientState.LOBBY:
					if (should_pull_new_round_data())
					{
						// We use the check-state like a 'request has been sent' handle and always check the platform's current
						// state rather than awaiting an invalidate.
						m_checked_round = m_game.game_info.roundId;
						m_round = null;
						m_spectate_round = null;
						m_is_spectator = false;

						start_pull_round_data();
					}
					break;

				case ClientState.SYNCHRONIZING:
					// Once the clocks agree: report the two-way latency, request the RaceStart
					// sync point, then enter RACING.
					if (m_ng.GetTConn().Synchronizer().IsSynced())
					{
						// Report synchronization information to the platform.
						submit_connection_info(m_game.game_info.id.ToString(), m_game.game_info.roundId, m_ng.GetTConn().Synchronizer().GetLat2Way());
						m_ng.GetSyncPointHandler().RequestSyncPoint(SyncPointType.RaceStart);

						m_state = ClientState.RACING;
						set_chat_channel(CHAT_CHANNEL_IN_GAME);
					}
					break;

				case ClientState.RACING:
					// Re-checked on every fixed update while in RACING.
					if (PhysDLL.MultiIsEveryoneElseDisconnected())
					{
						notify_round_end();
					}

					// A spectator moves to POSTRACE when the platform session does.
					if (m_is_spectator && m_game.game_info.status == NetGameSessionState.POSTRACE)
					{
						m_state = ClientState.POSTRACE;
					}

					break;
			}
		}

	// -------- API - XNet-ui ------

		// Simulate a large user list for rendering purposes.
		private bool show_fake_users()
		{
			return false;
		}

		/// <summary>
		/// Never returns null.
		/// </summary>
		IList<INetUser> INetGameConnection.GetUsers()
		{
			if (m_game == null)
			{
				// There is an expectation that this is always non-null, so return an empty list.
				return new List<INetUser>();
			}

			if (show_fake_users() && m_game.users.Count > 0)
			{
				List<INetUser> dst = new List<INetUser>();
				// 30 user limit, including AIs
				for (int i = 0; i < 30; i++)
				{
					dst.Add(NetUser.MakeFake(m_game.users[0].basePersonaId, m_game.users[0].appearanceId, i));
				}
				return dst;
			}

			return m_game.users.ConvertAll<INetUser>(x => x);
		}

		// -------- API - NetChat -----

		INetLobby INetGameConnection.GetInfo()
		{
			if (m_game == null)
			{
				return null;
			}
			return m_game.game_info;
		}

		int INetGameConnection.GetLat2Way()
		{
			ITitleConnection tc = m_ng.GetTConn();
			if (tc == null)
			{
				return 0;
			}
			if (!tc.Synchronizer().IsSynced())
			{
				return 0;
			}
			return tc.Synchronizer().GetLat2Way();
		}

		int INetGameConnection.GetMPIdxForCar(int car_idx)
		{
			if (m_round == null)
			{
				return -1;
			}
			// For now, bottom out at the maximum user number in player lists, and pad the rest.
			return m_round.users[car_idx % m_round.users.Count].mpIdx;

		}

		void INetGameConnection.KickUser(INetUser u)
		{
			if (!m_ng.IsInGameSession())
			{
				return;
			}

			NetUser nu = (NetUser)u;

			run("kick-user", m_ng.KickUser(nu.userId));
		}

		/// <summary>
		/// Blocks timer permission for five more pulls. When the operation finishes either way,
		/// that is cut to the next pull. Issued at request index 7: inhibited until response 12,
		/// then until response 8 once finished.
		/// </summary>
		private void do_lobby_timer_op(string operation)
		{
			m_lobby_timer_op_inhibited_idx = m_gamestate_request_idx + 5;

			System.Action finish_op = delegate ()
			{
				m_lobby_timer_op_inhibited_idx = m_gamestate_request_idx + 1;
				return;
			};

			run("DoGameOperation", do_the_thing(m_ng.DoGameOperation(operation), delegate(WebAPI.Responses.OperationResponse x)
			{
				finish_op();
				return;
			}, finish_op));
		}

		private bool is_local_user_master()
		{
			if (m_game == null)
			{
				return false;
			}
			for (int i = 0; i < m_game.users.Count; i++)
			{
				NetUser u = m_game.users[i];
				if (u.isLocalUser)
				{
					return u.isMasterUser;
				}
			}
			return false;
		}

		private LobbyTimerPermission get_lobby_timer_permission()
		{
			if (m_game == null || !m_ng.IsInGameSession())
			{
				return LobbyTimerPermission.None;
			}

			// Hack!
			if(!is_local_user_master())
			{
				return LobbyTimerPermission.None;
			}

			if (m_lobby_timer_op_inhibited_idx > m_gamestate_response_idx)
			{
				return LobbyTimerPermission.None;
			}
			return m_game.game_info.get_lobby_timer_permission();
		}

		LobbyTimerPermission INetGameConnection.GetLobbyTimerPermission()
		{
			return get_lobby_timer_permission();
		}

		void INetGameConnection.PauseLobbyTimer()
		{
			if(get_lobby_timer_permission() != LobbyTimerPermission.CanPause)
			{
				return;
			}
			do_lobby_timer_op("PauseTimer");
		}

		void INetGameConnection.UnpauseLobbyTimer()
		{
			if (get_lobby_timer_permission() != LobbyTimerPermission.CanUnpause)
			{
				return;
			}
			do_lobby_timer_op("UnpauseTimer");
		}

		void INetGameConnection.ConfigureSession(NGMSessionConfigureParams cfg)
		{
			run("configure-session", MakeConfigureSessionProcess(cfg));
		}

		void INetGameConnection.SubmitLapTime(float laptime, int clean_driver_rating)
		{
			if (!m_ng.IsInGameSession())
			{
				return;
			}

			run("submit-laptime", m_ng.SubmitLapTime(m_round.game_info.roundId, laptime, clean_driver_rating));
		}

		void INetGameConnection.SubmitRaceTime(float race_time, int laps_down, int finish_place)
		{
			if (!m_ng.IsInGameSession())
			{
				return;
			}

			run("submit-racetime", m_ng.SubmitRaceTime(m_round.game_info.roundId, race_time, laps_down, finish_place));
		}

		IEnumerator INetGameConnection.AffirmKioskParticipation(string round_id)
		{
			Dictionary<string, string> request_arguments = new Dictionary<string, string>();
			request_arguments.Add("kiosk_affirm_round", round_id);
			return m_ng.SetRawUserData(request_arguments);
		}

		void INetGameConnection.NotifyEnteredLobby()
		{
			if (!IsConnected())
			{
				return;
			}

			m_state = ClientState.LOBBY;
			set_chat_channel(CHAT_CHANNEL_LOBBY);
		}

		IEnumerator INetGameConnection.SetRollingPoints(int points)
		{
			if (!IsConnected())
			{
				return null;
			}

			Dictionary<string, string> request_arguments = new Dictionary<string, string>();
			request_arguments.Add("rolling_points", points.ToString());
			return m_ng.SetRawUserData(request_arguments);
		}

		// ----------- Race flow support methods -------------

		bool INetGameConnection.IsTimeToGoToTrack()
		{
			return m_state == ClientState.SHOULD_LOAD;
		}

		/// <summary>
		/// Needs LOBBY, a non-participant round record matching the fetched round, and a platform
		/// session still loading or racing.
		/// </summary>
		private bool can_spectate()
		{
			if (!is_spectator_mode_enabled_at_all())
			{
				return false;
			}
			if (m_state == ClientState.LOBBY && m_spectate_round != null && m_round != null && m_spectate_round == m_round.game_info.roundId)
			{
				// Look up the current status from the platform...
				NetGameSessionState ngss = get_game_status();
				return ngss == NetGameSessionState.RACING || ngss == NetGameSessionState.LOAD_AND_SYNC;
			}

			return false;
		}

		bool INetGameConnection.CanSpectate()
		{
			return can_spectate();
		}

		/// <summary>
		/// Enters the load path as a spectator. This changes chat channels and sync-point handling
		/// for the rest of the round.
		/// </summary>
		void INetGameConnection.NotifyIntentToSpectate()
		{
			m_state = ClientState.SHOULD_LOAD;
			m_is_spectator = true;
		}

		bool INetGameConnection.IsTimeToReturnToLobbyAfterRace()
		{
			return get_game_status() == NetGameSessionState.LOBBY;
		}
		/// <summary>
		/// Order: send the opinion, start clock sync, reset sync points, then enter SYNCHRONIZING.
		/// FixedUpdate then polls IsSynced.
		/// </summary>
		void INetGameConnection.NotifyLoadingIsComplete(float ghostcar_time)
		{
			if (!m_ng.IsInGameSession())
			{
				return;
			}
			submit_race_configuration_opinion(ghostcar_time);
			m_ng.GetTConn().Synchronizer().StartSync();
			m_ng.GetSyncPointHandler().ResetSyncPoints();
			m_state = ClientState.SYNCHRONIZING;
		}

		uint INetGameConnection.GetMillisecondsUntilRaceStart()
		{
			if (!IsConnected())
			{
				return (uint)1000000;   // proceed instantly
			}
			if (!m_ng.IsInGameSession())
			{
				return (uint)1000000;   // proceed instantly
			}
			if (m_state != ClientState.RACING)
			{
				return (uint)1000000;   // proceed instantly
			}
			return m_ng.GetSyncPointHandler().GetMillisecondsUntilPoint(SyncPointType.RaceStart, m_ng.GetTConn().Synchronizer(), m_is_spectator);
		}

		void INetGameConnection.NotifyRaceStart()
		{
			if (!m_ng.IsInGameSession())
			{
				return;
			}
			m_ng.GetSyncPointHandler().NotifySyncPointComplete(SyncPointType.RaceStart, m_is_spectator);
		}

		void INetGameConnection.StartFeedingLiveData()
		{
			if (!IsConnected())
			{
				return;
			}

			if (!m_ng.IsInGameSession())
			{
				return;
			}

			if (m_game == null || m_game.game_info == null)
			{
				// Not yet
				return;
			}

			int interval = m_game.game_info.liveDataInterval;
			// Zero disables live data for the session.
			if (interval == 0)
			{
				// Disabled from the server for whatever.
				return;
			}

			// Run every few seconds, and respond when you are the responsible observer.
			run("live-data", update_live_data(m_game.game_info.liveDataInterval));
		}

		void INetGameConnection.NotifyLocalUsersStartedRace()
		{
			// The round start is not reported when nobody else is connected.
			if(!PhysDLL.MultiIsEveryoneElseDisconnected())
			{
				notify_round_start();
			}
		}

		void INetGameConnection.NotifyLocalUsersFinishedRace()
		{
			// Only the transition out of RACING reports round end here, so a repeated call does
			// nothing.
			if (m_state == ClientState.RACING)
			{
				m_state = ClientState.POSTRACE;
				notify_round_end();
			}
		}

		void INetGameConnection.NotifyReturningToLobby()
		{
			// Chat on the way back follows the loading-screen rule.
			set_chat_channel_for_loading_screen(CHAT_CHANNEL_IN_GAME);
			m_spectate_round = null;
			if (m_state == ClientState.RACING)
			{
				// The race has ended prematurely but graceful advanced to post race.
				m_state = ClientState.POSTRACE;
			}
		}

		// For the start of the lights-out pass/lights out sequences, we need to elide some number of milliseconds to keep
		// everything in step globally.
		void INetGameConnection.NotifySYFStart()
		{
			if (!m_ng.IsInGameSession())
			{
				return;
			}
			m_ng.GetSyncPointHandler().RequestSyncPoint(SyncPointType.SYF);
		}

		uint INetGameConnection.GetMillisecondsUntilSYF()
		{
			if (!m_ng.IsInGameSession())
			{
				return (uint)1000000;   // proceed instantly
			}
			return m_ng.GetSyncPointHandler().GetMillisecondsUntilPoint(SyncPointType.SYF, m_ng.GetTConn().Synchronizer(), m_is_spectator);
		}

		void INetGameConnection.NotifySYFComplete()
		{
			if (!m_ng.IsInGameSession())
			{
				return;
			}
			m_ng.GetSyncPointHandler().NotifySyncPointComplete(SyncPointType.SYF, m_is_spectator);
		}

		IEnumerator INetGameConnection.ProduceFriendInviteDialog()
		{
			if (m_game != null)
			{
				yield return PlatformProxy.platformUserFeatures.GetPlayerTools().ProduceInviteDialog(m_game.game_info.platformSessionId);
			}
		}

		IEnumerator INetGameConnection.InviteABunchOfPeople(string[] platformUserIds)
		{
			if (m_game == null)
			{
				return null;
			}

			return m_ng.InviteABunchOfPeople(m_game.game_info.platformSessionId, platformUserIds);
		}

		/// <summary>
		/// Each link in the platform chain may be null, and the call then does nothing.
		/// </summary>
		public void InhibitOnlineNotification()
		{
			// If this client is observing, don't inhibit online notifications.
			if (m_is_spectator)
			{
				return;
			}

			if (m_ng == null)
			{
				return;
			}

			IPlatformAuth platform_auth = m_ng.GetPlatform();
			if (platform_auth == null)
			{
				return;
			}

			IPlatformOnlineHook platform_hook = platform_auth.OnlineHook();
			if (platform_hook == null)
			{
				return;
			}

			platform_hook.InhibitOnlineNotification();
		}

	}
}
