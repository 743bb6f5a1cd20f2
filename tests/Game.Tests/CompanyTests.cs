/*
 * Tests the career company, wallet, league bundle, manager schedule, car part pool and news feed
 * against a started test game, swapping private and static fields by reflection. with_leagues
 * installs a chosen list of valid league ids and a current league info with id "Cur" on the league
 * manager, then restores both in a finally block. Tests that also replace the data warehouses or
 * the TeamDataLibrary instance save those values first, restore them in their own finally blocks,
 * and destroy the GameObjects they create. The news test replaces the web service with a
 * DispatchProxy and steps frames until the news manager stops updating.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DORNEMEX;
using DORNEMEX.GameData;
using DORNEMEX.Game;
using DORNEMEX.GameState;
using DORNEMEX.Types;
using UnityEngine;
using Object = UnityEngine.Object;
using WebAPI;
using WebAPI.Responses;
using Newtonsoft.Json;
using Xunit;

public class CompanyTests
{
	// Runs `job` with the league manager's valid leagues set to `ids`, then puts them back.
	static void with_leagues(string[] ids, Action<List<LeagueId>> job)
	{
		// TestGame.Start runs before the singleton is read. If Instance is not a LeagueManager, a
		// new LeagueManager is patched instead.
		TestGame.Start();
		LeagueManager lm = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance as LeagueManager ?? new LeagueManager();
		var ida = make<LeagueIdAsset>();
		// Populate fills the id asset from JSON with the id "Cur", and the asset is then stored in
		// the league info's _id_asset field.
		TestGame.Populate("{\"m_id\":{\"m_val\":\"Cur\"}}", ida);
		var info = make<LeagueInfo>();
		set(info, "_id_asset", ida);
		// The old values are captured before being overwritten, so the finally block can put them
		// back even when job throws.
		object was = field(lm, "m_valid_ids"), was_info = field(lm, "m_cur_league_info");
		var leagues = new List<LeagueId>();
		// Order is kept, so l[i] is the league id made from ids[i].
		foreach (var id in ids)
			leagues.Add(LeagueId.FabricateLeagueId(id));
		set(lm, "m_valid_ids", leagues);
		set(lm, "m_cur_league_info", info);
		try { job(leagues); }
		finally
		{
			set(lm, "m_valid_ids", was);
			set(lm, "m_cur_league_info", was_info);
		}
	}

	static T make<T>() where T : ScriptableObject { return ScriptableObject.CreateInstance<T>(); }
	/// <summary>
	/// ALL includes NonPublic but not Public, so set and field reach only non-public fields.
	/// GetField returns null for a wrong name, which makes the next call throw
	/// NullReferenceException.
	/// </summary>
	const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic;
	static void set(object o, string name, object v) { o.GetType().GetField(name, ALL).SetValue(o, v); }
	static object field(object o, string name) { return o.GetType().GetField(name, ALL).GetValue(o); }

	/// <summary>
	/// Each tuple is (earnings, manager), and the entries are stored in m_schedule in the order
	/// they are passed.
	/// </summary>
	static CompanyManagerSchedule new_schedule(params (int, ABaseCompanyManagerInfo)[] entries)
	{
		var schedule = make<CompanyManagerSchedule>();
		var l = new List<CompanyManagerSchedule.Entry>();
		foreach (var (earnings, manager) in entries)
			l.Add(new CompanyManagerSchedule.Entry { earnings = earnings, manager = manager });
		set(schedule, "m_schedule", l);
		return schedule;
	}

	// Without an intro league the company activates no series, so activation yields nothing.
	static void run(System.Collections.IEnumerator e) { while (e.MoveNext()) { } }

	[Fact]
	public void ACompanySavedThroughJsonComesBackWithItsBrandMoneyAndSeenTutorials()
	{
		with_leagues(new[] { "Cur" }, l =>
		{
			var lm = (LeagueManager)LeagueManager.Instance;
			var info = (LeagueInfo)field(lm, "m_cur_league_info");
			var career = make<CareerLeagueData>();
			set(career, "m_partData", new CarPartData[0]);
			set(info, "_career_data", career);
			var misc = make<MiscCareerData>();
			set(misc, "m_company_manager_schedule", new_schedule());
			// The same warehouse is installed as both the present and the future warehouse. Its
			// misc data holds an empty manager schedule, and the league's career data holds an
			// empty part array.
			var go = new GameObject("GameData");
			var warehouse = go.AddComponent<GameDataWarehouse>();
			set(warehouse, "m_miscCareerData", misc);
			GameDataManager gdm = BaseSingleton<GameDataManager>.Instance;
			object was_present = field(gdm, "m_present_warehouse"), was_future = field(gdm, "m_future_warehouse");
			// TeamDataLibrary's static instance is read through its generic base type so the
			// finally block can restore it.
			FieldInfo teams = typeof(BaseSingleton<TeamDataLibrary>).GetField("m_instance", ALL);
			object was_teams = teams.GetValue(null);
			var leagues = go.AddComponent<LeagueInfoWarehouse>();
			set(leagues, "m_leagues", new List<LeagueInfo> { info });
			object was_leagues = field(lm, "m_present_league_warehouse");
			set(lm, "m_present_league_warehouse", leagues);
			set(gdm, "m_present_warehouse", warehouse);
			set(gdm, "m_future_warehouse", warehouse);
			// TypeNameHandling.All writes type names into the JSON, so DeserializeObject<object>
			// rebuilds the concrete save types. Replace makes deserialized collections replace
			// those made by constructors instead of being appended to them.
			var json = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All, ObjectCreationHandling = ObjectCreationHandling.Replace };
			try
			{
				ICareerCompany cc = new CareerCompany();
				run(cc.Activate(new List<LeagueId>()));
				cc.SetCompanyBrand("Acme", null);
				cc.GetWallet().AddTransaction(l[0], 4000, TransactionCategory.RACE_WINNINGS, "win");
				cc.NotifyTutorialSeen(TutorialType.MANAGERS);
				// A new, unloaded company takes the intro path and has no career in progress;
				// after NotifyLoad, IsCareerInProgress must be true.
				Assert.True(cc.ShouldTakeIntroPath());
				Assert.False(cc.IsCareerInProgress());
				string saved = JsonConvert.SerializeObject(((CareerCompany)cc).GetSaveData(), json);
				cc.Deactivate();

				var loaded = new CareerCompany();
				Assert.True(loaded.NotifyLoad(JsonConvert.DeserializeObject<object>(saved, json)));
				ICareerCompany lc = loaded;
				Assert.True(lc.IsCareerInProgress());
				run(lc.Activate(new List<LeagueId>()));
				// Money 4000 comes from the single transaction, the name from SetCompanyBrand, and
				// "win" is the newest transaction.
				Assert.Equal((4000, "Acme", "win"), (lc.GetMoney(), lc.GetCompanyName(), lc.GetRecentTransactions()[0].GetDescription()));
				Assert.False(lc.ShouldShowTutorial(TutorialType.MANAGERS));
				// Only MANAGERS was marked as seen, so EVENT must still be shown after loading.
				Assert.True(lc.ShouldShowTutorial(TutorialType.EVENT));
				lc.Deactivate();

				// Saved with its series, loaded without it: the series is left out, and the
				// wallet, history and tutorials still load.
				ICareerCompany with_series = new CareerCompany();
				// This company is activated with l[0], the "Cur" league, so the save includes that
				// series; it is reloaded with an empty list below.
				run(with_series.Activate(new List<LeagueId> { l[0] }));
				with_series.GetWallet().AddTransaction(l[0], 2500, TransactionCategory.RACE_WINNINGS, "cup");
				with_series.NotifyTutorialSeen(TutorialType.MANAGERS);
				saved = JsonConvert.SerializeObject(((CareerCompany)with_series).GetSaveData(), json);
				with_series.Deactivate();
				var without_series = new CareerCompany();
				Assert.True(without_series.NotifyLoad(JsonConvert.DeserializeObject<object>(saved, json)));
				ICareerCompany wc = without_series;
				run(wc.Activate(new List<LeagueId>()));
				Assert.Equal(2500, wc.GetMoney());
				Assert.False(wc.ShouldShowTutorial(TutorialType.MANAGERS));
				wc.Deactivate();
			}
			finally
			{
				set(lm, "m_present_league_warehouse", was_leagues);
				set(gdm, "m_present_warehouse", was_present);
				set(gdm, "m_future_warehouse", was_future);
				teams.SetValue(null, was_teams);
				Object.Destroy(go);
			}
		});
	}

	[Fact]
	public void ALeagueWithAnUnpricedPartStillOffersItsOtherParts()
	{
		with_leagues(new[] { "Cur" }, l =>
		{
			var lm = (LeagueManager)LeagueManager.Instance;
			var info = (LeagueInfo)field(lm, "m_cur_league_info");
			// Builds a part through its private fields with condition max 100; the pool entry's
			// condition is later expected to equal that maximum.
			CarPartData part(string name, TeamDepartmentType type)
			{
				var p = make<CarPartData>();
				set(p, "m_name", name);
				set(p, "m_partType", type);
				set(p, "m_rank", 1);
				set(p, "m_performanceValues", new[] { 50, 40, 30, 20 });
				set(p, "m_conditionMax", 100);
				return p;
			}
			var pricing = make<CarPartPricingData>();
			set(pricing, "m_departmentType", TeamDepartmentType.TDT_CHASSIS);
			set(pricing, "m_pricingPerTickPerRank", new[] { 4, 5, 6 });
			var career = make<CareerLeagueData>();
			// The engine's department has no pricing entry, so its slot of the series pool is empty.
			set(career, "m_partData", new[] { part("Engine", TeamDepartmentType.TDT_ENGINE), part("Chassis", TeamDepartmentType.TDT_CHASSIS) });
			set(career, "m_carPartPrices", new[] { pricing });
			set(info, "_career_data", career);
			var go = new GameObject("Leagues");
			var leagues = go.AddComponent<LeagueInfoWarehouse>();
			set(leagues, "m_leagues", new List<LeagueInfo> { info });
			object was_leagues = field(lm, "m_present_league_warehouse");
			set(lm, "m_present_league_warehouse", leagues);
			FieldInfo teams = typeof(BaseSingleton<TeamDataLibrary>).GetField("m_instance", ALL);
			object was_teams = teams.GetValue(null);
			// The static library instance is cleared before GetCarPartPool, so no instance from an
			// earlier test is in place; finally puts the old one back.
			teams.SetValue(null, null);
			try
			{
				CarPart[] pool = TeamDataLibrary.GetCarPartPool(l[0]);
				// The unpriced Engine is dropped and only Chassis is offered.
				Assert.Equal(new[] { "Chassis" }, Array.ConvertAll(pool, p => p.GetName()));
				Assert.Equal(100, pool[0].condition);
			}
			finally
			{
				set(lm, "m_present_league_warehouse", was_leagues);
				teams.SetValue(null, was_teams);
				Object.Destroy(go);
			}
		});
	}

	[Fact]
	public void TheWalletKeepsALedgerPerLeagueAndEarningsLeaveOutExpenses()
	{
		with_leagues(new[] { "Cup", "Pro" }, l =>
		{
			// Balance 5500 = 5000 + 2000 - 1500. The 700 booked to "Gone", which is not a valid
			// league, is left out. Total earnings 7000 = 5000 + 2000, which leaves out the -1500
			// cost and the 700.
			IWallet w = new Wallet();
			w.AddTransaction(l[0], 5000, TransactionCategory.RACE_WINNINGS, "win");
			w.AddTransaction(l[1], 2000, TransactionCategory.SPONSORS, "deal");
			w.AddTransaction(l[0], -1500, TransactionCategory.TEAM_COSTS, "team");
			w.AddTransaction(LeagueId.FabricateLeagueId("Gone"), 700, TransactionCategory.MERCH, "lost");
			Assert.Equal(5500, w.GetBalance());
			Assert.Equal(7000, w.GetTotalEarnings());
			// The newest transaction comes first, even one booked to a league outside the valid
			// list.
			Assert.Equal("lost", w.GetRecentTransactions()[0].GetDescription());
			// There is one breakdown per valid league (Cup and Pro), none for "Gone".
			Assert.Equal(2, w.GetAccountingBreakdowns().Count);
		});
	}

	[Fact]
	public void AWalletKeepsTheLatestTwentyTransactionsAndLoadsItsLedgersFromASave()
	{
		with_leagues(new[] { "Cup" }, l =>
		{
			var w = new Wallet();
			// Twenty-five transactions of 100 give a balance of 2500. Only the latest 20 are kept,
			// newest first: t24 is at index 0 and t5 at index 19, and t0 to t4 are dropped.
			for (int i = 0; i < 25; i++)
				((IWallet)w).AddTransaction(l[0], 100, TransactionCategory.MERCH, "t" + i);
			IWallet back = new Wallet();
			Assert.True(((Wallet)back).NotifyLoad(w.GetSaveData()));
			Assert.Equal(2500, back.GetBalance());
			Assert.Equal(20, back.GetRecentTransactions().Count);
			Assert.Equal(("t24", "t5"), (back.GetRecentTransactions()[0].GetDescription(), back.GetRecentTransactions()[19].GetDescription()));
			// NotifyLoad must return false for an object that is not wallet save data.
			Assert.False(w.NotifyLoad("other"));
		});
	}

	[Fact]
	public void LeagueBundlePriorityTakesTheFirstMatchAndReversePriorityTheLast()
	{
		with_leagues(new[] { "A", "B", "C" }, l =>
		{
			var b = new LeagueBundle<int>();
			// Maps "A" to 1, "B" to 2 and "C" to 3 by subtracting 'A' from the first character and
			// adding 1.
			b.SetForEachLeague(id => id.ToString()[0] - 'A' + 1);
			// Forward priority checks A, B, C in that order. v >= 2 first matches B, giving 2; v >
			// 5 matches nothing and is expected to give 3, the value of the last league checked.
			Assert.Equal(2, b.GetByLeaguePriority(v => v >= 2));
			Assert.Equal(3, b.GetByLeaguePriority(v => v > 5));
			Assert.Equal(l[1], b.GetLeagueByPriority(v => v == 2));
			// Reverse priority checks C first, so v != 2 gives 3. With no match, the result is 1,
			// the value of A, which is checked last.
			Assert.Equal(3, b.GetByLeagueReversePriority(v => v != 2));
			Assert.Equal(1, b.GetByLeagueReversePriority(v => false));
		});
	}

	[Fact]
	public void TheHireableManagerFollowsTotalEarningsAgainstTheSchedule()
	{
		with_leagues(new string[0], l =>
		{
			var low = make<BusinessManagerInfo>();
			var high = make<FacilityManagerInfo>();
			// Worked example: total 0 is below 1000, so there is no manager. At 3000, only the
			// 1000 entry is reached, giving low. At exactly 5000, high is reached, so each
			// threshold is inclusive.
			var schedule = new_schedule((1000, low), (5000, high));
			var earnings = new Earnings();
			ICompanyManagerLead lead = new CompanyManagerLead(schedule, earnings, null);
			Assert.Null(lead.GetHireableCompanyManager());
			earnings.total = 3000;
			Assert.Same(low, lead.GetHireableCompanyManager());
			earnings.total = 5000;
			Assert.Same(high, lead.GetHireableCompanyManager());
		});
	}

	// The news service: its list names items by id and version; each item fetched is counted.
	public class NewsWeb : DispatchProxy
	{
		public NewsfeedListResponse list;
		public List<int> fetched = new List<int>();
		class Result : IWWWResult
		{
			public object data;
			public int StatusCode() { return 200; }
			public object Data() { return data; }
			public IWWWError Error() { return null; }
		}
		/// <summary>
		/// Yields nothing when data is null, so a proxy whose list is unset acts as a service that
		/// returns no response.
		/// </summary>
		static IEnumerator<IWWWResult> reply(object data) { if (data != null) yield return new Result { data = data }; }
		/// <summary>
		/// Any call other than GetNewsfeedList is treated as an item fetch whose first argument is
		/// the id. Order = 10 - id gives id 1 the order 9 and id 2 the order 8, and the test
		/// expects n2 before n1.
		/// </summary>
		protected override object Invoke(MethodInfo m, object[] args)
		{
			if (m.Name == "GetNewsfeedList")
				return reply(list);
			int id = (int)args[0];
			fetched.Add(id);
			return reply(new NewsfeedItemResponse { post = new NewsItem { Id = id, Version = 1, Order = 10 - id, Title = "n" + id } });
		}
	}

	static NewsfeedListResponse listing(params int[] ids)
	{
		return new NewsfeedListResponse { version = Array.ConvertAll(ids, id => new NewsfeedItemVersion { Id = id, Version = 1 }) };
	}

	/// <summary>
	/// NewsfeedManager is found by name in GSProxy's assembly and is reached only through
	/// reflection.
	/// </summary>
	static Type news = typeof(GSProxy).Assembly.GetType("NewsfeedManager");

	static List<NewsItem> load_news(NewsWeb web)
	{
		object m = Activator.CreateInstance(news, new object[] { web });
		// Steps frames while IsUpdating is true, capped at 300 so a manager that never finishes
		// cannot hang the test.
		for (int frame = 0; frame < 300 && (bool)news.GetMethod("IsUpdating").Invoke(m, null); ++frame)
			StandInPlayer.Step();
		return (List<NewsItem>)news.GetMethod("Items").Invoke(m, null);
	}

	[Fact]
	public void NewsIsFetchedInOrderCachedAndOnlyChangedItemsAreFetchedAgain()
	{
		TestGame.Start();
		// The singleton instance and the static store flag are saved, and the cache file is
		// deleted before and after the test, so the first load starts with no cache and nothing is
		// left behind.
		FieldInfo inst = news.BaseType.GetField("m_instance", ALL);
		FieldInfo store = news.GetField("g_is_store_enabled", ALL);
		object was = inst.GetValue(null), was_store = store.GetValue(null);
		string cache = Path.Combine(PlatformProxy.platformFeatures.GetLocalStorage().GetLocator(LocalStorageType.TEMP).GetSubdir("newsfeed"), "cache.dat");
		File.Delete(cache);
		try
		{
			var web = DispatchProxy.Create<IWWWService, NewsWeb>() as NewsWeb;
			web.list = listing(1, 2);
			Assert.Equal(new[] { "n2", "n1" }, load_news(web).ConvertAll(i => i.Title));
			Assert.False((bool)news.GetMethod("IsStoreEnabled").Invoke(null, null));

			// The offline proxy has no list to return, so the two items must come from the cache
			// written by the first load.
			var offline = DispatchProxy.Create<IWWWService, NewsWeb>() as NewsWeb;
			Assert.Equal(2, load_news(offline).Count);

			var next = DispatchProxy.Create<IWWWService, NewsWeb>() as NewsWeb;
			next.list = listing(2, 3);
			// Item 2 has the same id and version as the cached copy, so only item 3 may be
			// fetched.
			Assert.Equal(new[] { "n3", "n2" }, load_news(next).ConvertAll(i => i.Title));
			Assert.Equal(new List<int> { 3 }, next.fetched);
		}
		finally
		{
			inst.SetValue(null, was);
			store.SetValue(null, was_store);
			File.Delete(cache);
		}
	}

	/// <summary>
	/// A settable IWalletReader, so the test can change total earnings between queries to the lead.
	/// </summary>
	class Earnings : IWalletReader
	{
		public int total;
		public int GetTotalEarnings() { return total; }
	}
}
