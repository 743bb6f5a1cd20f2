/*
 * Connects the game to the online multiplayer service through a bridge object and exposes lobby,
 * race, leaderboard, tournament and stats operations as coroutines. Init subscribes the model to
 * the relay's update, fixed-update and suspend events. These ticks drive the bridge and the
 * current connection, and tear the connection down on error, disconnection or player misbehaviour,
 * adding messages to an error queue for the UI. A connection is stored only after a join produces
 * essential game data, and race setup data is snapshotted from it on request. Stats and tournament
 * replies pass through short-lived caches, and a busy guard keeps lobby joins and creations from
 * overlapping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System;
using WebAPI;

using DORNEMEX.NG;
using DORNEMEX.Types;
using DORNEMEX.Globals;
using DORNEMEX.AudioSystem;
using DORNEMEX.Utility.Coroutines;
using DORNEMEX.UI.TextureBuilder;
using Responses = WebAPI.Responses;

namespace DORNEMEX.GameState
{
    public class NetGameModel :
        INetGameModel  // Game initializes child interface to valid Null Object implementation of that interface at creation.
    {
        private NetErrorQueue m_eq;
        private INetBridge m_ng;
        private NetGameConnection m_conn;
        private NetGameBrowser m_browser;
        private NetCustomCarAppearanceManager m_carappearance;

        /// <summary>
        /// Guard against overlapping runs of a named operation: Try marks the name busy and returns
        /// it, or returns null if it is already busy, and Release clears it. Each name is
        /// independent, so CreateAndJoinLobby can hold its own name while calling join_lobby, which
        /// takes "JoinLobby".
        /// </summary>
        private class BusyIndicator
        {
            private Dictionary<string, bool> m_busy_dict = new Dictionary<string, bool>();

            public string Try(string name)
            {
                if (m_busy_dict.ContainsKey(name) &&
                    m_busy_dict[name])
                {
                    return null;
                }

                m_busy_dict[name] = true;
                return name;
            }

            public void Release(string name)
            {
                m_busy_dict[name] = false;
            }
        }
        BusyIndicator m_busy;

        // This entity represents retrieved data that will be valid for some time, but should not live forever.
        private class ResponseCache<ResponseT> where ResponseT : class
        {
            static float now()
            {
                return Time.time;
            }

            class Entry
            {
                public ResponseT resp;
                public float expiration_t;
            }
            Dictionary<string, Entry> m_dict;
            float m_lifetime ;

            public ResponseCache(float lifetime)
            {
                m_lifetime = lifetime;
                m_dict = new Dictionary<string, ResponseCache<ResponseT>.Entry>();
            }

            public ResponseT Retrieve(string key)
            {
                Entry entry;
                if (m_dict.TryGetValue(key, out entry))
                {
                    if (now() < entry.expiration_t)
                    {
                        return entry.resp;
                    }
                }

                return null;
            }

            public IEnumerator<ResponseT> Update(string key, IEnumerator<ResponseT> enumerator)
            {
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current != null)
                    {
                        Entry entry;
                        if (! m_dict.TryGetValue(key, out entry))
                        {
                            entry = new Entry();
                            m_dict[key] = entry;
                        }

                        entry.resp = enumerator.Current;
                        entry.expiration_t = now() + m_lifetime;
                    }

                    yield return enumerator.Current;
                }
            }
        }
        ResponseCache<Responses.TRNEventInfoResponse> m_trn_eventinfo_cache;
        ResponseCache<Responses.TRNHistory> m_trn_history_cache;
        ResponseCache<Responses.StatsResponse> m_stats_cache;

        class CachedRaceInfo
        {
            // match src order indices.
            public List<CarEntry> car_list;
            public IPersonaList persona_list;
            public INetLobby info;
        }
        CachedRaceInfo m_cached_race_info = null;

        /// <summary>
        /// Wraps a cached value in a one-item enumerator, so a cache hit has the same return type
        /// as a network fetch.
        /// </summary>
        private static IEnumerator<T> enumify<T>(T t)
        {
            yield return t;
        }

        private static NetGameCreateGameSessionParams NGMCreateParams_to_BridgeCreateParams(NGMSessionCreateParams p)
        {
            NetGameCreateGameSessionParams cgsp = new NetGameCreateGameSessionParams();
            cgsp.lobbyType = p.session_type;
            cgsp.maxPlayers = p.maxPlayers;
            cgsp.eventSetResourceId = p.eventSetResourceId;
            cgsp.isPrivate = p.isPrivate;
            cgsp.forceSimPhysics = p.forceSimPhysics;
            cgsp.allowCustomSetups = p.allowCustomSetups;
            cgsp.league = p.league;

            cgsp.enableAI = p.enableAI;
            cgsp.enableChat = p.enableChat;
            cgsp.isKioskMode = p.isKioskMode;

            // We can tell the bridge to shuffle the user list on session creation if we're doing no rules.
            //   avoids various problems with host having to complete initial simulation with arbitrary user order.
            cgsp.randomizeUserList = (p.session_type == NetGameSessionType.NO_RULES) || p.isKioskMode;

            // disable the tournament identification if that's required.
            if (p.is_tournament_session)
            {
                cgsp.trnId = get_tournament_id(get_tournament_adv_for_league(p.league));
            }
            else
            {
                cgsp.trnId = null;
            }

            return cgsp;
        }

        private void destroy_conn()
        {
            // Can be called repeatedly; after the first call it does nothing.
            if (m_conn == null) { return; }

            m_conn.Destroy();
            m_conn = null;
        }

        // SCE-4604
        // In single player, we may proceed into a set-based race without driving to trigger movement out of the SetDetailsScreen.
        // This call is a bit bulk-sledgehammer-y, as it actively inhibits reporting race results until that focus car
        //   has been observed driving.
        // A more surgical approach would likely deactivate this inhibition at the end of the set,
        //   but the logic required to find that silently later in the process leads to the possibility of further ambiguous behavior.
        // On Sep. 05, 2025, this issue was reported for AI, but the logic here suggests that it would be the same for human players:
        //  the player simply cannot be relying on a a local observation that has never been present.
        private void inhibit_round_reporting_for_sce_4604()
        {
            // Inhibits reporting only when there is a connection, a game master, started physics
            // and stats for the first focus car, and that car is not flagged as player-driven.
            // Because it runs every update, the inhibition is applied again on each tick until
            // those conditions stop holding.
            if (m_conn == null) { return; }

            DORNEMEXGameMaster gm = DORNEMEXGameMaster.TryGlobal();
            if (gm == null) { return; }
            if (! gm.HasPhysicsStarted()) { return; }

            PhysType.LCarStats stats = gm.GetFocusCarStats(0); // first player.
            if (stats == null) { return; }

            if ((stats.driver_status & PhysType.DriverStatus.DRIVERSTATUS_IS_PLAYER) != 0) { return; }

            m_conn.InhibitOnlineNotification();
        }

        private void on_suspend()
        {
            if (m_ng == null) { return; }
            if (m_conn == null) { return; }

            // GameIsSuspended has no case in the message switch, so no error is queued here. The
            // connection is destroyed, and then the whole bridge is disconnected, not just the
            // session.
            shared_disconnect_impl(DisconnectReason.GameIsSuspended);
            m_ng.Disconnect();
        }

        private void on_update()
        {
            // The bridge is ticked before the connection, so the connection sees the bridge's
            // latest state.
            m_ng.Update();
            if (m_conn != null)
            {
                inhibit_round_reporting_for_sce_4604();
                m_conn.Update();
                if (!m_conn.IsConnected()) { destroy_conn(); }
                // This runs even after the connection was just destroyed, so an inactivity or
                // backwards-driving cause is still turned into a disconnect.
                disconnect_player_for_cause();
            }
        }

        private void on_fixed_update()
        {
            m_ng.FixedUpdate();
            if (m_conn != null)
            {
                m_conn.FixedUpdate();
                // ReceivedError adds no message of its own; the error that triggered it is already
                // in the queue. Destroying the connection here means later fixed updates skip this
                // block.
                if (!m_conn.IsConnected() || m_eq.HasError()) { disconnect(DisconnectReason.ReceivedError); }
            }
        }

        /// <summary>
        /// Builds the user data sent when joining, from the first selected driver. The appearance
        /// is passed through the availability fixup first, and a custom paintjob is serialized only
        /// when the resulting id is a local custom appearance.
        /// </summary>
        private static NetGameUserConfigParams make_userdata()
        {
            NetGameUserConfigParams ugup = new NetGameUserConfigParams();

            // component-separate. appearance, paintjob.

            // SCE-3957: temporarily work around with a hack. The root cause is that custom car appearances were kept,
            //   but without these changes, the player has no longer the right to select custom Personas or Paintjobs until a new
            //   kind of Car Appearance Support has been implemented.
            ISelectedDriverInfo selected_driver_info0 = GSProxy.gameState.GetSelectedDrivers()[0];
            ugup.base_persona_id = selected_driver_info0.base_persona_id;
            ugup.appearance_id = selected_driver_info0.appearance_id;
            ugup.appearance_id = CarAppearanceManager.FixupUnavailableCarAppearance("NetGameUserConfigParams/make_userdata", ugup.appearance_id, selected_driver_info0.base_persona_id);

            if (CarAppearanceId.IsLocalCustomAppearanceId(ugup.appearance_id))
            {
                ChassisId chassisId = LeagueManager.GetCurrentLeagueChassisInfo().id;
                TextureBuilder.PaintKitDefinition pkdef = GSProxy.playerState.GetPaintKitDefinition(chassisId);
                ugup.base64_encoded_custom_paintjob = pkdef.SerializeToJSON();
            }
            else
            {
                ugup.base64_encoded_custom_paintjob = "";
            }

            ugup.jingle = DORNEMEXAudio.jinglePlayer.GetSelectedPlayerJingle();

            ugup.rollingPoints = 0;  // Assigned by select driver screen.

            return ugup;
        }

        private void disconnect_player_for_cause()
        {
            DORNEMEXGameMaster gm = DORNEMEXGameMaster.TryGlobal();
            if (gm == null)
            {
                return;
            }

            // The two checks are independent, so a player who fails both gets two disconnect calls
            // and two queued messages.
            if (gm.ShouldPlayerBeDisconnectedForBeingUnengaged())
            {
                disconnect(DisconnectReason.PlayerInactivity);
            }

            if (gm.ShouldPlayerBeDisconnectedForDrivingBackwards())
            {
                disconnect(DisconnectReason.PlayerDrivingBackwards);
            }
        }

        /// <summary>
        /// Only three reasons queue a message; every other reason just destroys the connection.
        /// </summary>
        private void shared_disconnect_impl(DisconnectReason r)
        {
            switch (r)
            {
                case DisconnectReason.HorrificSynchronization:
                    m_eq.Add(new SimpleNetError("Failed to synchronize with server."));
                    break;

                case DisconnectReason.PlayerInactivity:
                    m_eq.Add(new SimpleNetError("Player wasn't participating."));
                    break;

                case DisconnectReason.PlayerDrivingBackwards:
                    m_eq.Add(new SimpleNetError("Player was driving backwards."));
                    break;

                default:
                    break;
            }
            destroy_conn();
        }

        private void disconnect(DisconnectReason r)
        {
            shared_disconnect_impl(r);
            // Leaving is started as a detached coroutine and only while still in a session; the
            // caller does not wait for it.
            if (m_ng.IsInGameSession())
            {
                IEnumerator leave_coro = m_ng.LeaveGameSession(r.ToString());
                DORNEMEXCoroutine<DORNEMEXCoroutineNoReturnVal>.Start("multiplayer-disconnect", leave_coro);
            }
        }

        public NetGameModel() // only I instantiate this entity.
        {
            m_eq = new NetErrorQueue();
            m_ng = new DORNEMEX.NG.NetBridge();

            m_conn = null;

            m_cached_race_info = null;
            m_browser = new NetGameBrowser(m_ng);
            m_busy = new BusyIndicator();
            m_carappearance = new NetCustomCarAppearanceManager();

            // n.b. this value needs to not be too long to avoid a scenario where in the mutiplayer browser
            // login blocking scenarios, we leave the web as being blocked for a long time. 10 seconds proved
            // too long, but when I tried 3, there were a few specific scenarios where the deltatime between
            // an explicit refresh call and an automatic refresh on page entry was sufficient to cause failures,
            // resulting in a blocked screen.
            // To nullify this entirely and cause a case where uncached busy-hours may never leave you blocked,
            // we'd need to be cognizant of cache lifetime whilst managing the MessageDialog.
            m_stats_cache = new ResponseCache<WebAPI.Responses.StatsResponse>(5.0f);

            // n.b. in the player history screen, we need information that is up to three minutes old when
            // results are actually highly anticipated.
            m_trn_eventinfo_cache  = new ResponseCache<Responses.TRNEventInfoResponse>(15.0f);
            m_trn_history_cache = new ResponseCache<Responses.TRNHistory>(15.0f);
        }

        /// <summary>
        /// Subscribing only after the bridge has initialised means the tick handlers never run
        /// against an uninitialised bridge. The error queue is cleared first, so errors from an
        /// earlier use do not carry over.
        /// </summary>
        IEnumerator INetGameModel.Init()
        {
            m_eq.Clear();
            yield return m_ng.Init();

            MessageRelay.Instance.e_OnFixedUpdate += this.on_fixed_update;
            MessageRelay.Instance.e_OnUpdate += this.on_update;
            MessageRelay.Instance.e_OnSuspend += this.on_suspend;
        }

        void INetGameModel.Dispose()
        {
            // The connection is torn down before the handlers are removed and the bridge is
            // disposed.
            destroy_conn();

            MessageRelay.Instance.e_OnFixedUpdate -= this.on_fixed_update;
            MessageRelay.Instance.e_OnUpdate -= this.on_update;
            MessageRelay.Instance.e_OnSuspend -= this.on_suspend;
            m_ng.Dispose();
        }

        INetGameBrowser INetGameModel.Browser()
        {
            return m_browser;
        }

        INetGameConnection INetGameModel.Connection()
        {
            // Returns null both when there is no connection and when it has dropped, so callers
            // need only a null check.
            if (m_conn == null) { return null; }
            if (!m_conn.IsConnected()) { return null; }
            return m_conn;
        }

        public static string GetTournamentUserSubgroup()
        {
            // SCE-106: historical remnant culturally close to intended precise semantics.
            return "unified";
        }

        private static TournamentIdentification get_tournament_id(string adv)
        {
            string sub = GetTournamentUserSubgroup();
            TournamentIdentification trnid = new TournamentIdentification(adv, sub);
            return trnid;
        }

        private static string get_tournament_adv_for_league(LeagueId league)
        {
            string env = Policy.IsReleaseBuild() ? "release" : "dev";
            return string.Format("{0}-{1}", env, league.ToString());
        }

        /// <summary>
        /// Returns at once without taking the guard if another join is running. After a successful
        /// join request it polls once per frame. If the bridge has left the session, the new
        /// connection is destroyed before its connected check. If it disconnects, the wait ends and
        /// the connection is not stored. Once essential game data has arrived, it becomes the
        /// current connection.
        /// </summary>
        private IEnumerator join_lobby(NetGameId id, bool enable_chat)
        {
            string bg = m_busy.Try("JoinLobby");
            if (bg == null) { yield break; }

            INetBridgeOp<NetGameEmptyResult> op = m_ng.JoinGameSession(id, enable_chat, GetTournamentUserSubgroup());
            yield return op;

            if (op.GetResult() != null)
            {
                NetGameConnection conn = new NetGameConnection(m_ng, make_userdata());
                while (true)
                {
                    if (!m_ng.IsInGameSession())
                    {
                        conn.Destroy();
                    }
                    if (!conn.IsConnected())
                    {
                        break;
                    }
                    if (conn.HasEssentialGameData())
                    {
                        m_conn = conn;
                        break;
                    }

                    yield return null;
                }
            }
            m_busy.Release(bg);
        }

        /// <summary>
        /// Steps the bridge operation to completion, yielding null on each step. It then yields the
        /// converted result once, or nothing more when the result is null. ResponseCache.Update
        /// ignores the nulls and stores only the final value.
        /// </summary>
        private static IEnumerator<DstT> convert_netbridgeop_and_type<SrcT,DstT>(INetBridgeOp<SrcT> op, Func<SrcT,DstT> cvt_f) where DstT : class
        {
            NestedCoroutineIterator nested = new NestedCoroutineIterator(op);
            while (nested.MoveNext())
            {
                yield return null;
            }
            SrcT resp = op.GetResult();
            if (resp == null) { yield break; }
            yield return cvt_f(resp);
        }

        private static IEnumerator<T> convert_netbridgeop<T>(INetBridgeOp<T> op) where T:class
        {
            return convert_netbridgeop_and_type<T,T>(op, (T q)=>{ return q; });
        }

        IEnumerator<INetLobby> INetGameModel.GetAnyLobbyInfo(NetGameId id)
        {
            return convert_netbridgeop_and_type<NetGameSessionInfo, INetLobby>(
                m_ng.GetAnyGameSessionInfo(id),
                (NetGameSessionInfo src)=>
                {
                    return new NetLobby(src);
                });
        }

        IEnumerator INetGameModel.JoinLobby(NetGameId id, bool enable_chat)
        {
            return join_lobby(id, enable_chat);
        }

        /// <summary>
        /// The busy guard uses its own name, so the nested join_lobby can still take "JoinLobby".
        /// The session is configured with the initial settings only if the join produced a
        /// connection.
        /// </summary>
        IEnumerator INetGameModel.CreateAndJoinLobby(NGMSessionCreateParams p)
        {
            string bg = m_busy.Try("CreateAndJoinLobby");
            if (bg == null) { yield break; }

            NetGameCreateGameSessionParams cgsp = NGMCreateParams_to_BridgeCreateParams(p);

            // yearlies = proceed to lobby if it has user metrics.
            cgsp.gameYear = LazySingleton<GameYearManager>.Instance.GetCurrentYear();

            INetBridgeOp<NetGameCreateGameSessionResult> op = m_ng.CreateGameSession(cgsp);
            yield return op;

            if (op.GetResult() != null)
            {
                NetGameId id = op.GetResult().id;
                yield return join_lobby(id, p.enableChat);
                if (m_conn != null) {
                    yield return m_conn.MakeConfigureSessionProcess(p.initial_cfg);
                }
            }
            m_busy.Release(bg);
        }

        IEnumerator INetGameModel.TestAuthentication()
        {
            return m_ng.TestAuthentication();
        }

        /// <summary>
        /// Takes a snapshot of the current connection's round info, cars and personas. The two
        /// empty lists are filled by CreateCarAndPersonaLists. AI slots stay zero unless the round
        /// enables AI, in which case the event's multiplayer pack size is used. If filling fails,
        /// the cache is cleared and false is returned, as it is when there is no connection.
        /// </summary>
        bool INetGameModel.CacheRaceInfo()
        {
            if (m_conn != null)
            {
                List<CarEntry> cars = new List<CarEntry>();
                List<IPersona> personas = new List<IPersona>();

                m_cached_race_info = new CachedRaceInfo();
                m_cached_race_info.car_list = cars;
                m_cached_race_info.persona_list = new SimplePersonaList(personas);
                m_cached_race_info.info = m_conn.GetOfficialRoundInfo();

                int user_slots = 0;
                if (m_cached_race_info.info.enableAI)
                {
                    // default AI user slots derived from game specification.
                    IEventInfo event_info = EventListUtil.GetEventInfo(m_cached_race_info.info.eventId);
                    user_slots = DORNEMEXOptionsHub.GetRealPackSizeForEvent(event_info, PackSizeRules.EventType.Multiplayer);
                }

                if (m_conn.CreateCarAndPersonaLists(cars, personas, user_slots))
                {
                    return true;
                }
                else
                {
                    // if this happens, we have a problem somewhere else in the game and it may be better to
                    // disconnect entirely at that point in time.
                    m_cached_race_info = null;
                }
            }
            return false;
        }

        void INetGameModel.ClearRaceInfoCache()
        {
            m_cached_race_info = null;
        }

        INetLobby INetGameModel.GetCachedGameInfo()
        {
            if (m_cached_race_info == null) { return null; }
            return m_cached_race_info.info;
        }

        List<CarEntry> INetGameModel.GetCarList()
        {
            if (m_cached_race_info == null) { return null; }
            return m_cached_race_info.car_list;
        }

        IPersonaList INetGameModel.GetPersonaList()
        {
            if (m_cached_race_info == null){ return null; }

            return m_cached_race_info.persona_list;
        }

        void INetGameModel.Disconnect(DisconnectReason r)
        {
            disconnect(r);
        }

        /// <summary>
        /// Unlike Disconnect, this returns the leave coroutine for the caller to run, and it does
        /// not check whether a session is still active.
        /// </summary>
        IEnumerator INetGameModel.GracefullyDisconnect(DisconnectReason r)
        {
            shared_disconnect_impl(r);
            return m_ng.LeaveGameSession(r.ToString());
        }

        bool INetGameModel.HasError()
        {
            return m_eq.HasError();
        }

        INetError INetGameModel.PeekError()
        {
            return m_eq.PeekError();
        }

        void INetGameModel.ConsumeError()
        {
            m_eq.ConsumeError();
        }

        void INetGameModel.NotifyErrorDialogHasBeenShown()
        {
            // Clears the bridge's error state; the model's own queue is emptied separately through
            // ConsumeError.
            m_ng.ClearErrorState();
        }

        IEnumerator INetGameModel.ConsumeInvitation(string invitation_id)
        {
            return m_ng.ConsumeInvitation(invitation_id);
        }

        IEnumerator<Responses.StatsResponse> INetGameModel.GetStats()
        {
            // Stats are stored under one fixed key, so the cache holds a single entry, which is
            // refreshed when it is older than five seconds.
            Responses.StatsResponse cached = m_stats_cache.Retrieve("");

            if (cached != null)
            { return enumify(cached); }
            else
            { return m_stats_cache.Update("", convert_netbridgeop(m_ng.GetStats())); }
        }

        IEnumerator<Responses.LeaderboardQueryResponse> INetGameModel.LeaderboardQuery(string lb_name, LeaderboardHelper.Kind kind, int start_at, int count)
        {
            // There's no payoff to caching this to my knowledge.

            return convert_netbridgeop(m_ng.LeaderboardQuery(lb_name, LeaderboardHelper.GetKindString(kind), start_at, count));
        }

        void INetGameModel.SubmitLeaderboardData(TrackId track_id, LeagueId league, LeaderboardHelper.DrivingAidsMode driving_aids, float best_laptime, bool is_win)
        {
            List<LeaderboardPost> lbps = new List<LeaderboardPost>();

            // Example: a win with a best lap of 75.3 posts a lap time, a win and a completed race.
            // A loss with a best lap of 0 posts only the completed race.
            if (best_laptime > 1.0f)
            {
                lbps.Add(LeaderboardPost.Create(LeaderboardHelper.GetBestLapTimeName(track_id, league, driving_aids), best_laptime));
            }

            if (is_win)
            {
                lbps.Add(LeaderboardPost.Create(LeaderboardHelper.GetWinsName(), 1.0f));
            }

            lbps.Add(LeaderboardPost.Create(LeaderboardHelper.GetRacesCompletedName(), 1.0f));

            IEnumerator net_post_coro = m_ng.SubmitLeaderboardPosts(lbps.ToArray());
            // Posting runs as a detached coroutine; nothing waits for it or checks its result.
            DORNEMEXCoroutine<DORNEMEXCoroutineNoReturnVal>.Start("UpdateLeaderboards", net_post_coro);
        }

        /// <summary>
        /// Gives up without building appearances if there is no connection, no round id, no reply,
        /// or a reply whose user count differs from the round's users. Reply entry i is paired with
        /// round user i. A user's paintjob is taken only when the entry has exactly one field, the
        /// one requested; otherwise it is left empty.
        /// </summary>
        IEnumerator INetGameModel.LoadCustomCarAppearances(LeagueId league)
        {
            if (m_conn == null) yield break;
            string round_id = m_conn.GetRoundID();
            if (round_id == null) yield break;

            List<NetUser> round_users = m_conn.GetRoundUsers();

            INetBridgeOp<Responses.UserSessionInfoList> op = m_ng.GetRawParticipantInfoForRound(round_id, new string[] {"custom_paintjob"});
            ProductiveCoroutine<Responses.UserSessionInfoList> pkds = new ProductiveCoroutine<Responses.UserSessionInfoList>(convert_netbridgeop(op));
            yield return pkds;

            if (!pkds.HasValue()) yield break;

            Responses.UserSessionInfoList usi_list = pkds.Value();

            int n_users = round_users.Count;

            if ((usi_list == null) ||
                (usi_list.users == null) ||
                (usi_list.users.Length != n_users))
            {
                yield break;
            }

            string[] pkd_json = new string[n_users];
            for (int i=0; i<n_users; i++)
            {
                pkd_json[i] = "";
                Responses.UserSessionInfo usi = usi_list.users[i];
                if (usi      != null &&
                    usi.fields  != null &&
                    usi.fields.Length == 1)
                {
                    pkd_json[i] = usi.fields[0];
                }
            }

            yield return m_carappearance.Startup();
            yield return m_carappearance.MakeCarAppearances(round_users, pkd_json, league);
        }

        ICarAppearance INetGameModel.GetCarAppearance(CarAppearanceId id)
        {
            return m_carappearance.GetCarAppearance(id);
        }

        void INetGameModel.UnloadCustomCarAppearances()
        {
            m_carappearance.Shutdown();
        }

        bool INetGameModel.DoesPlatformSupportChat()
        {
            return m_ng.GetPlatform().IsChatSupported();
        }

        string INetGameModel.GetTournamentIdForLeague(LeagueId league)
        {
            return get_tournament_adv_for_league(league);
        }

        IEnumerator<Responses.TRNEventInfoResponse> INetGameModel.GetTournamentEventInfo(string adv)
        {
            TournamentIdentification trnid = get_tournament_id(adv);

            // Tournament replies are keyed by the tournament identification string and served from
            // the cache for fifteen seconds.
            Responses.TRNEventInfoResponse cached = m_trn_eventinfo_cache.Retrieve(trnid.ToString());
            if (cached != null)
            {
                return enumify(cached);
            }
            else
            {
                return m_trn_eventinfo_cache.Update(
                    trnid.ToString(),
                    convert_netbridgeop(m_ng.GetTournamentEventInfo(trnid)));
            }
        }

        IEnumerator<Responses.TRNHistory> INetGameModel.GetTournamentHistory(string adv)
        {
            TournamentIdentification trnid = get_tournament_id(adv);

            Responses.TRNHistory cached = m_trn_history_cache.Retrieve(trnid.ToString());
            if (cached != null)
            {
                return enumify(cached);
            }
            else
            {
                return m_trn_history_cache.Update(
                    trnid.ToString(),
                    convert_netbridgeop(m_ng.GetTournamentHistory(trnid)));
            }
        }

        public bool IsWebServiceRunning()
        {
            return m_ng.IsValid();
        }
    }
}  // namespace DORNEMEX.GameState
