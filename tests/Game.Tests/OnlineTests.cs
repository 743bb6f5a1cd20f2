/*
 * Drives the game's online model, bridge and connection through their coroutines against an
 * HttpListener on a free loopback port. Service points the game at that port through
 * DORNEMEX_WEB_SERVICE_URL and records every request as method, path, bearer token and body. run
 * steps a coroutine to its end under a 20-second limit and keeps its last result of the asked
 * type. platform_up steps the game's start so that sign-in has a platform before a model is
 * inited. Tests read back the recorded requests and queued errors, and a few check lobby, user,
 * join and transport conversions without any service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DORNEMEX;
using DORNEMEX.GameState;
using DORNEMEX.NG;
using DORNEMEX.Utility.Coroutines;
using Newtonsoft.Json;
using WebAPI;
using WebAPI.Responses;
using Xunit;

public class OnlineTests
{
	// The web service, on this machine for one test: it gives its answers in turn as the game's
	// service does (HTTP 200, the operation's own status in ACTUAL-STATUS-CODE).
	class Service : IDisposable
	{
		readonly HttpListener m_listener = new HttpListener();
		/// <summary>
		/// Holds status and body in turn, so each request takes two items: first the status, then
		/// the body.
		/// </summary>
		readonly Queue<object> m_answers;
		/// <summary>
		/// When set, the queue is ignored: every request gets status 200 and a body that this
		/// function computes.
		/// </summary>
		readonly Func<string, string> m_answer;
		/// <summary>
		/// Read when the object is built, so Dispose can put back whatever value the process had
		/// before this test.
		/// </summary>
		readonly string m_old_url = Environment.GetEnvironmentVariable("DORNEMEX_WEB_SERVICE_URL");
		/// <summary>
		/// Each entry reads "METHOD path token body", with no leading slash and with the query
		/// kept. The serve thread adds entries while the test reads them, so every access locks the
		/// list.
		/// </summary>
		public readonly List<string> requests = new List<string>();

		/// <summary>
		/// Pairs are used in order, one pair per request; for example, Service(403, body) answers
		/// exactly one request.
		/// </summary>
		public Service(params object[] status_and_body) : this(null, status_and_body)
		{
		}

		// Answers every request with 200 and the body that `answer` gives for its method and path.
		public Service(Func<string, string> answer) : this(answer, new object[0])
		{
		}

		/// <summary>
		/// Binding a TcpListener to port 0 makes the system pick a free port; the probe is stopped
		/// so the HttpListener can take that port. The variable is set only after the listener has
		/// started, so the first request finds it listening.
		/// </summary>
		Service(Func<string, string> answer, object[] status_and_body)
		{
			m_answer = answer;
			m_answers = new Queue<object>(status_and_body);
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			string url = "http://localhost:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			m_listener.Prefixes.Add(url);
			m_listener.Start();
			Environment.SetEnvironmentVariable("DORNEMEX_WEB_SERVICE_URL", url);
			// Serving runs on a pool thread, which lets the test thread block while it steps
			// coroutines.
			Task.Run(serve);
		}

		void serve()
		{
			// In queue mode the loop ends once the last pair is used. In function mode it runs
			// until Dispose closes the listener, which makes GetContext throw and end the loop
			// through the return.
			while (m_answer != null || m_answers.Count > 0) {
				HttpListenerContext c;
				try { c = m_listener.GetContext(); } catch (Exception) { return; }
				string body = new StreamReader(c.Request.InputStream).ReadToEnd();
				lock (requests)
					requests.Add(c.Request.HttpMethod + " " + c.Request.RawUrl.Substring(1) + " " + c.Request.Headers["DORNEMEX-Bearer-Token"] + " " + body);
				// The status must be dequeued before the body; swapping these two lines would send
				// the body as the status.
				c.Response.AddHeader("ACTUAL-STATUS-CODE", m_answer != null ? "200" : m_answers.Dequeue().ToString());
				// The function gets the method and the path without its query, e.g. "GET
				// game/s42", while requests keeps the raw URL.
				string text = m_answer != null ? m_answer(c.Request.HttpMethod + " " + c.Request.Url.AbsolutePath.Substring(1)) : (string)m_answers.Dequeue();
				byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
				c.Response.OutputStream.Write(bytes, 0, bytes.Length);
				c.Response.Close();
			}
		}

		public void Dispose()
		{
			m_listener.Close();
			Environment.SetEnvironmentVariable("DORNEMEX_WEB_SERVICE_URL", m_old_url);
		}
	}

	/// <summary>
	/// A yield that is null or not a T leaves the previous value in place, so the result is the
	/// last T yielded, or null if none was. The deadline is checked on every step, and the 1 ms
	/// sleep gives the service thread and the network time to progress.
	/// </summary>
	static T run<T>(IEnumerator e) where T : class
	{
		T r = null;
		var it = new NestedCoroutineIterator(e);
		DateTime limit = DateTime.Now.AddSeconds(20);
		while (it.MoveNext()) {
			Assert.True(DateTime.Now < limit, "the operation did not finish");
			r = (it.Current as T) ?? r;
			Thread.Sleep(1);
		}
		return r;
	}

	// The platform that the online code signs in through comes from the game's own start.
	static void platform_up()
	{
		DORNEMEX.Globals.AppManager.IsInited();
		// The start (begun anew once a quit has ended the last one) runs its frames until it is
		// inited or, without league data, stops.
		for (int frame = 0; frame < 30 && !DORNEMEX.Globals.AppManager.IsInited(); ++frame)
			UnityEngine.StandInPlayer.Step();
	}

	/// <summary>
	/// Init is run to its end and its yielded values are discarded.
	/// </summary>
	static INetGameModel started_model()
	{
		platform_up();
		INetGameModel m = new NetGameModel();
		run<object>(m.Init());
		return m;
	}

	[Fact]
	public void ConnectingWithoutASteamSignInEndsInAnErrorThatLeavesMultiplayer()
	{
		using (var service = new Service(403, "{\"description\":\"Session expired\",\"show\":true}")) {
			INetGameModel m = started_model();
			run<object>(m.TestAuthentication());

			// A single GET on auth, with the "invalid" token and an empty body, shows that
			// authentication sends one request and no retry.
			Assert.Equal(new[] { "GET auth invalid " }, service.requests);
			INetError e = m.PeekError();
			Assert.Equal("Failed to authenticate", e.Message());
			// The 403 answer is read as a reason to leave multiplayer, not as a reason to sign in
			// again.
			Assert.True(e.UserShouldGetBouncedToMainMenu());
			Assert.False(e.UserShouldTryLoggingInAgain());
			m.Dispose();
		}
	}

	[Fact]
	public void ALeaderboardIsAskedForByNameAndTimeFrameAndItsEntriesRead()
	{
		using (var service = new Service(200, "{\"entries\":[{\"display_name\":\"Ann\",\"val\":31.5},{\"display_name\":\"Bob\",\"val\":32.25}]}")) {
			INetGameModel m = started_model();
			// The path is built from the board name, the lower-cased kind and the two numbers as
			// start_at=10 and count=5.
			LeaderboardQueryResponse board = run<LeaderboardQueryResponse>(m.LeaderboardQuery(LeaderboardHelper.GetWinsName(), LeaderboardHelper.Kind.Weekly, 10, 5));
			Assert.Equal("Bob", board.entries[1].display_name);
			// 32.25 is exact in a float, so an exact comparison holds.
			Assert.Equal(32.25f, board.entries[1].val);
			Assert.Equal(new[] { "GET leaderboard/wins/weekly?start_at=10&count=5 invalid " }, service.requests);
			Assert.False(m.HasError());
			m.Dispose();
		}
	}

	[Fact]
	public void TheHomeScreensHalfMinuteRefreshGetsFreshStats()
	{
		int asked = 0;
		// Each request raises asked, so the body reports how many requests have reached the
		// service.
		using (var service = new Service(request => "{\"active_players\":" + (++asked) + "}")) {
			INetGameModel m = started_model();
			Assert.Equal(1, run<StatsResponse>(m.GetStats()).active_players);
			// This call also reads 1, and only two requests are made in total, so this second call
			// is answered without asking the service.
			Assert.Equal(1, run<StatsResponse>(m.GetStats()).active_players);

			// The home screen asks again after 30 seconds.
			float then = UnityEngine.Time.time;
			// The loop advances game time by stepping frames, not by waiting on the clock.
			while (UnityEngine.Time.time < then + 30f)
				UnityEngine.StandInPlayer.Step();
			Assert.Equal(2, run<StatsResponse>(m.GetStats()).active_players);
			Assert.Equal(2, service.requests.Count);
			m.Dispose();
		}
	}

	[Fact]
	public void TheServicesRefusalsReachThePlayerWithTheirOwnMeaning()
	{
		// Three pairs, one for each of the three queries below.
		using (var service = new Service(409, "{\"description\":\"Lobby is full\",\"show\":true}", 499, "{\"description\":\"Kicked\"}",
			400, "{\"description\":\"Old client\",\"log_in_again\":true,\"no_mp\":true}")) {
			INetGameModel m = started_model();
			for (int i = 0; i < 3; ++i)
				Assert.Null(run<LeaderboardQueryResponse>(m.LeaderboardQuery("wins", LeaderboardHelper.Kind.Daily, 0, 1)));

			// Errors queue in arrival order: PeekError shows the oldest and ConsumeError removes
			// it. Here 409 reads as SomeKindOfError, 499 as a boot from the session, and 400 with
			// log_in_again as a request to sign in again.
			INetError full = m.PeekError();
			Assert.Equal("Lobby is full", full.Message());
			Assert.Equal(NetErrorType.SomeKindOfError, full.Type());
			Assert.False(full.UserShouldGetBouncedToMainMenu());
			m.ConsumeError();
			Assert.Equal(NetErrorType.UserGotBootedFromGameSession, m.PeekError().Type());
			m.ConsumeError();
			Assert.True(m.PeekError().UserShouldTryLoggingInAgain());
			m.ConsumeError();
			Assert.False(m.HasError());
			m.Dispose();
		}
	}

	[Fact]
	public void HostingCreatesAPrivateLobbyOutOfThePublicListAndABadJoinAnswerLeavesNoSession()
	{
		// The join answer has no host or token, which is what makes the join fail below.
		using (var service = new Service(200, "{\"id\":\"s42\"}", 200, "{\"game_id\":\"s42\",\"port\":4555}")) {
			platform_up();
			// This model is never given to the bridge, yet the bridge's join error is read from it
			// at the assertion below.
			INetGameModel errors = new NetGameModel();
			var nb = new NetBridge();
			run<object>(nb.Init());
			var p = new NetGameCreateGameSessionParams { lobbyType = NetGameSessionType.NORMAL, maxPlayers = 8, eventSetResourceId = "set1", isPrivate = true, league = LeagueId.FabricateLeagueId("L1") };
			INetBridgeOp<NetGameCreateGameSessionResult> create = nb.CreateGameSession(p);
			run<object>(create);
			INetBridgeOp<NetGameEmptyResult> join = nb.JoinGameSession(create.GetResult().id, false, NetGameModel.GetTournamentUserSubgroup());
			run<object>(join);

			Assert.False(nb.IsInGameSession());
			Assert.Equal("Unexpected join response.", errors.PeekError().Message());
			// The fixed prefix is cut off so that only the JSON body of the create request is
			// parsed.
			dynamic body = JsonConvert.DeserializeObject(service.requests[0].Substring("POST game invalid ".Length));
			// isPrivate = true sets both this category and the sessionIsPrivate config value, and
			// maxPlayers becomes backend.capacity.
			Assert.Equal("PRIVATE_D2020", (string)body.category);
			Assert.Equal(8, (int)body.backend.capacity);
			Assert.Equal("true", (string)body.config[NGKeys.sessionIsPrivate]);
			Assert.Null(body.config[NGKeys.hackLobbyIdleTime]);
			Assert.Equal("POST game/s42/add_user invalid {\"reservation\":\"none\",\"trn_user_subgroup\":\"unified\"}", service.requests[1]);
			nb.Dispose();
		}
	}

	/// <summary>
	/// fields lines up by position with keys, so fields[i] is the value for keys[i]. A null result
	/// means the converter marked the info as invalid.
	/// </summary>
	static NetLobby lobby(string state, string timeout, string type, string is_private, string trn_class)
	{
		string[] keys = { NGKeys.masterName, NGKeys.sessionState, NGKeys.friendlyState, NGKeys.stateTimeout, NGKeys.sessionType, NGKeys.sessionIsPrivate, NGKeys.tournamentClass };
		var gs = new GameSessionInfo { id = "g7", srv = new GameSessionServerInfo(), fields = new[] { "Ann", state, "Lap 3", timeout, type, is_private, trn_class } };
		NetGameSessionInfo info = NGUtil.GameSessionInfo2NetGameSessionInfo(gs, keys);
		return info.valid ? new NetLobby(info) : null;
	}

	[Fact]
	public void ALobbyShowsItsCountdownAndOnlyItsHostMayPauseIt()
	{
		NetLobby hosted = lobby("lobby", "125500", "HOST", "false", "");
		// 125500 ms is 125.5 s, which shows as 2:05 with the half second dropped.
		Assert.Equal("2:05 UNTIL RACE", hosted.lobbyTimeoutString);
		Assert.Equal(LobbyTimerPermission.CanPause, hosted.get_lobby_timer_permission());
		NetLobby paused = lobby("lobby", "4000000", "NORMAL", "true", "");
		Assert.Equal("Paused", paused.lobbyTimeoutString);
		Assert.Equal(LobbyTimerPermission.CanUnpause, paused.get_lobby_timer_permission());

		// The three failing cases are a NORMAL session, a HOST session with a tournament class,
		// and a non-numeric timeout that makes the whole info invalid. A timeout of -1 shows as
		// waiting, and a racing session shows its friendlyState text.
		Assert.Equal(LobbyTimerPermission.None, lobby("lobby", "125500", "NORMAL", "false", "").get_lobby_timer_permission());
		Assert.Equal(LobbyTimerPermission.None, lobby("lobby", "125500", "HOST", "false", "RegularSeason").get_lobby_timer_permission());
		Assert.Equal("Waiting . . .", lobby("lobby", "-1", "HOST", "false", "").lobbyTimeoutString);
		Assert.Equal("Lap 3", lobby("racing", "0", "HOST", "false", "").lobbyTimeoutString);
		Assert.Null(lobby("lobby", "soon", "HOST", "false", ""));
	}

	// The bridge of a joined session, answering with the lobby's data.
	public class JoinedBridge : DispatchProxy
	{
		public NetGameUserInfoList users;
		public NetGameSessionInfo game;
		/// <summary>
		/// The first argument of every DoGameOperation call, in call order.
		/// </summary>
		public readonly List<string> ops = new List<string>();

		class Op<T> : INetBridgeOp<T>
		{
			readonly T m_r;
			public Op(T r) { m_r = r; }
			public T GetResult() { return m_r; }
			public object Current => null;
			public bool MoveNext() => false;
			public void Reset() { }
		}

		protected override object Invoke(MethodInfo m, object[] a)
		{
			switch (m.Name) {
			case "IsInGameSession": return true;
			case "GetUserInfoForCurrentGameSession": return new Op<NetGameUserInfoList>(users);
			case "GetCurrentGameSessionInfo": return new Op<NetGameSessionInfo>(game);
			case "DoGameOperation": ops.Add((string)a[0]); return new Op<OperationResponse>(new OperationResponse());
			default: return null;
			}
		}
	}

	[Fact]
	public void TheHostPausesTheLobbyTimerOnceUntilTheSessionAnswers()
	{
		// Create builds a type that implements INetBridge and derives from JoinedBridge, which is
		// why the cast on the next line works and the fields can be set through it.
		INetBridge nb = DispatchProxy.Create<INetBridge, JoinedBridge>();
		var bridge = (JoinedBridge)(object)nb;
		bridge.users = new NetGameUserInfoList { users = new[] { new NetGameUserInfo { valid = true, isLocalUser = true, userId = "u1" } } };
		// The local user u1 is the master of a counting HOST lobby with no tournament class, which
		// makes pausing allowed.
		bridge.game = new NetGameSessionInfo { id = new NetGameId("g1"), masterUserId = "u1", state = NetGameSessionState.LOBBY, timeoutState = NetGameTimeoutState.COUNTING, timeoutValue = 60000, sessionType = NetGameSessionType.HOST, tournamentClass = TournamentClass.Invalid };
		var conn = new NetGameConnection(nb, null);
		INetGameConnection c = conn;
		// The connection fills in its info over frames; the loop gives it up to 30 of them.
		for (int frame = 0; frame < 30 && c.GetInfo() == null; ++frame)
			UnityEngine.StandInPlayer.Step();

		Assert.Equal(LobbyTimerPermission.CanPause, c.GetLobbyTimerPermission());
		// Unpausing a timer that is not paused sends nothing. The first pause sends PauseTimer;
		// the second sends nothing, because permission falls to None until the session reports a
		// change, and here it never does.
		c.UnpauseLobbyTimer();
		c.PauseLobbyTimer();
		c.PauseLobbyTimer();
		Assert.Equal(new[] { "PauseTimer" }, bridge.ops);
		Assert.Equal(LobbyTimerPermission.None, c.GetLobbyTimerPermission());
		conn.Destroy();
	}

	// The service of a session whose first round is loading, with this player in it. Without a
	// sign-in the game knows itself by the placeholder session id "invalid", so the player is
	// listed under that id.
	static string session_loading_round(string request)
	{
		string user = "{\"users\":[{\"user\":{\"user\":\"invalid\",\"idx\":0},\"fields\":[\"Me\",\"\",\"1.5\",\"false\",\"P1\",\"A1\",\"\",\"0\",\"null\"]}]}";
		string game = "{\"games\":[{\"id\":\"s42\",\"srv\":{\"users\":1,\"cap\":8},\"fields\":[\"invalid\",\"Me\",\"false\",\"load_and_sync\",\"Loading\",\"r1\",\"-1\","
			+ "\"LENGTH_0\",\"5\",\"WEAR_1X\",\"NO_FLAGS\",\"E1\",\"set1\",\"NORMAL\",\"\",\"\",\"\",\"false\",\"false\",\"false\",\"NO_DAMAGE\",\"Cup\",\"\",\"false\",\"false\",\"\",\"Oval\",\"PRESENT\",\"\",\"0\",\"false\"]}]}";
		switch (request) {
		case "POST game": return "{\"id\":\"s42\"}";
		// Unlike the join answer in the hosting test, this one has a host and a token, so the join
		// succeeds.
		case "POST game/s42/add_user": return "{\"game_id\":\"s42\",\"host\":\"localhost\",\"port\":4555,\"token\":\"t1\",\"idx\":0}";
		case "GET game/s42/users": case "GET game/s42/round/r1/participants": return user;
		case "GET game/s42": case "GET game/s42/round/r1": return game;
		default: return "{}";
		}
	}

	[Fact]
	public void AJoinedPlayerConnectsToTheRaceServerSynchronisesReportsItsStateAndLeaves()
	{
		// The session is created inside EventTests.in_quick_race, using the league it hands over.
		EventTests.in_quick_race(new[] { EventTests.ev("E1", EventTests.track("OVAL", "Oval"), 1) }, new Persona[0], league => {
			using (var service = new Service(session_loading_round)) {
				INetGameModel errors = new NetGameModel();
				var nb = new NetBridge();
				run<object>(nb.Init());
				var p = new NetGameCreateGameSessionParams { lobbyType = NetGameSessionType.NORMAL, maxPlayers = 8, eventSetResourceId = "set1", league = league };
				INetBridgeOp<NetGameCreateGameSessionResult> create = nb.CreateGameSession(p);
				run<object>(create);
				run<object>(nb.JoinGameSession(create.GetResult().id, false, NetGameModel.GetTournamentUserSubgroup()));
				Assert.True(nb.IsInGameSession());
				Assert.NotNull(nb.GetTConn());

				var conn = new NetGameConnection(nb, null);
				INetGameConnection c = conn;
				// One frame pumps Update and then FixedUpdate on the bridge and the connection,
				// then steps the engine, for up to 3000 frames or until done.
				void frames(Func<bool> done)
				{
					for (int frame = 0; frame < 3000 && !done(); ++frame) {
						nb.Update();
						conn.Update();
						nb.FixedUpdate();
						conn.FixedUpdate();
						UnityEngine.StandInPlayer.Step();
						Thread.Sleep(1);
					}
				}
				// Matches by prefix under the same lock that the serve thread takes.
				bool sent(string request) { lock (service.requests) return service.requests.Exists(r => r.StartsWith(request)); }

				frames(c.IsTimeToGoToTrack);
				Assert.True(c.IsTimeToGoToTrack());
				// Reporting the load as complete is what sends the loaded_and_synced state and the
				// connection info.
				c.NotifyLoadingIsComplete(0f);
				string state = "POST user/config invalid {\"config\":{\"c.state\":\"loaded_and_synced\"}}";
				// Only the start of the connection-info body is matched.
				string conn_info = "POST info/connection invalid {\"game_id\":\"s42\",\"round_id\":\"r1\",";
				frames(() => sent(state) && sent(conn_info));
				Assert.True(sent(state));
				Assert.True(sent(conn_info));
				// Racing, the connection waits on the race-start point it asked the physics library for
				// (id 0). No server is here to send it, so the reset's empty point (id -1) is all there
				// is: the point is not the one asked for, and the start waits.
				Assert.Equal(4000000u, c.GetMillisecondsUntilRaceStart());
				Assert.NotNull(nb.GetTConn());
				Assert.False(errors.HasError());

				// Started as a game coroutine rather than through run; the frames loop below then
				// waits for its del_user request.
				DORNEMEXCoroutine<DORNEMEXCoroutineNoReturnVal>.Start("multiplayer-disconnect", nb.LeaveGameSession(DisconnectReason.UserRequest.ToString()));
				frames(() => sent("POST game/s42/del_user"));
				// Leaving drops the connection and clears TConn. The reason sent is the enum
				// member's name.
				Assert.False(conn.IsConnected());
				Assert.Null(nb.GetTConn());
				Assert.True(sent("POST game/s42/del_user invalid {\"reason\":\"UserRequest\"}"));
				Assert.False(errors.HasError());
				nb.Dispose();
			}
		});
	}

	[Fact]
	public void AListedUserWithoutABadgeIsReadWithNoBadge()
	{
		// Fields match the keys passed below by position, so the null second field is the badge.
		var us = new UserSessionInfo { user = new UserSessionUser { user = "u2", idx = 1 }, fields = new[] { "Rival", null } };
		// "u1" is the local user's id, which is not u2.
		NetGameUserInfo u = NGUtil.UserSessionInfo2NetGameUserInfo(us, "u1", new[] { NGKeys.userName, NGKeys.badgePrefix + "cup" });
		Assert.Equal("Rival", u.name);
		Assert.Equal(1, u.mpIdx);
		Assert.Null(u.badge);
	}

	[Fact]
	public void AJoinResponseIsUsableOnlyWithASessionAndAServer()
	{
		var ok = JsonConvert.DeserializeObject<JoinResponse>("{\"game_id\":\"g1\",\"host\":\"127.0.0.1\",\"port\":4555,\"token\":\"t\",\"idx\":2}");
		Assert.True(ok.IsValid());
		Assert.Equal(2, ok.idx);

		Assert.False(JsonConvert.DeserializeObject<JoinResponse>("{\"game_id\":\"g1\",\"port\":4555}").IsValid());
		// A port of 70000, larger than any TCP port, makes the answer invalid even though it has a
		// host.
		Assert.False(JsonConvert.DeserializeObject<JoinResponse>("{\"game_id\":\"g1\",\"host\":\"127.0.0.1\",\"port\":70000}").IsValid());
	}

	[Fact]
	public void ATransportFailureReachesTheCallerAsAnErrorWithoutData()
	{
		// With one argument, the error reads as status 418, user termination and multiplayer
		// allowed; the second argument at 387 overrides the multiplayer flag.
		IWWWResult r = new TransportError("Lost connection");
		Assert.Null(r.Data());

		IWWWError e = r.Error();
		Assert.Equal(418, e.StatusCode());
		Assert.Equal("Lost connection", e.Description());
		Assert.Equal(EErrorTermination.User, e.Termination());
		Assert.Equal(EIsMultiplayerAllowed.Yes, e.IsMultiplayerAllowed());
		IWWWResult down = new TransportError("Server down", EIsMultiplayerAllowed.No);
		Assert.Equal(EIsMultiplayerAllowed.No, down.Error().IsMultiplayerAllowed());
	}
}
