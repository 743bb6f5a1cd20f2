using System;
using System.Collections;
using System.IO;
using DORNEMEX;
using DORNEMEX.GameState;
using DORNEMEX.Globals;
using DORNEMEX.Platform.PC;
using DORNEMEX.Utility.Coroutines;
using DORNEMEX.Utility.MemCard;
using Steamworks;
using UnityEngine;
using Xunit;

public class SaveTests
{
	// A fresh save system holding the game's player state, with the cloud and the PC save folder
	// pointed at a new folder.
	static PlayerState fresh_save_system(out string dir)
	{
		dir = Path.Combine(Path.GetTempPath(), "save-test-" + Path.GetRandomFileName());
		Environment.SetEnvironmentVariable("USERPROFILE", dir);
		SteamRemoteStorage.StorageFolder = Path.Combine(dir, "cloud");
		// The game's start makes the platform and the save system; the test then takes a fresh
		// save system of its own.
		AppManager.IsInited();
		// The start (begun anew once a quit has ended the last one) runs its frames until it is
		// inited or, without league data, stops.
		for (int frame = 0; frame < 30 && !AppManager.IsInited(); ++frame)
		{
			StandInPlayer.Step();
		}
		new MemCardSystem();
		return new PlayerState();
	}

	static IEnumerator then(IEnumerator job, Action done)
	{
		yield return job;
		done();
	}

	// Runs a save or load as the game does, on the game's coroutine master, frame by frame.
	static void run(IEnumerator job)
	{
		bool done = false;
		DORNEMEXCoroutine.StartCoroutine(then(job, () => done = true));
		// The serializer works on a thread of its own, so frames are given real time too.
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!done && clock.ElapsedMilliseconds < 20000)
		{
			StandInPlayer.Step();
			System.Threading.Thread.Sleep(1);
		}
		Assert.True(done);
	}

	static readonly LeagueId CUP = LeagueId.FabricateLeagueId("Cup");
	static readonly TrackId OVAL = TrackId.FabricateTrackId("Oval");

	static PlayerState saved_with_seven_trophies(out string cloud)
	{
		PlayerState player = fresh_save_system(out string dir);
		player.SetTrophyCount(7);
		player.GetUnlockList().AddUnlock("paint:gold");
		player.GetTrackRecord(CUP, OVAL, 0).wins = 3;
		run(MemCardSystem.Save());
		cloud = Path.Combine(dir, "cloud");
		return player;
	}

	[Fact]
	public void ASavedPlayerStateLoadsBack()
	{
		PlayerState player = saved_with_seven_trophies(out string cloud);
		player.SetTrophyCount(0);
		player.GetTrackRecord(CUP, OVAL, 0).wins = 0;

		run(MemCardSystem.Load());

		Assert.Equal(7, player.GetTrophyCount());
		Assert.Equal(3, player.GetTrackRecord(CUP, OVAL, 0).wins);
		Assert.True(player.GetUnlockList().HasUnlock("paint:gold"));
		Assert.True(File.Exists(Path.Combine(cloud, "savedata0_ag.dat")));
	}

	[Fact]
	public void WithoutTheCloudCopyTheLocalSaveIsLoaded()
	{
		PlayerState player = saved_with_seven_trophies(out string cloud);
		Directory.Delete(cloud, true);

		player.SetTrophyCount(0);
		run(MemCardSystem.Load());

		Assert.Equal(7, player.GetTrophyCount());
	}

	[Fact]
	public void AnAlteredSaveFailsItsChecksumAndEveryPartFallsBackToDefaults()
	{
		PlayerState player = saved_with_seven_trophies(out string cloud);
		string path = Path.Combine(cloud, "savedata0_y0.dat");
		string text = MemcardXORHelper.ConvertBytesToString(File.ReadAllBytes(path));
		File.WriteAllBytes(path, MemcardXORHelper.ConvertStringToBytes(text.Replace("\"trophy_count\": 7", "\"trophy_count\": 9")));

		run(MemCardSystem.Load());

		Assert.Equal(0, player.GetTrophyCount());
		Assert.False(player.GetUnlockList().HasUnlock("paint:gold"));
	}

	[Fact]
	public void AFileLeftFromAnEarlierSaveIsSkippedAndTheRestLoads()
	{
		PlayerState player = saved_with_seven_trophies(out string cloud);
		string path = Path.Combine(cloud, "savedata0_y0.dat");
		byte[] earlier = File.ReadAllBytes(path);
		player.SetTrophyCount(8);
		run(MemCardSystem.Save());
		File.WriteAllBytes(path, earlier);

		run(MemCardSystem.Load());

		Assert.Equal(0, player.GetTrophyCount());
		Assert.True(player.GetUnlockList().HasUnlock("paint:gold"));
	}

	[Fact]
	public void AfterACriticalSaveErrorNothingIsSaved()
	{
		fresh_save_system(out string dir);
		ApplicationState.SetErrorState(ApplicationState.ErrorState.CRITICAL_SAVE_ERROR);
		try
		{
			run(MemCardSystem.Save());
		}
		finally
		{
			ApplicationState.ClearErrorState();
		}
		Assert.False(Directory.Exists(Path.Combine(dir, "cloud")));
	}
}
