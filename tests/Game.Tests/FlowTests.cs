/*
 * Drives game flows through MachUIWindowManager and checks which scenes they load. It also covers
 * the store, loading, tournament and keyboard screens, the loading spinner's counting,
 * loading-indicator creation and movie playback. run_flow hooks StandInPlayer.PopulateScene so
 * that each scene load builds a canvas root and registers a SceneScreen. It then steps the player
 * and the flow coroutine frame by frame, feeding the top handler inputs queued under its scene
 * name. Single handlers are run directly through TestScreen.Run with one input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DORNEMEX;
using DORNEMEX.Platform;
using DORNEMEX.UI;
using DORNEMEX.UI.Attach;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Common_LoadingAssets;
using DORNEMEX.UI.Screens.Common_Store;
using DORNEMEX.UI.Screens.Multiplayer_Tournament;
using DORNEMEX.Utility.Coroutines;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using DORNEMEX.Globals;

public class FlowTests
{
	// A screen that its scene brings up, with the canvas the window manager sets up.
	class SceneScreen : TestScreen, IMachScreen
	{
		public GameObject root;
		/// <summary>
		/// Hides TestScreen's GetGameObject, returning the canvas root the scene hook built.
		/// </summary>
		public new GameObject GetGameObject() { return root; }
	}

	/// <summary>
	/// Counts StartLoad and EndLoad calls so the tests can check how often the spinner was shown
	/// and hidden.
	/// </summary>
	class Indicator : ILoadingIndicator
	{
		public int starts, ends;
		public string Name() { return "test"; }
		public void StartLoad() { ++starts; }
		public void EndLoad() { ++ends; }
		public void SetLoadingText(string text) { }
	}

	// Runs `flow` through the window manager for at most 400 frames; each new screen on top is
	// given the next input queued under its scene's name. Returns the scenes loaded, in order.
	static List<string> run_flow(IEnumerator flow, Dictionary<string, Queue<MachUIInputState>> inputs, object payload = null)
	{
		new MachUIWindowManager();
		var screens = new GameObject("ScreenAttach");
		var popups = new GameObject("PopupAttach");
		var attach = new GameObject("UI_Attach").AddComponent<UI_Attach>();
		// UI_Attach's ScreenAttach and PopupAttach fields are filled by reflection with the two
		// parent objects.
		foreach (var f in new[] { ("ScreenAttach", screens), ("PopupAttach", popups) })
			typeof(UI_Attach).GetField(f.Item1, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(attach, f.Item2);
		var loaded = new List<string>();
		// Every scene load builds a root with RectTransform, Canvas, CanvasScaler and CanvasGroup,
		// records the scene name, and registers a screen carrying the shared payload; only
		// BasicPopup is registered as a popup.
		StandInPlayer.PopulateScene = scene =>
		{
			var root = new GameObject(scene.name);
			root.AddComponent<RectTransform>();
			root.AddComponent<Canvas>();
			root.AddComponent<CanvasScaler>();
			root.AddComponent<CanvasGroup>();
			loaded.Add(scene.name);
			MachUIWindowManager.RegisterScreen(new SceneScreen { root = root, payload = payload, is_popup = scene.name == "BasicPopup" });
		};
		try
		{
			// Reads the window manager's private handler stack to find the screen on top.
			var stack = (Stack<IMachScreenHandler>)typeof(MachUIWindowManager).GetField("m_screen_handler_stack", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MachUIWindowManager.Instance);
			var run = new NestedCoroutineIterator(flow);
			IMachScreenHandler top = null;
			var input = new MachUIInputState();
			for (int frame = 0; frame < 400; ++frame)
			{
				StandInPlayer.Step();
				if (stack.Count > 0)
				{
					// A new input is picked only when the top handler changes, and it is then
					// re-sent every frame. A screen with no queue, or an empty one, gets a blank
					// input.
					if (stack.Peek() != top)
					{
						top = stack.Peek();
						string name = top.GetScreenName();
						// Only the part after the last dot of the screen name is used; a name with
						// no dot is kept whole, since LastIndexOf returns -1.
						name = name.Substring(name.LastIndexOf('.') + 1);
						input = inputs.TryGetValue(name, out var q) && q.Count > 0 ? q.Dequeue() : new MachUIInputState();
					}
					top.NotifyInput(input);
				}
				// The loop ends when the flow coroutine finishes or after 400 frames, whichever
				// comes first.
				if (!run.Update()) break;
			}
			return loaded;
		}
		finally
		{
			// The hook is cleared and the attach objects destroyed even if the flow throws.
			StandInPlayer.PopulateScene = null;
			foreach (GameObject go in new[] { attach.gameObject, screens, popups })
				UnityEngine.Object.DestroyImmediate(go);
		}
	}

	static Queue<MachUIInputState> press(params MachUIInputState[] inputs) { return new Queue<MachUIInputState>(inputs); }
	static readonly MachUIInputState ACCEPT = new MachUIInputState { ACCEPT_BTN = true };
	static readonly MachUIInputState CANCEL = new MachUIInputState { CANCEL_BTN = true };

	[Fact]
	public void TheIntroGoesBackTheWayItCameOnAPC()
	{
		TestGame.Start();
		Assert.True(PlatformProxy.platformFeatures.GetPlatformType().isPC);
		// Welcome is accepted, input selection is accepted the first time and cancelled the
		// second, and difficulty is cancelled. The flow therefore retraces its steps, and Welcome
		// and input selection each load twice.
		var loaded = run_flow(new IntroRunner().Run(), new Dictionary<string, Queue<MachUIInputState>>
		{
			{ "Intro_Welcome", press(ACCEPT) },
			{ "Intro_InputSelection", press(ACCEPT, CANCEL) },
			{ "Intro_DifficultySelection", press(CANCEL) },
		});
		Assert.Equal(new[] { "Intro_Welcome", "Intro_InputSelection", "Intro_DifficultySelection", "Intro_InputSelection", "Intro_Welcome" }, loaded);
	}

	[Fact]
	public void TheStoreWithNothingOnOfferShowsANoticeAndNeverTheStore()
	{
		TestGame.Start();
		// The precondition is that the marketplace offers no products.
		Assert.Empty(PlatformProxy.platformUserFeatures.GetMarketplace().GetProducts());
		// Every registered screen receives the popup option ACCEPT as payload, and the popup is
		// pressed ACCEPT; only the loading screen and the notice popup load.
		var loaded = run_flow(StoreRunner.RunStore(), new Dictionary<string, Queue<MachUIInputState>>
		{
			{ "BasicPopup", press(ACCEPT) },
		}, DORNEMEX.UI.Screens.Popups.BasicPopup.OptionChosen.ACCEPT);
		Assert.Equal(new[] { "Common_LoadingAssets", "BasicPopup" }, loaded);
	}

	[Fact]
	public void AcceptingAProductKeepsTheStoreUpAndCancelBacksOut()
	{
		TestGame.Start();
		var screen = new TestScreen { payload = new MarketplaceProduct { name = "Pack", price = "$1.99" } };
		var store = new Common_StoreHandler();
		// Accepting a product leaves no return value, so the store stays on screen; cancel then
		// returns HA_BACK.
		TestScreen.Run(store, screen, ACCEPT);
		Assert.Null(store.GetReturnValue());

		TestScreen.Run(store, screen, CANCEL);
		Assert.Equal(HandlerAction.HA_BACK, store.GetReturnValue().actionToExit);
	}

	[Fact]
	public void TheLoadingScreenRunsItsWorkToTheEndBeforeItUnpresents()
	{
		int steps = 0;
		// The work yields once per step and ends when steps reaches 3.
		IEnumerator work() { for (; steps < 3; ++steps) yield return null; }
		var handler = new Common_LoadingAssetsHandler(work());
		// Cancel is pressed, yet the work still runs all three steps before the handler returns
		// HA_UNPRESENT.
		TestScreen.Run(handler, new TestScreen(), new MachUIInputState { CANCEL_BTN = true });
		Assert.Equal(3, steps);
		Assert.Equal(HandlerAction.HA_UNPRESENT, handler.GetReturnValue().actionToExit);
	}

	[Fact]
	public void OverlappingLoadsShareOneSpinnerThatEndsWithTheLastName()
	{
		LoadingIndicator.PopAllLoad();
		var indicator = new Indicator();
		LoadingIndicator.SetLoadingIndicator(indicator);
		// Loads are counted by name: track once and cars twice. Popping an unknown name changes
		// nothing, and the spinner ends only when the last cars entry is popped.
		LoadingIndicator.PushLoad("track");
		LoadingIndicator.PushLoad("cars");
		LoadingIndicator.PushLoad("cars");
		LoadingIndicator.PopLoad("unknown");
		LoadingIndicator.PopLoad("cars");
		LoadingIndicator.PopLoad("track");
		Assert.Equal((1, 0), (indicator.starts, indicator.ends));
		LoadingIndicator.PopLoad("cars");
		Assert.Equal((1, 1), (indicator.starts, indicator.ends));

		// Swapping the indicator mid-load ends the old one and starts the new one.
		LoadingIndicator.PushLoad("ui");
		var next = new Indicator();
		LoadingIndicator.SetLoadingIndicator(next);
		// The ui load started the old indicator a second time; the swap ends it and starts the new
		// one.
		Assert.Equal((2, 2, 1), (indicator.starts, indicator.ends, next.starts));
		LoadingIndicator.PopAllLoad();
		// A second PopAllLoad, with nothing pushed, does not end the new indicator again.
		LoadingIndicator.PopAllLoad();
		Assert.Equal(1, next.ends);
	}

	[Fact]
	public void EachKindOfLoadingIndicatorIsMadeOnceFromItsRegisteredPrefab()
	{
		new LoadingIndicatorFactory();
		var prefab = new GameObject("BlackPrefab");
		prefab.AddComponent<Canvas>();
		LoadingIndicatorFactory.AddLoadingIndicator(new LoadingIndicatorDefinition { type = LoadingIndicatorFactory.IndicatorType.BLACK, prefab = prefab });
		// The first request makes a copy of the registered prefab. A repeat request for BLACK
		// returns that same object, while GENERIC gives a different one.
		var black = LoadingIndicatorFactory.CreateLoadingIndicator<Canvas>(LoadingIndicatorFactory.IndicatorType.BLACK);
		Assert.NotSame(prefab, black.gameObject);
		Assert.Same(black, LoadingIndicatorFactory.CreateLoadingIndicator<Canvas>(LoadingIndicatorFactory.IndicatorType.BLACK));
		Assert.NotSame(black, LoadingIndicatorFactory.CreateLoadingIndicator<Canvas>(LoadingIndicatorFactory.IndicatorType.GENERIC));
		UnityEngine.Object.DestroyImmediate(prefab);
	}

	[Fact]
	public void AMovieOnDiskGetsAVideoPlayerUntilDestroyedAndAMissingOneGetsNone()
	{
		IPlatMoviePlayer player = new UnityPlatformMoviePlayer();
		string dir = Path.Combine(PlatformStreamingAssetsHelper.GetPath(PlatformStreamingAssetsHelper.Location.Common), "Movies");
		Directory.CreateDirectory(dir);
		// An empty file in the common streaming-assets Movies folder is enough for the player to
		// treat the movie as present.
		File.WriteAllBytes(Path.Combine(dir, "Flow_Intro.mp4"), new byte[0]);
		Assert.False(player.DoesMovieExist("Flow_Missing"));
		// A missing movie gets a NullMovieRenderer in place of a real one.
		Assert.IsType<DORNEMEX.Platform.Null.NullMovieRenderer>(player.CreateMovieRenderer("Flow_Missing", null, PlatMoviePlaybackFlags.NONE));

		var renderer = player.CreateMovieRenderer("Flow_Intro", null, PlatMoviePlaybackFlags.LOOP);
		// The VideoPlayer is picked out by the end of its url, since other VideoPlayer objects may
		// exist in the scene.
		var video = Array.Find(UnityEngine.Object.FindObjectsOfType<VideoPlayer>(), v => v.url.EndsWith("Flow_Intro.mp4"));
		Assert.True(video.isLooping);
		Assert.EndsWith("Movies/Flow_Intro.mp4", video.url);
		var start = new NestedCoroutineIterator(renderer.InitiatePlayback());
		// Playback gets up to five frames to begin.
		for (int frame = 0; frame < 5 && start.Update(); ++frame) { }
		Assert.True(renderer.IsPlaying());
		// Destroying the renderer stops its playback.
		player.DestroyMovieRenderer(renderer);
		Assert.False(renderer.IsPlaying());
	}

	[Fact]
	public void AFullscreenMovieWithoutItsSceneContentSkipsPlaybackButStillLoadsAndUnloads()
	{
		TestGame.Start();
		var events = new List<string>();
		Action load = () => events.Add("load"), unload = () => events.Add("unload");
		var movies = DORNEMEX.Types.BaseSingleton<MoviePlayer>.Instance;
		// The handlers are removed in the finally block so later movies do not add to this list.
		movies.e_on_scene_load += load;
		movies.e_on_pre_unload += unload;
		try
		{
			var play = new NestedCoroutineIterator(movies.PlayFullscreenMovie("Flow_Missing", MoviePlayer.PlaybackFlags.ALLOW_SKIP));
			// The player is stepped each frame so the movie's scene work can go on; although the
			// movie is missing, load and unload both fire, in that order.
			for (int frame = 0; frame < 50 && play.Update(); ++frame) StandInPlayer.Step();
			Assert.Equal(new[] { "load", "unload" }, events);
		}
		finally
		{
			movies.e_on_scene_load -= load;
			movies.e_on_pre_unload -= unload;
		}
	}

	[Fact]
	public void ATournamentScreenIgnoresInputUntilItsSetupHasFinished()
	{
		var tournament = new Multiplayer_TournamentHandler();
		// With this payload, an accept during setup returns nothing and no tournament is counted.
		TestScreen.Run(tournament, new TestScreen { payload = "0JUNK" }, ACCEPT);
		Assert.Null(tournament.GetReturnValue());
		Assert.Equal(0, tournament.TournamentCount());
	}

	[Fact]
	public void TheCompanyNameEntryIsLeftWithThePadsAcceptOrCancel()
	{
		TestGame.Start();
		IPlatformKeyboard keyboard = PlatformProxy.platformUserFeatures.GetKeyboard();
		// Each case pairs a pad input with its expected exit state and text: accept keeps the
		// popup's text, "Hawk Racing", and cancel leaves an empty string.
		foreach (var (input, exit, text) in new[] { (ACCEPT, PlatformKeyboardExitState.ACCEPTED, "Hawk Racing"), (CANCEL, PlatformKeyboardExitState.CANCELED, "") })
		{
			// The keyboard's coroutine serves as the flow, and the text popup screen receives
			// "Hawk Racing" as its payload.
			run_flow(keyboard.ShowKeyboard("Company Name Entry", "Please enter a name for your company", 26), new Dictionary<string, Queue<MachUIInputState>>
			{
				{ "PCTextInputPopup", press(input) },
			}, "Hawk Racing");
			Assert.Equal(exit, keyboard.GetLastResult().exit_state);
			Assert.Equal(text, keyboard.GetLastResult().text);
		}
	}
}
