/*
 * Connects the game's multiplayer code to a web browse service and to a direct title connection
 * used once a game session is joined. Init is a coroutine and must finish before anything else: it
 * picks the service URL, either by LAN discovery or from NGUtil, and then creates the platform
 * auth, the service client and the packet handler. Most request methods wrap the service's result
 * enumerator in IterateAndConvert or WWWIterator.RunOp, so nothing is sent until the caller
 * iterates the returned object. A successful join creates the title connection and records the
 * session id. Session-scoped calls read that id, while Update and FixedUpdate pump the connection
 * and drop it on any error.
 */
using System.Collections.Generic;
using System.Collections;
using WebAPI;
using WebAPI.Responses;
using WebAPI.Net;
using TMPro;
using System;
using DORNEMEX;
using DORNEMEX.NG;
using UnityEngine;

namespace DORNEMEX.NG
{
    public class NetBridge : INetBridge
    {
        /// <summary>
        /// Null until Init has run and again after Dispose. IsValid and IsWebServiceRunning report
        /// on this field alone.
        /// </summary>
        private WebAPI.IWWWService m_ws;
        /// <summary>
        /// Owned by this class. set_tconn is the only place it is replaced, and it disposes the
        /// previous connection first.
        /// </summary>
        private ITitleConnection m_tconn;
        private PacketHandler m_packethandler;
        private IPlatformAuth m_platauth;
        
        /// <summary>
        /// Session-type strings sent to the service. CreateGameSession and Browse choose between
        /// them by kiosk mode, and GetStats always uses the non-kiosk one.
        /// </summary>
        private const string LOBBY_BROWSE_KEY = "D2020";
        private const string KIOSK_LOBBY_BROWSE_KEY = "KIOSK_D2020";

        public NetBridge()
        {
        }

        /* This is called to either set or clear the background TConn context of the game.
           It will cease any TConn that was previously established upon doing so. */

        private void set_tconn(ITitleConnection tc,
                               NetGameId id)
        {

            // Dispose the previous connection before taking the new one, so no earlier connection
            // keeps running alongside it.
            if (m_tconn != null)
            {
                m_tconn.Dispose();
            }
            
            m_tconn = tc;
            m_cur_session = id;

            // The round-end notice is sent only when the connection is cleared, not when a new one
            // is set. It is skipped when platform auth has not been created yet or its hook is
            // null.
            if (m_tconn == null && m_platauth != null)
            {
                IPlatformRoundHook h = m_platauth.RoundHook();
                if(h != null)h.NotifyRoundEnd();
            }
        }


        private static NetGameCreateGameSessionResult convert_create_gamesession_result(GameSessionCreateResponse r)
        {
            return new NetGameCreateGameSessionResult
            {
                id = new NetGameId(r.id)
            };
        }

        /// <summary>
        /// Returns a converter that captures the same key list the browse request asked for, so
        /// each game is read with those keys. A response with null games becomes an empty read-only
        /// list rather than null.
        /// </summary>
        private static Func<BrowseResponse,NetGameBrowseResult> convert_browse_result_f(string[] keys)
        {
            return (BrowseResponse result) =>
            {
                List<NetGameSessionInfo> request_result;

                if (result.games != null)
                {
                    request_result = new List<NetGameSessionInfo>(result.games.Length);
                    for (int x = 0; x < result.games.Length; ++x)
                    {
                        NetGameSessionInfo info = NGUtil.GameSessionInfo2NetGameSessionInfo(result.games[x], keys);
                        request_result.Add(info);
                    }
                } 
                else
                {
                    request_result = new List<NetGameSessionInfo>(0);
                }
                
                return new NetGameBrowseResult
                {
                    games = request_result.AsReadOnly()
                };
            };
        }

