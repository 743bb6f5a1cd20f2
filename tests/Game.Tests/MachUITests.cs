/*
 * Drives the game's menu screens inside the test player. Popup handlers run with scripted input.
 * Screen roots and popup prefabs are built by hand from GameObjects, with their serialized fields
 * filled by reflection through set. StandInPlayer.Step advances frames for coroutines, animators
 * and scene loads. Each test destroys the objects it made in finally blocks and clears static
 * hooks such as StandInPlayer.PopulateScene, so later tests start from a clean scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using DORNEMEX.UI.Attach;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Common_Demo;
using DORNEMEX.UI.Screens.Common_LoadingAssets;
using DORNEMEX.UI.Screens.Common_Title;
using DORNEMEX.UI.Screens.Popups.BasicPopup;
using DORNEMEX.Utility.Coroutines;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MachUITests
{
	// Shows the popup, presses the buttons of `input` and runs its update for at most 20 frames.
	static BasicPopupReturn run(BasicPopupHandler handler, OptionChosen selected, MachUIInputState input)
	{
		IMachScreenHandler screen_handler = handler;
		TestScreen.Run(screen_handler, new TestScreen { payload = selected, has_actions = false, is_popup = true }, input);
		return handler.GetReturnValue();
	}

	[Fact]
	public void AcceptReturnsTheHighlightedOption()
	{
		var handler = new BasicPopupHandler(HandlerAction.HA_PRESENT);
		// OPTION2 is highlighted, so Accept returns it.
		var ret = run(handler, OptionChosen.OPTION2, new MachUIInputState { ACCEPT_BTN = true });

		Assert.Equal(HandlerAction.HA_ACCEPT, ret.actionToExit);
		Assert.Equal(OptionChosen.OPTION2, ret.option);
		// Accepted() is false even though the exit action is HA_ACCEPT. It tests for a specific
		// option, not for the accept action.
		Assert.False(ret.Accepted());
	}

	[Fact]
	public void CancelReturnsTheCancelSlot()
	{
		var handler = new BasicPopupHandler(HandlerAction.HA_PRESENT, "Quit", "Leave the race?", "Yes", "No");
		var ret = run(handler, OptionChosen.OPTION1, new MachUIInputState { CANCEL_BTN = true });

		Assert.Equal(HandlerAction.HA_BACK, ret.actionToExit);
		Assert.True(ret.Canceled());
	}

	[Fact]
	public void CancelIsIgnoredWhenThePopupHasNoCancelSlot()
	{
		// The last label is empty, so the popup has no cancel slot. Cancel is expected to leave
		// the handler without a return value, so run returns null.
		var handler = new BasicPopupHandler(HandlerAction.HA_PRESENT, "Notice", "Saved.", "OK", "", "");
		Assert.Null(run(handler, OptionChosen.OPTION1, new MachUIInputState { CANCEL_BTN = true }));
	}

	// Sets a field as the engine does when it loads an object's serialized data.
	static void set(object target, string field, object value)
	{
		FieldInfo info = null;
		// GetField does not return private fields declared on base classes. The loop therefore
		// walks up the type chain until it finds one.
		for (Type type = target.GetType(); info == null; type = type.BaseType)
			info = type.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		info.SetValue(target, value);
	}

	static T add<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	// A screen's root as its scene holds it: a canvas with its scaler and group, then the screen.
	static T screen_root<T>(string name) where T : AMachScreen
	{
		// The canvas parts are added before the screen, so they already exist when the screen
		// component is created and wakes.
		var go = new GameObject(name);
		go.AddComponent<RectTransform>();
		go.AddComponent<Canvas>();
		go.AddComponent<CanvasScaler>();
		go.AddComponent<CanvasGroup>();
		return go.AddComponent<T>();
	}

	static IEnumerator then(IEnumerator job, Action done)
	{
		// Yielding the job nests it in the coroutine runner. done runs only after the job has
		// finished.
		yield return job;
		done();
	}

	[Fact]
	public void TheTitleComesUpThroughTheWindowManagerAndCancelQuitsOnPC()
	{
		// Only constructed here; the test keeps no reference to it.
		new MachUIWindowManager();
		var screens = new GameObject("ScreenAttach");
		var popups = new GameObject("PopupAttach");
		var attach = add<UI_Attach>("UI_Attach");
		set(attach, "ScreenAttach", screens);
		set(attach, "PopupAttach", popups);
		Common_Title title = null;
		// When the window manager loads the Common_Title scene, this hook builds the title screen
		// in its place, with the animator it needs.
		StandInPlayer.PopulateScene = scene =>
		{
			if (scene.name == "Common_Title")
			{
				title = screen_root<Common_Title>("Common_Title");
				set(title, "m_anim", title.gameObject.AddComponent<Animator>());
			}
		};
		try
		{
			var handler = new Common_TitleHandler();
			bool done = false;
			DORNEMEXCoroutine.StartCoroutine(then(MachUIWindowManager.DoScreen(handler), () => done = true));
			for (int frame = 0; frame < 30; ++frame) StandInPlayer.Step();
			// After 30 frames the title is still waiting for input. By then it has been moved
			// under ScreenAttach.
			Assert.False(done);
			Assert.Same(screens.transform, title.transform.parent);

			((IMachScreenHandler)handler).NotifyInput(new MachUIInputState { CANCEL_BTN = true });
			// Cancel should end DoScreen within 30 frames, returning HA_BACK with a request to
			// quit.
			for (int frame = 0; frame < 30 && !done; ++frame) StandInPlayer.Step();
			Assert.True(done);
			Assert.Equal(HandlerAction.HA_BACK, handler.GetReturnValue().actionToExit);
			Assert.True(handler.GetReturnValue().please_quit);
		}
		finally
		{
			StandInPlayer.PopulateScene = null;
			// title stays null if the scene hook never ran, which is why the null-conditional is
			// used.
			foreach (GameObject go in new[] { attach.gameObject, screens, popups, title?.gameObject })
				if (go != null) UnityEngine.Object.DestroyImmediate(go);
		}
	}

	[Fact]
	public void EachScreenLoadsFromTheSceneNamedForIt()
	{
		var loaded = new List<string>();
		StandInPlayer.PopulateScene = scene => loaded.Add(scene.name);
		try
		{
			IMachScreenHandler[] handlers = { new Common_TitleHandler(), new Common_LoadingAssetsHandler(null),
				new Common_DemoHandler(), new BasicPopupHandler(HandlerAction.HA_PRESENT) };
			foreach (IMachScreenHandler handler in handlers)
			{
				// The first MoveNext starts the check-out, and one Step lets the scene load reach
				// the hook. Each handler is expected to ask for the scene named for its screen, in
				// the order listed.
				new MachUIScreenLibrary().CheckOutScreen(handler).MoveNext();
				StandInPlayer.Step();
			}
		}
		finally
		{
			StandInPlayer.PopulateScene = null;
		}
		Assert.Equal(new[] { "Common_Title", "Common_LoadingAssets", "Common_Demo", "BasicPopup" }, loaded);
	}

	// The popup as its prefab holds it: texts, the two prompts, the menu list and the button that
	// each shown option clones.
	static BasicPopup popup_screen(List<GameObject> made)
	{
		// Every popup part takes its colours from the style supplier, so a palette is put in place
		// first.
		var palette = add<DORNEMEX.MachStyleSupplierInstance>("Palette");
		set(MachStyleSupplier.Instance, "m_style_supplier", palette);
		BasicPopup screen = screen_root<BasicPopup>("BasicPopup");
		var button = add<PopupMenuButton>("Button");
		set(button, "m_title", button.gameObject.AddComponent<TextMeshProUGUI>());
		set(button, "m_button_animator", button.gameObject.AddComponent<Animator>());
		// The set calls below refer to this array by index: 2 is the list, 3 and 4 the texts, 5
		// and 6 the prompts, and 7 to 9 the attach point and icons.
		var parts = new Component[] { screen, button, add<PopupVerticalMenuController_N19>("List"),
			add<TextMeshProUGUI>("Title"), add<TextMeshProUGUI>("Message"), add<ButtonPrompt>("Accept"),
			add<ButtonPrompt>("Cancel"), new GameObject("Buttons").transform, new GameObject("Alert").transform,
			new GameObject("Question").transform, palette };
		set(screen, "m_button_prefab", button);
		set(screen, "m_list", parts[2]);
		set(screen, "m_title_text", parts[3]);
		set(screen, "m_message_text", parts[4]);
		set(screen, "m_accept_button", parts[5]);
		set(screen, "m_cancel_button", parts[6]);
		set(screen, "m_button_attach_point", parts[7]);
		set(screen, "m_alert_icon", parts[8].gameObject);
		set(screen, "m_question_icon", parts[9].gameObject);
		// Every part is recorded in made, so press destroys all of them, including the palette.
		foreach (Component part in parts) made.Add(part.gameObject);
		return screen;
	}

	// Shows the popup on its own screen, presses each input for one frame of its update, and tells
	// whether the screen shows its cancel prompt.
	static BasicPopupReturn press(BasicPopupHandler handler, out bool cancel_prompt, params MachUIInputState[] inputs)
	{
		var made = new List<GameObject>();
		IMachScreenHandler screen_handler = handler;
		try
		{
			screen_handler.Init(popup_screen(made));
			// The cancel prompt's visibility is read straight after Init, before any update step.
			cancel_prompt = made.Find(go => go.name == "Cancel").activeSelf;
			// Each Update call on this wrapper advances the handler's update coroutine, including
			// any nested coroutines, by one step.
			var update = new NestedCoroutineIterator(screen_handler.Update());
			foreach (MachUIInputState input in inputs)
			{
				screen_handler.NotifyInput(input);
				update.Update();
				// The input is cleared after its step, so a pressed button lasts one frame and
				// does not repeat on the next step.
				screen_handler.NotifyInput(default(MachUIInputState));
			}
			return handler.GetReturnValue();
		}
		finally
		{
			made.ForEach(go => UnityEngine.Object.DestroyImmediate(go));
		}
	}

	[Fact]
	public void AYesNoPopupShowsItsCancelPromptAndItsMenuStopsAtTheEnds()
	{
		var up = new MachUIInputState { UP = true };
		var down = new MachUIInputState { DOWN = true };
		var accept = new MachUIInputState { ACCEPT_BTN = true };
		// With two options, UP from the first stays on the first, and accepting it counts as
		// Accepted.
		var ret = press(new BasicPopupHandler(HandlerAction.HA_PRESENT, "Quit", "Leave the race?", "Yes", "No"),
			out bool cancel_prompt, up, accept);
		Assert.True(cancel_prompt);
		Assert.True(ret.Accepted());

		// DOWN twice stops at the last of the two options, so accepting there counts as Canceled
		// while the exit action is still HA_ACCEPT.
		ret = press(new BasicPopupHandler(HandlerAction.HA_PRESENT, "Quit", "Leave the race?", "Yes", "No"), out _, down, down, accept);
		Assert.Equal(HandlerAction.HA_ACCEPT, ret.actionToExit);
		Assert.True(ret.Canceled());
	}

	[Fact]
	public void AThreeOptionPopupMenuWrapsFromTheFirstToTheLast()
	{
		// The default popup has three options, and UP from the first wraps to OPTION3.
		var ret = press(new BasicPopupHandler(HandlerAction.HA_PRESENT), out bool cancel_prompt,
			new MachUIInputState { UP = true }, new MachUIInputState { ACCEPT_BTN = true });
		Assert.True(cancel_prompt);
		Assert.Equal(OptionChosen.OPTION3, ret.option);
	}

	// Pushes and pops on the fader as the screens do, around a return to the main menu.
	[Fact]
	public void AReturnToAScreenLeavesItUncoveredAndAWaitOnTheFaderEnds()
	{
		var fader = add<ScreenFader>("ScreenFader");
		// The Image is taken straight from the fader's object and is expected to be there once the
		// fader is added.
		var image = fader.GetComponent<Image>();
		try
		{
			fader.PushFader("PreRace_Fade");
			for (int frame = 0; frame < 10; ++frame) StandInPlayer.Step();
			// Ten frames after a push, the fader is partly covering the screen but has not
			// finished fading in.
			Assert.True(image.color.a > 0f && !fader.IsFadedIn());
			// Returning to the main menu should clear the pushed fade. Within 90 frames the fader
			// is expected to be fully faded out.
			ApplicationState.ReturnToScreen(ApplicationState.ScreenState.MAIN_MENU);
			for (int frame = 0; frame < 90; ++frame) StandInPlayer.Step();
			Assert.True(fader.IsFadedOut());

			IEnumerator wait = fader.PushFaderAndWait("PreRace_Fade");
			int frames = 0;
			// The wait coroutine must finish within 90 frames, stepping the player once for each
			// step of the wait.
			for (; frames < 90 && wait.MoveNext(); ++frames) StandInPlayer.Step();
			Assert.True(frames < 90);
			ApplicationState.EnterScreen(ApplicationState.ScreenState.MAIN_MENU);

			fader.PushFader("Career_Exit");
			for (int frame = 0; frame < 10; ++frame) StandInPlayer.Step();
			fader.PopFader("Career_Exit");
			// A fade that was pushed and popped, followed by a return, leaves the fader faded out
			// and UI input enabled.
			ApplicationState.ReturnToScreen(ApplicationState.ScreenState.MAIN_MENU);
			for (int frame = 0; frame < 90; ++frame) StandInPlayer.Step();
			Assert.True(fader.IsFadedOut());
			Assert.True(DORNEMEX.InputSys.Global().IsUIEnabled());
		}
		finally
		{
			// The screen state is global, so the main menu is entered again whatever happened
			// above.
			ApplicationState.EnterScreen(ApplicationState.ScreenState.MAIN_MENU);
			UnityEngine.Object.DestroyImmediate(fader.gameObject);
		}
	}

	// An option list that scrolls its settings through a window of two rows: each row a wrapper
	// around a switch with its two arrows.
	static MachBasicVerticalListController option_list(List<GameObject> made)
	{
		var palette = add<DORNEMEX.MachStyleSupplierInstance>("Palette");
		set(MachStyleSupplier.Instance, "m_style_supplier", palette);
		var list = add<MachBasicVerticalListController>("List");
		var rows = add<RectTransform>("Rows");
		rows.SetParent(list.transform, false);
		// Two rows fill the window size of 2. Four settings therefore make the list scroll.
		for (int i = 0; i < 2; i++)
		{
			var row = add<MachVerticalList_Wrapper>("Row");
			row.transform.SetParent(rows, false);
			var toggle = add<MachVerticalList_HorizontalSwitch>("Switch");
			toggle.transform.SetParent(row.transform, false);
			set(toggle, "switch_text", toggle.gameObject.AddComponent<TextMeshProUGUI>());
			foreach (string arrow in new[] { "ArrowLeft", "ArrowRight" })
				add<Animator>(arrow).transform.SetParent(toggle.transform, false);
			set(row, "m_switch", toggle);
		}
		set(list, "m_wrapper_attach_point", rows);
		set(list, "m_list_scrolls", true);
		set(list, "m_window_size", 2);
		set(list, "m_does_not_listen_to_screen_history", true);
		// Rows, switches and arrows are children of the list, so destroying the list and the
		// palette removes everything this builds.
		made.Add(list.gameObject);
		made.Add(palette.gameObject);
		return list;
	}

	static bool arrow_is_off(MachBasicVerticalListController list, int row, string arrow)
	{
		// Looks up the row by its place in the two-row window, not by setting. An arrow counts as
		// off when its animator is in the turn-off state.
		var animator = list.transform.Find("Rows").GetChild(row).Find("Switch").Find(arrow).GetComponent<Animator>();
		return animator.GetCurrentAnimatorStateInfo(0).IsName("HorizArrowMachTurnOff");
	}

	[Fact]
	public void ASubControlSetInAScrolledOptionListMovesTheArrowsOfTheRowThatShowsIt()
	{
		var made = new List<GameObject>();
		try
		{
			var list = option_list(made);
			var data = new List<MachVListSubDataElement>();
			for (int i = 0; i < 4; i++)
				data.Add(MachDataElementUtil.MakeVListSubDataElement("Setting " + i, MachDataElementUtil.CreateControlNodes(new[] { "Low", "Mid", "High" }), "2"));
			// With "Setting 3" selected, the last of the four settings is expected to be shown in
			// row 1 of the window.
			list.Initialize(data, "Setting 3", new DORNEMEXAnimationSystem());
			Assert.True(arrow_is_off(list, 1, "ArrowRight"));

			// Selecting "0" moves to the first choice: the left arrow turns off and the right
			// arrow turns back on, in the same row.
			list.SetSubControlSelectedById("Setting 3", "0");
			Assert.True(arrow_is_off(list, 1, "ArrowLeft"));
			Assert.False(arrow_is_off(list, 1, "ArrowRight"));
		}
		finally
		{
			made.ForEach(go => UnityEngine.Object.DestroyImmediate(go));
		}
	}

	// A bar with its count label, as its prefab holds it.
	[Fact]
	public void AnAnimatedFillBarLabelsItsCountAsASnappedOneDoes()
	{
		var bar = add<FillBar>("FillBar");
		var fill = add<RectTransform>("Fill").gameObject.AddComponent<Image>();
		var text = add<TextMeshProUGUI>("Count");
		var back = add<RectTransform>("Back");
		set(bar, "m_fillbar_rect", back);
		set(bar, "m_fill", fill);
		set(bar, "m_text", text);
		try
		{
			// A snapped fill sets the label at once.
			bar.SetFillBar(3, 12, false);
			Assert.Equal("3", text.text);
			// An animated fill is expected to finish within 30 frames and end on the same label,
			// "5", that a snapped fill would show.
			bar.SetFillBar(5, 12, true);
			for (int frame = 0; frame < 30; ++frame) StandInPlayer.Step();
			Assert.Equal("5", text.text);
		}
		finally
		{
			foreach (Component part in new Component[] { bar, fill, text, back })
				UnityEngine.Object.DestroyImmediate(part.gameObject);
		}
	}
}
