using System;
using System.Collections;
using System.Collections.Generic;
using DORNEMEX;
using DORNEMEX.GameState;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Options_AdjustSettings;
using DORNEMEX.UI.Screens.Options_AgeVerification;
using DORNEMEX.UI.Screens.Options_DifficultySelection;
using DORNEMEX.UI.Screens.Options_TabRoot;
using DORNEMEX.Utility.Coroutines;
using UnityEngine;
using Xunit;

public class OptionsTests
{
	// An options screen as its handler sees it: it answers each request from `values`.
	class Screen : IMachScreen
	{
		public Dictionary<string, object> values = new Dictionary<string, object>();

		public void Init() { }
		public bool HasImmediateAction(string name) { return true; }
		public bool HasImmediateAction<T>(string name, T t) { return true; }
		public bool HasAction(string name) { return true; }
		public bool HasAction<T>(string name, T t) { return true; }
		public void DoImmediateAction(string name) { }
		public void DoImmediateAction<T>(string name, T t) { }
		public IEnumerator DoAction(string name) { yield break; }
		public IEnumerator DoAction<T>(string name, T t) { yield break; }
		public TResult GetValue<TResult>(string name) { return values.TryGetValue(name, out object v) ? (TResult)v : default(TResult); }
		public TResult GetValue<T, TResult>(string name, T t) { return default(TResult); }
		public bool SkipAnimation() { return false; }
		public void SetSkipTransitionOff(bool skip_transition_off) { }
		public GameObject GetGameObject() { return null; }
		public void OverridePopup(bool is_popup) { }
		public bool IsPopup() { return false; }
		public bool IsSilent() { return true; }
	}

	// Shows the screen, presses the buttons of `input` and runs its update for at most 20 frames.
	static void run(IMachScreenHandler handler, Screen screen, MachUIInputState input)
	{
		handler.Init(screen);
		handler.NotifyInput(input);
		var update = new NestedCoroutineIterator(handler.Update());
		for (int frame = 0; frame < 20 && update.Update(); ++frame) { }
	}

	[Fact]
	public void TheOptionsRootBacksOutOnCancelAndTakesAcceptOnlyOnReducedScreens()
	{
		var options = new Options_TabRootHandler(ScreenSource.OPTIONS);
		run(options, new Screen(), new MachUIInputState { CANCEL_BTN = true });
		Assert.Equal(HandlerAction.HA_BACK_OUT, options.GetReturnValue().actionToExit);

		options = new Options_TabRootHandler(ScreenSource.OPTIONS);
		run(options, new Screen(), new MachUIInputState { ACCEPT_BTN = true });
		Assert.Null(options.GetReturnValue());

		var intro = new Options_TabRootHandler(ScreenSource.CAREER_INTRO);
		run(intro, new Screen(), new MachUIInputState { ACCEPT_BTN = true });
		Assert.Equal(HandlerAction.HA_EXIT, intro.GetReturnValue().actionToExit);
		Assert.Equal(Options_TabRootReturn.ReturnValue.EXIT, intro.GetReturnValue().selection);
	}

	[Fact]
	public void TheDifficultyScreenReturnsTheChosenLevelOrExit()
	{
		var screen = new Screen();
		screen.values["GetSelection"] = Settings.Experience.Skilled;
		var handler = new Options_DifficultySelectionHandler(HandlerAction.HA_ACCEPT, Settings.Experience.Normal);
		run(handler, screen, new MachUIInputState { ACCEPT_BTN = true });
		Assert.Equal(HandlerAction.HA_ACCEPT, handler.GetReturnValue().actionToExit);
		Assert.Equal(Options_DifficultySelectionReturn.ReturnValue.HARD, handler.GetReturnValue().selection);

		handler = new Options_DifficultySelectionHandler(HandlerAction.HA_ACCEPT, Settings.Experience.Normal);
		run(handler, screen, new MachUIInputState { CANCEL_BTN = true });
		Assert.Equal(Options_DifficultySelectionReturn.ReturnValue.EXIT, handler.GetReturnValue().selection);
	}