        /// <summary>
        /// Reuses the browse converter and keeps only the first game. An empty result yields a
        /// default NetGameSessionInfo instead of throwing.
        /// </summary>
        private static Func<BrowseResponse,NetGameSessionInfo> convert_game_session_info_f(string[] keys)
        {
            return (BrowseResponse result) =>
            {
                NetGameBrowseResult brr = convert_browse_result_f(keys)(result);
                if (brr.games.Count > 0)
                {
                    return brr.games[0];
                }
                else
                {
                    return new NetGameSessionInfo();
                }
            };
        }


        /// <summary>
        /// Set from the join response's game_id and reset to NetGameId.nullId whenever the
        /// connection is cleared. SetGameInfo, round queries, lap and race posts, game operations
        /// and kicks all send its _id.
        /// </summary>
        private NetGameId m_cur_session = NetGameId.nullId;

        /// <summary>
        /// Converts each user entry through NGUtil, passing along the local user id and key list. A
        /// null users array gives an empty read-only list.
        /// </summary>
        private static NetGameUserInfoList convert_userlist(UserSessionInfoList result, string user_id, string[] keys)
        {
            List<NetGameUserInfo> foo;
            if (result.users != null)
            {
                foo = new List<NetGameUserInfo>(result.users.Length);
                for (int x = 0; x < result.users.Length; ++x)
                {
                    NetGameUserInfo info = NGUtil.UserSessionInfo2NetGameUserInfo(result.users[x], user_id, keys);
                    foo.Add(info);
                }
            }
            else
            {
                foo = new List<NetGameUserInfo>(0);
            }

            return new NetGameUserInfoList()
            {
                users = foo.AsReadOnly()
            };
        }
        
        /// <summary>
        /// A null config adds nothing. Both overloads write into the same dictionary and
        /// Dictionary.Add throws on a repeated key, so their key names must stay distinct.
        /// </summary>
        private static void add_keys(Dictionary<string,string> dst, NetGameUserConfigParams uc)
        {
            if(uc == null)return;
            dst.Add("user_driver", uc.base_persona_id.ToString());
            dst.Add("appearance_id", uc.appearance_id.ToString());
            dst.Add("custom_paintjob", uc.base64_encoded_custom_paintjob);
            dst.Add("jingle", uc.jingle);
            dst.Add("rolling_points", uc.rollingPoints.ToString());
        }
        
        private static void add_keys(Dictionary<string,string> dst, NetGameUserState s)
        {
            dst.Add("c.state", NGUtil.UserStateToString(s));
        }

        /// <summary>
        /// Builds the join continuation. It captures the chat flag and platform chat user id given
        /// at join time, and it reads m_packethandler when the response arrives.
        /// </summary>
        private Func<JoinResponse,NetGameEmptyResult> handle_successful_join_f(bool enable_chat, int local_user_platform_id)
        {
            return (JoinResponse result) =>
            {
                // An invalid response, or a bridge that has not been initialised, is reported to
                // the global error queue. An empty result is still returned, so the caller's
                // operation does not carry the failure.
                if (m_packethandler == null || result == null || !result.IsValid())
                {
                    DORNEMEX.GameState.NetErrorQueue.Global().Add(new ConvertedWWWError(new TransportError("Unexpected join response.")));
                    return new NetGameEmptyResult();
                }

                // A fixed local port is used unless the command line marks a headless test build,
                // in which case port 0 is passed.
                uint local_user_port = 34825u;

                IPlatformCommandLineParams cl = PlatformProxy.platformFeatures.GetCommandLineParams();
                if (cl.IsHeadlessMultiplayerTestBuild())
                {
                    // IF this is a headless test client, tell the OS to assign us an ephemeral port.
                    local_user_port = 0;
                }

                ITitleConnection tc = TitleConnection.Create(new CryptoDLL.StaticConnectionData(result, local_user_port, enable_chat, local_user_platform_id), m_packethandler);

                if (tc != null)
                {
                    // The session id comes from the server's response game_id, not from the id
                    // passed to JoinGameSession.
                    set_tconn(tc, new NetGameId(result.game_id));
                }
                else
                {
                    // If connection creation fails, the old connection and session id are left
                    // unchanged and only an error is queued.
                    DORNEMEX.GameState.NetErrorQueue.Global().Add(new ConvertedWWWError(new TransportError("Failed to create socket.")));
                }
                
                return new NetGameEmptyResult();
            };
        }

