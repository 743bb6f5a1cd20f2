/*
 * Tests for the game's race scoring and setup rules: stage points by place, pack sizes by event
 * type, stage point and win totals across restarts, lap records and their queued events, results
 * built from a finishing order, rolling start timing, race length scaling and heat numbering.
 * Tests that call make_field depend on the global car list it fills. The heat test creates a
 * global options hub and destroys it in a finally block so that later tests never see it. Fixtures
 * are ScriptableObject instances filled from JSON.
 */
using System.Collections.Generic;
using System.Reflection;
using DORNEMEX;
using DORNEMEX.Game;
using DORNEMEX.GameState;
using Newtonsoft.Json;
using PhysType;
using UnityEngine;
using Xunit;

public class RaceTests
{
	/// <summary>
	/// Fills two serialized fields of a fresh instance from a JSON string, so each test picks its
	/// own default and multiplayer car counts.
	/// </summary>
	static PackSizeRules make_rules(int default_cars, int max_multiplayer_cars)
	{
		var rules = ScriptableObject.CreateInstance<PackSizeRules>();
		JsonConvert.PopulateObject("{\"defaultCarCount\":" + default_cars + ",\"maxMultiplayerCars\":" + max_multiplayer_cars + "}", rules);
		return rules;
	}

	[Fact]
	public void StageWinnerTakesTenPointsAndEachPlaceOneLess()
	{
		// Places are zero-based and score 10 minus the place: place 0 gets 10 and place 9 gets 1.
		Assert.Equal(10, StagePointsHelper.GetPointsForPlace(0));
		Assert.Equal(9, StagePointsHelper.GetPointsForPlace(1));
		Assert.Equal(1, StagePointsHelper.GetPointsForPlace(9));
	}

	[Fact]
	public void StagePointsStopAtZeroPastTheTopTen()
	{
		// Points floor at 0 from place 10 onward and never go negative.
		Assert.Equal(0, StagePointsHelper.GetPointsForPlace(10));
		Assert.Equal(0, StagePointsHelper.GetPointsForPlace(25));
	}

	[Fact]
	public void SinglePlayerRacesFillTheDefaultPack()
	{
		Assert.Equal(40, make_rules(40, 16).GetDefaultCarCount(PackSizeRules.EventType.Singleplayer));
	}

	[Fact]
	public void MultiplayerAndProfilingRacesUseTheMultiplayerLimit()
	{
		var rules = make_rules(40, 16);
		// With rules (40, 16), multiplayer and profiling both take the multiplayer limit of 16,
		// while single player takes the default of 40.
		Assert.Equal(16, rules.GetDefaultCarCount(PackSizeRules.EventType.Multiplayer));
		Assert.Equal(16, rules.GetDefaultCarCount(PackSizeRules.EventType.Profiling));
	}

	static CarPassport passport(int participant)
	{
		// Only the participant id is set; the other two passport arguments are null.
		return new CarPassport(null, new ParticipantId(participant), null);
	}

	// Player car 0, then AI cars 1 and 2, as the race's car list holds them.
	static CarList make_field()
	{
		var cl = CarList.GetGlobal();
		cl.SetParticipants(new List<CarEntry> { new PlayerCarEntry(0, passport(-2)), new AICarEntry(passport(1)), new AICarEntry(passport(2)) });
		return cl;
	}

	/// <summary>
	/// The array index is the finishing place, and each car number equals its participant id.
	/// </summary>
	static StageCarID[] stage(params int[] participants_by_place)
	{
		var r = new StageCarID[participants_by_place.Length];
		for (int i = 0; i < r.Length; ++i) {
			r[i].car = participants_by_place[i];
			r[i].participant_id = new ParticipantId(participants_by_place[i]);
		}
		return r;
	}

