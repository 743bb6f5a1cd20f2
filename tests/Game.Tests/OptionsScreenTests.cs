/*
 * Runs each options page handler against a TestScreen, which serves the values a page asks for, or
 * a payload, and feeds one input state. Tests start the game with TestGame.Start and snapshot the
 * settings objects with keep, restoring them in finally, because handlers write into shared
 * settings data. After the run, each test checks which edits reached the data at once and which
 * waited for SaveChanges, and what CancelChanges put back. The driving page is also built as a
 * scene object with driving_screen and set, so that a custom aid setup goes through the real
 * screen.
 */
using System;
using System.Linq;
using System.Reflection;
using DORNEMEX;
using DORNEMEX.AudioSystem;
using DORNEMEX.GameState;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Options_ControllerSettings;
using DORNEMEX.UI.Screens.Options_DrivingSettings;
using DORNEMEX.UI.Screens.Options_SoundSettings;
using DORNEMEX.UI.Screens.Options_VisualSettings;
using DORNEMEX.UI.Screens.Options_VisualSettingsPC;
using DORNEMEX.Utility.Coroutines;
using TMPro;
using UnityEngine;
using Xunit;

// The options pages as the tabbed options screen joins them: each page asks its screen for the
// edited values, and the tab root's save or discard goes through each page's SaveChanges(false) or
// CancelChanges(false) before one save of the whole game.
public class OptionsScreenTests
{
	// Puts the public fields of `o` back as they are now.
	static Action keep(object o)
	{
		// Only public instance fields are captured, and reference-typed values are kept as
		// references: a nested object comes back as the same object, not as a copy of its
		// contents.
		var fields = o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
		var values = fields.Select(f => f.GetValue(o)).ToArray();
		return () => { for (int i = 0; i < fields.Length; i++) fields[i].SetValue(o, values[i]); };
	}

	static void run(System.Collections.IEnumerator e)
	{
		var it = new NestedCoroutineIterator(e);
		// Steps at most 20 frames; a coroutine that is still running after that is simply left.
		for (int frame = 0; frame < 20 && it.Update(); ++frame) { }
	}

	/// <summary>
	/// Every getter the sound page calls is filled from the current data, so a screen built this
	/// way shows no edits.
	/// </summary>
	static TestScreen sound_screen(Settings.Data data)
	{
		var screen = new TestScreen();
		screen.values["GetMusicVolume"] = data.musicVolume;
		screen.values["GetRaceMusicVolume"] = data.raceMusicVolume;
		screen.values["GetEffectsVolume"] = data.sfxVolume;
		screen.values["GetSpotterVolume"] = data.spotterVolume;
		screen.values["GetJingleVolume"] = data.jingleVolume;
		screen.values["GetJingleName"] = DORNEMEXAudio.jinglePlayer.GetSelectedPlayerJingle();
		screen.values["GetSpotter"] = DORNEMEXAudio.spotterPlayer.GetCurrentSpotter();
		screen.values["GetSpotterOutput"] = data.spotterOutput;
		screen.values["GetCrowdLevel"] = data.sfx_crowdLevel;
		screen.values["GetWallReverb"] = data.sfx_wallReverb;
		screen.values["GetBassBoost"] = data.sfx_bassBoost;
		return screen;
	}