        /// <summary>
        /// A null error means the tick succeeded. Any error is logged under "TConn" and the
        /// connection is torn down, which also clears the session id and sends the round-end
        /// notice.
        /// </summary>
        private void handle_tconn_result(IWWWError e)
        {
            if (e != null)
            {
                WWWIterator.OnFailure("TConn", e);
                set_tconn(null, NetGameId.nullId);
            }
        }



        /* Determines whether or not to use LAN discovery mode. LAN discovery mode ignores any production web service. */
        static bool should_use_lan_discovery()
        {
            IPlatformCommandLineParams cl = PlatformProxy.platformFeatures.GetCommandLineParams();
            return cl.IsLANServiceDiscoveryEnabled();
        }

        /// <summary>
        /// Coroutine that must complete before other calls, because it creates m_ws and
        /// m_packethandler. In LAN mode it polls discovery once per frame. If nothing is found,
        /// base_url stays at the placeholder value below.
        /// </summary>
        public IEnumerator Init()
        {
            string base_url = "http://0.0.0.0/";

            if (should_use_lan_discovery())
            {
                // Initialize the crypto logging functions
                TitleConnection.InstallCryptoLogFunc();

                // Polling and shutdown only happen when DiscoveryBegin succeeds. Otherwise the
                // placeholder URL is used without waiting.
                if (CryptoDLL.DiscoveryBegin(4555u, "aar-browsesrv"))
                {
                    CryptoDLL.Service discovered_service = new CryptoDLL.Service();

                    float begin_time_seconds = 0f;
                    do
                    {
                        CryptoDLL.DiscoveryPoll(discovered_service);
                        if (discovered_service.is_valid)
                        {
                            base_url = discovered_service.endpoint_address;
                            break;
                        }

                        // The timeout is summed frame time: at 60 frames per second, each frame
                        // adds about 0.0167 s, so roughly 300 polls run before the loop gives up
                        // after just over 5 s.
                        begin_time_seconds += Time.deltaTime;
                        if(begin_time_seconds > 5f)break;

                        yield return null;
                    } while (true);

                    CryptoDLL.DiscoveryShutdown();
                }
             }
            else
            {
                base_url = NGUtil.GetBaseURL();
            }

            // These are created only after the URL is settled, because BrowseServiceAPI needs both
            // the URL and the platform auth.
            m_platauth = PlatAuth.Create();
            m_ws = new BrowseServiceAPI(base_url, m_platauth);
            m_packethandler = new PacketHandler();
        }

        public void Dispose()
        {
            // Clear the connection first, while m_platauth is still set, so the round-end hook can
            // still be reached before the auth is disposed and nulled.
            set_tconn(null, NetGameId.nullId);
            m_platauth.Dispose();
            m_ws = null;
            m_packethandler = null;
            m_platauth = null;
        }

        public void ClearErrorState()
        {
            if(m_ws == null)return;
            m_ws.ClearErrorState();
        }

        public void Disconnect()
        {
            // Drops the title connection and session id locally. Unlike LeaveGameSession, it sends
            // nothing to the service.
            set_tconn(null, NetGameId.nullId);
        }

        public string LocalUserID()
        {
            return m_ws.UserID();
        }

        public bool IsValid()
        {
            return m_ws != null;
        }

        /// <summary>
        /// True only after Init and while a valid session id is held, that is, after a successful
        /// join and before any disconnect.
        /// </summary>
        public bool IsInGameSession()
        {
            return (m_ws != null) && m_cur_session.IsValid();
        }

        public IPlatformAuth GetPlatform()
        {
            return m_platauth;
        }

