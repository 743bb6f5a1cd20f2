/*
 * Drives the challenge menus and the scenario loader through the test harness and checks what they
 * hand back. The menu tests build a handler and run it through TestScreen.Run on a screen carrying
 * a payload and one simulated button press, then read the handler's return value. The scenario
 * tests deserialize JSON into the scenario's serialized data and pass it to a scenario component
 * on a new GameObject. Each test builds its own handler or scenario, so nothing is shared between
 * tests.
 */
using System.Collections;
using System.Collections.Generic;
using DORNEMEX;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Challenge_Selection;
using DORNEMEX.UI.Screens.Challenge_SourceSelection;
using DORNEMEX.Utility.Coroutines;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class ChallengeTests
{
	/// <summary>
	/// Wraps the handler in a TestScreen whose payload is the screen's input object, so a test only
	/// chooses the handler, the payload and which button is pressed.
	/// </summary>
	static void run(IMachScreenHandler handler, object payload, MachUIInputState input)
	{
		TestScreen.Run(handler, new TestScreen { payload = payload }, input);
	}

	/// <summary>
	/// The payload pairs a pack with an is_store flag. Across the tests, a pack on a non-store card
	/// gives SELECT_CHALLENGE, a store card with no pack gives STORE, and a store card that also
	/// carries a pack gives EXIT.
	/// </summary>
	static Challenge_SourceSelectionReturn pick_source(IScenarioPack pack, bool is_store, MachUIInputState input)
	{
		var handler = new Challenge_SourceSelectionHandler();
		run(handler, new Challenge_SourceSelection.EventOrShop { scenario_pack = pack, is_store = is_store }, input);
		return handler.GetReturnValue();
	}

	// A scenario as the pack builds it from one of its files.
	static DORNEMEXScenario load_scenario(string json)
	{
		var data = JsonConvert.DeserializeObject<DORNEMEXScenario.SerializedData>(json);
		var scenario = new GameObject("scenario", typeof(DORNEMEXScenario)).GetComponent<DORNEMEXScenario>();
		// Set returns a bool, and asserting it here makes rejected JSON fail the test at load time
		// rather than later inside a getter.
		Assert.True(((ISerializableScenarioObject)scenario).Set(data));
		return scenario;
	}

	[Fact]
	public void PickingAPackOpensItsChallengesAndAStoreCardOpensTheStore()
	{
		// An empty scenario_paths list means the pack names no scenario files; the assert at 43
		// checks only that the same pack object comes back.
		IScenarioPack pack = new ScenarioPack(new ScenarioPackConfiguration { pack_name = "Rookie", scenario_paths = new List<string>() });

		var ret = pick_source(pack, false, new MachUIInputState { ACCEPT_BTN = true });
		Assert.Equal(Challenge_SourceSelectionReturn.ReturnValue.SELECT_CHALLENGE, ret.selection);
		Assert.Same(pack, ret.scenario_selection);

		ret = pick_source(null, true, new MachUIInputState { ACCEPT_BTN = true });
		Assert.Equal(Challenge_SourceSelectionReturn.ReturnValue.STORE, ret.selection);
		Assert.Null(ret.scenario_selection);
	}

	[Fact]
	public void LeavingPackSelectionOrPickingAnUnclearCardExits()
	{
		IScenarioPack pack = new ScenarioPack(new ScenarioPackConfiguration { scenario_paths = new List<string>() });

		var ret = pick_source(pack, false, new MachUIInputState { CANCEL_BTN = true });
		Assert.Equal(HandlerAction.HA_BACK, ret.actionToExit);
		Assert.Equal(Challenge_SourceSelectionReturn.ReturnValue.EXIT, ret.selection);

		// Accept on a card that is both a store card and carries a pack matches neither selection.
		// The handler exits with HA_ACCEPT, EXIT and no pack, which differs from the HA_BACK that
		// cancel gives.
		ret = pick_source(pack, true, new MachUIInputState { ACCEPT_BTN = true });
		Assert.Equal(HandlerAction.HA_ACCEPT, ret.actionToExit);
		Assert.Equal(Challenge_SourceSelectionReturn.ReturnValue.EXIT, ret.selection);
		Assert.Null(ret.scenario_selection);
	}

	[Fact]
	public void BackingOutOfTheChallengeListReturnsToPackSelection()
	{
		// Cancel alone must give HA_BACK with next_state NONE for the null and -1 constructor
		// arguments and payload 0 used here.
		var handler = new Challenge_SelectionHandler(null, -1);
		run(handler, 0, new MachUIInputState { CANCEL_BTN = true });

		Assert.Equal(HandlerAction.HA_BACK, handler.GetReturnValue().actionToExit);
		Assert.Equal(Challenge_SelectionReturn.STATE.NONE, handler.GetReturnValue().next_state);
	}

	[Fact]
	public void AScenarioFileGivesItsCarsInOrderAndItsWinningPlace()
	{
		// Condition 0 with val 5 must give a winning threshold of 5. An empty driver_number marks
		// car 2 as a random driver, while "24" makes car 1 a fixed driver; car 0 is the player.
		DORNEMEXScenario scenario = load_scenario(@"{
			""name"": ""Beat the veteran"", ""lap_count"": 12, ""event_id"": { ""m_val"": ""EV_7"" },
			""display"": { ""friendlyName"": ""Veteran"" },
			""serialized_condition"": { ""condition"": 0, ""val"": 5 },
			""serialized_cars"": [
				{ ""name"": ""me"", ""is_player"": true, ""driver_number"": """" },
				{ ""name"": ""rival"", ""driver_number"": ""24"" },
				{ ""name"": ""field"", ""driver_number"": """" } ] }");

		Assert.Equal(12, scenario.GetLapCount());
		Assert.Equal(EventId.FabricateEventId("EV_7"), scenario.GetEventId());
		Assert.Equal(5, scenario.GetWinningFinishPositionThreshold());

		// The cars must come back in JSON order: player first, then rival, then field.
		List<DORNEMEXScenarioCar> cars = scenario.GetScenarioCars();
		Assert.Equal(3, cars.Count);
		Assert.True(cars[0].IsPlayer());
		Assert.False(cars[1].IsRandomDriver());
		Assert.Equal("24", cars[1].GetDriverNumber());
		Assert.True(cars[2].IsRandomDriver());
		Assert.False(cars[2].IsPlayer());
	}

	[Fact]
	public void AScenarioWithoutConditionsIsPassedAndHasNoWinningPlace()
	{
		// With no serialized_condition and no serialized_cars, the threshold must be -1,
		// CheckResult must pass, and the car list must be empty rather than null.
		DORNEMEXScenario scenario = load_scenario(@"{ ""name"": ""Free run"", ""lap_count"": 3 }");

		Assert.Equal(-1, scenario.GetWinningFinishPositionThreshold());
		Assert.True(scenario.CheckResult());
		Assert.Empty(scenario.GetScenarioCars());
		// Set must refuse any payload that is not SerializedData, here a plain string, by
		// returning false.
		Assert.False(((ISerializableScenarioObject)scenario).Set("not scenario data"));
	}

	[Fact]
	public void AScenarioWithoutConditionsIsWrittenBackWithoutOne()
	{
		DORNEMEXScenario scenario = load_scenario(@"{ ""name"": ""Free run"", ""lap_count"": 3 }");

		// Get returns object, so the result is cast back to the serialized form before its fields
		// are read.
		var data = (DORNEMEXScenario.SerializedData)((ISerializableScenarioObject)scenario).Get();
		Assert.Equal("Free run", data.name);
		Assert.Equal(3, data.lap_count);
		Assert.Null(data.serialized_condition);
		// Round trip through JSON: the null condition must survive serialization, and reloading
		// must still give the -1 threshold.
		Assert.Equal(-1, load_scenario(JsonConvert.SerializeObject(data)).GetWinningFinishPositionThreshold());
	}
}
