/*
 * Loads the league catalog for each game year and, for each valid league, a data store object
 * lifted out of its own scene, then tracks which league is current. Init must run first: it loads
 * the present warehouse, which must load, then the future one, which may fail. It then builds the
 * valid id list, loads stores in that order and picks the default league before IsReadyToBeUsed
 * reports true. Most lookups go through the warehouse of whatever year is current at call time.
 * The static helpers all walk the same valid id list in different orders. DLC unlock callbacks
 * rebuild that list but do not reload stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SceneManager = UnityEngine.SceneManagement.SceneManager;
using LoadSceneMode = UnityEngine.SceneManagement.LoadSceneMode;
using DORNEMEX;
using DORNEMEX.Types;
using DORNEMEX.GameState;
using DORNEMEX.Utility.Coroutines;

public class LeagueManager : InterfaceSingleton<LeagueManager, ILeagueManager>, ILeagueManager, IDLCUnlockObserver
{
	private const string LEAGUE_UNLOCK_CATEGORY = "League";

	private ILeagueInfoWarehouse m_present_league_warehouse;
	/// <summary>
	/// Picks the warehouse from the year read at call time, so the same id can resolve differently
	/// after a year change. Any year other than FUTURE falls back to the present warehouse.
	/// m_future_league_warehouse stays null when its prefab did not load.
	/// </summary>
	private ILeagueInfoWarehouse get_cur_warehouse()
	{
		GameYearManager.GameYear year = LazySingleton<GameYearManager>.Instance.GetCurrentYear();

		if (year == GameYearManager.GameYear.PRESENT) {
			return m_present_league_warehouse;
		} else if (year == GameYearManager.GameYear.FUTURE) {
			return m_future_league_warehouse;
		} else {
			return m_present_league_warehouse;
		}
	}
	/// <summary>
	/// Checks the "League" DLC category with the league's own unlock key.
	/// </summary>
	private static bool league_is_available(ILeagueInfo li) {
		return DLCUnlockManager.Instance.IsAvailable(LEAGUE_UNLOCK_CATEGORY, li.unlockKey);
	}

	// Takes a warehouse and filters out leagues that aren't to be in the current build.
	private static List<LeagueId> make_valid_id_list(ILeagueInfoWarehouse liw)
	{
		// Keeps the warehouse's id order; the capacity is only a starting size.
		List<LeagueId> id_list = new List<LeagueId>(3);

		foreach(LeagueId id in liw.GetLeagueIds())
		{
			// While the DLC manager is not instantiated every id passes, which is why
			// LateInitForUnlockHandling compiles the list again.
			if(DLCUnlockManager.isInstantiated)
			{
				ILeagueInfo li = find_league_info_in_warehouse(liw, id);
				if(!DLCUnlockManager.Instance.IsAvailable(LEAGUE_UNLOCK_CATEGORY, li.unlockKey))
					continue;
			}

			id_list.Add(id);
		}

		return id_list;
	}

	private ILeagueInfoWarehouse m_future_league_warehouse;
	private bool m_inited = false;
	// Moving the Load League info warehouse routien out of Stage Loader so the code can better be shared.
	static private IEnumerator load_warehouse(GameYearManager.GameYear y)
	{
		GameObject appman_go = DORNEMEX.Globals.AppManager.GetAppManagerGameObject();
		string warehouseName = DORNEMEX.Globals.AppManager.AppRunModeIsGameProject() ? "LeagueInfoWarehouse" : "TrackProjectLeagueInfoWarehouse";
		string resource_path = System.IO.Path.Combine(GameYearManager.GetYearGameDataPath(y), string.Format("DORNEMEXResources/{0}.prefab", warehouseName));

		// Pulling in the present is mandatory.
		// Pulling in the future isn't.
		bool mandatory = (y == GameYearManager.GameYear.PRESENT);

		GameObject warehouse_go = null;

		DORNEMEXResourcesTask load_task = mandatory ? DORNEMEXResources.LoadAsync<UnityEngine.Object>(
			resource_path,
			(UnityEngine.Object x) => {
				// Sets the captured local warehouse_go, which is only read after the task below
				// has been yielded.
				warehouse_go = UnityEngine.Object.Instantiate (x) as GameObject; // Don't move into the task system, it needs to happen now.
			})

		: DORNEMEXResources.TryLoadAsync<UnityEngine.Object> (
			resource_path,
			(UnityEngine.Object x) => {
				warehouse_go = UnityEngine.Object.Instantiate (x) as GameObject; // Don't move into the task system, it needs to happen now.
			});

		yield return load_task;

		if(warehouse_go == null)
			yield break;

		if(warehouse_go != null && warehouse_go.GetComponent<LeagueInfoWarehouse>() != null)
		{
			// Parents the instance under the app manager object so it lives with that object
			// rather than loose in the scene.
			warehouse_go.transform.SetParent(appman_go.transform);
			yield return warehouse_go.GetComponent<LeagueInfoWarehouse>();
		}
		else
		{
			yield break;
		}
	}
	private static ILeagueInfo find_league_info_in_warehouse(ILeagueInfoWarehouse liw, LeagueId id) {
		// List.Find returns null when no info has this id.
		return liw.GetLeagueInfos().Find(x => x.id == id);
	}
	private ILeagueInfo m_cur_league_info;

	private LeagueDataStore m_cur_data_store;
	/// <summary>
	/// Filled only by load_league_data_store, one entry per loaded league, and emptied by
	/// destroy_stores.
	/// </summary>
	private LiteDictionary<LeagueId, LeagueDataStore> m_data_stores = new LiteDictionary<LeagueId, LeagueDataStore>(8);
	/// <summary>
	/// Ordered list that GetOrderedLeagues hands to every static iteration helper;
	/// compile_valid_id_list replaces it with a new list.
	/// </summary>
	private List<LeagueId> m_valid_ids;

	// Pulling in the data store object and replacing it in the scene load/unload routine.
	private IEnumerator load_league_data_store(ILeagueInfo info) {
		LeagueId id = info.id;

		yield return SceneManager.LoadSceneAsync(info.dataStoreScene, LoadSceneMode.Additive);
		UnityEngine.SceneManagement.Scene scene = SceneManager.GetSceneByName(info.dataStoreScene);

		bool found = false;

		foreach(GameObject go in scene.GetRootGameObjects()) {
			LeagueDataStore store = go.GetComponent<LeagueDataStore>();
			if(store != null) {
				MonoPersister.MakePersistent(store.gameObject);
				m_data_stores.Add(id, store);
				found = true;
			}
		}

		yield return SceneManager.UnloadSceneAsync(scene);
		// After the scene is gone, frees assets that only that scene used.
		yield return UnityEngine.Resources.UnloadUnusedAssets();
	}

	private void for_all_data_stores(Action<LeagueDataStore> fn) {
		foreach(KeyValuePair<LeagueId, LeagueDataStore> p in m_data_stores) {
			fn(p.Value);
		}
	}

	private static bool league_matches(ILeagueInfo li, LeagueId id) {
		return li != null && li.id == id;
	}

	private ILeagueInfo find_league_info(LeagueId id) {
		return find_league_info_in_warehouse(get_cur_warehouse(), id);
	}
	private ILeagueDataProvider get_league_data_provider(LeagueId id)
	{
		return m_data_stores[id];
	}

	// Finding an object by searching all loaded leagues.
	private DataT find_in_any_league<DataT>(Func<ILeagueDataProvider, DataT> searcher) where DataT : class
	{
		foreach(KeyValuePair<LeagueId, LeagueDataStore> p in m_data_stores)
		{
			DataT result = searcher(p.Value);
			if(result != null)
				return result;
		}

		return null;
	}
	private IEventInfo get_event_info_from_any_league(EventId event_id)
	{
		return find_in_any_league(ds => ds.eventList.GetById(event_id));
	}
	/// <summary>
	/// Both reserved ids get a new CustomPlayerPersona on each call and are never searched for in
	/// the stores.
	/// </summary>
	private IPersona get_persona_from_any_league(PersonaId persona_id)
	{
		// Used for both CUSTOM_PLAYER_ID and CAREER_PERSONA_ID
		if (persona_id == PersonaId.CUSTOM_PLAYER_ID || persona_id == PersonaId.CAREER_PERSONA_ID)
			return new CustomPlayerPersona();

		return find_in_any_league(ds => ds.personaList.GetById(persona_id));
	}

	private void notify_league_changed()
	{
		GSProxy.OnLeagueChanged();
	}

	/// <summary>
	/// Needs m_valid_ids to be compiled already. Leagues are loaded one after another in valid-list
	/// order: first the store, then that league's persona assets, and the shared track list is
	/// built last.
	/// </summary>
	private IEnumerator init_stores()
	{
		List<LeagueId> lt = LeagueManager.GetOrderedLeagues();
		for (int i = 0; i < lt.Count; i++) {
			LeagueId id = lt [i];
			ILeagueInfo info = find_league_info(id);
			yield return load_league_data_store(info);

			yield return PersonaAssetWarehouse.LoadAssetsForLeague(id);
		}

		assign_global_track_list_to_all_leagues ();
	}

	// This aggregates all of the tracks from the loaded stores and then makes a locally-held list of those using some detection
	// for duplicates in place. The aggregate list is then assigned to every store.
	private void assign_global_track_list_to_all_leagues()
	{
		List<ITrackInfo> track_list = new List<ITrackInfo>();

		for_all_data_stores( x => {
			EventList el = ((ILeagueDataProvider)x).eventList;
			for(int i = 0; i < el.Count; ++i) {
				IEventInfo ei = el[i];
				if(track_list.Find(o => o.id == ei.track.id) == null) {
					track_list.Add(ei.track);
				}
			}
		});

		// A single SimpleTrackList instance is shared by all stores.
		SimpleTrackList stl = new SimpleTrackList(track_list);
		for_all_data_stores( x => {
			x.SetTrackList(stl);
		});
	}

	private void destroy_stores()
	{
		foreach(KeyValuePair<LeagueId, LeagueDataStore> p in m_data_stores) {
			// Skips entries whose object Unity has already destroyed, since those compare equal to
			// null.
			if(p.Value != null) {
				GameObject.Destroy(p.Value.gameObject);
			}
		}
		m_data_stores.Clear();
	}

	/// <summary>
	/// Clears the current league first so that set_league does not return early when the default id
	/// equals the old one. The order of steps matters: persona assets are unloaded, stores are
	/// destroyed, stores are loaded again from the existing m_valid_ids, then the default league is
	/// set and unlockables are registered.
	/// </summary>
	private IEnumerator reload() {
		m_cur_league_info = null;
		yield return PersonaAssetWarehouse.UnloadAssets();
		destroy_stores();
		yield return init_stores();
		init_default_league();
		register_unlockables();
	}

	/// <summary>
	/// A repeat call for the current id does nothing and sends no league-changed notification.
	/// Otherwise both the info and the store are swapped before GSProxy is told.
	/// </summary>
	private void set_league(LeagueId id)
	{
		if(m_cur_league_info != null && m_cur_league_info.id == id)
			return;

		m_cur_league_info = find_league_info(id);
		m_cur_data_store = m_data_stores[id];

		notify_league_changed();
	}

	private void init_default_league()
	{
		set_league(get_cur_warehouse().GetDefaultLeagueId());
	}


	protected override void DestroyImpl() {
		destroy_stores();
	}

	private void dump_valid_ids(string caller) {
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.AppendFormat("({0}) Valid League Ids:\n", caller);
		foreach(LeagueId id in m_valid_ids) {
			sb.AppendLine(id.ToString());
		}
	}
	private void compile_valid_id_list()
	{
		m_valid_ids = make_valid_id_list(get_cur_warehouse());
	}

	/// <summary>
	/// Registers every persona and event of each loaded store, plus the current warehouse's league
	/// infos, with the DLC registry.
	/// </summary>
	private void register_unlockables()
	{
		IDLCUnlockableRegistry reg = DLCUnlockManager.Instance.GetUnlockableRegistry();

		foreach(KeyValuePair<LeagueId, LeagueDataStore> p in m_data_stores) {
			ILeagueDataProvider ldp = p.Value;

			foreach(IPersona persona in ldp.personaList) {
				IDLCUnlockable u = persona as IDLCUnlockable;
				reg.RegisterUnlockable(u);
			}
			foreach(IEventInfo ei in ldp.eventList) {
				reg.RegisterUnlockable(ei);
			}
		}

		foreach(IDLCUnlockable ds in get_cur_warehouse().GetLeagueInfos()) {
			reg.RegisterUnlockable(ds);
		}
	}
	private bool league_is_unlocked(ILeagueInfo li) {
		return DLCUnlockManager.Instance.IsUnlocked(LEAGUE_UNLOCK_CATEGORY, li.unlockKey);
	}

	public IEnumerator Init()
	{
		// The present warehouse is loaded before the future one, and a field is only assigned when
		// its coroutine produced a warehouse.
		ProductiveCoroutine<ILeagueInfoWarehouse> result = new ProductiveCoroutine<ILeagueInfoWarehouse>(load_warehouse(GameYearManager.GameYear.PRESENT));
		yield return result;
		if(result.HasValue()) {
			m_present_league_warehouse = result.Value();
		}

		result = new ProductiveCoroutine<ILeagueInfoWarehouse>(load_warehouse(GameYearManager.GameYear.FUTURE));
		yield return result;
		if(result.HasValue()) {
			m_future_league_warehouse = result.Value();
		}

		// This must come before init_stores, which iterates m_valid_ids.
		compile_valid_id_list();
		yield return init_stores();
		init_default_league();
		// Read by IsReadyToBeUsed to tell the manager list that this one is usable.
		m_inited = true;
	}

	#region ILeagueManager implementation
	/// <summary>
	/// Once registered as an observer, later unlocks rebuild the valid list. The list is compiled
	/// again here because, if the DLC manager was not instantiated during Init, it was built
	/// without filtering.
	/// </summary>
	void ILeagueManager.LateInitForUnlockHandling()
	{
		DLCUnlockManager.Instance.RegisterObserver(this);
		compile_valid_id_list();
		register_unlockables();
	}
	ILeagueInfo ILeagueManager.GetCurrentLeagueInfo ()
	{
		return m_cur_league_info;
	}
	ILeagueInfo ILeagueManager.GetLeagueInfo(LeagueId id) {
		return find_league_info(id);
	}
	ILeagueDataProvider ILeagueManager.GetCurrentLeagueDataProvider ()
	{
		return m_cur_data_store;
	}
	ILeagueDataProvider ILeagueManager.GetLeagueDataProvider(LeagueId id)
	{
		return get_league_data_provider(id);
	}
	bool ILeagueManager.CurrentLeagueMatches (LeagueId id)
	{
		return league_matches (m_cur_league_info, id);
	}
	void ILeagueManager.SetCurrentLeague (LeagueId id)
	{
		set_league (id);
	}
	IEventInfo ILeagueManager.GetEventInfoFromAnyLeagueByEventId (EventId event_id)
	{
		return get_event_info_from_any_league (event_id);
	}
	IPersona ILeagueManager.GetPersonaFromAnyLeagueByPersonaId (PersonaId persona_id)
	{
		return get_persona_from_any_league (persona_id);
	}
	bool ILeagueManager.DoesMultiplayerEventSetExistInAnyLeague (string resource_id)
	{
		// The lambda returns the matching set rather than a bool so that the non-null test in
		// find_in_any_league can stop at the first hit.
		return find_in_any_league (ds => {
			foreach(MultiplayerEventSet set in ds.multiplayerEventSets) {
				if(set.resourceId == resource_id)
					return set;
			}

			return null;
		}) != null;
	}
	IEnumerator ILeagueManager.Reload()
	{
		return this.reload();
	}
	LeagueId ILeagueManager.GetDefaultLeagueIdForTrackProjects() {
		return get_cur_warehouse().GetDefaultLeagueId();
	}
	LeagueId ILeagueManager.GetDefaultLeagueId() {
		return get_cur_warehouse().GetDefaultLeagueId();
	}
	List<LeagueId> ILeagueManager.GetValidIds() {
		// Returns the live list, not a copy. A caller holding it keeps the old list after the next
		// compile_valid_id_list.
		return m_valid_ids;
	}
	List<ILeagueInfo> ILeagueManager.GetAllLeagueInfosIncludingUnavailableAndInvalid()
	{
		// ConvertAll builds a new list, so callers can change it without touching the warehouse's
		// list.
		return get_cur_warehouse().GetLeagueInfos().ConvertAll<ILeagueInfo>(x => x);
	}
	bool ILeagueManager.LeagueIsUnlocked(ILeagueInfo li) {
		return league_is_unlocked(li);
	}
	bool ILeagueManager.LeagueIsUnlocked(LeagueId id) {
		// An id missing from the valid list returns false before any info lookup is done.
		if(!((ILeagueManager)this).LeagueIsAvailable(id)) {
			return false;
		}

		return league_is_unlocked(find_league_info(id));
	}
	bool ILeagueManager.LeagueIsAvailable(LeagueId id) {
		return m_valid_ids.Contains(id);
	}
	void ILeagueManager.DumpValidIds(string caller) {
		dump_valid_ids(caller);
	}
	#endregion

	// IDLCUnlockObserver implementation
	void IDLCUnlockObserver.OnNewUnlock(string key) {
		compile_valid_id_list();
	}
	void IDLCUnlockObserver.OnNewAvailable(string key) {
		compile_valid_id_list();
	}

	/// <summary>
	/// Walks the valid list in order and calls f only for leagues the DLC manager reports as
	/// unlocked.
	/// </summary>
	public static void ForAllUnlockedLeagues(Action<LeagueId> f)
	{
		List<LeagueId> leagues = GetOrderedLeagues();

		for (int i = 0; i < leagues.Count; ++i) {
			if(InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.LeagueIsUnlocked(InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(leagues[i])))
				f (leagues [i]);
		}
	}
	public static void ForAllValidLeagues(Action<LeagueId> f)
	{
		List<LeagueId> leagues = GetOrderedLeagues();

		for (int i = 0; i < leagues.Count; ++i) {
				f (leagues [i]);
		}
	}
	public static void ForAllValidLeaguesInReverseOrder(Action<LeagueId> f)
	{
		List<LeagueId> leagues = GetOrderedLeagues();

		for (int i = 0; i < leagues.Count; ++i) {
			f (leagues [leagues.Count - 1 - i]);
		}
	}
	/// <summary>
	/// Wraps around once. With 4 leagues and the start at index 2, f sees indices 2, 3, 0, 1. If
	/// the start league is not valid, f is never called.
	/// </summary>
	public static void ForAllValidLeaguesStartingAt(LeagueId starting_league, Action<LeagueId> f)
	{
		List<LeagueId> leagues = GetOrderedLeagues();
		int si = leagues.FindIndex(x => x == starting_league);

		if(si >= 0) {
			int iter = 0;
			int index = si;
			int limit = leagues.Count;
			while(iter < limit) {
				f(leagues[index]);

				++iter;
				index = (index + 1) % leagues.Count;
			}
		}
	}
	/// <summary>
	/// Index si is flipped so that the forward walk over leagues[Count-1-index] runs backwards.
	/// With 4 leagues and the start at index 1, si becomes 2, and f sees leagues 1, 0, 3, 2.
	/// </summary>
	public static void ForAllValidLeaguesStartingAtInReverseOrder(LeagueId starting_league, Action<LeagueId> f)
	{
		List<LeagueId> leagues = GetOrderedLeagues();
		int si = leagues.FindIndex(x => x == starting_league);

		if(si >= 0) {
			si = leagues.Count - 1 - si;
			int iter = 0;
			int index = si;
			int limit = leagues.Count;
			while(iter < limit) {
				f(leagues[leagues.Count - 1 - index]);

				++iter;
				index = (index + 1) % leagues.Count;
			}
		}
	}

	/// <summary>
	/// The start is shifted forward by offset before wrapping. With 4 leagues, the start at index 2
	/// and offset 3, si = 5 % 4 = 1, so f sees 1, 2, 3, 0.
	/// </summary>
	public static void ForAllValidLeaguesStartingAtWithOffset(LeagueId starting_league, int offset, Action<LeagueId> f)
	{
		List<LeagueId> leagues = GetOrderedLeagues();
		int si = leagues.FindIndex(x => x == starting_league);

		if(si >= 0) {
			si = (si + offset) % leagues.Count;

			int iter = 0;
			int index = si;
			int limit = leagues.Count;
			while(iter < limit) {
				f(leagues[index]);

				++iter;
				index = (index + 1) % leagues.Count;
			}
		}
	}

	public static void ForAllValidLeaguesStartingAtInReverseOrderWithOffset(LeagueId starting_league, int offset, Action<LeagueId> f)
	{
		List<LeagueId> leagues = GetOrderedLeagues();
		int si = leagues.FindIndex(x => x == starting_league);

		if(si >= 0) {
			// Adding Count keeps the sum positive for offsets down to -Count. With 4 leagues, the
			// start at index 0 and offset 0, si = 7 % 4 = 3, so f sees 0, 3, 2, 1. With offset 1,
			// si = 0, so f sees 3, 2, 1, 0.
			si = (leagues.Count - 1 - si + leagues.Count + offset) % leagues.Count;

			int iter = 0;
			int index = si;
			int limit = leagues.Count;
			while(iter < limit) {
				f(leagues[leagues.Count - 1 - index]);

				++iter;
				index = (index + 1) % leagues.Count;
			}
		}
	}

	private static bool should_load_all_leagues_at_track_projects()
	{
		return true;
	}

	public static List<LeagueId> GetOrderedLeagues()
	{
		return InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetValidIds();
	}
	/// <summary>
	/// Returns the id one index earlier in the valid list, clamped at 0. Index 2 gives index 1, and
	/// index 0 gives itself. An id that is not found gives the first league.
	/// </summary>
	public static LeagueId NextHarderLeague(LeagueId t)
	{
		List<LeagueId> leagues = GetOrderedLeagues();
		for (int i = 0; i < leagues.Count; ++i) {
			if (leagues [i] == t) {
				return leagues [DORNEMEXMath.iMax (0, i - 1)];
			}
		}
		return leagues [0];
	}
	/// <summary>
	/// Returns the id one index later, wrapping from the last league to the first. An id that is
	/// not found gives the first league.
	/// </summary>
	public static LeagueId NextValidLeague(LeagueId t)
	{
		List<LeagueId> leagues = GetOrderedLeagues();
		for (int i = 0; i < leagues.Count; ++i) {
			if (leagues [i] == t) {
				return leagues [(i + 1) % leagues.Count];
			}
		}
		return leagues [0];
	}

	public static LeagueId GetCurrentLeagueId()
	{
		return InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id;
	}
	public static ILeagueInfo GetCurrentLeagueInfo()
	{
		return InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo ();
	}
	public static IChassisInfo GetCurrentLeagueChassisInfo()
	{
		return InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().chassisInfo;
	}
	public static IChassisInfo GetChassisForLeague(LeagueId league)
	{
		return InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(league).chassisInfo;
	}
	public static int GetLeagueCount()
	{
		return InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetValidIds().Count;
	}
	public static int GetLeagueIndex(LeagueId league)
	{
		// Returns -1 for an id that is not in the valid list.
		return InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetValidIds().FindIndex(x => x == league);
	}

	// Used for letting the manager list know when its dependencies are up.
	protected override bool IsReadyToBeUsed()
	{
		return m_inited;
	}
}
