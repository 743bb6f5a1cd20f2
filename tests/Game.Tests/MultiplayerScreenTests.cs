using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using DORNEMEX;
using DORNEMEX.GameState;
using DORNEMEX.NG;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Common_BasicScreen;
using DORNEMEX.UI.Screens.Multiplayer_CreateLobby;
using DORNEMEX.UI.Screens.Multiplayer_Home;
using DORNEMEX.UI.Screens.Multiplayer_Leaderboards;
using DORNEMEX.UI.Screens.Multiplayer_LobbySelect;
using DORNEMEX.UI.Screens.Multiplayer_LobbyViewer;
using DORNEMEX.UI.Screens.Multiplayer_RollingSeasonUpdate;
using DORNEMEX.UI.Screens.Multiplayer_TabRoot;
using DORNEMEX.Utility.Coroutines;
using UnityEngine;
using Xunit;

public class MultiplayerScreenTests
{
	const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	static readonly List<GameObject> s_made = new List<GameObject>();

	// What the scene would hold: each empty object or component field of `c` gets one of its own,
	// and so on down to `depth`.
	static void fill(object c, int depth)
	{
		for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (var f in t.GetFields(ALL | BindingFlags.DeclaredOnly))
			{
				if (f.GetValue(c) != null || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
				if (f.FieldType == typeof(GameObject)) f.SetValue(c, made(new GameObject(f.Name)));
				else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
				else if (typeof(Component).IsAssignableFrom(f.FieldType) && depth > 0)
				{
					var type = f.FieldType == typeof(UnityEngine.UI.Graphic) ? typeof(UnityEngine.UI.Image) : f.FieldType;
					if (type.IsAbstract || type.IsGenericType) continue;
					var part = made(new GameObject(f.Name)).AddComponent(type);
					f.SetValue(c, part);
					fill(part, depth - 1);
				}
			}
	}

	static GameObject made(GameObject go)
	{
		s_made.Add(go);
		return go;
	}

	static NetUser user(string name, int mp_idx, bool local, int points = 0)
	{
		return new NetUser(new NetGameUserInfo { valid = true, name = name, mpIdx = mp_idx, isLocalUser = local, rollingPoints = points }, "", -1);
	}

	// The game's multiplayer state with the net game model and data provider that it makes first
	// (never connected here), for the length of `body`. The rest of its constructor needs league
	// data, which the tests do not have, so it is not run.
	static void in_multiplayer(Action body)
	{
		TestGame.Start();
		var state = (MultiplayerGameState)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(MultiplayerGameState));
		var model = new NetGameModel();
		typeof(MultiplayerGameState).GetField("m_net_game_model", ALL).SetValue(state, model);
		FieldInfo data = typeof(MultiplayerGameState).GetField("m_data_provider", ALL);
		data.SetValue(state, Activator.CreateInstance(data.FieldType, model));
		FieldInfo f = typeof(GSProxy).GetField("m_game_state", ALL);
		GSProxy proxy = UnityEngine.Object.FindObjectOfType<GSProxy>();
		object was = f.GetValue(proxy);
		f.SetValue(proxy, state);
		try { body(); }
		finally {
			f.SetValue(proxy, was);
			s_made.ForEach(UnityEngine.Object.DestroyImmediate);
			s_made.Clear();
		}
	}

	// The lobby screen as its scene holds it (its entry list kept out of the screen history, as
	// its handler is), set up by its handler, with `max` slots and `users`.
	static IMachScreen lobby_screen(bool tournament, int max, params INetUser[] users)
	{
		fill(MachStyleSupplier.Instance, 1);
		s_made.Clear();
		var go = made(new GameObject("Multiplayer_LobbyViewer"));
		go.AddComponent<CanvasGroup>();
		var viewer = go.AddComponent<Multiplayer_LobbyViewer>();
		fill(viewer, 3);
		TestGame.Populate("{\"m_does_not_listen_to_screen_history\":true}", typeof(Multiplayer_LobbyViewer).GetField("m_vertical_user_menu", ALL).GetValue(viewer));
		IMachScreen screen = viewer;
		((IMachScreenHandler)new Multiplayer_LobbyViewerHandler()).Init(screen);
		screen.DoImmediateAction<bool>("ActivateCompetitionDisplay", tournament);
		screen.DoImmediateAction<int>("SetMaxUsersCount", max);
		screen.DoImmediateAction<IList<INetUser>>("SetUsers", new List<INetUser>(users));
		return screen;
	}