	[Fact]
	public void StagePointsAndWinsAddUpUntilANewRaceStarts()
	{
		IStageResultHandler h = new SimpleStageResultHandler();
		// Participant 5 wins the first stage and is second in the next, so 10 + 9 = 19 points;
		// participant 7 wins only the second stage.
		h.NotifyStageComplete(stage(5, 7, 9));
		h.NotifyStageComplete(stage(7, 5, 9));

		Assert.Equal(19, h.FindTotalAccruedStagePoints(new ParticipantId(5)));
		Assert.Equal(1, h.FindTotalStageWins(new ParticipantId(7)));
		Assert.True(h.DidCarWinAnyStages(5));
		// Participant 9 was third both times, so it never won a stage.
		Assert.False(h.DidCarWinAnyStages(9));

		// Restarting into the long intro mode keeps the totals: the wins of 5 and 7 still add up
		// to 2. Restarting into RM_RACE clears points and wins.
		h.NotifyRestartNewRaceMode(RaceMode.VRM_RACE_LONG_INTRO);
		Assert.Equal(2, h.FindTotalStageWins(new ParticipantId(5)) + h.FindTotalStageWins(new ParticipantId(7)));
		h.NotifyRestartNewRaceMode(RaceMode.RM_RACE);
		Assert.Equal(0, h.FindTotalAccruedStagePoints(new ParticipantId(5)));
		Assert.False(h.DidCarWinAnyStages(5));
	}

	[Fact]
	public void LapRecordsSkipTheRollingLapAndRankLapsByTime()
	{
		var field = make_field();
		// After three entries the list also holds a pace car at index 3, which is not counted as
		// racing; only one entry is a player.
		Assert.True(field[3].IsPaceCar() && field.GetRacingCarCount() == 3 && field.CountPlayers() == 1);
		var record = new CRecordProvider();
		NHostData.IRecordProvider rp = record;
		// Lap 0, the 5 s rolling lap, is not recorded, which leaves three laps with a best of
		// 60.5.
		rp.NewLap(1, 0, 5f, 0);
		rp.NewLap(1, 1, 62f, 0);
		rp.NewLap(1, 2, 60.5f, 0);
		rp.NewLap(1, 3, 61f, 0);

		Assert.Equal(3, record.GetLapsAccruedByCar(1));
		Assert.Equal(60.5f, record.GetBestLapTimeByCar(1));
		var ranks = record.GetLapTimesWithBestLaptimeRank(1);
		Assert.Equal(new[] { 1, 2, 3 }, System.Array.ConvertAll(ranks, r => r.lap_num));
		// Ranks are zero-based by time: lap 2 (60.5) is rank 0, lap 3 (61) is rank 1 and lap 1
		// (62) is rank 2.
		Assert.Equal(new[] { 2, 0, 1 }, System.Array.ConvertAll(ranks, r => r.best_laptime_rank));

		var hit = new NHostData.DamageReport { damage_aero = 0.25f, damage_engine = 0.5f };
		// Reports for the same player add up, so two engine hits of 0.5 give 1.
		rp.SetDamageReport(ref hit, 0);
		rp.SetDamageReport(ref hit, 0);
		Assert.Equal(1f, record.GetDamageReportByPlayer(0).damage_engine);
	}

	[Fact]
	public void LapAndFinishEventsWaitForDispatchAndReplayModeDropsThem()
	{
		make_field();
		var record = new CRecordProvider();
		NHostData.IRecordProvider rp = record;
		var seen = new List<string>();
		record.NewLapEvent += (car, lap, time, pos) => seen.Add("lap " + car + ":" + lap);
		record.RaceOverEvent += (car, down, led, time, place) => seen.Add("over " + car + ":" + place);

		// Lap and finish events stay queued until DispatchNotifications, but queries such as
		// finished state and most laps led (4) update at once.
		rp.NewLap(2, 1, 60f, 1);
		rp.RaceOver(2, 0, 4, 600f, 1);
		Assert.Empty(seen);
		Assert.True(record.IsAnyCarFinished());
		Assert.False(record.AreAllCarsFinished());
		Assert.Equal(4, record.GetMostLedLaps());
		record.DispatchNotifications();
		Assert.Equal(new[] { "lap 2:1", "over 2:1" }, seen);

		// In debug replay mode the lap is still counted, but its event is dropped, so seen stays
		// at two entries.
		record.EnterDebugReplayMode();
		rp.NewLap(0, 1, 61f, 2);
		record.DispatchNotifications();
		Assert.Equal(2, seen.Count);
		Assert.Equal(1, record.GetLapsAccruedByCar(0));
	}

