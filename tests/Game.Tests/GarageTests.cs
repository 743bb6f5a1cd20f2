/*
 * Tests how garage setups are chosen, stored, forced, saved, handed to the physics and edited
 * through option controls. Each test calls start first, which resets the game and clears any
 * forced setup, and most use a fresh track id so choices from other tests do not apply.
 * GarageSetupManager reads and writes its choices and custom setups through the player state's
 * selection table and its GarageSetupWarehouse, keyed by league, track, player index and slot.
 * Tests that need the main menu's state swap it into GSProxy through reflection and restore the
 * previous state in a finally block.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DORNEMEX;
using DORNEMEX.GameState;
using DORNEMEX.Globals;
using DORNEMEX.Utility.FileIO;
using DORNEMEX.Utility.MemCard;
using UnityEngine;
using Xunit;

public class GarageTests
{
	/// <summary>
	/// Every test keys its choices and stored setups by this one league, so the tests are kept
	/// apart by track ids alone.
	/// </summary>
	static readonly LeagueId LEAGUE = LeagueId.FabricateLeagueId("GarageCup");

	// The game's start and its game state's player state, with no setup forced.
	static PlayerState start()
	{
		PlayerState player = TestGame.Start();
		// GetSelectedSetupIdx returns a forced index over the stored choice, so a setup left
		// forced would change what the other tests read.
		GarageSetupForcer.ClearForcedSetup();
		return player;
	}

	static TrackId new_track()
	{
		// The random suffix makes a distinct track each call, so it has no stored choice and
		// starts at the default index, 4 in these tests.
		return TrackId.FabricateTrackId("GarageTrack-" + Path.GetRandomFileName());
	}

	// The race's event, on a track with no setup data, and the car data provider the race makes.
	static CarDataProvider race_on_plain_track()
	{
		var ev = ScriptableObject.CreateInstance<EventInfo>();
		set(ev, "_track", ScriptableObject.CreateInstance<TrackInfo>());
		DORNEMEXOptionsHub.Create(ev);
		return new CarDataProvider();
	}

	// The main menu's game state, which keeps custom setups in the player state. Its persona
	// list needs league data, which the tests do not have, so its constructor is not run.
	static void in_main_menu(System.Action job)
	{
		// GetUninitializedObject skips NullGameState's constructor, and the finally block puts the
		// previous state back even when an assertion inside job throws.
		FieldInfo f = typeof(GSProxy).GetField("m_game_state", BindingFlags.Instance | BindingFlags.NonPublic);
		GSProxy proxy = Object.FindObjectOfType<GSProxy>();
		object was = f.GetValue(proxy);
		f.SetValue(proxy, System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(NullGameState)));
		try { job(); }
		finally { f.SetValue(proxy, was); }
	}

	[Fact]
	public void AChosenCustomSetupIsEditedAndKeptForTheNextRaceAtThatTrack()
	{
		start();
		race_on_plain_track();
		TrackId track = new_track();
		in_main_menu(() =>
		{
			var garage = new GarageSetupManager(track, 1, LEAGUE);
			Assert.Equal(GarageSetupManager.GetDefaultSetupIndex(), garage.GetSelectedSetupIdx(0));

			// The first adjustable index plus one picks the Qualify custom slot, as the assertions
			// below show through its slot and its name "Custom Qualify".
			garage.SetSelectedSetupIdx(0, GarageSetupManager.GetFirstAdjustableSetupIndex() + 1);
			NHostData.GarageSetup s = garage.GetCurrentSetupInfo(0).setup;
			s.brake_bias = 0.58f;
			// The edited copy only reaches the store through SetCurrentSetup.
			garage.SetCurrentSetup(0, s);

			// A second manager on the same track reads the same choice and edit, so both are kept
			// in the player state and not in the manager.
			GarageSetupManager.EditorInfo next = new GarageSetupManager(track, 1, LEAGUE).GetCurrentSetupInfo(0);
			Assert.Equal(GarageSetupWarehouse.Slot.Qualify, next.slot);
			Assert.True(next.adjustable);
			Assert.Equal("Custom Qualify", next.name);
			// Setup names count from one: index 8 is "Recommended 9".
			Assert.Equal("Recommended 9", GarageSetupManager.GetSetupName(8));
			Assert.Equal(0.58f, next.setup.brake_bias);
		});
	}

	[Fact]
	public void TheSetupChoiceIsThePlayerStatesPerTrackAndPlayerAndAPresetCannotBeChanged()
	{
		PlayerState player = start();
		race_on_plain_track();
		TrackId track = new_track();
		var garage = new GarageSetupManager(track, 2, LEAGUE);
		garage.SetSelectedSetupIdx(0, 2);
		// Neither 11 nor -1 is kept: the stored choice stays 2.
		garage.SetSelectedSetupIdx(0, 11);
		garage.SetSelectedSetupIdx(0, -1);

		Assert.Equal(2, player.GetTrackSetupSelection(LEAGUE, track, 0));
		Assert.Equal(2, new GarageSetupManager(track, 2, LEAGUE).GetSelectedSetupIdx(0));
		// Player 1 was never given a choice, so it reads 4, the same as an untouched track.
		Assert.Equal(4, new GarageSetupManager(track, 2, LEAGUE).GetSelectedSetupIdx(1));
		Assert.Equal(4, new GarageSetupManager(new_track(), 1, LEAGUE).GetSelectedSetupIdx(0));

		var changed = new NHostData.GarageSetup { brake_bias = 0.7f };
		// Index 2 is a preset, so this write is dropped.
		garage.SetCurrentSetup(0, changed);
		Assert.NotEqual(0.7f, garage.GetCurrentSetupInfo(0).setup.brake_bias);
		var key = new GarageSetupWarehouse.Key(track, LEAGUE, 0, GarageSetupWarehouse.Slot.Race);
		var none = new GarageSetupWarehouse.Value(default(NHostData.GarageSetup));
		// GetSetup hands back the fallback object itself when the key has nothing stored, which
		// Assert.Same checks.
		Assert.Same(none, player.GetGarageSetupWarehouse().GetSetup(none, key));
	}

	[Fact]
	public void ALobbysForcedSetupStartsTheRaceWhileEachTracksOwnChoiceIsStillRead()
	{
		start();
		TrackId track = new_track();
		new GarageSetupManager(track, 1, LEAGUE).SetSelectedSetupIdx(0, 1);
		// The forced index 7 wins over the stored 1 for GetSelectedSetupIdx, while
		// GetSavedSetupIndex still reads each track's own stored value.
		GarageSetupForcer.SetForcedSetup(7);
		try
		{
			Assert.Equal(7, new GarageSetupManager(track, 1, LEAGUE).GetSelectedSetupIdx(0));
			Assert.Equal(1, GarageSetupManager.GetSavedSetupIndex(0, track, LEAGUE));
			Assert.Equal(4, GarageSetupManager.GetSavedSetupIndex(0, new_track(), LEAGUE));
		}
		finally
		{
			// Cleared in finally so a failed assertion does not leave 7 forced for later tests.
			GarageSetupForcer.ClearForcedSetup();
		}
	}

	[Fact]
	public void CustomSetupsAndSetupChoicesSurviveTheSaveSerializer()
	{
		PlayerState player = start();
		IMemCardSavable savable = player;
		TrackId track = new_track();
		var key = new GarageSetupWarehouse.Key(track, LEAGUE, 0, GarageSetupWarehouse.Slot.Qualify);
		var s = new NHostData.GarageSetup { brake_bias = 0.61f };
		s.wheel_lf.camber = -2.5f;
		player.GetGarageSetupWarehouse().SetSetup(key, new GarageSetupWarehouse.Value(s));
		player.SetTrackSetupSelection(LEAGUE, track, 0, 10);

		// Both halves of the save go through JSON and come back as plain deserialized objects, so
		// the load must accept that form and not the objects the save made.
		object agnostic = round_trip(savable.GetSaveDataGameYearAgnostic());
		object dependent = round_trip(savable.GetSaveDataGameYearDependent());
		// Clearing the state means the assertions below can only pass on data restored by the
		// loads.
		player.GetGarageSetupWarehouse().Clear();
		player.SetTrackSetupSelection(LEAGUE, track, 0, 0);

		Assert.True(savable.NotifyLoadGameYearAgnostic(agnostic));
		Assert.True(savable.NotifyLoadGameYearDependent(dependent));
		var none = new GarageSetupWarehouse.Value(default(NHostData.GarageSetup));
		NHostData.GarageSetup loaded = player.GetGarageSetupWarehouse().GetSetup(none, key).setup;
		// AreEqual compares the whole setup, so the left-front camber of -2.5 must survive as well
		// as the brake bias.
		Assert.True(NHostData.GarageSetup.AreEqual(s, loaded));
		Assert.Equal(10, player.GetTrackSetupSelection(LEAGUE, track, 0));
	}

	static object round_trip(object data)
	{
		var serializer = new JsonStreamSerializer();
		var stream = new MemoryStream();
		serializer.Serialize(stream, data);
		// The stream is rewound after writing; without it the read starts at its end.
		stream.Position = 0;
		return serializer.Deserialize<object>(stream);
	}

	[Fact]
	public void ThePhysicsGetsEachPlayersChosenSetupAndTheAIGetsTheTracksSetupAndStockParts()
	{
		start();
		CarDataProvider provider = race_on_plain_track();
		// A car number is a position in this list: 0 is the AI car, 1 is player 0 and 2 is player
		// 1.
		CarList.GetGlobal().SetParticipants(new List<CarEntry> { new AICarEntry(null), new PlayerCarEntry(0, null), new PlayerCarEntry(1, null) });
		provider.SetPlayerSetup(0, new NHostData.GarageSetup { wedge = 3f });
		NHostData.ICarDataProvider physics = provider;

		physics.GetSetupByCarNumber(out NHostData.GarageSetup player_setup, 1);
		physics.GetSetupByCarNumber(out NHostData.GarageSetup other_player_setup, 2);
		physics.GetSetupByCarNumber(out NHostData.GarageSetup ai_setup, 0);
		physics.GetUpgradesByCarNumber(out NHostData.CarUpgrades ai_parts, 0);
		Assert.Equal(3f, player_setup.wedge);
		// Player 1 was given no setup, so car 2 gets a wedge of 0.
		Assert.Equal(0f, other_player_setup.wedge);
		Assert.Equal(0f, ai_setup.wedge);
		// The AI car's parts are valid stock parts, with power and pit crew factors of 1.
		Assert.True(ai_parts.valid);
		Assert.Equal(1f, ai_parts.power_factor);
		Assert.Equal(1f, ai_parts.pitcrew_accuracy);
	}

	// Sets a serialized field as the engine does when it loads the scene.
	static void set(object target, string field, object value)
	{
		// GetField with NonPublic does not return private fields declared on base types, so each
		// base type is searched in turn.
		for (var t = target.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f != null) { f.SetValue(target, value); return; }
		}
		// A misspelled field name fails the test here instead of passing silently.
		throw new System.MissingFieldException(target.GetType().Name, field);
	}

	static ListGarageOptionController option(GarageOptionListController.SetupElement element)
	{
		var go = new GameObject("option");
		var o = go.AddComponent<ListGarageOptionController>();
		set(o, "m_option_title", new GameObject("title").AddComponent<TMPro.TextMeshProUGUI>());
		set(o, "m_option_field", new GameObject("field").AddComponent<TMPro.TextMeshProUGUI>());
		var animator = go.AddComponent<Animator>();
		animator.Play("Idle");
		set(o, "m_animator", animator);
		set(o, "m_setup_element", element);
		return o;
	}

	[Fact]
	public void AGarageOptionStepsThroughItsListWithinItsEndsAndWritesItsSetupField()
	{
		// Wedge shown 40% to 60% in steps of 5, for true values 0.4 to 0.6.
		var items = ScriptableObject.CreateInstance<NormalizedGarageItems>();
		// With a true maximum of 1 shown as 100, a true value shows as its hundredfold percentage,
		// and the limits and step give the list 40, 45, 50, 55 and 60.
		foreach (var kv in new Dictionary<string, object> { { "_trueMax", 1f }, { "_displayMax", 100f }, { "_limitMin", 40f }, { "_limitMax", 60f }, { "_step", 5f }, { "_suffix", "%" } })
			set(items, kv.Key, kv.Value);
		ListGarageOptionController wedge = option(GarageOptionListController.SetupElement.WEDGE);
		ListGarageOptionController camber = option(GarageOptionListController.SetupElement.LF_CAMBER);
		wedge.Setup(0.52f, items, true);
		// Set up with no items and false, the camber option shows no value.
		camber.Setup(-1f, null, false);
		Assert.Equal("- - -", get_field_text(camber));

		// 0.52 shows as 52%, between two entries; one step right lands on the next entry, 55%.
		wedge.Right();
		Assert.Equal("55%", get_field_text(wedge));
		wedge.Right();
		// From 55% the second step reaches 60%, and the third stops there at the top end.
		wedge.Right();
		Assert.Equal(0.6f, wedge.GetValue(), 4);
		wedge.Left();
		Assert.Equal(0.55f, wedge.GetValue(), 4);

		var panel = new GameObject("panel").AddComponent<GarageOptionListController>();
		set(panel, "m_list_options", new[] { wedge, camber });
		// With its object turned off, the camber option leaves the passed camber at 0 and does not
		// write its -1, while the wedge writes 0.55 and trim keeps its 2.
		camber.gameObject.SetActive(false);
		NHostData.GarageSetup s = panel.ApplySettings(new NHostData.GarageSetup { wedge = 0.5f, trim = 2f });
		Assert.Equal(0.55f, s.wedge, 4);
		Assert.Equal(2f, s.trim);
		Assert.Equal(0f, s.wheel_lf.camber);
	}

	[Fact]
	public void AGarageOptionShowsAnArrowForEachWayItCanStillStep()
	{
		// Wedge 40% or 45%: a list of two entries.
		var items = ScriptableObject.CreateInstance<NormalizedGarageItems>();
		foreach (var kv in new Dictionary<string, object> { { "_trueMax", 1f }, { "_displayMax", 100f }, { "_limitMin", 40f }, { "_limitMax", 45f }, { "_step", 5f }, { "_suffix", "%" } })
			set(items, kv.Key, kv.Value);
		ListGarageOptionController wedge = option(GarageOptionListController.SetupElement.WEDGE);
		var left = new GameObject("left");
		var right = new GameObject("right");
		set(wedge, "m_leftArrow", left);
		set(wedge, "m_rightArrow", right);
		wedge.Setup(0.4f, items, true);
		try
		{
			// The arrows are shown or hidden only when a frame runs, so each check follows a step;
			// at 40%, the lower end, only the right arrow shows.
			StandInPlayer.Step();
			Assert.False(left.activeSelf);
			Assert.True(right.activeSelf);
			wedge.Right();
			StandInPlayer.Step();
			Assert.True(left.activeSelf);
			Assert.False(right.activeSelf);
			wedge.Left();
			StandInPlayer.Step();
			Assert.False(left.activeSelf);
			Assert.True(right.activeSelf);
		}
		finally
		{
			// The objects are destroyed in finally so they do not stay in the scene for later
			// tests.
			foreach (var go in new[] { wedge.gameObject, left, right })
				Object.DestroyImmediate(go);
		}
	}

	static string get_field_text(ListGarageOptionController o)
	{
		// The text field is declared on the generic base type, so it is read through
		// APittingOptionController<float>; null is returned when the field holds no text
		// component.
		return typeof(APittingOptionController<float>).GetField("m_option_field", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o) is TMPro.TextMeshProUGUI t ? t.text : null;
	}
}