        public ITitleConnection GetTConn()
        {
            return m_tconn;
        }

        public ISyncPointHandler GetSyncPointHandler()
        {
            return m_packethandler;
        }

        public void Update()
        {
            if (m_tconn != null)
            {
                handle_tconn_result(m_tconn.Update());
            }
        }

        /// <summary>
        /// On each fixed step with a live connection, the online hook is notified after the
        /// connection tick. If that tick failed, m_tconn is already null but the notice is still
        /// sent for this step.
        /// </summary>
        public void FixedUpdate()
        {
            if (m_tconn != null)
            {
                handle_tconn_result(m_tconn.FixedUpdate());

                IPlatformOnlineHook h = m_platauth.OnlineHook();
                if(h != null)h.NotifyOnline();
            }
        }


        public INetBridgeOp<NetGameCreateGameSessionResult> CreateGameSession(NetGameCreateGameSessionParams p)
        {
            Dictionary<string,string> foo = new Dictionary<string,string>();
            // Stays -1, meaning no idle-time key is sent, unless kiosk mode sets it.
            int idle_timeout = -1;

            foo.Add("event_set_id", p.eventSetResourceId);

            foo.Add("c.randomize_user_list", NGUtil.BoolToString(p.randomizeUserList));
            foo.Add("session_type", p.lobbyType.ToString());
            foo.Add("c.force_sim_physics", NGUtil.BoolToString(p.forceSimPhysics));
            foo.Add("c.allow_custom_setups", NGUtil.BoolToString(p.allowCustomSetups));
            foo.Add("c.is_private", NGUtil.BoolToString(p.isPrivate));
            foo.Add("league", p.league.ToString());
            foo.Add("enable_ai", NGUtil.BoolToString(p.enableAI));
            foo.Add("enable_chat", NGUtil.BoolToString(p.enableChat));
            foo.Add("game_year", p.gameYear.ToString());

            // Session type: kiosk uses the kiosk key; otherwise the lobby key, or the private
            // variant when isPrivate is set. For example, a non-kiosk private game sends
            // "PRIVATE_D2020".
            string f_to = KIOSK_LOBBY_BROWSE_KEY;
            if (p.isKioskMode == false)
            {
                f_to = LOBBY_BROWSE_KEY;
                if (p.isPrivate)
                {
                    f_to = "PRIVATE_D2020";
                }
            }
            else
            {
                // 24 * 60 * 60 = 86400 seconds, one day, sent as a string only for kiosk sessions.
                idle_timeout = 24 * 60 * 60;
            }

            if (idle_timeout > 0)
            {
                foo.Add("hack.lobby_idle_time", System.Convert.ToString(idle_timeout));
            }

            // The request is only built here. It runs when the returned operation is iterated, and
            // its response id becomes the result.
            IEnumerator<IWWWResult> inner_bunny = m_ws.CreateGameSession(p.trnId, p.maxPlayers, f_to, foo);

            return new IterateAndConvert<GameSessionCreateResponse, NetGameCreateGameSessionResult>("CreateGameSession", inner_bunny, convert_create_gamesession_result);
        }


        public IEnumerator SetGameInfo(NetGameSetGameInfoParams p)
        {
            Dictionary<string,string> foo = new Dictionary<string,string>();

            foo.Add("event_id", p.eventId.ToString());
            foo.Add("race_length", p.raceLength.ToString());
            foo.Add("num_laps", p.numLaps.ToString());
            foo.Add("wear_factor", p.wearFactor.ToString());
            foo.Add("flags", p.flagSetting.ToString());
            foo.Add("damage", p.damageMode.ToString());
            // The stage configuration travels as a JSON string inside the flat string map.
            foo.Add("stage_cfg", Newtonsoft.Json.JsonConvert.SerializeObject(p.stageCfg));
            foo.Add("friendly_track_name", p.friendlyTrackName);

            // Targets the current session id, so it only reaches the intended game after a
            // successful join.
            return WWWIterator.RunOp("SetGameInfo", m_ws.SetGameInfo(m_cur_session._id, foo));
        }