	/// <summary>
	/// Stub finishing order with per-car arrays; a car's place is its index in car_by_place, and
	/// every car has 10 laps and none down.
	/// </summary>
	class FinishOrder : IRaceRecordSupplier
	{
		public int[] car_by_place;
		public int[] laps_led;
		public float[] race_time;
		public int GetLapsLedByCar(int car) { return laps_led[car]; }
		public int GetMostLedLaps() { return System.Linq.Enumerable.Max(laps_led); }
		public int GetPlaceByCar(int car) { return System.Array.IndexOf(car_by_place, car); }
		public int GetLapsAccruedByCar(int car) { return 10; }
		public int GetLapsDownByCar(int car) { return 0; }
		public float GetRaceTimeByCar(int car) { return race_time[car]; }
		public int GetCarByPlace(int place) { return car_by_place[place]; }
	}

	[Fact]
	public void ResultsFollowTheFinishingOrderAndOnlyFirstPlaceIsAWin()
	{
		var field = new RaceCarPassportListSupplier(make_field());
		var rr = new RaceResultsHandler(null, null, new TrackRecord());
		var input = new PlayerRaceResult.PRInput { car = 0, track_rating = 80, track_length = 1.5f };

		// Race times are indexed by car. Car 2 wins, player car 0 is second and car 1 third. Cars
		// 1 and 2 each led 3 laps, the most, so both are flagged.
		var second = new FinishOrder { car_by_place = new[] { 2, 0, 1 }, laps_led = new[] { 0, 3, 3 }, race_time = new[] { 601.5f, 603f, 600f } };
		rr.NotifyRaceFinished(field, second, input, default(NHostData.DamageReport));
		var p = rr.GetPlayerResult();
		Assert.Equal(new[] { 2, 0, 1 }, new[] { rr.GetResult(0).car, rr.GetResult(1).car, rr.GetResult(2).car });
		Assert.Equal(new ParticipantId(2), rr.GetResult(0).passport.participant_id);
		// The game walks every car's passport, the pace car's included; its look picks the pace car.
		Assert.False(((ICarPassportListSupplier)field).GetPassport(3).participant_id.IsValid());
		Assert.True(((ICarPassportListSupplier)field).GetPassport(3).appearance_id == CarAppearanceId.PACE_CAR_ID);
		Assert.True(rr.GetResult(0).led_the_most_laps && rr.GetResult(2).led_the_most_laps);
		Assert.Equal(0, p.GetWinsIncrease());
		// The up delta matches the player's 603 minus the winner's 601.5.
		Assert.Equal(1.5f, p.PosUpRaceTimeDelta);
		Assert.Equal(1.5f, p.PosDownRaceTimeDelta);

		var win = new FinishOrder { car_by_place = new[] { 0, 1, 2 }, laps_led = new[] { 6, 0, 0 }, race_time = new[] { 600f, 601f, 602f } };
		// The same handler is reused, so the player's counts build up: two races and one win after
		// this call.
		rr.NotifyRaceFinished(field, win, input, default(NHostData.DamageReport));
		Assert.True(p.GetWonLastRace());
		Assert.Equal(2, p.GetRacesIncrease());
		Assert.Equal(1, p.GetWinsIncrease());
		// As the winner the player has no car ahead, and the up delta comes out as -1.
		Assert.Equal(-1f, p.PosUpRaceTimeDelta);
		Assert.True(p.RecentLedTheMostLaps);
	}

