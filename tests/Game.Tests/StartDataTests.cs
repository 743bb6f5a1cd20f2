using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DORNEMEX;
using DORNEMEX.Globals;
using DORNEMEX.Types;
using DORNEMEX.Utility.AssetBundles;
using DORNEMEX.Utility.Coroutines;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using Year = DORNEMEX.GameYearManager.GameYear;

public class StartDataTests
{
	/// <summary>
	/// Includes static fields, so the same flags also read the bundle manager's folder and the
	/// league manager singleton.
	/// </summary>
	const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

	/// <summary>
	/// Tries the runtime type first and then each base type. Without DeclaredOnly, a lookup also
	/// sees inherited public fields, and the first field found is the one set; throws
	/// MissingFieldException when none is found.
	/// </summary>
	static void set(object target, string field, object value)
	{
		for (var t = target.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(field, ALL);
			if (f != null) { f.SetValue(target, value); return; }
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}

	/// <summary>
	/// A LeagueIdAsset whose m_id has the given value, filled the way the engine fills assets.
	/// </summary>
	static LeagueIdAsset id_asset(string id)
	{
		var a = ScriptableObject.CreateInstance<LeagueIdAsset>();
		TestGame.Populate("{\"m_id\":{\"m_val\":\"" + id + "\"}}", a);
		return a;
	}

	// Runs `e` as a coroutine of the game, frame by frame, to its end.
	static void run(IEnumerator e)
	{
		bool done = false;
		// Yielding e lets the coroutine master run e to its end before done is set.
		IEnumerator wrap() { yield return e; done = true; }
		DORNEMEXCoroutine.StartCoroutine(wrap());
		// At most 200 frames; the assert fails if e has not finished by then.
		for (int frame = 0; frame < 200 && !done; ++frame)
			StandInPlayer.Step();
		Assert.True(done);
	}

	// The folder the bundle manager reads its bundles from, with a bundle file written there.
	static string write_bundle(string name)
	{
		// The manager's private m_pathToBundles; the bundle name may hold subfolders, and these
		// are created.
		string root = (string)typeof(AssetBundleManager).GetField("m_pathToBundles", ALL).GetValue(AssetBundleManager.Instance);
		string path = Path.Combine(root, name);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		// An empty file is enough for AssetBundleExists to report the bundle, as the bundle-count
		// test checks.
		File.WriteAllText(path, "");
		return path;
	}

	[Fact]
	public void EachYearHasItsOwnDataPathResourceSuffixAndName()
	{
		Assert.Equal(Path.Combine("Assets", "DORNEMEX", "Data", "GameData"), GameYearManager.GetYearGameDataPath(Year.PRESENT));
		Assert.Equal(Path.Combine("Assets", "DORNEMEX", "Data", "GameDataFuture"), GameYearManager.GetYearGameDataPath(Year.FUTURE));
		Assert.Equal("Car_Future", DORNEMEXUnityResources.GetResourceNameForGameYear("Car", Year.FUTURE));
		// MAX is past the real years and gets the "_INVALID" suffix.
		Assert.Equal("_INVALID", GameYearManager.GetYearResourceSuffix(Year.MAX));
		Assert.Equal("'19", GameYearManager.GetYearShortDisplayString(Year.FUTURE));
		Assert.Equal("", GameYearManager.GetYearDisplayString(Year.AGNOSTIC));
		Assert.False(GameYearManager.FutureYearIsAvailable());
	}

	[Fact]
	public void AResourceBundleIsNamedByItsFileAndFolderWhateverTheProjectRoot()
	{
		string name = DORNEMEXResourcesHelper.GetAssetBundleName("Assets/Cars/a.prefab");
		// The name is "zzzz_", the file name, 32 hex digits and ".rab". The hex part follows the
		// folder from Assets on, so a drive and project prefix or backslashes give the same name,
		// while Cars and Trucks differ.
		Assert.Matches("^zzzz_a.prefab_[0-9A-F]{32}.rab$", name);
		Assert.Equal(name, DORNEMEXResourcesHelper.GetAssetBundleName("D:/Proj/Assets/Cars/a.prefab"));
		Assert.Equal(name, DORNEMEXResourcesHelper.GetAssetBundleName("Assets\\Cars\\a.prefab"));
		Assert.NotEqual(name, DORNEMEXResourcesHelper.GetAssetBundleName("Assets/Trucks/a.prefab"));
	}

	[Fact]
	public void AResourceLoadsFromItsBundleOnlyWhenTheBundleIsThereAndFreesIt()
	{
		TestGame.Start();
		// A random folder means no bundle exists yet, so neither TryLoadAsync nor LoadAsync calls
		// back.
		string res = "Assets/StartData/" + Path.GetRandomFileName() + "/Map.asset";
		var got = new List<MasterPersonaAssetMap>();
		run(DORNEMEXResources.TryLoadAsync<MasterPersonaAssetMap>(res, x => got.Add(x)));
		run(DORNEMEXResources.LoadAsync<MasterPersonaAssetMap>(res, x => got.Add(x)));
		Assert.Empty(got);

		// The bundle is looked for under STREAMING_ASSETS_SUBDIR, named from the resource path.
		string bundle = DORNEMEXResourcesHelper.STREAMING_ASSETS_SUBDIR + "/" + DORNEMEXResourcesHelper.GetAssetBundleName(res);
		write_bundle(bundle);
		run(DORNEMEXResources.LoadAsync<MasterPersonaAssetMap>(res, x => got.Add(x)));
		Assert.Single(got);
		Assert.Equal("Map.asset", got[0].name);
		// Once the asset is delivered, the bundle is no longer loaded.
		Assert.False(AssetBundleManager.IsBundleLoaded(bundle));
	}

	[Fact]
	public void ABundleStaysLoadedUntilEachLoadIsMatchedByAnUnload()
	{
		TestGame.Start();
		string name = "StartData/" + Path.GetRandomFileName() + ".rab";
		write_bundle(name);
		Assert.True(AssetBundleManager.AssetBundleExists(name));
		run(AssetBundleManager.LoadBundleAsyncEnum(name));
		run(AssetBundleManager.LoadBundleAsyncEnum(name));
		// The bundle was loaded twice, so the first unload returns false and leaves it loaded; the
		// second returns true and unloads it.
		Assert.False(AssetBundleManager.UnloadBundle(name));
		Assert.True(AssetBundleManager.IsBundleLoaded(name));
		Assert.True(AssetBundleManager.UnloadBundle(name));
		Assert.False(AssetBundleManager.IsBundleLoaded(name));

		string missing = "StartData/" + Path.GetRandomFileName() + ".rab";
		Assert.False(AssetBundleManager.AssetBundleExists(missing));
		// For a missing bundle, one frame after the try it is still not loaded.
		AssetBundleManager.TryLoadBundleAsync(missing);
		StandInPlayer.Step();
		Assert.False(AssetBundleManager.IsBundleLoaded(missing));
	}

	[Fact]
	public void ALeaguesPersonaArtLoadsFromEachPersonasOwnBundleUntilUnloaded()
	{
		TestGame.Start();
		AppManager.SetAppRunMode(AppManager.AppRunModeType.GAME_PROJECT);
		string bundle = Path.GetRandomFileName() + ".rab";
		var row = new PersonaAssetWarehouseInfo();
		// Persona StartDataP1 of league StartDataCup, with its art in its own bundle and a
		// headshot named "h".
		TestGame.Populate("{\"m_id\":{\"m_val\":\"StartDataP1\"},\"m_league\":{\"m_val\":\"StartDataCup\"},\"m_bundle_name\":\"" + bundle + "\",\"m_headshot_name\":\"h\"}", row);
		write_bundle("PersonaAssets/" + bundle);
		// The master map's row for the league, as Setup files it.
		var warehouse = (Dictionary<LeagueId, List<PersonaAssetWarehouseInfo>>)typeof(PersonaAssetWarehouse).GetField("m_warehouse", ALL).GetValue(PersonaAssetWarehouse.Instance);
		// Filed straight into the warehouse's private map, and removed in finally so that later
		// tests do not see it.
		warehouse[row.league] = new List<PersonaAssetWarehouseInfo> { row };
		try
		{
			run(PersonaAssetWarehouse.LoadAssetsForLeague(row.league));
			// The headshot lookup succeeds after the league loads, and the persona's bundle is not
			// left loaded.
			PersonaAssetWarehouse.GetHeadshotImageByPersonaId(row.id);
			Assert.False(AssetBundleManager.IsBundleLoaded("PersonaAssets/" + bundle));
			run(PersonaAssetWarehouse.LoadAssetsForLeague(id_asset("StartDataNoPersonas").id));
			run(PersonaAssetWarehouse.UnloadAssets());
			// After UnloadAssets, the lookup throws KeyNotFoundException.
			Assert.Throws<KeyNotFoundException>(() => PersonaAssetWarehouse.GetHeadshotImageByPersonaId(row.id));
		}
		finally
		{
			warehouse.Remove(row.league);
		}
	}

	static LeagueInfo league(string id, int order, string unlock_key, LeagueInfo.DebugLeagueAvailability availability = LeagueInfo.DebugLeagueAvailability.DEFAULT)
	{
		var info = ScriptableObject.CreateInstance<LeagueInfo>();
		set(info, "_id_asset", id_asset(id));
		// The league's data store scene is "StartData" plus its id, and the debug availability is
		// written as its int value.
		TestGame.Populate("{\"_league_order\":" + order + ",\"_unlock_key\":\"" + unlock_key + "\",\"_data_store_scene\":\"StartData" + id + "\",\"_debug_availability\":" + (int)availability + "}", info);
		return info;
	}

	[Fact]
	public void TheLeaguesAreTheAvailableOnesInLeagueOrderEachWithItsStoreAndTheDefaultCurrent()
	{
		TestGame.Start();
		new DLCUnlockManager();
		var go = new GameObject("LeagueInfoWarehouse");
		go.SetActive(false);
		var warehouse = go.AddComponent<LeagueInfoWarehouse>();
		set(warehouse, "m_defaultId", id_asset("Cup"));
		set(warehouse, "m_leagues", new List<LeagueInfo> {
			league("Trucks", 3, ""), league("Cup", 1, ""), league("Addon", 2, "NotOwned"),
			league("Hidden", 0, "", LeagueInfo.DebugLeagueAvailability.FORCE_UNAVAILABLE), league("Late", 4, "") });
		go.SetActive(true);

		var stores = new List<GameObject>();
		Action<Scene> populate = StandInPlayer.PopulateScene;
		// The league manager singleton's static s_instance, read now and written back in finally.
		var instance = typeof(InterfaceSingleton<LeagueManager, ILeagueManager>).GetField("s_instance", ALL);
		object was = instance.GetValue(null);
		// What each league's data store scene holds.
		StandInPlayer.PopulateScene = scene =>
		{
			var store_go = new GameObject("Store");
			store_go.SetActive(false);
			var store = store_go.AddComponent<LeagueDataStore>();
			set(store, "m_league_id", id_asset(scene.name.Substring("StartData".Length)));
			set(store, "m_event_res_list", ScriptableObject.CreateInstance<EventResourceList>());
			set(store, "m_default_season_slot_res_list", ScriptableObject.CreateInstance<SeasonResourceList>());
			store_go.SetActive(true);
			stores.Add(store_go);
		};
		try
		{
			var lm = new LeagueManager();
			set(lm, "m_present_league_warehouse", warehouse);
			run(lm.Init());
			ILeagueManager m = lm;
			var cup = m.GetLeagueInfo(id_asset("Cup").id).id;
			var trucks = m.GetLeagueInfo(id_asset("Trucks").id).id;
			var late = m.GetLeagueInfo(id_asset("Late").id).id;
			Assert.Equal(new[] { cup, trucks, late }, LeagueManager.GetOrderedLeagues());
			Assert.Equal(3, stores.Count);
			Assert.True(m.CurrentLeagueMatches(cup));
			// Cup and Late share one track list object.
			Assert.Same(m.GetLeagueDataProvider(cup).trackList, m.GetLeagueDataProvider(late).trackList);
			Assert.False(m.LeagueIsUnlocked(id_asset("Addon").id));

			// Stepping on from Late, the last league, wraps to Cup. NextHarderLeague(Trucks) gives
			// Cup, the league before it in order.
			Assert.Equal(cup, LeagueManager.NextValidLeague(late));
			Assert.Equal(cup, LeagueManager.NextHarderLeague(trucks));
			var order = new List<LeagueId>();
			LeagueManager.ForAllValidLeaguesStartingAtInReverseOrder(trucks, order.Add);
			// The walk starts at Trucks, steps back to Cup, then wraps to Late.
			Assert.Equal(new[] { trucks, cup, late }, order);
			order.Clear();
			LeagueManager.ForAllValidLeaguesStartingAtInReverseOrderWithOffset(cup, 0, order.Add);
			LeagueManager.ForAllValidLeaguesStartingAtInReverseOrderWithOffset(cup, 1, order.Add);
			// With offset 0 the walk from Cup gives Cup, Late, Trucks; with offset 1 it starts one
			// step back and gives Late, Trucks, Cup.
			Assert.Equal(new[] { cup, late, trucks, late, trucks, cup }, order);
			order.Clear();
			// Addon is not valid, so nothing is visited.
			LeagueManager.ForAllValidLeaguesStartingAtInReverseOrder(id_asset("Addon").id, order.Add);
			Assert.Empty(order);
		}
		finally
		{
			instance.SetValue(null, was);
			StandInPlayer.PopulateScene = populate;
			foreach (var s in stores)
				Object.DestroyImmediate(s);
			Object.DestroyImmediate(go);
		}
	}

	[Fact]
	public void AReturnLastsUntilItsScreenIsEnteredAndAYearSwitchUntilTheYearIsLoaded()
	{
		int returned = 0;
		Action on_returned = () => ++returned;
		ApplicationState.e_screen_returned_to += on_returned;
		try
		{
			ApplicationState.EnterScreen(ApplicationState.ScreenState.BEYOND_MAIN_MENU);
			// A pending return to MAIN_MENU; entering that screen ends it and raises
			// e_screen_returned_to once.
			ApplicationState.ReturnToScreen(ApplicationState.ScreenState.MAIN_MENU);
			Assert.True(ApplicationState.ShouldReturnToScreen());
			ApplicationState.EnterScreen(ApplicationState.ScreenState.MAIN_MENU);
			Assert.False(ApplicationState.ShouldReturnToScreen());
			Assert.Equal(1, returned);

			Assert.Equal(Year.PRESENT, LazySingleton<GameYearManager>.Instance.GetCurrentYear());
			ApplicationState.SwitchGameYearAndReturnToMainMenu(Year.FUTURE);
			// During a year switch, entering the main menu does not end the return and does not
			// raise the event; after switching back to PRESENT, the next entry ends it, and the
			// count reaches 2.
			ApplicationState.EnterScreen(ApplicationState.ScreenState.MAIN_MENU);
			Assert.True(ApplicationState.ShouldReturnToScreen());
			Assert.Equal(1, returned);
			ApplicationState.SwitchGameYearAndReturnToMainMenu(Year.PRESENT);
			ApplicationState.EnterScreen(ApplicationState.ScreenState.MAIN_MENU);
			Assert.False(ApplicationState.IsSwitchingGameYear());
			Assert.Equal(2, returned);
		}
		finally
		{
			ApplicationState.e_screen_returned_to -= on_returned;
		}
	}

	[Fact]
	public void TheBootObjectRunsTheGameAndLoadsTheUiSceneOnlyOnceTheStartIsDone()
	{
		TestGame.Start();
		var inited = typeof(AppManager).GetField("m_is_inited", ALL);
		object app = LazySingleton<AppManager>.Instance;
		// The app manager's private m_is_inited, set back in finally.
		bool was = (bool)inited.GetValue(app);
		string scene = "StartDataUi" + Path.GetRandomFileName();
		// TRACK_PROJECT is set here, yet once the boot object is active the run mode reads as game
		// project.
		AppManager.SetAppRunMode(AppManager.AppRunModeType.TRACK_PROJECT);
		var go = new GameObject("Boot");
		go.SetActive(false);
		TestGame.Populate("{\"m_startUiScene\":\"" + scene + "\"}", go.AddComponent<LoadAfterAppManagerInits>());
		go.SetActive(true);
		try
		{
			Assert.True(AppManager.AppRunModeIsGameProject());
			// While the start reads as not inited, two frames pass and the UI scene is not loaded.
			inited.SetValue(app, false);
			StandInPlayer.Step();
			StandInPlayer.Step();
			Assert.False(SceneManager.GetSceneByName(scene).IsValid());
			// Within two frames of the start reading as inited, the UI scene is loaded and the
			// boot object has destroyed itself, so go compares equal to null.
			inited.SetValue(app, true);
			StandInPlayer.Step();
			StandInPlayer.Step();
			Assert.True(SceneManager.GetSceneByName(scene).IsValid());
			Assert.True(go == null);
		}
		finally
		{
			inited.SetValue(app, was);
			if (go != null)
				Object.DestroyImmediate(go);
		}
	}
}