        public INetBridgeOp<NetGameBrowseResult> Browse(int start_idx, int cnt, bool is_kiosk_mode)
        {
            string session_type = is_kiosk_mode ? KIOSK_LOBBY_BROWSE_KEY : LOBBY_BROWSE_KEY;

            IPlatformCommandLineParams cl = PlatformProxy.platformFeatures.GetCommandLineParams();
            // A command-line switch can widen the browse to every platform, overriding the kiosk
            // choice.
            if (cl.CanBrowseAllMultiplayerGameSessions())
            {
                session_type = "ALL_PLATFORMS";
            }

            // The same key array goes to both the request and the converter, so the fields
            // requested are the fields read back.
            string[] keys = NGKeys.GetGameSessionBrowseKeys();
            IEnumerator<IWWWResult> inner_bunny = m_ws.Browse(start_idx, cnt, session_type, keys);
            return new IterateAndConvert<BrowseResponse, NetGameBrowseResult>("Browse", inner_bunny, convert_browse_result_f(keys));
        }

        public INetBridgeOp<NetGameSessionInfo> GetAnyGameSessionInfo(NetGameId game_id)
        {
            string[] keys = NGKeys.GetGameSessionBrowseKeys();
            IEnumerator<IWWWResult> inner_bunny = m_ws.GetGameInfo(game_id._id, keys);
            return new IterateAndConvert<BrowseResponse, NetGameSessionInfo>("GetCurrentGameSessionInfo", inner_bunny, convert_game_session_info_f(keys));
        }

        /// <summary>
        /// Uses m_cur_session as it is. Before a join this asks about NetGameId.nullId.
        /// </summary>
        public INetBridgeOp<NetGameSessionInfo> GetCurrentGameSessionInfo()
        {
            return GetAnyGameSessionInfo(m_cur_session);
        }


        public INetBridgeOp<NetGameSessionInfo> GetRoundInfo(string round_id)
        {
            string[] keys = NGKeys.GetGameSessionBrowseKeys();
            IEnumerator<IWWWResult> inner_bunny = m_ws.GetRoundInfo(m_cur_session._id, round_id, keys);
            return new IterateAndConvert<BrowseResponse, NetGameSessionInfo>("GetRoundInfo", inner_bunny, convert_game_session_info_f(keys));
        }

        /// <summary>
        /// The member value is always "none". The platform chat user id is read now, when the
        /// operation is built, not when the response arrives.
        /// </summary>
        public INetBridgeOp<NetGameEmptyResult> JoinGameSession(NetGameId id, bool enable_chat, string trn_user_subgroup)
        {
            string member = "none";
            IEnumerator<IWWWResult> inner_bunny = m_ws.JoinGameSession(id._id, member, trn_user_subgroup);

            return new IterateAndConvert<JoinResponse, NetGameEmptyResult>("JoinGameSession", inner_bunny, handle_successful_join_f(enable_chat, m_platauth.GetChatUserID()));
        }

        public IEnumerator LeaveGameSession(string reason)
        {
            // The session id is saved before set_tconn resets m_cur_session. Reversing these steps
            // would send the null id to the service.
            string foo = m_cur_session._id;
            set_tconn(null, NetGameId.nullId);
            return WWWIterator.RunOp("LeaveGameSession", m_ws.LeaveGameSession(foo, reason));
        }


        public IEnumerator SetRawUserData(Dictionary<string,string> data)
        {
            return WWWIterator.RunOp("SetRawUserData", m_ws.SetUserInfo(data));
        }