	[Fact]
	public void OnlyTheLongIntroRollingStartWaitsForThePitStalls()
	{
		NHostData.IPitInfoProvider seven = new CPitInfoProvider(null, 7);
		NHostData.IPitInfoProvider eight = new CPitInfoProvider(null, 8);
		// A normal rolling start gives 5.5 s; the long intro gives 32.5 s for both providers.
		Assert.Equal(5.5f, seven.CalcRollingStartTime(false));
		Assert.Equal(32.5f, seven.CalcRollingStartTime(true));
		Assert.Equal(32.5f, eight.CalcRollingStartTime(true));
	}

	static EventInfo make_event(string json)
	{
		var ev = ScriptableObject.CreateInstance<EventInfo>();
		// TestGame.Populate is given single-quoted JSON in these tests.
		TestGame.Populate(json, ev);
		return ev;
	}

	[Fact]
	public void RaceLengthScalesTheEventLapsAndStageBreaksButKeepsTheMinimumLaps()
	{
		var ev = make_event("{'_event_laps':{'heat':8,'bMain':20,'mainEvent':200},'_stage_laps':{'stageEndLaps':[60,120]}}");
		// LENGTH_4 turns the 200 main-event laps into 50 and bMain 20 into 5; the heat comes out
		// at 3 rather than a quarter of 8.
		var laps = TrackSettingsConfig.GetRaceLengthInfo(TrackSettingsConfig.RaceLengthType.LENGTH_4).GetLapCountForEvent(ev);
		Assert.Equal(50, laps.GetMainEventLaps());
		Assert.Equal(5, laps.bMain);
		Assert.Equal(3, laps.heat);

		// Breaks at laps 60 and 120 of 200 scale to 15 and 30 of 50, and two breaks give three
		// stages.
		var stages = StageConfiguration.CreateFromEventInfo(ev, laps.GetMainEventLaps());
		Assert.Equal(3, stages.stage_cnt);
		Assert.Equal(new[] { 15, 30 }, new[] { stages.end_lap[0], stages.end_lap[1] });
		Assert.True(stages.IsEnabled() && stages.IsValid());
		// Without _stage_laps, stages are disabled.
		Assert.False(StageConfiguration.CreateFromEventInfo(make_event("{'_event_laps':{'mainEvent':200}}"), 50).IsEnabled());
	}

	[Fact]
	public void AnEventsHeatRulesNumberEachHeatAndMainInTheirOwnSequence()
	{
		var ev = make_event("{'_rules_overrides':{'m_packSizeOverride':{'carCount':24},'m_heatRules':{'stages':[" +
			"{'name':'Heat 1','stage_type':0},{'name':'Last Chance','stage_type':1},{'name':'Dash','stage_type':2},{'name':'B Main','stage_type':6},{'name':'A Main','stage_type':7}]}}}");
		// The pack size override of 24 is returned for a qualifying event.
		Assert.Equal(24, DORNEMEXOptionsHub.GetRealPackSizeForEvent(ev, PackSizeRules.EventType.QUALIFY));

		// HeatHelper reads the global hub that Create installs from this event's heat rules.
		DORNEMEXOptionsHub.Create(ev);
		try {
			Assert.Equal(1, HeatHelper.FindStageSequenceIndex(HeatRules.SimpleStageType.HEAT, 1));
			Assert.Equal(1, HeatHelper.FindStageSequenceIndex(HeatRules.SimpleStageType.MAIN, 4));
			// Stage 4 is MAIN sequence 1. Stage 2 gets -1 because it does not count as a MAIN, and
			// FindStageByTypeAndSequence maps MAIN sequence 1 back to stage 4.
			Assert.Equal(-1, HeatHelper.FindStageSequenceIndex(HeatRules.SimpleStageType.MAIN, 2));
			Assert.Equal(4, HeatHelper.FindStageByTypeAndSequence(HeatRules.SimpleStageType.MAIN, 1));
			Assert.Equal("A Main", HeatHelper.GetStageName(4));
		} finally {
			DORNEMEXOptionsHub.GetGlobal().Destroy();
		}
	}
}
