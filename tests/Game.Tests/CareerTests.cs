/*
 * Tests career bookkeeping: fan totals, relationship scores, company manager teams and schedules,
 * the saved player look, incentive contracts and payouts, and star ratings. Assets come from
 * ScriptableObject.CreateInstance, and the set helper fills their private serialized fields as if
 * they had been loaded. The save tests capture a block, change the state, then load the block back
 * to show that loading replaces what was held.
 */
using System.Collections.Generic;
using System.Reflection;
using DORNEMEX;
using DORNEMEX.CharacterManager;
using DORNEMEX.Game;
using DORNEMEX.GameData;
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.Utility.MemCard;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class CareerTests
{
	// Sets a serialized field as the engine would when it loads the asset.
	static void set(object target, string field, object value)
	{
		// Walks up the base types because GetField does not return private fields declared on a
		// base class. A missing field throws, so a renamed field fails the test.
		for (var t = target.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f != null) { f.SetValue(target, value); return; }
		}
		throw new System.MissingFieldException(target.GetType().Name, field);
	}

	/// <summary>
	/// Type and position go on a new GoalInfo asset, and the race count goes on the goal that wraps
	/// it.
	/// </summary>
	static IncentiveGoal goal(GoalType type, int position, int races)
	{
		var info = ScriptableObject.CreateInstance<GoalInfo>();
		set(info, "m_type", type);
		set(info, "m_position", position);
		var g = new IncentiveGoal();
		set(g, "m_goal", info);
		set(g, "m_races", races);
		return g;
	}

	[Fact]
	public void FanCountIsPinnedAtTheMaximumAndSurvivesASaveRoundTrip()
	{
		var fans = new FansTracker();
		fans.AddFans(999999990);
		// 999,999,990 plus 100 would be 1,000,000,090, so the total is expected to stop at
		// 999,999,999.
		fans.AddFans(100);
		Assert.Equal(999999999, fans.GetFanCount());

		var loaded = new FansTracker();
		Assert.True(loaded.NotifyLoad(fans.GetSaveData()));
		Assert.Equal(999999999, loaded.GetFanCount());
		Assert.False(loaded.NotifyLoad(null));
	}

	[Fact]
	public void LoadedRelationshipScoresReplaceTheScoresAlreadyHeld()
	{
		var ace = PersonaId.FabricatePersonaId("ACE");
		var bo = PersonaId.FabricatePersonaId("BO");
		var relations = new RelationManager();
		relations.AdjustScore(ace, -30);
		object saved = relations.GetRelationManagerSaveData();

		relations.AdjustScore(ace, 50);
		relations.AdjustScore(bo, 20);
		// ACE and BO were adjusted after the snapshot was taken. Loading it must put ACE back to
		// -30 and BO to 0, so the load replaces the table instead of merging into it.
		Assert.True(relations.NotifyRelationManagerLoad(saved));
		Assert.Equal(-30, relations.GetRelationshipScore(ace));
		Assert.Equal(0, relations.GetRelationshipScore(bo));
	}

	[Fact]
	public void ACompanyTeamHoldsOneManagerPerTypeAndNoneForOtherTypes()
	{
		ICompanyManagerTeam team = new CompanyManagerTeam();
		var business = ScriptableObject.CreateInstance<BusinessManagerInfo>();
		business.SetId(7);
		var facility = ScriptableObject.CreateInstance<FacilityManagerInfo>();

		team.AssignManager(DORNEMEX.CompanyManagerType.BUSINESS, business);
		team.AssignManager(DORNEMEX.CompanyManagerType.FACILITY, facility);
		// A manager given for a slot of another type is expected to leave that slot empty.
		team.AssignManager(DORNEMEX.CompanyManagerType.SPONSORSHIP, business);

		Assert.Equal(7, team.GetManager(DORNEMEX.CompanyManagerType.BUSINESS).GetId());
		Assert.Equal(DORNEMEX.CompanyManagerType.FACILITY, team.GetManager(DORNEMEX.CompanyManagerType.FACILITY).GetManagerType());
		Assert.Null(team.GetManager(DORNEMEX.CompanyManagerType.SPONSORSHIP));

		team.RemoveManager(DORNEMEX.CompanyManagerType.BUSINESS);
		Assert.Null(team.GetManager(DORNEMEX.CompanyManagerType.BUSINESS));
	}

	[Fact]
	public void ThePlayersOwnLookIsSavedAndOnlyItsOwnBlockIsLoadedBack()
	{
		// Saved and loaded through its memory-card interface rather than the static setters, while
		// the state itself lives in the shared singleton.
		IMemCardSavable savable = BaseSingleton<CareerCharacterState>.Instance;
		CareerCharacterState.SetCharacterState(new CharacterState { OutfitMatIdx = 3, HatMatIdx = 5 }, false);
		Assert.True(CareerCharacterState.IsValid());
		object block = savable.GetSaveDataGameYearAgnostic();

		CareerCharacterState.SetCharacterState(CharacterState.GetDefaultCharacter(), true);
		// A block of the wrong type is refused with false and leaves the default look in place.
		Assert.False(savable.NotifyLoadGameYearAgnostic("not a look"));
		Assert.True(CareerCharacterState.IsDefaultCharacter());

		Assert.True(savable.NotifyLoadGameYearAgnostic(block));
		Assert.Equal(3, CareerCharacterState.GetCharacterState().OutfitMatIdx);
		Assert.Equal(5, CareerCharacterState.GetCharacterState().HatMatIdx);
		Assert.False(CareerCharacterState.IsDefaultCharacter());
	}

	[Fact]
	public void TheScheduleOffersTheManagerOfTheHighestEarningsStepReached()
	{
		var schedule = ScriptableObject.CreateInstance<CompanyManagerSchedule>();
		var first = ScriptableObject.CreateInstance<BusinessManagerInfo>();
		var second = ScriptableObject.CreateInstance<FacilityManagerInfo>();
		var third = ScriptableObject.CreateInstance<BusinessManagerInfo>();
		set(schedule, "m_schedule", new List<CompanyManagerSchedule.Entry> {
			new CompanyManagerSchedule.Entry { earnings = 1000, manager = first },
			new CompanyManagerSchedule.Entry { earnings = 5000, manager = second },
			new CompanyManagerSchedule.Entry { earnings = 20000, manager = third },
		});
		// Ids are assigned here, before any lookup by id. The checks below find second at id 1 and
		// nothing at id 3, one past the last entry.
		schedule.InitManagerIds();

		// Earnings steps act as inclusive lower bounds: 999 reaches none, 1000 reaches the first,
		// 19999 stays on the second, and int.MaxValue reaches the third.
		Assert.Null(schedule.GetScheduledManager(999));
		Assert.Same(first, schedule.GetScheduledManager(1000));
		Assert.Same(second, schedule.GetScheduledManager(19999));
		Assert.Same(third, schedule.GetScheduledManager(int.MaxValue));
		Assert.Same(second, ((ICompanyManagerList)schedule).GetCompanyManagerById(1));
		Assert.Null(((ICompanyManagerList)schedule).GetCompanyManagerById(3));
	}

	[Fact]
	public void AnIncentivePaysOnlyWhenEachGoalIsMetOftenEnoughAndStopsCountingWhenComplete()
	{
		var id = ScriptableObject.CreateInstance<IncentiveIdAsset>();
		JsonConvert.PopulateObject("{\"m_id\":{\"m_val\":\"top5\"}}", id);
		var info = ScriptableObject.CreateInstance<IncentiveInfo>();
		set(info, "m_id_asset", id);
		set(info, "m_races", 4);
		set(info, "m_goals", new List<IncentiveGoal> { goal(GoalType.GT_FINISH_POS, 4, 2), goal(GoalType.GT_LED_A_LAP, 0, 0) });

		// Signed through the player state, counted as the career counts each race, and read back as
		// the race's goal position.
		// The player state's wallet keeps a ledger for each valid league; none are needed here.
		TestGame.Start();
		// Uses the running league manager if there is one, else a new one. Its private valid-id
		// list is emptied only while CareerPlayerState is built, then restored.
		LeagueManager lm = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance as LeagueManager ?? new LeagueManager();
		FieldInfo valid = typeof(LeagueManager).GetField("m_valid_ids", BindingFlags.Instance | BindingFlags.NonPublic);
		object was = valid.GetValue(lm);
		valid.SetValue(lm, new List<LeagueId>());
		var state = new CareerPlayerState();
		valid.SetValue(lm, was);
		ICareerPlayerStateController cps = state;
		cps.SetIncentiveOffer(new IncentiveOffer(null, 0, new Incentive(info, 5000), null, null), null);
		((ICareerPlayerState)state).AcceptIncentiveContract(info.id, null);
		Incentive incentive = cps.GetIncentive(null);
		var race = new PlayerRaceResult(new TrackRecord());
		incentive.UpdateIncentive(race, 4);
		Assert.False(incentive.success);
		Assert.Equal(4, ((ICareerPlayerState)state).GetGoalPos(null));
		// The goal needs 2 hits. The earlier 4 was the first (the history starts with true) and
		// this 0 is the second, so success turns on and GetGoalPos gives -1.
		incentive.UpdateIncentive(race, 0);
		Assert.True(incentive.success);
		Assert.Equal(-1, ((ICareerPlayerState)state).GetGoalPos(null));
		// A met goal stays met: a further top-5 finish shows no target again.
		incentive.UpdateIncentive(race, 0);
		Assert.Equal(-1, ((ICareerPlayerState)state).GetGoalPos(null));
		// The fourth race, a 5, misses but ends the 4-race span, so the incentive completes and
		// keeps its success.
		incentive.UpdateIncentive(race, 5);
		Assert.True(incentive.complete);
		Assert.True(incentive.success);
		Assert.Equal(new[] { true, true, true, false }, incentive.goals[0].performanceHistory);

		// A race after completion is not counted: racesCompleted stays at 4, and successes reads 2
		// against three hits in the history.
		incentive.UpdateIncentive(race, 0);
		Assert.Equal(4, incentive.racesCompleted);
		Assert.Equal(2, incentive.goals[0].successes);
		Assert.Equal("top5", incentive.id.ToString());
	}

	[Fact]
	public void ARaceInALeagueWithNoIncentiveSignedGivesNoIncentiveResult()
	{
		// The career progress of a league whose season is under way, as the career builds it.
		TestGame.Start();
		LeagueManager lm = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance as LeagueManager ?? new LeagueManager();
		FieldInfo valid = typeof(LeagueManager).GetField("m_valid_ids", BindingFlags.Instance | BindingFlags.NonPublic);
		object was = valid.GetValue(lm);
		valid.SetValue(lm, new List<LeagueId>());
		var progress = new CareerProgress(LeagueId.Invalid);
		valid.SetValue(lm, was);
		// GetUninitializedObject skips the constructors, so only the fields set here hold values.
		var season = (SeasonProgress)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(SeasonProgress));
		set(season, "m_season_info", ScriptableObject.CreateInstance<SeasonInfo>());
		var series = (CareerSeriesManager)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(CareerSeriesManager));
		// ModData is a private nested type, so it is created reflectively. Its public
		// seasonProgressBundle field wraps the bare season.
		var mod_data = System.Activator.CreateInstance(typeof(CareerSeriesManager).GetNestedType("ModData", BindingFlags.NonPublic));
		mod_data.GetType().GetField("seasonProgressBundle").SetValue(mod_data, new DORNEMEX.Game.SeasonProgressBundle(season));
		set(series, "m_mod_data", mod_data);
		set(progress, "m_career_series_manager", series);

		// The private method is invoked with a fresh race result and 3. With no incentive signed,
		// the result must stay null.
		typeof(CareerProgress).GetMethod("fill_incentive_result_display", BindingFlags.Instance | BindingFlags.NonPublic)
			.Invoke(progress, new object[] { new PlayerRaceResult(new TrackRecord()), 3 });
		Assert.Null(((ICareerProgress)progress).GetIncentiveResult());
	}

	[Fact]
	public void IncentiveMoneyScalesWithRacesAndTheStandingsStepReached()
	{
		var schedule = ScriptableObject.CreateInstance<IncentivePayoutSchedule>();
		set(schedule, "m_class_payouts", new List<IncentivePayoutSchedule.ClassPayout> {
			new IncentivePayoutSchedule.ClassPayout { offerClass = IncentiveOfferClass.IOC_RANK_B, easyPerRace = 100, mediumPerRace = 200, hardPerRace = 300 },
		});
		set(schedule, "m_standings_steps", new List<IncentivePayoutSchedule.StandingsStep> {
			new IncentivePayoutSchedule.StandingsStep { maxStandingsPosition = 2, payoutFactor = 2f },
			new IncentivePayoutSchedule.StandingsStep { maxStandingsPosition = 9, payoutFactor = 1.5f },
		});

		// 2 races at 300 each for hard make 600. Position 0 is within the first step (up to 2),
		// whose factor is 2, so the payout is 1200.
		Assert.Equal(1200, schedule.CalcPayout(2, IncentiveOfferClass.IOC_RANK_B, IncentiveDifficulty.ID_HARD, 0));
		// 2 × 200 = 400. Position 9 misses the first step but meets the second, factor 1.5, giving
		// 600. Position 10 meets no step, so the easy 200 stays unscaled.
		Assert.Equal(600, schedule.CalcPayout(2, IncentiveOfferClass.IOC_RANK_B, IncentiveDifficulty.ID_MEDIUM, 9));
		Assert.Equal(200, schedule.CalcPayout(2, IncentiveOfferClass.IOC_RANK_B, IncentiveDifficulty.ID_EASY, 10));
		// Rank A has no payout row, so the payout is 0.
		Assert.Equal(0, schedule.CalcPayout(2, IncentiveOfferClass.IOC_RANK_A, IncentiveDifficulty.ID_HARD, 0));

		// Returns the position of the next step that raises the payout: 9 from 15, 2 from 5, and
		// -1 from 0, where no better step is left.
		Assert.Equal(9, schedule.GetNextPayoutIncreasePos(15));
		Assert.Equal(2, schedule.GetNextPayoutIncreasePos(5));
		Assert.Equal(-1, schedule.GetNextPayoutIncreasePos(0));
	}

	static CareerLeagueData.StarRequirementData star(float upgrade, int fans, int wins)
	{
		var r = new CareerLeagueData.StarRequirementData();
		set(r, "m_car_upgrade_percent", upgrade);
		set(r, "m_fan_count", fans);
		set(r, "m_wins", wins);
		return r;
	}

	[Fact]
	public void StarsCountOnlyTheUnbrokenRunOfThresholdsMetFromTheFirst()
	{
		// The third star's thresholds are easier than the second's, which shows that nothing
		// counts past the first missed star.
		var stars = new StarManager(new[] { star(0.1f, 100, 0), star(0.5f, 1000, 1), star(0.2f, 10, 0) }, null);
		var values = new StarDisplay { carUpgradePercent = StarManager.CalcUpgradePercentage(30, 60), fans = 5000, wins = 0 };

		Assert.Equal(0.5f, values.carUpgradePercent);
		// 30 of 60 gives 0.5. These values meet star one, miss star two on wins (0 of 1) and meet
		// star three, yet the count stops at 1. Star two's 1000-fan requirements come next.
		Assert.Equal(1, stars.CalcStars(values, true));
		Assert.Equal(1000, stars.FindCurrentStarRequirements(values, true).fans);
		Assert.Equal(0, stars.CalcStars(values, false));

		values.wins = 1;
		// One win meets star two, so all three stars count and no next requirements remain.
		Assert.Equal(3, stars.CalcStars(values, true));
		Assert.Null(stars.FindCurrentStarRequirements(values, true));
		// 90 of 60 is capped at 1.
		Assert.Equal(1f, StarManager.CalcUpgradePercentage(90, 60));
	}
}
