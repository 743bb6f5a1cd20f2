/*
 * Tests the options screens' handlers, the settings made for each experience level, the driving
 * aid check and the age gate. Each handler is run once on a TestScreen with one button pressed,
 * and its return value is read afterwards; values put in the screen's table answer the handler's
 * queries, such as the chosen difficulty or the entered birth date.
 */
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

	[Fact]
	public void TheOptionsRootBacksOutOnCancelAndTakesAcceptOnlyOnReducedScreens()
	{
		var options = new Options_TabRootHandler(ScreenSource.OPTIONS);
		TestScreen.Run(options, new TestScreen(), new MachUIInputState { CANCEL_BTN = true });
		Assert.Equal(HandlerAction.HA_BACK_OUT, options.GetReturnValue().actionToExit);

		options = new Options_TabRootHandler(ScreenSource.OPTIONS);
		TestScreen.Run(options, new TestScreen(), new MachUIInputState { ACCEPT_BTN = true });
		// On the full options screen accept ends nothing, so there is no return value yet.
		Assert.Null(options.GetReturnValue());

		var intro = new Options_TabRootHandler(ScreenSource.CAREER_INTRO);
		TestScreen.Run(intro, new TestScreen(), new MachUIInputState { ACCEPT_BTN = true });
		Assert.Equal(HandlerAction.HA_EXIT, intro.GetReturnValue().actionToExit);
		Assert.Equal(Options_TabRootReturn.ReturnValue.EXIT, intro.GetReturnValue().selection);
	}

	[Fact]
	public void TheDifficultyScreenReturnsTheChosenLevelOrExit()
	{
		var screen = new TestScreen();
		// The screen reports Skilled as the chosen level, and accept returns it as HARD.
		screen.values["GetSelection"] = Settings.Experience.Skilled;
		var handler = new Options_DifficultySelectionHandler(HandlerAction.HA_ACCEPT, Settings.Experience.Normal);
		TestScreen.Run(handler, screen, new MachUIInputState { ACCEPT_BTN = true });
		Assert.Equal(HandlerAction.HA_ACCEPT, handler.GetReturnValue().actionToExit);
		Assert.Equal(Options_DifficultySelectionReturn.ReturnValue.HARD, handler.GetReturnValue().selection);

		// A fresh handler is made because the first already holds its return value.
		handler = new Options_DifficultySelectionHandler(HandlerAction.HA_ACCEPT, Settings.Experience.Normal);
		TestScreen.Run(handler, screen, new MachUIInputState { CANCEL_BTN = true });
		Assert.Equal(Options_DifficultySelectionReturn.ReturnValue.EXIT, handler.GetReturnValue().selection);
	}

	[Fact]
	public void EachExperienceSetsItsOwnAidPresetAndKeepsTheSavedVolumes()
	{
		var casual = Settings.Defaults.MakeDefaults(Settings.Experience.Casual);
		Assert.Equal(DrivingAidPreset.EASY, casual.drivingAidsPreset);
		Assert.Equal(85, casual.defaultRating);
		Assert.False(casual.enableDraftBuddies);
		// Casual race music is set one below the default volume.
		Assert.Equal(Settings.Defaults.DEFAULT_VOLUME - 1, casual.raceMusicVolume);
		Assert.Equal(DrivingAidPreset.HARD, Settings.Defaults.MakeDefaults(Settings.Experience.Skilled).drivingAidsPreset);
		Assert.True(Settings.Defaults.MakeDefaults(Settings.Experience.Normal).enableDraftBuddies);

		casual.musicVolume = 3;
		// Changing the experience resets the aid preset and rating but keeps the player's own
		// music volume of 3.
		Settings.Defaults.SetDefaultsForExperience(casual, Settings.Experience.Advanced);
		Assert.Equal(DrivingAidPreset.EXPERT, casual.drivingAidsPreset);
		Assert.Equal(100, casual.defaultRating);
		Assert.Equal(3, casual.musicVolume);

		var settings = new Settings();
		// Data of the wrong type is refused, and the settings stay at Normal.
		Assert.False(settings.NotifyLoad("not settings"));
		Assert.Equal(Settings.Experience.Normal, settings.Get().experience);
	}

	[Fact]
	public void CustomDrivingAidsCountAsExpertOnlyWhenAllAreNearZero()
	{
		var data = Settings.Defaults.MakeDefaults(Settings.Experience.Normal);
		data.drivingAidsPreset = DrivingAidPreset.CUSTOM;
		// An aid at 0.005 still counts as near zero, while 0.02 below does not.
		data.customDrivingAids.Set(DrivingAid.WallAvoidance, 0.005f);
		Assert.True(DrivingAidHelper.AreDrivingAidsExpert(data));

		var copy = data.customDrivingAids.Clone();
		copy.Set(DrivingAid.SteeringHelp, 0.02f);
		Assert.Equal(0.02f, copy.Get(DrivingAid.SteeringHelp));
		// Clone makes a separate copy: setting the copy leaves the original at 0.
		Assert.Equal(0f, data.customDrivingAids.Get(DrivingAid.SteeringHelp));
		Assert.False(copy.IsEqual(data.customDrivingAids));
		data.customDrivingAids = copy;
		Assert.False(DrivingAidHelper.AreDrivingAidsExpert(data));

		data.drivingAidsPreset = DrivingAidPreset.EXPERT;
		// The EXPERT preset counts as expert whatever the custom values hold.
		Assert.True(DrivingAidHelper.AreDrivingAidsExpert(data));
	}

	[Fact]
	public void TheAgeScreenHandsBackTheDateAndTheGateNeedsThirteenYears()
	{
		var screen = new TestScreen();
		screen.values["GetYear"] = 2000;
		screen.values["GetMonth"] = 2;
		// A leap day: the DateTime made below only succeeds if the handler hands back a real date.
		screen.values["GetDay"] = 29;
		var handler = new Options_AgeVerificationHandler();
		TestScreen.Run(handler, screen, new MachUIInputState { ACCEPT_BTN = true });
		var ret = handler.GetReturnValue();
		Assert.Equal(Options_AgeVerificationReturn.ReturnValue.ACCEPT, ret.selection);
		Assert.True(AgeGate.IsValidAge(new DateTime(ret.year, ret.month, ret.day)));

		handler = new Options_AgeVerificationHandler();
		TestScreen.Run(handler, screen, new MachUIInputState { CANCEL_BTN = true });
		Assert.Equal(Options_AgeVerificationReturn.ReturnValue.CANCEL, handler.GetReturnValue().selection);
		// Cancel leaves the date unset, so the year is 0.
		Assert.Equal(0, handler.GetReturnValue().year);

		Assert.True(AgeGate.IsValidAge(AgeGate.GetDefaultBirthday()));
		Assert.True(AgeGate.IsValidAge(DateTime.Today.AddYears(-13)));
		// Exactly 13 years before today passes the gate, but a day later fails.
		Assert.False(AgeGate.IsValidAge(DateTime.Today.AddYears(-13).AddDays(1)));
	}
}