	[Fact]
	public void EachExperienceSetsItsOwnAidPresetAndKeepsTheSavedVolumes()
	{
		var casual = Settings.Defaults.MakeDefaults(Settings.Experience.Casual);
		Assert.Equal(DrivingAidPreset.EASY, casual.drivingAidsPreset);
		Assert.Equal(85, casual.defaultRating);
		Assert.False(casual.enableDraftBuddies);
		Assert.Equal(Settings.Defaults.DEFAULT_VOLUME - 1, casual.raceMusicVolume);
		Assert.Equal(DrivingAidPreset.HARD, Settings.Defaults.MakeDefaults(Settings.Experience.Skilled).drivingAidsPreset);
		Assert.True(Settings.Defaults.MakeDefaults(Settings.Experience.Normal).enableDraftBuddies);

		casual.musicVolume = 3;
		Settings.Defaults.SetDefaultsForExperience(casual, Settings.Experience.Advanced);
		Assert.Equal(DrivingAidPreset.EXPERT, casual.drivingAidsPreset);
		Assert.Equal(100, casual.defaultRating);
		Assert.Equal(3, casual.musicVolume);

		var settings = new Settings();
		Assert.False(settings.NotifyLoad("not settings"));
		Assert.Equal(Settings.Experience.Normal, settings.Get().experience);
	}

	[Fact]
	public void CustomDrivingAidsCountAsExpertOnlyWhenAllAreNearZero()
	{
		var data = Settings.Defaults.MakeDefaults(Settings.Experience.Normal);
		data.drivingAidsPreset = DrivingAidPreset.CUSTOM;
		data.customDrivingAids.Set(DrivingAid.WallAvoidance, 0.005f);
		Assert.True(DrivingAidHelper.AreDrivingAidsExpert(data));

		var copy = data.customDrivingAids.Clone();
		copy.Set(DrivingAid.SteeringHelp, 0.02f);
		Assert.Equal(0.02f, copy.Get(DrivingAid.SteeringHelp));
		Assert.Equal(0f, data.customDrivingAids.Get(DrivingAid.SteeringHelp));
		Assert.False(copy.IsEqual(data.customDrivingAids));
		data.customDrivingAids = copy;
		Assert.False(DrivingAidHelper.AreDrivingAidsExpert(data));

		data.drivingAidsPreset = DrivingAidPreset.EXPERT;
		Assert.True(DrivingAidHelper.AreDrivingAidsExpert(data));
	}

	[Fact]
	public void TheAgeScreenHandsBackTheDateAndTheGateNeedsThirteenYears()
	{
		var screen = new Screen();
		screen.values["GetYear"] = 2000;
		screen.values["GetMonth"] = 2;
		screen.values["GetDay"] = 29;
		var handler = new Options_AgeVerificationHandler();
		run(handler, screen, new MachUIInputState { ACCEPT_BTN = true });
		var ret = handler.GetReturnValue();
		Assert.Equal(Options_AgeVerificationReturn.ReturnValue.ACCEPT, ret.selection);
		Assert.True(AgeGate.IsValidAge(new DateTime(ret.year, ret.month, ret.day)));

		handler = new Options_AgeVerificationHandler();
		run(handler, screen, new MachUIInputState { CANCEL_BTN = true });
		Assert.Equal(Options_AgeVerificationReturn.ReturnValue.CANCEL, handler.GetReturnValue().selection);
		Assert.Equal(0, handler.GetReturnValue().year);

		Assert.True(AgeGate.IsValidAge(AgeGate.GetDefaultBirthday()));
		Assert.True(AgeGate.IsValidAge(DateTime.Today.AddYears(-13)));
		Assert.False(AgeGate.IsValidAge(DateTime.Today.AddYears(-13).AddDays(1)));
	}
}