	[Fact]
	public void TheLobbyViewerKeepsTheSelectedUsersRowWhenARefreshReordersThePlayers()
	{
		in_multiplayer(() => {
			IMachScreen screen = lobby_screen(true, 4, user("Ann", 0, false), user("Bob", 1, false), user("Cy", 2, true));
			Assert.Equal("Cy", screen.GetValue<INetUser>("GetSelectedUser").name);

			// The server sends the players in another order: the selection stays on the same player.
			var update = new NestedCoroutineIterator(screen.DoAction<UserUpdateData>("UpdateUsers", new UserUpdateData(new List<INetUser> { user("Cy", 2, true), user("Ann", 0, false), user("Bob", 1, false) })));
			while (update.Update()) { }
			Assert.Equal("Cy", screen.GetValue<INetUser>("GetSelectedUser").name);
		});
	}

	[Fact]
	public void OutsideATournamentTheLobbyListsPlayersByRunningPointsWithTheLocalPlayerSelected()
	{
		in_multiplayer(() => {
			IMachScreen screen = lobby_screen(false, 3, user("Ann", 0, false, 10), user("Bob", 1, false, 30), user("Cy", 2, true, 20));
			Assert.Equal("Cy", screen.GetValue<INetUser>("GetSelectedUser").name);
			screen.DoImmediateAction("SelectUp");
			Assert.Equal("Bob", screen.GetValue<INetUser>("GetSelectedUser").name);
			screen.DoImmediateAction("SelectDown");
			screen.DoImmediateAction("SelectDown");
			Assert.Equal("Ann", screen.GetValue<INetUser>("GetSelectedUser").name);
		});
	}

	static T run<T>(AMachScreenHandler<T> handler, TestScreen screen, MachUIInputState input) where T : HandlerReturn
	{
		TestScreen.Run(handler, screen, input);
		return handler.GetReturnValue();
	}

	[Fact]
	public void TheLobbyBrowserHandsBackCreateOrBackAndTheViewerLeavesForTheBrowserWithoutALobby()
	{
		in_multiplayer(() => {
			var create = run(new Multiplayer_LobbySelectHandler(HandlerAction.HA_BACK, LeagueId.Invalid), new TestScreen(), new MachUIInputState { ALT2_BTN = true });
			Assert.True(create.create_lobby);
			Assert.False(create.joined_lobby || create.drop_out);

			// Backing out of lobby creation keeps the player in multiplayer.
			var created = run(new Multiplayer_CreateLobbyHandler(false, HandlerAction.HA_OPTION), new TestScreen(), new MachUIInputState { CANCEL_BTN = true });
			Assert.False(created.accept || created.needs_to_drop_out);

			var back = run(new Multiplayer_LobbySelectHandler(HandlerAction.HA_BACK, LeagueId.Invalid), new TestScreen(), new MachUIInputState { CANCEL_BTN = true });
			Assert.Equal(HandlerAction.HA_BACK, back.actionToExit);
			Assert.False(back.create_lobby || back.joined_lobby || back.drop_out);

			// The lobby's connection is gone (or never made): back to the browser, not to the race.
			var viewer = run(new Multiplayer_LobbyViewerHandler(), new TestScreen(), new MachUIInputState());
			Assert.False(viewer.go_to_race || viewer.drop_out);
		});
	}

	[Fact]
	public void TheRunningTotalGoesOnToTheLobbyOnAccept()
	{
		in_multiplayer(() => {
			var ret = run(new Multiplayer_RollingSeasonUpdateHandler(), new TestScreen(), new MachUIInputState { ACCEPT_BTN = true });
			Assert.Equal(HandlerAction.HA_ACCEPT, ret.actionToExit);
			Assert.False(ret.disconnected || ret.drop_out);
		});
	}

	// The tab root as the window manager shows it: its tabs loaded and created, then back pressed.
	static Multiplayer_TabRootReturn back_on_tab_root(bool current_tab_can_quit)
	{
		var handler = new Multiplayer_TabRootHandler();
		var screen = new TestScreen { values = { ["CurrentScreenCanQuit"] = current_tab_can_quit } };
		((IMachScreenHandler)handler).Init(screen);
		var load = new NestedCoroutineIterator(((IMachScreenHandler)handler).LoadChildScreens());
		while (load.MoveNext()) { }
		((IMachScreenHandler)handler).CreateTabs();
		TestScreen.Run(handler, screen, new MachUIInputState { CANCEL_BTN = true });
		return handler.GetReturnValue();
	}