        public IEnumerator SetUserData(NetGameUserState s,
                                       NetGameUserConfigParams uc,
                                       Action<WebAPI.IWWWResult> success_action)
        {
            Dictionary<string,string> data = new Dictionary<string, string>();
            add_keys(data, s);
            add_keys(data, uc);
            
            // The continuation calls success_action only when the result has no error, and returns
            // null in both cases.
            return WWWIterator.RunOpThen("SetUserData", m_ws.SetUserInfo(data),
                                                (IWWWResult wr) =>
                                                {
                                                   IWWWError e = wr.Error();
                                                   if (e == null)
                                                   {
                                                       success_action(wr);
                                                   }

                                                   return null;
                                                });
        }

        public IEnumerator SetRaceConfigurationOpinion(int num_laps, float ghostcar_time)
        {
            Dictionary<string,string> data = new Dictionary<string, string>();

            data.Add("c.num_laps", num_laps.ToString());
            data.Add("c.ghostcar_time", ghostcar_time.ToString());
            return WWWIterator.RunOp("SetRaceConfigurationOpinion", m_ws.SetUserInfo(data));
        }

        public INetBridgeOp<NetGameUserInfoList> GetUserInfoForCurrentGameSession(string trn_user_subgroup)
        {
            string[] keys = NGKeys.GetUserSessionInfoKeys(trn_user_subgroup);
            IEnumerator<IWWWResult> inner_bunny = m_ws.GetUserInfoForGameSession(m_cur_session._id, keys);
            // The local user id is read when the call is made and captured for the converter,
            // together with the subgroup's key list.
            string user_id = m_ws.UserID();
            return new IterateAndConvert<UserSessionInfoList, NetGameUserInfoList>("GetUserInfoForCurrentGameSession", inner_bunny,
                                                                                    (UserSessionInfoList ul) => {
                                                                                        return convert_userlist(ul, user_id, keys);
                                                                                    }
                                                                                  );
        }

        /// <summary>
        /// Same request as GetParticipantInfoForRound, but it takes caller-supplied keys and
        /// returns the service's list without conversion.
        /// </summary>
        public INetBridgeOp<UserSessionInfoList> GetRawParticipantInfoForRound(string round_id, string[] keys)
        {
            IEnumerator<IWWWResult> inner_bunny = m_ws.GetParticipantInfoForRound(m_cur_session._id, round_id, keys);
            return new IterateAndConvert<UserSessionInfoList, UserSessionInfoList>("GetRawParticipantInfoForRound", inner_bunny,
                                                                                    (UserSessionInfoList ul) => {
                                                                                        return ul;
                                                                                    }
                                                                                  );
        }

        public INetBridgeOp<NetGameUserInfoList> GetParticipantInfoForRound(string round_id, string trn_user_subgroup)
        {
            string[] keys = NGKeys.GetUserSessionInfoKeys(trn_user_subgroup);
            IEnumerator<IWWWResult> inner_bunny = m_ws.GetParticipantInfoForRound(m_cur_session._id, round_id, keys);
            string user_id = m_ws.UserID();
            return new IterateAndConvert<UserSessionInfoList, NetGameUserInfoList>("GetParticipantInfoForRound", inner_bunny,
                                                                                    (UserSessionInfoList ul) => {
                                                                                        return convert_userlist(ul, user_id, keys);
                                                                                    }
                                                                                  );
        }

        public INetBridgeOp<StatsResponse> GetStats()
        {
            // Always queries the non-kiosk lobby key, whatever mode sessions were created in.
            return new IterateAndConvert<StatsResponse, StatsResponse>("GetStats",  m_ws.GetStats(LOBBY_BROWSE_KEY),
                                                                                                        (StatsResponse ul) => {
                                                                                                            return ul;
                                                                                                        }
                                                                                                      );
        }

        public INetBridgeOp<LeaderboardQueryResponse> LeaderboardQuery(string lb_name, string kind, int start_at, int count)
        {
            return new IterateAndConvert<LeaderboardQueryResponse, LeaderboardQueryResponse>("LeaderboardQuery",  m_ws.LeaderboardQuery(lb_name, kind, start_at, count),
                                                                                                        (LeaderboardQueryResponse ul) => {
                                                                                                            return ul;
                                                                                                        }
                                                                                                      );
        }

