/*
 * Checks several parts of the game state: GSProxy game modes, how finished races fold into
 * per-track records and difficulty tallies, per-league driver choices, save and load of player and
 * track settings, and the speed rating's clamping. in_mode builds an empty "Cup" league the way
 * EventTests does and patches it into the LeagueManager singleton. It starts GSProxy if it was not
 * yet initialised, switches the game mode, runs the test body, and then restores the fields and
 * mode and removes what it created. round_trip passes save data through the game's
 * JsonStreamSerializer, so loads see what a written save would give back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DORNEMEX;
using DORNEMEX.Game;
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.Utility.FileIO;
using DORNEMEX.Utility.MemCard;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Config = DORNEMEX.TrackSettingsConfig;

public class GameStateTests
{
	const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	/// <summary>
	/// Returns the first field with that name, from the runtime type up through its base types; an
	/// unknown name throws MissingFieldException.
	/// </summary>
	static FieldInfo field(object target, string name)
	{
		for (var t = target.GetType(); t != null; t = t.BaseType)
			if (t.GetField(name, ALL) is FieldInfo f) return f;
		throw new MissingFieldException(target.GetType().Name, name);
	}

	// Saves `data` and reads it back as the game's save serializer does.
	static object round_trip(object data)
	{
		var ser = new JsonStreamSerializer();
		using (var mem = new MemoryStream())
		{
			ser.Serialize(mem, data);
			// Rewinds the stream so Deserialize reads from the start of what was just written.
			mem.Position = 0;
			return ser.Deserialize<object>(mem);
		}
	}

	// Runs `job` in `mode`, with the current league "Cup" as the start would have loaded it (as
	// EventTests does), then puts back the mode and league.
	static void in_mode(GSProxy.GameMode mode, Action<LeagueId> job)
	{
		TestGame.Start();
		var ida = ScriptableObject.CreateInstance<LeagueIdAsset>();
		TestGame.Populate("{\"m_id\":{\"m_val\":\"Cup\"}}", ida);
		var info = ScriptableObject.CreateInstance<LeagueInfo>();
		field(info, "_id_asset").SetValue(info, ida);
		var chassis = ScriptableObject.CreateInstance<ChassisInfo>();
		field(chassis, "_resourceId").SetValue(chassis, "CUP_CAR");
		field(info, "_chassis_info").SetValue(info, chassis);
		var go = new GameObject("League");
		// As in EventTests, the object stays inactive until the store's lists are set, which holds
		// back Awake and OnEnable.
		go.SetActive(false);
		var store = go.AddComponent<LeagueDataStore>();
		// All five resource lists are empty, so the league has no events, personas or seasons.
		field(store, "m_event_res_list").SetValue(store, list<EventResourceList, EventInfo>());
		field(store, "m_persona_res_list").SetValue(store, list<PersonaResourceList, Persona>());
		field(store, "m_career_persona_res_list").SetValue(store, list<PersonaResourceList, Persona>());
		field(store, "m_season_res_list").SetValue(store, list<SeasonResourceList, SeasonInfo>());
		field(store, "m_default_season_slot_res_list").SetValue(store, list<SeasonResourceList, SeasonInfo>());
		go.SetActive(true);
		store.SetTrackList(new SimpleTrackList(new List<ITrackInfo>()));
		var stores = new LiteDictionary<LeagueId, LeagueDataStore>(8);
		stores.Add(info.id, store);

		LeagueManager lm = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance as LeagueManager ?? new LeagueManager();
		var was = new List<(FieldInfo, object)>();
		// Each LeagueManager field's old value is recorded before the new one is written, and the
		// finally block puts it back.
		foreach (var (name, v) in new (string, object)[] { ("m_cur_league_info", info), ("m_cur_data_store", store),
			("m_data_stores", stores), ("m_valid_ids", new List<LeagueId> { info.id }) })
		{
			var f = field(lm, name);
			was.Add((f, f.GetValue(lm)));
			f.SetValue(lm, v);
		}
		GSProxy proxy = Object.FindObjectOfType<GSProxy>();
		// Without league data the start's GSProxy stops at its first league-bound state; it is
		// started again, with a save system of its own, now that a league is up.
		bool started = !GSProxy.IsInited();
		if (started)
		{
			new MemCardSystem();
			// GSProxy's non-public Start is looked up with DeclaredOnly flags, so it must be
			// declared on GSProxy itself, and it is invoked through reflection.
			typeof(GSProxy).GetMethod("Start", ALL).Invoke(proxy, null);
		}
		GSProxy.GameMode was_mode = GSProxy.GetCurrentGameMode();
		GSProxy.SetCurrentGameMode(mode);
		try { job(info.id); }
		finally
		{
			foreach (var (f, v) in was)
				f.SetValue(lm, v);
			GSProxy.SetCurrentGameMode(was_mode);
			Object.Destroy(go);
			// A game state started on this league goes with it.
			if (started)
				Object.DestroyImmediate(proxy.gameObject);
		}
	}

	/// <summary>
	/// Empty resource list of type R, returned as the copy made by Object.Instantiate.
	/// </summary>
	static R list<R, T>() where R : ScriptableObject
	{
		var l = ScriptableObject.CreateInstance<R>();
		field(l, "m_list").SetValue(l, new List<T>());
		return Object.Instantiate(l);
	}

	/// <summary>
	/// A random GUID per call gives each test a track record with no counts left by other tests.
	/// </summary>
	static TrackId new_track() { return TrackId.FabricateTrackId(Guid.NewGuid().ToString()); }

	[Fact]
	public void EachModeRunsOnItsOwnStateAndAnUnknownModeOnTheNullState()
	{
		in_mode(GSProxy.GameMode.MAIN_MENU, league =>
		{
			Assert.True(GSProxy.IsInited());
			// MAIN_MENU and INVALID both fall back to the null game state, and of these modes only
			// CAREER counts as a season mode.
			var names = new (GSProxy.GameMode, string)[] {
				(GSProxy.GameMode.QUICK_RACE, "quickrace"), (GSProxy.GameMode.CHALLENGES, "challenge"),
				(GSProxy.GameMode.CAREER, "career"), (GSProxy.GameMode.MULTIPLAYER, "multiplayer"),
				(GSProxy.GameMode.MAIN_MENU, "null-game-state"), (GSProxy.GameMode.INVALID, "null-game-state") };
			foreach (var (mode, name) in names)
			{
				GSProxy.SetCurrentGameMode(mode);
				Assert.Equal(mode, GSProxy.GetCurrentGameMode());
				Assert.Equal(name, GSProxy.gameState.GetAnalyticsName());
				Assert.Equal(mode == GSProxy.GameMode.CAREER, GSProxy.IsSeasonMode());
			}
			// CHAMPIONSHIP is a season mode as well, with a championship and no net game model.
			GSProxy.SetCurrentGameMode(GSProxy.GameMode.CHAMPIONSHIP);
			Assert.True(GSProxy.IsSeasonMode());
			Assert.NotNull(GSProxy.gameState.GetChampionship());
			Assert.Null(GSProxy.gameState.GetNetGameModel());
		});
	}

	[Fact]
	public void ARaceFoldsIntoTheTrackRecordAtItsDifficultyWhileTheCacheKeepsTheCountsBefore()
	{
		in_mode(GSProxy.GameMode.QUICK_RACE, league =>
		{
			TrackSettings.Data ts = GSProxy.gameState.GetTrackSettingsData();
			var (was_ai, was_custom) = (ts.aiFactor, ts.custom_ai);
			// Custom 97 reaches the preset HARD, as EventTests' trophy test shows.
			ts.aiFactor = Config.AIFactorType.CUSTOM;
			ts.custom_ai = 97;
			try
			{
				TrackId track = new_track();
				// The cache is filled before the race, so it still holds the counts from before
				// UpdateRaceCompleteData.
				GSProxy.CachePlayerRacesAtTrack(track);
				var race = new RaceResultsHandler(track, null, GSProxy.playerState.GetTrackRecord(league, track, 0));
				// Six synthesized races at rating 80, with a third-place finish set.
				race.GetPlayerResult().SynthesizeFakeRaces(6, 80);
				race.GetPlayerResult().SetFakeRaceFinishPos(3);
				GSProxy.UpdateRaceCompleteData(race);

				TrackRecord tr = GSProxy.playerState.GetTrackRecord(league, track, 0);
				// The record shows 6 races, 6 wins, no multiplayer races, 7 top tens, rating 80
				// and one win badge; the wins are filed under HARD, the trophy level of custom 97.
				Assert.Equal((6, 6, 0, 7, 80, 1), (tr.races, tr.wins, tr.mp_races, tr.top_tens, tr.rating, tr.win_badge_count));
				Assert.Equal(6, tr.per_difficulty[(int)Config.AIFactorType.HARD].wins);
				Assert.Equal(Config.AIFactorType.HARD, (Config.AIFactorType)tr.HighestWinLevelRecorded());
				// The cached record still shows 0 races after the update.
				Assert.Equal(0, GSProxy.GetCachedTrackRecord().races);
				GSProxy.ClearCacheWinsAtCurrentTrack();
			}
			finally { (ts.aiFactor, ts.custom_ai) = (was_ai, was_custom); }
		});
	}

	[Fact]
	public void AMultiplayerRaceCountsInTheMultiplayerTotalsAndEarnsBadgesByWins()
	{
		in_mode(GSProxy.GameMode.MULTIPLAYER, league =>
		{
			TrackId track = new_track();
			var race = new RaceResultsHandler(track, null, GSProxy.playerState.GetTrackRecord(league, track, 0));
			// 27 synthesized races at rating 50, with a 12th-place finish set.
			race.GetPlayerResult().SynthesizeFakeRaces(27, 50);
			race.GetPlayerResult().SetFakeRaceFinishPos(12);
			GSProxy.UpdateRaceCompleteData(race);

			TrackRecord tr = GSProxy.playerState.GetTrackRecord(league, track, 0);
			// All 27 count as races, multiplayer races, multiplayer wins and top tens, and they
			// earn three win badges.
			Assert.Equal((27, 27, 27, 27, 3), (tr.mp_races, tr.mp_wins, tr.top_tens, tr.races, tr.win_badge_count));
			// No track settings in multiplayer: no trophy difficulty is credited.
			Assert.Equal(-1, tr.HighestWinLevelRecorded());
		});
	}

	[Fact]
	public void APlayersDriverIsKeptPerLeagueAndAnotherLeagueStartsFromTheCustomPlayer()
	{
		in_mode(GSProxy.GameMode.QUICK_RACE, league =>
		{
			ISelectedDrivers drivers = GSProxy.gameState.GetSelectedDrivers();
			var was = drivers[0];
			var look = CarAppearanceId.FabricateCarAppearanceId("LOOK");
			try
			{
				// The choice of custom player with appearance LOOK survives OnLeagueChanged and is
				// stored under this league.
				drivers.Set(0, PersonaId.CUSTOM_PLAYER_ID, look);
				GSProxy.OnLeagueChanged();
				Assert.Equal(look, drivers[0].appearance_id);
				Assert.Equal(look, drivers.GetForLeague(league, 0).appearance_id);

				// A league never seen before starts from the custom player with a different
				// appearance.
				var other = drivers.GetForLeague(LeagueId.FabricateLeagueId(Guid.NewGuid().ToString()), 0);
				Assert.Equal(PersonaId.CUSTOM_PLAYER_ID, other.base_persona_id);
				Assert.NotEqual(look, other.appearance_id);
			}
			finally { drivers.Set(0, was.base_persona_id, was.appearance_id); }
		});
	}

	[Fact]
	public void ThePlayersTrackRecordsAndSetupChoicesComeBackFromASave()
	{
		PlayerState ps = TestGame.Start();
		IMemCardSavable sav = ps;
		LeagueId league = LeagueId.FabricateLeagueId("Cup");
		TrackId track = new_track();
		ps.GetTrackRecord(league, track, 1).wins = 4;
		ps.GetTrackRecord(league, track, 1).per_difficulty[2].best_finish_place = 3;
		ps.SetTrackSetupSelection(league, track, 1, 2);

		// The year-dependent save holds 4 wins, best place 3 and setup 2; only after saving are
		// the values changed to 9 and 7.
		object saved = round_trip(sav.GetSaveDataGameYearDependent());
		ps.GetTrackRecord(league, track, 1).wins = 9;
		ps.SetTrackSetupSelection(league, track, 1, 7);

		// Loading brings back the saved values, while the record for index 0 at the same track
		// keeps 0 wins; null data is refused with false.
		Assert.True(sav.NotifyLoadGameYearDependent(saved));
		Assert.Equal(4, ps.GetTrackRecord(league, track, 1).wins);
		Assert.Equal(3, ps.GetTrackRecord(league, track, 1).per_difficulty[2].best_finish_place);
		Assert.Equal(2, ps.GetTrackSetupSelection(league, track, 1));
		Assert.Equal(0, ps.GetTrackRecord(league, track, 0).wins);
		Assert.False(sav.NotifyLoadGameYearDependent(null));

		string unlock = Guid.NewGuid().ToString();
		ps.GetUnlockList().AddUnlock(unlock);
		ps.GetGameYearAgnosticStats().wins += 1;
		int wins = ps.GetGameYearAgnosticStats().wins;
		// The year-agnostic save carries both the unlock list and the stats; the reset clears the
		// unlock, and loading restores both.
		saved = round_trip(sav.GetSaveDataGameYearAgnostic());
		sav.ResetSaveDataGameYearAgnostic();
		Assert.False(ps.GetUnlockList().HasUnlock(unlock));
		Assert.True(sav.NotifyLoadGameYearAgnostic(saved));
		Assert.True(ps.GetUnlockList().HasUnlock(unlock));
		Assert.Equal(wins, ps.GetGameYearAgnosticStats().wins);
	}

	[Fact]
	public void QuickRaceTrackSettingsComeBackFromASaveAndAResetFollowsThePlayersExperience()
	{
		in_mode(GSProxy.GameMode.QUICK_RACE, league =>
		{
			IMemCardSavable sav = (IMemCardSavable)GSProxy.gameState;
			TrackSettings.Data ts = GSProxy.gameState.GetTrackSettingsData();
			// Snapshot of the settings before the test, loaded back in the finally block.
			object before = round_trip(sav.GetSaveDataGameYearAgnostic());
			try
			{
				ts.raceLength = Config.RaceLengthType.LENGTH_6;
				object saved = round_trip(sav.GetSaveDataGameYearAgnostic());

				Settings.Data settings = GSProxy.playerState.GetSettingsData();
				var was = settings.experience;
				settings.experience = Settings.Experience.Expert;
				// The reset reads the experience setting when it runs, so the Expert defaults,
				// EXPERT and LENGTH_5, remain after experience is put back.
				sav.ResetSaveDataGameYearAgnostic();
				settings.experience = was;
				ts = GSProxy.gameState.GetTrackSettingsData();
				Assert.Equal((Config.AIFactorType.EXPERT, Config.RaceLengthType.LENGTH_5), (ts.aiFactor, ts.raceLength));

				Assert.True(sav.NotifyLoadGameYearAgnostic(saved));
				Assert.Equal(Config.RaceLengthType.LENGTH_6, GSProxy.gameState.GetTrackSettingsData().raceLength);
				// An object that is not save data is refused and leaves the settings as they were.
				Assert.False(sav.NotifyLoadGameYearAgnostic(new object()));
				Assert.Equal(Config.RaceLengthType.LENGTH_6, GSProxy.gameState.GetTrackSettingsData().raceLength);
			}
			finally { sav.NotifyLoadGameYearAgnostic(before); }
		});
	}

	[Fact]
	public void ACareerResetRaisesShortRacesToFifteenLapsAndPutsACustomAIOnItsBand()
	{
		in_mode(GSProxy.GameMode.CAREER, league =>
		{
			TrackSettings.Data ts = GSProxy.gameState.GetTrackSettingsData();
			ts.raceLength = Config.RaceLengthType.LENGTH_0;
			ts.damage = Config.DamageSettings.FULL_DAMAGE;
			ts.aiFactor = Config.AIFactorType.CUSTOM;
			ts.custom_ai = 97;
			((IMemCardSavable)GSProxy.gameState).ResetSaveDataGameYearDependent();

			// After the reset, LENGTH_0 becomes LENGTH_2, full damage becomes light damage, and
			// custom 97 becomes the preset HARD.
			ts = GSProxy.gameState.GetTrackSettingsData();
			Assert.Equal((Config.RaceLengthType.LENGTH_2, Config.DamageSettings.LIGHT_DAMAGE, Config.AIFactorType.HARD), (ts.raceLength, ts.damage, ts.aiFactor));
			// An object that is not save data is refused with false.
			Assert.False(((IMemCardSavable)GSProxy.gameState).NotifyLoadGameYearDependent(new object()));
		});
	}

	[Fact]
	public void ASpeedRatingMovesWithinFortyPointsOfTheBaseAndShowsBetween85And105()
	{
		ZeroBasedRating rating = ZeroBasedRating.ConstructFromCustomSkill(100);
		Assert.Equal(100, rating.GetCustomSkill());

		// Adding 50 to 100 gives an unclamped 125, while the shown value is capped at 105.
		rating.Add(50);
		Assert.Equal(125, rating.GetUnclampedCustomSkill());
		Assert.Equal(105, rating.GetCustomSkill());

		// Subtracting 100 leaves an unclamped 45, not the plain 25, and the shown value is held at
		// 85.
		rating.Add(-100);
		Assert.Equal(45, rating.GetUnclampedCustomSkill());
		Assert.Equal(85, rating.GetCustomSkill());
		// A rating built from 86 ranks above one shown at the floor of 85.
		Assert.True(ZeroBasedRating.ConstructFromCustomSkill(86).IsGreaterThan(rating));
	}
}
