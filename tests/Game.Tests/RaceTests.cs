using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class RaceTests
{
	static PackSizeRules make_rules(int default_cars, int max_multiplayer_cars)
	{
		var rules = ScriptableObject.CreateInstance<PackSizeRules>();
		JsonConvert.PopulateObject("{\"defaultCarCount\":" + default_cars + ",\"maxMultiplayerCars\":" + max_multiplayer_cars + "}", rules);
		return rules;
	}

	[Fact]
	public void StageWinnerTakesTenPointsAndEachPlaceOneLess()
	{
		Assert.Equal(10, StagePointsHelper.GetPointsForPlace(0));
		Assert.Equal(9, StagePointsHelper.GetPointsForPlace(1));
		Assert.Equal(1, StagePointsHelper.GetPointsForPlace(9));
	}

	[Fact]
	public void StagePointsStopAtZeroPastTheTopTen()
	{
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
		Assert.Equal(16, rules.GetDefaultCarCount(PackSizeRules.EventType.Multiplayer));
		Assert.Equal(16, rules.GetDefaultCarCount(PackSizeRules.EventType.Profiling));
	}
}
