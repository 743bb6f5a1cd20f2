/*
 * Tests challenge mode's scenario manager, the championship provider's season slots and the season
 * select screen, each inside the one-league world that in_league builds. in_league fills private
 * fields of the league manager and the game-state proxy by reflection, installs the game state the
 * test makes, runs the test's job, then puts every field and the save-system singleton back.
 * Scenario packs come from temporary files loaded through the pack's own coroutine. Saves are
 * tested by handing one state's year-dependent save data to a freshly made state. The season
 * screen's handler is driven through a TestScreen with set button presses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DORNEMEX;
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Championship_ChampionshipSelection;
using DORNEMEX.Utility.MemCard;
using DORNEMEX.Utility.Coroutines;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class SeasonScreenTests
{
	/// <summary>
	/// Instance fields only, public or not, so field() never finds a static field.
	/// </summary>
	const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	/// <summary>
	/// Walks from the runtime type up through each base type and asks only for fields declared on
	/// that type, so a private field of a base class is still found; throws MissingFieldException
	/// naming the runtime type when no type in the chain has the field.
	/// </summary>
	static FieldInfo field(object o, string name)
	{
		for (var t = o.GetType(); t != null; t = t.BaseType)
			if (t.GetField(name, ALL | BindingFlags.DeclaredOnly) is FieldInfo f) return f;
		throw new MissingFieldException(o.GetType().Name, name);
	}

	/// <summary>
	/// Fills a new resource-list asset's private m_list with the given items and returns the result
	/// of Object.Instantiate on it, not the instance that was filled.
	/// </summary>
	static R list<R, T>(params T[] items) where R : ScriptableObject
	{
		var l = ScriptableObject.CreateInstance<R>();
		field(l, "m_list").SetValue(l, new List<T>(items));
		return Object.Instantiate(l);
	}

	// Runs `job` with the current league "Cup" (as GameStateTests does), whose one championship
	// season "SPRING" is also its one default season slot; `job` gets the game state to install.
	static void in_league(Func<IGameState> make, Action<IGameState> job)
	{
		// Brings the game through its start so that the league manager, the proxy and a save
		// system already exist before they are changed.
		TestGame.Start();
		var ida = ScriptableObject.CreateInstance<LeagueIdAsset>();
		TestGame.Populate("{\"m_id\":{\"m_val\":\"Cup\"}}", ida);
		var info = ScriptableObject.CreateInstance<LeagueInfo>();
		field(info, "_id_asset").SetValue(info, ida);
		var chassis = ScriptableObject.CreateInstance<ChassisInfo>();
		field(chassis, "_resourceId").SetValue(chassis, "CUP_CAR");
		field(info, "_chassis_info").SetValue(info, chassis);
		var season = ScriptableObject.CreateInstance<SeasonInfo>();
		TestGame.Populate("{\"_seasonId\":{\"m_val\":\"SPRING\"},\"_seasonName\":\"Spring\"}", season);
		field(season, "_leagueType").SetValue(season, ida);
		field(season, "_seasonBracketList").SetValue(season, new List<SeasonBracket> { ScriptableObject.CreateInstance<SeasonBracket>() });
		var go = new GameObject("League");
		// The store's object stays inactive while its private lists are set, and is made active
		// only once all five are in place.
		go.SetActive(false);
		var store = go.AddComponent<LeagueDataStore>();
		field(store, "m_event_res_list").SetValue(store, list<EventResourceList, EventInfo>());
		field(store, "m_persona_res_list").SetValue(store, list<PersonaResourceList, Persona>());
		field(store, "m_career_persona_res_list").SetValue(store, list<PersonaResourceList, Persona>());
		field(store, "m_season_res_list").SetValue(store, list<SeasonResourceList, SeasonInfo>(season));
		field(store, "m_default_season_slot_res_list").SetValue(store, list<SeasonResourceList, SeasonInfo>(season));
		go.SetActive(true);
		store.SetTrackList(new SimpleTrackList(new List<ITrackInfo>()));
		var stores = new LiteDictionary<LeagueId, LeagueDataStore>(8);
		stores.Add(info.id, store);

		// Reuses the running league manager when the singleton is a LeagueManager; otherwise a new
		// one is made.
		LeagueManager lm = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance as LeagueManager ?? new LeagueManager();
		var proxy = Object.FindObjectOfType<GSProxy>();
		var was = new List<(object, FieldInfo, object)>();
		// Each old value goes to the front of `was`, so the finally block restores the fields in
		// the reverse order from the one they were set in. The proxy's m_game_state is set twice:
		// it first goes to NullGameState, then to the made state, and it ends with its first,
		// original value.
		void put(object o, string name, object v) { var f = field(o, name); was.Insert(0, (o, f, f.GetValue(o))); f.SetValue(o, v); }
		put(lm, "m_cur_league_info", info);
		put(lm, "m_cur_data_store", store);
		put(lm, "m_data_stores", stores);
		put(lm, "m_valid_ids", new List<LeagueId> { info.id });
		// While make() runs, the proxy holds a NullGameState rather than whatever game state was
		// installed before.
		put(proxy, "m_game_state", new NullGameState());
		// The save system in use before the job, written back into BaseSingleton's static
		// m_instance once the job ends.
		var card = MemCardSystem.Instance;
		try
		{
			// The game state registers with a save system of its own, put back after.
			new MemCardSystem();
			IGameState state = make();
			put(proxy, "m_game_state", state);
			job(state);
		}
		finally
		{
			foreach (var (o, f, v) in was)
				f.SetValue(o, v);
			typeof(BaseSingleton<MemCardSystem>).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, card);
			Object.Destroy(go);
		}
	}

	// A pack of scenario files in the working folder (the game turns a folder's slashes into
	// backslashes), loaded as challenge mode loads its packs.
	static ScenarioPack load_pack(string id, int count, GameObject parent)
	{
		var paths = new List<string>();
		for (int i = 0; i < count; i++)
		{
			paths.Add(Guid.NewGuid().ToString());
			// Scenario i gets a lap count of i + 1, so index 1 has 2 laps, which the first test
			// checks. The names are bare GUIDs in the working folder, so a path holds no slashes.
			File.WriteAllText(paths[i] + ".scenario", "{ \"name\": \"S" + i + "\", \"lap_count\": " + (i + 1) + " }");
		}
		var pack = new ScenarioPack(new ScenarioPackConfiguration {
			id = JsonConvert.DeserializeObject<ScenarioPackId>("{\"m_val\":\"" + id + "\"}"),
			asset_bundle_path = "", scenario_paths = paths });
		try
		{
			// Steps the load coroutine in a tight loop until Update returns false, with no engine
			// frames in between.
			var load = new NestedCoroutineIterator(pack.LoadPackScenarios(parent.transform));
			while (load.Update()) { }
		}
		finally { paths.ForEach(x => File.Delete(x + ".scenario")); }
		return pack;
	}

	[Fact]
	public void CompletingTheCurrentScenarioCountsForItsPackOnly()
	{
		var go = new GameObject("packs");
		try
		{
			// ROOKIE has scenarios 0 to 2 and PRO has 0 and 1.
			IScenarioPack pack = load_pack("ROOKIE", 3, go);
			IScenarioPack other = load_pack("PRO", 2, go);
			in_league(() => new ChallengeState().gameState, gs =>
			{
				IScenarioManager sm = gs.GetScenarioManager();
				sm.SetCurrentPack(pack);
				Assert.Null(sm.GetCurrentScenario());
				sm.SetCurrentScenario(1);
				Assert.Equal(2, sm.GetCurrentScenario().GetLapCount());
				Assert.False(sm.IsCurrentScenarioComplete());

				sm.SetCurrentScenarioCompleted();
				// The second completion of the same scenario adds nothing, so ROOKIE's completed
				// count stays at 1.
				sm.SetCurrentScenarioCompleted();
				Assert.True(sm.IsCurrentScenarioComplete());
				Assert.True(sm.IsScenarioCompleted(pack.id, 1));
				Assert.False(sm.IsScenarioCompleted(pack.id, 0));
				Assert.Equal(1, sm.GetCompletedScenarioCount(pack.id));
				Assert.Equal(0, sm.GetCompletedScenarioCount(other.id));

				// A new pack starts with no scenario chosen.
				sm.SetCurrentPack(other);
				Assert.Equal(-1, sm.GetCurrentScenarioIdx());
				Assert.False(sm.IsCurrentScenarioComplete());
				// PRO has only two scenarios, so index 5 yields no scenario.
				sm.SetCurrentScenario(5);
				Assert.Null(sm.GetCurrentScenario());
			});
		}
		finally { Object.DestroyImmediate(go); }
	}

	[Fact]
	public void CompletedScenariosSurviveASaveAndForeignDataFailsTheLoad()
	{
		var go = new GameObject("packs");
		try
		{
			IScenarioPack pack = load_pack("ROOKIE", 4, go);
			ChallengeState saved = null, loaded = null;
			in_league(() => (saved = new ChallengeState()).gameState, gs =>
			{
				IScenarioManager sm = gs.GetScenarioManager();
				sm.SetCurrentPack(pack);
				// Scenarios 3 and then 0 are completed, so the pack's completed count is 2.
				foreach (int idx in new[] { 3, 0 })
				{
					sm.SetCurrentScenario(idx);
					sm.SetCurrentScenarioCompleted();
				}
				new MemCardSystem();
				IMemCardSavable from = saved, to = loaded = new ChallengeState();
				// A second ChallengeState is loaded from the first state's year-dependent save
				// data, and the load reports success.
				Assert.True(to.NotifyLoadGameYearDependent(from.GetSaveDataGameYearDependent()));
				IScenarioManager lm = loaded.gameState.GetScenarioManager();
				Assert.Equal(2, lm.GetCompletedScenarioCount(pack.id));
				Assert.True(lm.IsScenarioCompleted(pack.id, 3));
				Assert.False(lm.IsScenarioCompleted(pack.id, 1));

				// Both a null and a plain string are refused as save data.
				Assert.False(to.NotifyLoadGameYearDependent(null));
				Assert.False(to.NotifyLoadGameYearDependent("not a save"));
				// lm is still the loaded state's manager, so the reset shows up through it as a
				// count of 0.
				to.ResetSaveDataGameYearDependent();
				Assert.Equal(0, lm.GetCompletedScenarioCount(pack.id));
			});
		}
		finally { Object.DestroyImmediate(go); }
	}

	/// <summary>
	/// Equal to the league's one season id, built from its serialized m_val form.
	/// </summary>
	static SeasonId spring { get { return JsonConvert.DeserializeObject<SeasonId>("{\"m_val\":\"SPRING\"}"); } }

	/// <summary>
	/// Begins slot 0 with the SPRING season, persona "P" and appearance "PAINT"; the cast means gs
	/// must be a ChampionshipStateProvider.
	/// </summary>
	static void begin(IGameState gs)
	{
		((ChampionshipStateProvider)gs).BeginChampionship(0, spring, PersonaId.FabricatePersonaId("P"), CarAppearanceId.FabricateCarAppearanceId("PAINT"));
	}

	[Fact]
	public void ABegunSeasonFillsItsSlotAndDeletingItFreesTheSlot()
	{
		in_league(() => new ChampionshipStateProvider(), gs =>
		{
			var provider = (ChampionshipStateProvider)gs;
			IChampionship ch = gs.GetChampionship();
			Assert.False(ch.ChampionshipIsInProgress(0));
			// Before anything is begun, slot 0 already shows SPRING, because SPRING is also in the
			// league's default season slot list; after the delete it shows SPRING again.
			Assert.Equal(spring, ch.PeekAtChampionshipStats(0).seasonInfo.id);
			Assert.Null(ch.GetCurrentChampionshipState());

			begin(gs);
			Assert.True(ch.ChampionshipIsInProgress(0));
			Assert.NotNull(provider.GetChampionshipState(0));

			ch.DeleteChampionship(0);
			Assert.False(ch.ChampionshipIsInProgress(0));
			Assert.Null(provider.GetChampionshipState(0));
			Assert.Equal(spring, ch.PeekAtChampionshipStats(0).seasonInfo.id);
		});
	}

	[Fact]
	public void ASavedSeasonSlotLoadsBackIntoItsSlotWithNoSlotCurrent()
	{
		in_league(() => new ChampionshipStateProvider(), gs =>
		{
			begin(gs);
			// Save data taken from a state whose slot 0 is begun.
			object save = ((IMemCardSavable)gs).GetSaveDataGameYearDependent();

			new MemCardSystem();
			var provider = new ChampionshipStateProvider();
			IMemCardSavable card = provider;
			IChampionship ch = provider;
			// The refused null load leaves slot 0 empty, and the later valid load fills it.
			Assert.False(card.NotifyLoadGameYearDependent(null));
			Assert.False(ch.ChampionshipIsInProgress(0));
			Assert.True(card.NotifyLoadGameYearDependent(save));
			Assert.True(ch.ChampionshipIsInProgress(0));
			Assert.Equal(spring, ch.PeekAtChampionshipStats(0).seasonInfo.id);
			// The loaded slot is in progress, but no championship is made current.
			Assert.Null(ch.GetCurrentChampionshipState());
			Assert.Equal("pre-championship", ((IGameState)provider).GetAnalyticsName());
		});
	}

	/// <summary>
	/// With payload 0, any int that the handler asks the screen for and that is not in `values`
	/// reads as 0, which is where selection 0 comes from; the handler runs for at most 20 frames.
	/// </summary>
	static Championship_ChampionshipSelectionReturn select(MachUIInputState input)
	{
		var handler = new Championship_ChampionshipSelectionHandler(null);
		TestScreen.Run(handler, new TestScreen { payload = 0 }, input);
		return handler.GetReturnValue();
	}

	[Fact]
	public void SeasonSelectContinuesASeasonInProgressAndBackExits()
	{
		in_league(() => new ChampionshipStateProvider(), gs =>
		{
			// Cancel leaves the screen with HA_BACK and EXIT while no season has begun; after
			// begin, accept gives CONTINUE for slot 0 with SPRING.
			var back = select(new MachUIInputState { CANCEL_BTN = true });
			Assert.Equal(HandlerAction.HA_BACK, back.actionToExit);
			Assert.Equal(Championship_ChampionshipSelectionReturn.NEXT_SCREEN.EXIT, back.nextScreen);

			begin(gs);
			var go = select(new MachUIInputState { ACCEPT_BTN = true });
			Assert.Equal(Championship_ChampionshipSelectionReturn.NEXT_SCREEN.CONTINUE, go.nextScreen);
			Assert.Equal(0, go.selection);
			Assert.Equal(spring, go.selectedSeasonId);
		});
	}
}
