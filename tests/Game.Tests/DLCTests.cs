/*
 * Tests the DLC unlock manager, the unlockable registry helpers and DLCManager's list of loadables
 * over a started test game. Each test calls start to get a new DLCUnlockManager. Coroutines are
 * run through a NestedCoroutineIterator for at most 100 updates. Unlock keys take the form
 * "category:id" and are expected to be stored lowercased and matched without regard to case.
 */
using System.Collections;
using System.Collections.Generic;
using DORNEMEX;
using DORNEMEX.GameState;
using DORNEMEX.Globals;
using DORNEMEX.Utility.Coroutines;
using DORNEMEX.Utility.MemCard;
using UnityEngine;
using Xunit;

public class DLCTests
{
	// A piece of content as the game's league, event and persona data present it.
	class Pack : IDLCUnlockable, IDLCUnlockableInfo
	{
		public string unique_id;
		public string dlc_id;
		public string GetUniqueUnlockableId() { return unique_id; }
		public IDLCUnlockableInfo GetInfo() { return this; }
		public string GetDLCCategory() { return "League"; }
		public string GetDLCId() { return dlc_id; }
		public string GetCategoryDescription() { return "Series"; }
		public string GetItemDescription() { return unique_id; }
	}

	class Observer : IDLCUnlockObserver
	{
		public List<string> unlocked = new List<string>();
		public void OnNewUnlock(string key) { unlocked.Add(key); }
		public void OnNewAvailable(string key) { }
	}

	class Loadable : IDLCLoadable
	{
		public int loads;
		public IEnumerator LoadDLC() { ++loads; yield break; }
	}

	// The game's start and the player state of its game state, then a fresh unlock manager as the
	// UI start makes it. Without league data the game state stops after making the player state.
	static DLCUnlockManager start()
	{
		TestGame.Start();
		return new DLCUnlockManager();
	}

	static void run(IEnumerator job)
	{
		var it = new NestedCoroutineIterator(job);
		// The 100-update cap makes a coroutine that never finishes end the loop instead of hanging
		// the test.
		for (int frame = 0; frame < 100 && it.Update(); ++frame) { }
	}

	[Fact]
	public void WithNothingOwnedOnlyContentWithoutADLCIdIsUnlocked()
	{
		DLCUnlockManager dlc = start();
		run(DLCManager.ForceUpdateDLC());

		// After a forced update with nothing owned, SeasonPack is neither unlocked nor available,
		// while an empty DLC id counts as unlocked.
		Assert.False(dlc.IsUnlocked("League", "SeasonPack"));
		Assert.False(dlc.IsAvailable("League", "SeasonPack"));
		Assert.True(dlc.IsUnlocked("League", ""));
		// FORCE_LOCKED_ID is available but locked, and FORCE_UNAVAILABLE_ID is not available at
		// all.
		Assert.False(dlc.IsUnlocked("League", DLCUnlockManager.FORCE_LOCKED_ID));
		Assert.True(dlc.IsAvailable("League", DLCUnlockManager.FORCE_LOCKED_ID));
		Assert.False(dlc.IsAvailable("League", DLCUnlockManager.FORCE_UNAVAILABLE_ID));
	}

	[Fact]
	public void AnUnlockTheGameGrantsIsKeptInThePlayerStateAndAnnounced()
	{
		DLCUnlockManager dlc = start();
		var observer = new Observer();
		dlc.RegisterObserver(observer);

		// Expected to store "carappearance:gold_car" in the player state's unlock list and report
		// that key once to each registered observer.
		dlc.SetUnlocked("CarAppearance", "Gold_Car");

		Assert.True(dlc.IsUnlocked("carappearance", "GOLD_CAR"));
		Assert.True(GSProxy.playerState.GetUnlockList().HasUnlock("carappearance:gold_car"));
		Assert.Equal(new[] { "carappearance:gold_car" }, observer.unlocked);
		Assert.False(dlc.IsUnlocked("CarAppearance", "Silver_Car"));
	}

	[Fact]
	public void ContentMadeAvailableIsFoundWhateverTheOrderAndCaseButStaysLocked()
	{
		DLCUnlockManager dlc = start();
		// The entries are given out of order and in mixed case; each one must be found in any
		// case, and being available does not unlock it.
		dlc.SetAvailable(new[] { "league:zeta", "League:Alpha", "league:mid" });

		Assert.True(dlc.IsAvailable("league", "ALPHA"));
		Assert.True(dlc.IsAvailable("League", "zeta"));
		Assert.True(dlc.IsAvailable("League", "mid"));
		Assert.False(dlc.IsAvailable("League", "beta"));
		Assert.False(dlc.IsUnlocked("League", "Alpha"));
	}

	[Fact]
	public void ContentNeedingADLCIsLockedAndListedAsRequiredOnce()
	{
		DLCUnlockManager dlc = start();
		IDLCUnlockableRegistry reg = dlc.GetUnlockableRegistry();
		var pack = new Pack { unique_id = "League#Modified", dlc_id = "ModifiedPack" };
		// An empty dlc_id marks content that needs no DLC.
		var free = new Pack { unique_id = "League#Cup", dlc_id = "" };
		reg.RegisterUnlockable(pack);
		reg.RegisterUnlockable(free);

		Assert.False(DLCUnlockHelper.IsUniqueUnlockableIdUnlocked("League#Modified"));
		Assert.True(DLCUnlockHelper.IsUniqueUnlockableIdUnlocked("League#Cup"));
		// An id that was never registered is not unlocked, yet IsUnlockedByDefault reports true
		// for it, so the two helpers differ on unknown ids.
		Assert.False(DLCUnlockHelper.IsUniqueUnlockableIdUnlocked("League#Unknown"));
		Assert.True(DLCUnlockHelper.IsUnlockedByDefault("League#Unknown"));

		var required = new List<string>();
		// pack is added twice and free once, but the list must hold pack's id only once and must
		// leave out free.
		DLCUnlockHelper.MaybeAddUnlockableToList(required, pack);
		DLCUnlockHelper.MaybeAddUnlockableToList(required, free);
		DLCUnlockHelper.MaybeAddUnlockableToList(required, pack);
		Assert.Equal(new[] { "League#Modified" }, required);
	}

	[Fact]
	public void OnlyAForcedUpdateLoadsWhenNoNewDLCIsInstalled()
	{
		start();
		var loadable = new Loadable();
		DLCManager.AddDLCLoadable(loadable);
		// The same loadable is added twice, yet a forced update must load it only once. UpdateDLC
		// with no new DLC installed must load nothing.
		DLCManager.AddDLCLoadable(loadable);
		try
		{
			run(DLCManager.UpdateDLC());
			Assert.Equal(0, loadable.loads);
			run(DLCManager.ForceUpdateDLC());
			Assert.Equal(1, loadable.loads);
		}
		finally
		{
			DLCManager.RemoveDLCLoadable(loadable);
		}
		// After RemoveDLCLoadable, a forced update no longer loads it, so the count stays at 1.
		run(DLCManager.ForceUpdateDLC());
		Assert.Equal(1, loadable.loads);
	}
}