	[Fact]
	public void SoundEditsAreHeardAtOnceAndADiscardPutsTheOpeningValuesBack()
	{
		var data = TestGame.Start().GetSettingsData();
		var restore = keep(data);
		// The boot scene's audio object, woken as MediaTests wakes it (in a save system of its own).
		var cards = typeof(DORNEMEX.Types.BaseSingleton<DORNEMEX.Utility.MemCard.MemCardSystem>).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static);
		object saves = cards.GetValue(null);
		// wake_audio is a private static method of MediaTests, reached by reflection.
		var audio = (DORNEMEXAudio)typeof(MediaTests).GetMethod("wake_audio", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
		try
		{
			var handler = new Options_SoundSettingsHandler();
			// Cancelling with no edits returns HA_BACK.
			TestScreen.Run(handler, sound_screen(data), new MachUIInputState { CANCEL_BTN = true });
			Assert.Equal(HandlerAction.HA_BACK, handler.GetReturnValue().actionToExit);

			int music = data.musicVolume;
			var screen = sound_screen(data);
			// Moves one step up, or down from 10, so the value always differs from the current
			// one.
			screen.values["GetMusicVolume"] = music == 10 ? 9 : music + 1;
			screen.values["GetBassBoost"] = !data.sfx_bassBoost;
			handler = new Options_SoundSettingsHandler();
			TestScreen.Run(handler, screen, new MachUIInputState { RIGHT = true });
			// The data already holds the edited values after the run, before any save.
			Assert.Equal(screen.values["GetMusicVolume"], data.musicVolume);
			Assert.Equal(screen.values["GetBassBoost"], data.sfx_bassBoost);
			// The mixer volume is the setting divided by 10; for example, 7 becomes 0.7, checked
			// to 4 decimal places.
			Assert.Equal(data.musicVolume / 10f, DORNEMEXAudio.mixerManager.GetVolume(Mixer.MUSIC), 4);
			IMachScreenHandler page = handler;
			Assert.True(page.ChangesWereMade());
			run(page.CancelChanges(false));
			Assert.Equal(music, data.musicVolume);
		}
		finally
		{
			UnityEngine.Object.DestroyImmediate(audio.gameObject);
			cards.SetValue(null, saves);
			restore();
		}
	}

	[Fact]
	public void DrivingSettingsReachThePlayerStateOnlyWhenSavedAndKeepTheAddendum()
	{
		var player = TestGame.Start();
		var data = player.GetSettingsData();
		var patch = player.GetSettingsAddenda().GetSettingsAddendum1Data();
		var restore = keep(data);
		var restore_patch = keep(patch);
		try
		{
			// DrivingSettings is looked up by name in the handler's assembly, and its static
			// GetDrivingSettingsFromSettings builds one from data and patch.
			var type = typeof(Options_DrivingSettingsHandler).Assembly.GetType("DORNEMEX.UI.Screens.Options_DrivingSettings.DrivingSettings");
			Func<object> saved = () => type.GetMethod("GetDrivingSettingsFromSettings").Invoke(null, new object[] { data, patch });
			var handler = new Options_DrivingSettingsHandler();
			TestScreen.Run(handler, new TestScreen { payload = saved() }, new MachUIInputState { CANCEL_BTN = true });
			Assert.Equal(HandlerAction.HA_BACK, handler.GetReturnValue().actionToExit);

			var edited = saved();
			// Switches between FEW and NONE so the value is sure to change.
			var practice = patch.aiCarsInPractice == Settings.AICarsInPracticeSetting.FEW ? Settings.AICarsInPracticeSetting.NONE : Settings.AICarsInPracticeSetting.FEW;
			type.GetField("aiCarsInPractice").SetValue(edited, practice);
			type.GetField("aiDraftPartnersEnabled").SetValue(edited, !data.enableDraftBuddies);
			bool buddies = data.enableDraftBuddies;
			IMachScreenHandler page = handler = new Options_DrivingSettingsHandler();
			TestScreen.Run(handler, new TestScreen { payload = edited }, new MachUIInputState());
			Assert.True(page.ChangesWereMade());
			// After the cancel the data is still unchanged. The save that follows reads the edited
			// payload from the screen again, so aiCarsInPractice lands in the addendum and draft
			// buddies in the main data.
			run(page.CancelChanges(false));
			Assert.Equal(buddies, data.enableDraftBuddies);
			run(page.SaveChanges(false));
			Assert.Equal(practice, patch.aiCarsInPractice);
			Assert.Equal(!buddies, data.enableDraftBuddies);
			Assert.False(page.ChangesWereMade());
		}
		finally
		{
			restore();
			restore_patch();
		}
	}

	// Sets a field as the engine does when it loads an object's serialized data.
	static void set(object target, string field, object value)
	{
		// Walks up the base types until one declares the field. A name that no type declares ends
		// in a NullReferenceException once the walk passes object.
		FieldInfo info = null;
		for (Type type = target.GetType(); info == null; type = type.BaseType)
			info = type.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		info.SetValue(target, value);
	}