	[Fact]
	public void TheTabRootLeavesOnBackOnlyWhenTheCurrentTabLetsIt()
	{
		in_multiplayer(() => {
			var back = back_on_tab_root(true);
			Assert.Equal(Multiplayer_TabRootReturn.ReturnValue.BACK, back.selection);
			Assert.Equal(HandlerAction.HA_BACK, back.actionToExit);

			// Back goes to the tab instead, which has chosen nothing: the root stays.
			Assert.Null(back_on_tab_root(false));
		});
	}

	[Fact]
	public void TheNetworkCheckEndsNotConnectedWhenThereIsNoNetGame()
	{
		TestGame.Start();
		FieldInfo f = typeof(GSProxy).GetField("m_game_state", ALL);
		GSProxy proxy = UnityEngine.Object.FindObjectOfType<GSProxy>();
		object was = f.GetValue(proxy);
		f.SetValue(proxy, System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(NullGameState)));
		try
		{
			var handler = new Multiplayer_ConnectionHandler();
			((IMachScreenHandler)handler).Init(new TestScreen());
			var on = new NestedCoroutineIterator(((IMachScreenHandler)handler).TransitionOn());
			while (on.Update()) { }
			var update = new NestedCoroutineIterator(((IMachScreenHandler)handler).Update());
			int frames = 0;
			while (frames < 20 && update.Update()) ++frames;
			Assert.True(frames < 20);
			Assert.False(handler.GetReturnValue().connected);
		}
		finally { f.SetValue(proxy, was); }
	}

	[Fact]
	public void ALeaderboardRanksItsTopEntryFirstAndARefreshWithNoEntriesSelectsNoPlayer()
	{
		EventTests.in_quick_race(new[] { EventTests.ev("E1", EventTests.track("OVAL", "Oval"), 1) }, new Persona[0], league => {
			// The league list's default league, as its asset names it.
			var cup = ScriptableObject.CreateInstance<LeagueIdAsset>();
			TestGame.Populate("{\"m_id\":{\"m_val\":\"Cup\"}}", cup);
			EventTests.set(UnityEngine.Object.FindObjectOfType<LeagueInfoWarehouse>(), "m_defaultId", cup);
			fill(MachStyleSupplier.Instance, 1);
			s_made.Clear();
			var go = made(new GameObject("Multiplayer_Leaderboards"));
			go.AddComponent<CanvasGroup>();
			var boards = go.AddComponent<Multiplayer_Leaderboards>();
			fill(boards, 3);
			// The board's ten rows, as its scene holds them.
			var rows = typeof(Multiplayer_Leaderboards).GetField("m_leaderboard_controller", ALL).GetValue(boards);
			var attach = (Transform)rows.GetType().GetField("m_button_attach_point", ALL).GetValue(rows);
			for (int i = 0; i < 10; ++i) {
				var row = made(new GameObject("Row")).AddComponent<DORNEMEX.UI.Elements.MachElements.MachMultiplayerGlobalLeaderboardRow>();
				fill(row, 1);
				row.transform.SetParent(attach);
			}
			var first = attach.GetChild(0).GetComponent<DORNEMEX.UI.Elements.MachElements.MachMultiplayerGlobalLeaderboardRow>();
			var rank = (TMPro.TextMeshProUGUI)first.GetType().GetField("m_position", ALL).GetValue(first);
			IMachScreen screen = boards;
			try {
				((IMachScreenHandler)new Multiplayer_LeaderboardsHandler()).Init(screen);
				var ann = new WebAPI.Responses.LeaderboardEntry { display_name = "Ann", platform_user_id = "ann-id", val = 12f };
				screen.DoImmediateAction("SetLeaderboards", new LeaderboardEntryInfo(new[] { ann }, LeaderboardSearchParams.LeaderboardType.WINS));
				Assert.Equal("ann-id", screen.GetValue<string>("GetSelectedUser"));
				Assert.Equal("1<sup>st</sup>", rank.text);

				// A refresh with the same entry ranks it as the first build did.
				screen.DoImmediateAction("SetLeaderboards", new LeaderboardEntryInfo(new[] { ann }, LeaderboardSearchParams.LeaderboardType.WINS));
				Assert.Equal("1<sup>st</sup>", rank.text);

				// The next query finds nobody: the first row, still selected, holds no player.
				screen.DoImmediateAction("SetLeaderboards", new LeaderboardEntryInfo(new WebAPI.Responses.LeaderboardEntry[0], LeaderboardSearchParams.LeaderboardType.WINS));
				Assert.Equal("", screen.GetValue<string>("GetSelectedUser"));
			}
			finally {
				s_made.ForEach(UnityEngine.Object.DestroyImmediate);
				s_made.Clear();
			}
		});
	}
}
