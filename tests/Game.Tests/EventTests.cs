/*
 * Builds a small quick-race league out of in-memory assets and uses it to test several things: the
 * track- and league-selection screens, the race results behind the track-selection count-ups, the
 * track list built from a league's events, driver selection, and some settings and season lookups.
 * Assets are made with ScriptableObject.CreateInstance and filled through reflection or
 * TestGame.Populate. in_quick_race swaps those assets into the LeagueManager and GSProxy
 * singletons, runs the test body, then writes every replaced field back. Screen handlers are
 * driven through show, which plays TransitionOn, one input and Update through
 * NestedCoroutineIterator, with a cap on frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using DORNEMEX;
using DORNEMEX.Game;
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Common_LeagueSelection;
using DORNEMEX.UI.Screens.Common_TrackSelection;
using DORNEMEX.Utility.Coroutines;
using DORNEMEX.Utility.MemCard;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Config = DORNEMEX.TrackSettingsConfig;

public class EventTests
{
	/// <summary>
	/// DeclaredOnly limits each lookup to a single type, so set has to climb BaseType itself to
	/// reach fields declared on a base class.
	/// </summary>
	const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	// Sets a serialized field as the engine would when it loads the asset.
	internal static void set(object target, string field, object value)
	{
		// Walks from the runtime type up the hierarchy and writes the first field found with that
		// name. A name declared nowhere throws MissingFieldException instead of being skipped.
		for (var t = target.GetType(); t != null; t = t.BaseType)
			if (t.GetField(field, ALL) is FieldInfo f) { f.SetValue(target, value); return; }
		throw new MissingFieldException(target.GetType().Name, field);
	}

	/// <summary>
	/// Looks only at fields declared on the target's exact runtime type, with no walk up to base
	/// types as set does.
	/// </summary>
	static object get(object target, string field) { return target.GetType().GetField(field, ALL).GetValue(target); }

	// An asset whose `_id_asset` holds `id`.
	internal static T asset<T, TIdAsset>(string id) where T : ScriptableObject where TIdAsset : ScriptableObject
	{
		var ida = ScriptableObject.CreateInstance<TIdAsset>();
		// Writes the id into the id asset's nested m_id.m_val, so the given string becomes the
		// asset's identifier; for example, track("OVAL", ...) yields a track whose id prints as
		// OVAL.
		TestGame.Populate("{\"m_id\":{\"m_val\":\"" + id + "\"}}", ida);
		var a = ScriptableObject.CreateInstance<T>();
		set(a, "_id_asset", ida);
		return a;
	}

	/// <summary>
	/// Track asset with the given id and with the display name written to _fullName.
	/// </summary>
	internal static ITrackInfo track(string id, string name)
	{
		var t = asset<TrackInfo, TrackIdAsset>(id);
		set(t, "_fullName", name);
		return t;
	}

	internal static EventInfo ev(string id, ITrackInfo t, int sort, bool hidden = false, string unlock_key = null)
	{
		var e = asset<EventInfo, EventIdAsset>(id);
		// The sort value orders a track's events, the hidden flag keeps the event out of the
		// choosers' lists, and the unlock key is what DLCUnlockManager checks, as the track-list
		// test below shows.
		TestGame.Populate("{'_sort_value':" + sort + ",'_is_hidden_from_event_choosers':" + (hidden ? "true" : "false") + ",'_unlock_key':'" + unlock_key + "'}", e);
		set(e, "_track", t);
		return e;
	}

	/// <summary>
	/// Resource list of type R whose m_list holds the items in the given order; the caller gets the
	/// copy made by Object.Instantiate, not the instance created here.
	/// </summary>
	static R enabled_list<R, T>(params T[] items) where R : ScriptableObject
	{
		var l = ScriptableObject.CreateInstance<R>();
		set(l, "m_list", new List<T>(items));
		return Object.Instantiate(l);
	}

	// Runs `job` in quick race, with the current league "Cup" holding `events` and `personas` as
	// the start would have loaded them, then puts back what was.
	internal static void in_quick_race(EventInfo[] events, Persona[] personas, Action<LeagueId> job)
	{
		TestGame.Start();
		var info = asset<LeagueInfo, LeagueIdAsset>("Cup");
		var chassis = ScriptableObject.CreateInstance<ChassisInfo>();
		set(chassis, "_resourceId", "CUP_CAR");
		set(info, "_chassis_info", chassis);
		var go = new GameObject("League");
		// The object stays inactive while the store is added and filled, so the component's Awake
		// and OnEnable run only at SetActive(true), after its resource lists are in place.
		go.SetActive(false);
		var store = go.AddComponent<LeagueDataStore>();
		set(store, "m_event_res_list", enabled_list<EventResourceList, EventInfo>(events));
		set(store, "m_persona_res_list", enabled_list<PersonaResourceList, Persona>(personas));
		go.SetActive(true);
		// Each distinct track is listed once, in the order of its first event; NIGHT and DAY, both
		// on OVAL, give a single track.
		var tracks = new List<ITrackInfo>();
		foreach (var e in events)
			if (!tracks.Contains(e.track)) tracks.Add(e.track);
		store.SetTrackList(new SimpleTrackList(tracks));
		var warehouse = go.AddComponent<LeagueInfoWarehouse>();
		set(warehouse, "m_leagues", new List<LeagueInfo> { info });
		// The store is keyed by the league's id, the same id that m_valid_ids and the warehouse's
		// league carry.
		var stores = new LiteDictionary<LeagueId, LeagueDataStore>(8);
		stores.Add(info.id, store);
		new MemCardSystem();

		// Reuses the live LeagueManager singleton when there is one, and otherwise patches a new
		// one.
		LeagueManager lm = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance as LeagueManager ?? new LeagueManager();
		var proxy = Object.FindObjectOfType<GSProxy>();
		var was = new List<(object, string, object)>();
		// Each old value is inserted at the front, so the finally block restores newest first. A
		// field written twice, as m_game_state is, therefore ends with the value read before its
		// first put.
		void put(object o, string f, object v) { was.Insert(0, (o, f, get(o, f))); set(o, f, v); }
		put(lm, "m_cur_league_info", info);
		put(lm, "m_cur_data_store", store);
		put(lm, "m_data_stores", stores);
		put(lm, "m_valid_ids", new List<LeagueId> { info.id });
		put(lm, "m_present_league_warehouse", warehouse);
		put(lm, "m_future_league_warehouse", warehouse);
		put(proxy, "m_game_state", new NullGameState());
		put(proxy, "m_game_state", new QuickRaceState(1));
		// The league id is handed to job, and the finally block also runs when an assertion
		// throws, so a failing test still puts the singletons back.
		try { job(info.id); }
		finally
		{
			foreach (var (o, f, v) in was)
				set(o, f, v);
			// Destroy, unlike DestroyImmediate, removes the league object after the current frame
			// rather than at once.
			Object.Destroy(go);
		}
	}

	// Shows the screen as the window manager does, then presses `input` and runs its update.
	static HandlerReturn show<R>(AMachScreenHandler<R> handler, object payload, string locked, MachUIInputState input) where R : HandlerReturn
	{
		var screen = new TestScreen { payload = payload };
		// Answers the screen's lock query, named by locked, with false, so the highlighted track
		// or league counts as selectable.
		screen.values[locked] = false;
		IMachScreenHandler h = handler;
		h.Init(screen);
		var on = new NestedCoroutineIterator(h.TransitionOn());
		// Each phase gets at most 20 frames, so a coroutine that never ends makes the asserts fail
		// instead of hanging the test.
		for (int frame = 0; frame < 20 && on.Update(); ++frame) { }
		// The input is given once, between the transition and the update, so the update sees
		// exactly one press.
		h.NotifyInput(input);
		var update = new NestedCoroutineIterator(h.Update());
		for (int frame = 0; frame < 20 && update.Update(); ++frame) { }
		return handler.GetReturnValue();
	}

	[Fact]
	public void TrackSelectRacesTheFirstEventOfTheChosenTrackAndBackReturnsToDriverSelect()
	{
		var oval = track("OVAL", "Oval");
		in_quick_race(new[] { ev("NIGHT", oval, 2), ev("DAY", oval, 1) }, new Persona[0], league =>
		{
			// DAY sorts before NIGHT (1 against 2), so accepting on OVAL races DAY even though
			// NIGHT was listed first.
			var go = (Common_TrackSelectionReturn)show(new Common_TrackSelectionHandler(false), oval.id, "GetSelectedTrackIsLocked", new MachUIInputState { ACCEPT_BTN = true });
			Assert.Equal(Common_TrackSelectionReturn.STATE.ACCEPT, go.next_state);
			Assert.Same(oval, EventListUtil.GetEventInfo(go.eventID).track);
			Assert.Equal("DAY", go.eventID.ToString());

			var back = (Common_TrackSelectionReturn)show(new Common_TrackSelectionHandler(false), oval.id, "GetSelectedTrackIsLocked", new MachUIInputState { CANCEL_BTN = true });
			Assert.Equal(Common_TrackSelectionReturn.STATE.BACK, back.next_state);
		});
	}

	[Fact]
	public void LeagueSelectReturnsTheHighlightedLeagueAndBackReturnsNone()
	{
		in_quick_race(new[] { ev("DAY", track("OVAL", "Oval"), 1) }, new Persona[0], league =>
		{
			var go = (Common_LeagueSelectionReturn)show(new Common_LeagueSelectionHandler(HandlerAction.HA_FORWARD), league, "GetSelectedLeagueIsLocked", new MachUIInputState { ACCEPT_BTN = true });
			Assert.Equal(league, go.selection);
			Assert.False(go.goto_store);

			// Backing out selects LeagueId.Invalid rather than the league that was shown.
			var back = (Common_LeagueSelectionReturn)show(new Common_LeagueSelectionHandler(HandlerAction.HA_BACK), league, "GetSelectedLeagueIsLocked", new MachUIInputState { CANCEL_BTN = true });
			Assert.Equal(LeagueId.Invalid, back.selection);
		});
	}

	// A screen that notes the actions it is asked to play.
	class NotingScreen : TestScreen, IMachScreen
	{
		public List<string> played = new List<string>();
		public new IEnumerator DoAction(string name) { played.Add(name); yield break; }
		/// <summary>
		/// A CountUpParams argument is written as name, then from&gt;to, for example "CountUpWins
		/// 0&gt;1"; any other argument keeps only the action name.
		/// </summary>
		public new IEnumerator DoAction<T>(string name, T t) { played.Add(t is CountUpParams c ? name + " " + c.fromCount + ">" + c.toCount : name); yield break; }
	}

	/// <summary>
	/// Race outcome for two cars. Car 0 places 0 and leads 10 laps, while car 1 places 1 and leads
	/// 10 * (1 - 1) = 0 laps. Every car runs 10 laps with none down, and the times are 600 and 601
	/// seconds.
	/// </summary>
	class Finish : IRaceRecordSupplier
	{
		public int GetLapsLedByCar(int car) { return 10 * (1 - car); }
		public int GetMostLedLaps() { return 10; }
		public int GetPlaceByCar(int car) { return car; }
		public int GetLapsAccruedByCar(int car) { return 10; }
		public int GetLapsDownByCar(int car) { return 0; }
		public float GetRaceTimeByCar(int car) { return 600f + car; }
		public int GetCarByPlace(int place) { return place; }
	}

	[Fact]
	public void AFirstWinAtTheSetDifficultyShowsANewMedalAndCountsUpFromBeforeTheRace()
	{
		var oval = track("MEDAL_OVAL", "Oval");
		var day = ev("MEDAL_DAY", oval, 1);
		in_quick_race(new[] { day }, new Persona[0], league =>
		{
			// The field is the quick-race player in car 0 and one AI in car 1, matching the car
			// indices Finish answers for.
			CarList.GetGlobal().SetParticipants(new List<CarEntry> { new PlayerCarEntry(0, new CarPassport(null, ParticipantId.QUICKRACE_PLAYER_ID[0], null)), new AICarEntry(new CarPassport(null, new ParticipantId(1), null)) });
			var won = new RaceResultsHandler(oval.id, day.id, new TrackRecord());
			// The player is car 0, so Finish turns this race into a win.
			won.NotifyRaceFinished(new RaceCarPassportListSupplier(CarList.GetGlobal()), new Finish(), new PlayerRaceResult.PRInput { car = 0, track_rating = 80, track_length = 1.5f }, default(NHostData.DamageReport));
			// As the quick race records a finished race before it shows track select again.
			GSProxy.CachePlayerRacesAtTrack(won.TrackId);
			GSProxy.UpdateRaceCompleteData(won);

			var screen = new NotingScreen();
			// This handler is built from the finished race rather than from a payload, so its
			// TransitionOn plays the result actions on the noting screen.
			IMachScreenHandler h = new Common_TrackSelectionHandler(won, false, 0);
			h.Init(screen);
			var on = new NestedCoroutineIterator(h.TransitionOn());
			for (int frame = 0; frame < 20 && on.Update(); ++frame) { }
			// Both counts run from the record cached before UpdateRaceCompleteData, 0, to the
			// updated 1.
			Assert.Equal(new[] { "TransitionOn", "ShowNewMedalWon", "CountUpWins 0>1", "CountUpRaces 0>1" }, screen.played);
			// Once the transition has run, no cached track record is left.
			Assert.Null(GSProxy.GetCachedTrackRecord());
		});
	}

	/// <summary>
	/// Each item's id as a string, in list order, for comparing with literal arrays.
	/// </summary>
	static string[] ids<T>(List<T> l, Func<T, object> id) { return l.ConvertAll(x => id(x).ToString()).ToArray(); }

	[Fact]
	public void TheTrackListMergesATracksVisibleEventsInSortOrderAndOffersLockedOnesOnlyForSale()
	{
		ITrackInfo a = track("A", "Atlanta"), b = track("B", "Bristol");
		// B0 is hidden, C1 is forced locked and D1 forced unavailable; Bristol's sort values are
		// 5, 3 and 0.
		var events = new[] { ev("B2", b, 5), ev("A1", a, 1), ev("B1", b, 3), ev("B0", b, 0, hidden: true),
			ev("C1", track("C", "Charlotte"), 1, unlock_key: DLCUnlockManager.FORCE_LOCKED_ID), ev("D1", track("D", "Dover"), 1, unlock_key: DLCUnlockManager.FORCE_UNAVAILABLE_ID) };
		in_quick_race(events, new Persona[0], league =>
		{
			new DLCUnlockManager();
			IEventList el = GSProxy.gameState.GetGameDataProvider().eventList;
			// With true, a track whose only event is locked (C) stays in the list for sale, while
			// the unavailable D is dropped from both lists.
			var for_sale = TrackSelectionInfo.ConstructTrackList(el, true);
			Assert.Equal(new[] { "A", "B", "C" }, ids(for_sale, x => x.trackInfo.id));
			Assert.False(for_sale[2].AreAnyEventsUnlocked());

			var list = TrackSelectionInfo.ConstructTrackList(el, false);
			Assert.Equal(new[] { "A", "B" }, ids(list, x => x.trackInfo.id));
			var bristol = list[1];
			// Hidden B0 is left out, and the remaining events are ordered by sort value, 3 before
			// 5.
			Assert.Equal(new[] { "B1", "B2" }, ids(bristol.eventInfos, x => x.id));
			bristol.IncrementIndex();
			Assert.Equal("B2", bristol.GetEvent().id.ToString());
			bristol.IncrementIndex();
			// After an Atlanta event id is passed in, Bristol's current event is B1.
			bristol.SetEvent(list[0].GetEvent().id);
			Assert.Equal("B1", bristol.GetEvent().id.ToString());

			// These helpers include hidden events and index them in the order the league was given
			// them (B2, B1, B0). So index 2 is B0, Atlanta has no index 1, and Bristol counts 3.
			Assert.Equal("B0", EventListUtil.GetEventInfoAtTrack(b.id, 2).id.ToString());
			Assert.Null(EventListUtil.GetEventInfoAtTrack(a.id, 1));
			Assert.Equal(3, EventListUtil.GetEventCountAtTrack(b.id));
		});
	}

	[Fact]
	public void APlayersChosenDriverLeadsTheFieldAndLeavesTheAIDrivers()
	{
		var bob = asset<Persona, PersonaIdAsset>("BOB");
		in_quick_race(new[] { ev("DAY", track("OVAL", "Oval"), 1) }, new[] { asset<Persona, PersonaIdAsset>("ANN"), bob }, league =>
		{
			var drivers = GSProxy.gameState.GetSelectedDrivers();
			var field = (IPersonaList)drivers;
			// Three drivers: the player plus ANN and BOB.
			Assert.Equal(3, field.Count);
			Assert.Equal(PersonaId.CUSTOM_PLAYER_ID, drivers[0].base_persona_id);

			// Choosing BOB for the player takes him out of the AI field, which leaves the player's
			// persona and ANN.
			drivers.Set(0, bob.id, null);
			Assert.Equal(new[] { ChampionshipPersonaList.GetPlayerPersonaId(0).ToString(), "ANN" }, new[] { field[0].id.ToString(), field[1].id.ToString() });
			Assert.Equal(2, field.Count);
		});
	}

	[Fact]
	public void SplitScreenQuickRacesQualifyQuicklyAndWithoutStages()
	{
		in_quick_race(new[] { ev("DAY", track("OVAL", "Oval"), 1) }, new Persona[0], league =>
		{
			var settings = GSProxy.playerState.GetSettingsData();
			var was = settings.racePracticeQualify;
			settings.racePracticeQualify = Settings.PQRSetting.PRACTICE_QUALIFY;
			try
			{
				// With two players the field shrinks to the two player drivers, qualifying is
				// forced to the quick form, and stage qualifying is off. Going back to one player
				// restores the chosen setting and stage qualifying.
				GSProxy.gameState.GetQuickRace().SetPlayerCount(2);
				Assert.Equal(2, ((IPersonaList)GSProxy.gameState.GetSelectedDrivers()).Count);
				var policy = GSProxy.gameState.GetGameStatePolicy();
				Assert.Equal(Settings.PQRSetting.PRACTICE_QUICK_QUALIFY, policy.pqrSetting);
				Assert.False(policy.shouldAllowStageQualifying);

				GSProxy.gameState.GetQuickRace().SetPlayerCount(1);
				policy = GSProxy.gameState.GetGameStatePolicy();
				Assert.Equal(Settings.PQRSetting.PRACTICE_QUALIFY, policy.pqrSetting);
				Assert.True(policy.shouldAllowStageQualifying);
			}
			finally { settings.racePracticeQualify = was; }
		});
	}

	[Fact]
	public void CustomAIStrengthEarnsTheTrophyOfTheHighestPresetItReaches()
	{
		// A preset difficulty is its own trophy level whatever the custom value. A CUSTOM value
		// earns the highest preset it reaches: 97 gives HARD, 60 gives NORMAL and 149 gives
		// LEGEND.
		Assert.Equal(Config.AIFactorType.EXPERT, Config.GetTrophyDifficultyLevel(Config.AIFactorType.EXPERT, 0));
		Assert.Equal(Config.AIFactorType.HARD, Config.GetTrophyDifficultyLevel(Config.AIFactorType.CUSTOM, 97));
		Assert.Equal(Config.AIFactorType.NORMAL, Config.GetTrophyDifficultyLevel(Config.AIFactorType.CUSTOM, 60));
		Assert.Equal(Config.AIFactorType.LEGEND, Config.GetTrophyDifficultyLevel(Config.AIFactorType.CUSTOM, 149));

		// Expert defaults put custom AI at 100 and a race length shown as 50%.
		var expert = TrackSettingsDefaults.MakeDefaults(Settings.Experience.Expert);
		Assert.Equal(100, expert.custom_ai);
		Assert.Equal("50%", Config.GetRaceLengthInfo(expert.raceLength).displayText);
	}

	[Fact]
	public void TheLastBracketTakesTheRestOfTheSeasonsEvents()
	{
		SeasonBracket bracket(int races, bool chase, int drivers)
		{
			var sb = ScriptableObject.CreateInstance<SeasonBracket>();
			sb.numRaces = races; sb.isChase = chase; sb.numChaseDrivers = drivers;
			return sb;
		}
		var events = new List<SeasonEvent>();
		// Ten events are spread over brackets that ask for 6, 2 and 99 races.
		for (int i = 0; i < 10; ++i) events.Add(new SeasonEvent());
		var asset = ScriptableObject.CreateInstance<SeasonInfo>();
		set(asset, "_hasPlayoffs", true);
		set(asset, "_seasonBracketList", new List<SeasonBracket> { bracket(6, false, 0), bracket(2, true, 16), bracket(99, true, 4) });
		set(asset, "_seasonEventList", events);
		ISeasonInfo season = Object.Instantiate(asset);

		// Bracket 0 takes indices 0 to 5 and bracket 1 takes 6 and 7. Bracket 2 asks for 99 races
		// but gets only the remaining 8 and 9.
		Assert.Equal(new[] { 6, 7 }, season.GetEventIndicesForBracketIdx(1));
		Assert.Equal(new[] { 8, 9 }, season.GetEventIndicesForBracketIdx(2));
		// Each event carries the index of the bracket it fell into.
		Assert.Equal(new[] { 1, 2 }, new[] { ((ISeasonSchedule)season).seasonEventList[7].seasonBracketIdx, ((ISeasonSchedule)season).seasonEventList[9].seasonBracketIdx });
		// Brackets 1 and 2 are the chase brackets, so they are the first and last playoff
		// brackets.
		Assert.Equal(new[] { 1, 2 }, new[] { season.FindFirstPlayoffBracketIdx(), season.FindLastPlayoffBracketIdx() });
		// Lookup is by chase driver count: 4 finds bracket 2, and 8, which no bracket has, gives
		// -1.
		Assert.Equal(new[] { 2, -1 }, new[] { season.FindPlayoffBracketIdxByParticipants(4), season.FindPlayoffBracketIdxByParticipants(8) });
	}
}