	// The driving page's screen as its scene holds it: a list with a row for each of the 22 lines
	// it lists, the prompts, the help panel and the aid presets, with every aid adjustable.
	static Options_DrivingSettings driving_screen()
	{
		var screen = new GameObject("Options_DrivingSettings", typeof(RectTransform), typeof(CanvasGroup)).AddComponent<Options_DrivingSettings>();
		var list = new GameObject("List").AddComponent<MachBasicVerticalListController>();
		list.transform.SetParent(screen.transform, false);
		var rows = new GameObject("Rows", typeof(RectTransform));
		rows.transform.SetParent(list.transform, false);
		for (int i = 0; i < 22; i++)
			new GameObject("Row").AddComponent<MachVerticalList_Wrapper>().transform.SetParent(rows.transform, false);
		set(list, "m_wrapper_attach_point", rows.transform);
		var uad = ScriptableObject.CreateInstance<UIDrivingAidsAsset>();
		foreach (string preset in new[] { "m_easy", "m_normal", "m_hard", "m_expert", "m_custom" })
		{
			// Each preset gets its own asset, holding a fresh DrivingAidConfiguration.
			var data = ScriptableObject.CreateInstance<DrivingAidConfigurationAsset>();
			set(data, "m_data", new DrivingAidConfiguration());
			set(uad, preset, data);
		}
		uad.m_DrivingAssist = uad.m_StabilityHelp = uad.m_SteeringHelp = uad.m_OffThrottleOversteer = uad.m_BrakeOversteer = uad.m_WallAvoidance = true;
		var prompt = new GameObject("Default").AddComponent<ButtonPrompt>();
		// The prompt is given a text field to write into.
		prompt.myTextField = prompt.gameObject.AddComponent<TextMeshProUGUI>();
		prompt.transform.SetParent(screen.transform, false);
		var help = new GameObject("Help").AddComponent<HelpText>();
		help.transform.SetParent(screen.transform, false);
		set(screen, "m_settings_controller", list);
		set(screen, "m_uad", uad);
		set(screen, "m_default_button", prompt);
		set(screen, "m_back_button", prompt);
		set(screen, "m_help_text", help);
		return screen;
	}

	[Fact]
	public void CustomAidsSetOnTheDrivingPageAreTheOnesItSaves()
	{
		var player = TestGame.Start();
		var data = player.GetSettingsData();
		var patch = player.GetSettingsAddenda().GetSettingsAddendum1Data();
		var restore = keep(data);
		var restore_patch = keep(patch);
		var screen = driving_screen();
		try
		{
			IMachScreenHandler page = new Options_DrivingSettingsHandler();
			page.Init(screen);
			var type = typeof(Options_DrivingSettingsHandler).Assembly.GetType("DORNEMEX.UI.Screens.Options_DrivingSettings.DrivingSettings");
			object custom = type.GetMethod("GetDrivingSettingsFromSettings").Invoke(null, new object[] { data, patch });
			type.GetField("drivingAidPreset").SetValue(custom, DrivingAidPreset.CUSTOM);
			// Picks 0.25 or 0.5, whichever differs from the current value, so the save has to
			// write it.
			var aids = new DrivingAidConfiguration { drivingAssist = data.customDrivingAids.drivingAssist == 0.5f ? 0.25f : 0.5f };
			type.GetField("customDrivingAids").SetValue(custom, aids);
			// Finds the generic DoImmediateAction on IMachScreen, closes it over DrivingSettings
			// and calls it, so the screen holds the custom settings that the page reads when it
			// saves.
			typeof(IMachScreen).GetMethods().First(m => m.Name == "DoImmediateAction" && m.IsGenericMethod)
				.MakeGenericMethod(type).Invoke(screen, new object[] { "SetDrivingSettings", custom });

			run(page.SaveChanges(false));
			Assert.Equal(DrivingAidPreset.CUSTOM, data.drivingAidsPreset);
			Assert.True(aids.IsEqual(data.customDrivingAids));
		}
		finally
		{
			UnityEngine.Object.DestroyImmediate(screen.gameObject);
			restore();
			restore_patch();
		}
	}