        public INetBridgeOp<TRNEventInfoResponse> GetTournamentEventInfo(TournamentIdentification tid)
        {
            return new IterateAndConvert<TRNEventInfoResponse, TRNEventInfoResponse>("GetTournamentEventInfo",  m_ws.GetTournamentEventInfo(tid),
                                                                                                        (TRNEventInfoResponse ul) => {
                                                                                                            return ul;
                                                                                                        }
                                                                                                      );
        }

        public INetBridgeOp<TRNHistory> GetTournamentHistory(TournamentIdentification tid)
        {
            return new IterateAndConvert<TRNHistory, TRNHistory>("GetTournamentHistory",  m_ws.GetTournamentHistory(tid),
                                                                                                        (TRNHistory ul) => {
                                                                                                            return ul;
                                                                                                        }
                                                                                                      );
        }

        public bool IsWebServiceRunning()
        {
            // Same test as IsValid: true once Init has created the service client.
            return IsValid(); 
        }

        public IEnumerator SubmitLeaderboardPosts(LeaderboardPost[] posts)
        {
            return WWWIterator.RunOp("SubmitLeaderboardPosts", m_ws.SubmitLeaderboardPosts(posts));
        }

        public IEnumerator SubmitLapTime(string round_id, float laptime, int clean_driver_rating)
        {
            WebAPI.ApplicationData.LapData lapData = new WebAPI.ApplicationData.LapData();
            lapData.laptime = laptime;
            lapData.clean_driver_rating = clean_driver_rating;
            // Lap data is posted against the current session and the given round.
            return WWWIterator.RunOp("SubmitLapTime", m_ws.PostLapEvent(m_cur_session._id, round_id, lapData));
        }

        public IEnumerator SubmitRaceTime(string round_id, float race_time, int laps_down, int finish_place)
        {
            WebAPI.ApplicationData.RaceTimeData raceData = new WebAPI.ApplicationData.RaceTimeData();
            raceData.racetime = race_time;
            raceData.laps_down = laps_down;
            raceData.finish_place = finish_place;
            // Race time, laps down and finishing place are posted against the current session and
            // the given round.
            return WWWIterator.RunOp("SubmitLapTime", m_ws.PostRaceTimeEvent(m_cur_session._id, round_id, raceData));
        }

        public INetBridgeOp<OperationResponse> DoGameOperation(string op)
        {
            // Runs the named operation on the current session and returns the service's response
            // unchanged.
            return new IterateAndConvert<OperationResponse, OperationResponse>("DoGameOperation",  m_ws.DoGameOperation(m_cur_session._id, op),
                                                                                                        (OperationResponse ul) => {
                                                                                                            return ul;
                                                                                                        }
                                                                                                      );
        }

        public IEnumerator KickUser(string userId)
        {
            return WWWIterator.RunOp("KickUser", m_ws.KickUser(userId, m_cur_session._id));
        }

        public IEnumerator TestAuthentication()
        {
            return WWWIterator.RunOp("TestAuthentication", m_ws.TestAuth());
        }

        public IEnumerator ReportConnectionInfo(ConnectionInfoMessage m)
        {
            return WWWIterator.RunOp("ReportConnectionInfo", m_ws.ReportConnectionInfo(m));
        }

        public IEnumerator ConsumeInvitation(string invitation_id)
        {
            // A null or empty id returns null instead of an enumerator, so callers that start this
            // as a coroutine must check for null.
            if (invitation_id == null || invitation_id == "")
                return null;

            return WWWIterator.RunOp("ConsumeInvitation", m_ws.ConsumeInvitation(invitation_id));
        }

        public IEnumerator InviteABunchOfPeople(string platform_session_id, string[] platform_user_ids)
        {
            return WWWIterator.RunOp("InviteABunchOfPeople", m_ws.InviteABunchOfPeople(platform_session_id, platform_user_ids));
        }
    }
}