	[Fact]
	public void TheDisplayScaleIsLiveWhileTheOptimizationWaitsForTheSave()
	{
		var data = TestGame.Start().GetSettingsData();
		var restore = keep(data);
		try
		{
			float scale = data.screenScaleFactor;
			var optimization = data.gfxOptimization == Settings.GfxOptimizationSetting.QUALITY ? Settings.GfxOptimizationSetting.PERFORMANCE : Settings.GfxOptimizationSetting.QUALITY;
			var screen = new TestScreen();
			screen.values["GetScale"] = scale - 0.1f;
			screen.values["GetGfxOptimization"] = optimization;
			var handler = new Options_VisualSettingsHandler();
			// The scale is written at once; the optimization is not written until the save.
			TestScreen.Run(handler, screen, new MachUIInputState { LEFT = true });
			Assert.Equal(scale - 0.1f, data.screenScaleFactor);
			Assert.NotEqual(optimization, data.gfxOptimization);
			IMachScreenHandler page = handler;
			Assert.True(page.ChangesWereMade());
			// The cancel puts the scale back; the save after it still writes the optimization the
			// screen serves.
			run(page.CancelChanges(false));
			Assert.Equal(scale, data.screenScaleFactor);
			run(page.SaveChanges(false));
			Assert.Equal(optimization, data.gfxOptimization);

			// The PC page's slider runs from 0 to 60 over the scales 0.85 to 1.
			IMachScreenHandler pc = new Options_VisualSettingsPCHandler();
			TestScreen.Run(pc, new TestScreen(), new MachUIInputState { RIGHT = true });
			// With an empty screen and RIGHT input, the scale lands on 0.85, the bottom of the
			// slider's range.
			Assert.Equal(0.85f, data.screenScaleFactor, 4);
			run(pc.CancelChanges(false));
			Assert.Equal(scale, data.screenScaleFactor);
		}
		finally
		{
			restore();
		}
	}

	[Fact]
	public void ControllerSettingsStoreRangesInvertedAndTheWheelRotationByIndex()
	{
		var per_player = TestGame.Start().GetPerPlayerSettingsData(0);
		var restore = keep(per_player);
		try
		{
			var handler = new Options_ControllerSettingsHandler(0);
			var screen = new TestScreen();
			TestScreen.Run(handler, screen, new MachUIInputState());
			// The save stores each range as 1 minus the slider value (brake 0.75 becomes 0.25,
			// throttle 0.4 becomes 0.6). It turns index 6 into 900 degrees and stores the two
			// vibration flags as 1 and 0.
			var edited = new Options_ControllerSettingsHandler.ControlSettings {
				auto_transmission = !per_player.automaticTransmission, ctl_brake_range = 0.75f, ctl_throttle_range = 0.4f,
				whl_rot_range_idx = 6, vib_driving = true, vib_draft = false, ctl_config = 2 };
			screen.payload = edited;
			bool automatic = per_player.automaticTransmission;
			IMachScreenHandler page = handler;
			Assert.True(page.ChangesWereMade());
			run(page.SaveChanges(false));
			Assert.Equal(0.25f, per_player.brakeSensitivity, 4);
			Assert.Equal(0.6f, per_player.throttleSensitivity, 4);
			Assert.Equal(900, per_player.steeringRange);
			Assert.Equal(1, per_player.rumbleEnabled);
			Assert.Equal(0, per_player.draftRumbleEnabled);
			Assert.Equal(2, per_player.gamepadConfiguration);
			// The transmission edit is not stored by this save.
			Assert.Equal(automatic, per_player.automaticTransmission);

			// FindSteeringRangeIdx turns 900 back into 6, and a rotation not in its list, such as
			// 1000, gives 0.
			Assert.Equal(6, Options_ControllerSettingsHandler.FindSteeringRangeIdx(900));
			Assert.Equal(0, Options_ControllerSettingsHandler.FindSteeringRangeIdx(1000));
		}
		finally
		{
			restore();
		}
	}
}
