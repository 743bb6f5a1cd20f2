/*
 * Tests the race overlay layer: overlay sets handing control between overlays while the visual
 * manager swaps what is shown, control messages routed by player, splitscreen cloning of visual
 * packages, the VSUtil text formatters, caution rows and the career payout panel. Helpers build
 * bare GameObjects with RectTransforms and VisualComponents, wire each private TextMeshProUGUI
 * field of a row to its own child text, and read those texts back by field name. Formatting tests
 * switch to the invariant culture and restore it in finally, where any scene objects built are
 * also destroyed.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Overlay;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HudTests
{
	/// <summary>
	/// Parents with worldPositionStays false, so the new object keeps its local layout under the
	/// parent.
	/// </summary>
	static VisualComponent visual(string name, Transform parent)
	{
		var go = new GameObject(name);
		go.AddComponent<RectTransform>();
		if (parent != null)
			go.transform.SetParent(parent, false);
		return go.AddComponent<VisualComponent>();
	}

	// The scene's visual packages as the overlay factory reads them.
	class Package : IVisualPackage
	{
		public string name;
		public IVisual[] visuals;
		string IVisualPackage.GetName() { return name; }
		IEnumerable<IVisual> IVisualPackage.GetVisuals() { return visuals; }
	}

	class Packages : IVisualLibrary
	{
		public List<IVisualPackage> list = new List<IVisualPackage>();
		/// <summary>
		/// Returns the first package with that name, or null when none matches.
		/// </summary>
		public IVisualPackage this[string name] { get { return list.Find(p => p.GetName() == name); } }
		public IEnumerator<IVisualPackage> GetEnumerator() { return list.GetEnumerator(); }
	}

	// A row as its prefab holds it: each text field wired to a text of its own.
	static T row<T>() where T : Component
	{
		// Only private instance TextMeshProUGUI fields get a child text, named after the field.
		// Other fields stay unset.
		var r = new GameObject("Row").AddComponent<T>();
		foreach (var f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
			if (f.FieldType == typeof(TextMeshProUGUI))
			{
				var go = new GameObject(f.Name);
				go.transform.SetParent(r.transform, false);
				f.SetValue(r, go.AddComponent<TextMeshProUGUI>());
			}
		return r;
	}

	static string text(Component r, string field)
	{
		return ((TextMeshProUGUI)r.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(r)).text;
	}

	static bool shown(IVisualManager vm, IVisual v)
	{
		// A one-item enumerator makes IsCompletelyVis report on this visual alone.
		return vm.IsCompletelyVis(new List<IVisual> { v }.GetEnumerator(), Vis.On);
	}

	[Fact]
	public void AKeyHandsTheInGameSetOnToThePitScreenAndSwapsWhatIsShown()
	{
		var lap = visual("LapPanel", null);
		var pit = visual("Pitting_AtPitStall", null);
		// The pit visual starts inactive, so only the lap panel is shown at first.
		pit.gameObject.SetActive(false);
		var vm = new VisualManager();
		var l = new OverlayFactory.Library();
		var seen = new List<Message>();
		// The in-game overlay returns the Pitting overlay for PrimarySelect and null for anything
		// else. Pitting records each message it gets and returns null.
		l += new GenericOverlay("InGame", new IVisual[] { lap }, k => k.msg == Message.PrimarySelect ? l["Pitting"] : null);
		l += new GenericOverlay("Pitting", new IVisual[] { pit }, k => { seen.Add(k.msg); return null; });
		var fw = new Framework(l, vm);
		try
		{
			var top = new OverlaySet("top", null, l["InGame"]);
			top.InitialPresent();
			// Two visual-manager updates run after presenting, and two more after the hand-off,
			// before anything shown is checked.
			vm.Update();
			vm.Update();
			Assert.True(shown(vm, lap));

			((IOverlay)top).Update(OverlayMessage.MakeControlMessage(Message.PrimarySelect, 0));
			Assert.Equal("Pitting", top.GetChildren()[0].GetName());
			// The key is used up by the hand-off: the pit screen only hears that it is active.
			Assert.Equal(new[] { Message.Activate }, seen);
			// Just after the hand-off the lap panel is still going off. After two updates it is
			// inactive, the pit visual is active and shown, and nothing is transitioning.
			Assert.True(((IVisualManager)vm).IsAnythingTransitioningOff());
			vm.Update();
			vm.Update();
			Assert.False(lap.gameObject.activeSelf);
			Assert.True(pit.gameObject.activeSelf);
			Assert.True(shown(vm, pit));
			Assert.False(((IVisualManager)vm).IsAnythingTransitioningOff());
		}
		finally
		{
			fw.Destroy();
			Object.DestroyImmediate(lap.gameObject);
			Object.DestroyImmediate(pit.gameObject);
		}
	}

	[Fact]
	public void OverlaysThatOnlyHandOffToEachOtherLeaveTheFirstInPlace()
	{
		var fw = new Framework(new OverlayFactory.Library(), new VisualManager());
		try
		{
			IOverlay a = null, b = null;
			// Each overlay hands off to the other on every message, a loop with no resting point.
			a = new GenericOverlay("a", new IVisual[0], k => b);
			b = new GenericOverlay("b", new IVisual[0], k => a);
			// The update is expected to return a, the overlay it started from.
			Assert.Same(a, OverlaySet.FundamentalOverlayUpdate(a, OverlayMessage.None));
		}
		finally
		{
			fw.Destroy();
		}
	}

	[Fact]
	public void AControlMessageReachesOnlyItsPlayerAndIsUsedUpOnce()
	{
		var k = OverlayMessage.MakeControlMessage(Message.Start, 1);
		// A player-1 control message becomes None for player 0 and passes for 1 and -1. Activate,
		// which is not a control message, passes for any player.
		Assert.Same(OverlayMessage.None, OverlayMessage.FilterForPlayer(k, 0));
		Assert.Same(k, OverlayMessage.FilterForPlayer(k, 1));
		Assert.Same(k, OverlayMessage.FilterForPlayer(k, -1));
		Assert.Same(OverlayMessage.Activate, OverlayMessage.FilterForPlayer(OverlayMessage.Activate, 0));

		// Consuming sets the message to None, so it stops being a control message. The shared
		// Deactivate keeps its value when consumed.
		k.Consume();
		Assert.Equal(Message.None, k.msg);
		Assert.False(k.IsControlMessage());
		OverlayMessage.Deactivate.Consume();
		Assert.Equal(Message.Deactivate, OverlayMessage.Deactivate.msg);
	}

	[Fact]
	public void EachSplitscreenViewportGetsItsOwnPanelInItsHalfWithItsNestedVisuals()
	{
		var root = new GameObject("Overlay");
		root.AddComponent<RectTransform>();
		var panel = visual("LapPanel", root.transform);
		var rt = (RectTransform)panel.transform;
		rt.anchorMin = new Vector2(0f, 0.2f);
		rt.anchorMax = new Vector2(1f, 0.8f);
		var needle = visual("Needle", panel.transform);
		var src = new Packages();
		src.list.Add(new Package { name = "LapPanel", visuals = new IVisual[] { panel, needle } });
		try
		{
			// Two viewports split the screen into halves, with viewport 0 on top. The panel's 0.2
			// to 0.8 maps into the top half as 0.5+0.2×0.5=0.6 to 0.5+0.8×0.5=0.9, and into the
			// bottom half as 0.1 to 0.4.
			var libs = SplitscreenCloner.MakeClonedLibrary(src, new[] { "LapPanel" }, 2);
			Assert.Equal(2, libs.Count);
			var bottoms = new[] { 0.6f, 0.1f };
			var tops = new[] { 0.9f, 0.4f };
			for (int i = 0; i < 2; ++i)
			{
				var vis = new List<IVisual>(libs[i].vl["LapPanel"].GetVisuals());
				Assert.Equal(2, vis.Count);
				var clone = (VisualComponent)vis[0];
				Assert.NotSame(panel, clone);
				var crt = (RectTransform)clone.transform;
				// Compared to 4 decimals to absorb float rounding in the rescale.
				Assert.Equal(bottoms[i], crt.anchorMin.y, 4);
				Assert.Equal(tops[i], crt.anchorMax.y, 4);
				// The nested visual is the one inside this viewport's clone.
				Assert.Same(clone.transform, ((VisualComponent)vis[1]).transform.parent);
			}
		}
		finally
		{
			Object.DestroyImmediate(root);
		}
	}

	[Fact]
	public void TimesShowAsTheRaceScreensWriteThem()
	{
		var culture = CultureInfo.CurrentCulture;
		// The invariant culture fixes the decimal point whatever the machine's settings.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		try
		{
			// the caution's skip countdown rounds up and stops at zero
			Assert.Equal("1:00", VSUtil.FormatTimeLimit(59.2f));
			Assert.Equal("2:05", VSUtil.FormatTimeLimit(125f));
			Assert.Equal("0:00", VSUtil.FormatTimeLimit(-3f));
			// lap and race times
			Assert.Equal("1:23.500", VSUtil.FormatLapTime(83.5f));
			// Under a minute, the minutes field is dropped and seconds are padded to two digits.
			Assert.Equal("07.250", VSUtil.FormatLapTime(7.25f));
			// FormatLapTime shows dashes for half a second, while FormatElapsedLapTime prints it.
			// A zero race time also gives dashes.
			Assert.Equal("--:--.---", VSUtil.FormatLapTime(0.5f));
			Assert.Equal("00.500", VSUtil.FormatElapsedLapTime(0.5f));
			Assert.Equal("--:--.---", VSUtil.FormatRaceTime(0.0));
			// Pit time keeps one decimal, so 12.34 gives 12.3. Zero gives the placeholder passed
			// in.
			Assert.Equal("12.3", VSUtil.FormatPitTime(12.34f, "-"));
			Assert.Equal("-", VSUtil.FormatPitTime(0f, "-"));
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void AGapBehindTheCutoffTimeIsSignedAsBehindUnderAMinuteAsOverOne()
	{
		var culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		try
		{
			Assert.Equal("+1.250", VSUtil.FormatBehindTime(1.25f, "---"));
			Assert.Equal("+1:02.500", VSUtil.FormatBehindTime(62.5f, "---"));
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void TheLeaderboardShowsGapsInSecondsOrLapsAndPlacesWithTheirSuffix()
	{
		var culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		try
		{
			// In seconds, 1.23 gives +1.2. In laps, -2.7 becomes -2L, cut toward zero.
			Assert.Equal("+1.2", VSUtil.FormatAheadBehindTime(true, 1.23f));
			Assert.Equal("-2L", VSUtil.FormatAheadBehindTime(false, -2.7f));
			// Zero seconds and 120 laps both give an empty string.
			Assert.Equal("", VSUtil.FormatAheadBehindTime(true, 0f));
			Assert.Equal("", VSUtil.FormatAheadBehindTime(false, 120f));
			Assert.True(VSUtil.ShouldUseMonoFontForAheadBehind(1.23f));
			Assert.False(VSUtil.ShouldUseMonoFontForAheadBehind(-2.7f));
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
		// 12 and 113 take th as teens, while 22 and 103 take nd and rd from their last digit.
		Assert.Equal("1<sup>st</sup>", 1.FormatOrdinal());
		Assert.Equal("th", VSUtil.GetOrdinalSuffix(12));
		Assert.Equal("nd", VSUtil.GetOrdinalSuffix(22));
		Assert.Equal("rd", VSUtil.GetOrdinalSuffix(103));
		Assert.Equal("th", VSUtil.GetOrdinalSuffix(113));
	}

	[Fact]
	public void CautionRowsShowLapsDownAndPlacesGainedWithTheirSigns()
	{
		var summary = row<SummaryRowController>();
		var leader = row<LeaderRowController>();
		try
		{
			// The place gets a trailing dot, 2 laps down shows -2, and the change's sign is
			// inverted: 3 shows -3, and -2 below shows +2.
			summary.SetInformation(3, "Ann", 2, PhysType.YellowFlagCarActionSummary.Pitted, 3, false, false);
			Assert.Equal("3.", summary.place);
			Assert.Equal("Ann", summary.driverName);
			Assert.Equal("-2", summary.lap);
			Assert.Equal("-3", text(summary, "m_position_change"));
			// The leader flag makes the lap column read Lead.
			summary.SetInformation(1, "Bo", 0, PhysType.YellowFlagCarActionSummary.FreePass, -2, true, false);
			Assert.Equal("Lead", summary.lap);
			Assert.Equal("+2", text(summary, "m_position_change"));
			summary.SetInformation(1, "Bo", 0, PhysType.YellowFlagCarActionSummary.FreePass, 0, true, false);
			Assert.Equal("--", text(summary, "m_position_change"));
			// Cleared rows show -- for the place and --- for the change, while a zero change above
			// gives --.
			summary.ClearInformation();
			Assert.Equal("--", summary.place);
			Assert.Equal("---", text(summary, "m_position_change"));

			// The leader row writes the place without the dot. Once cleared, its name becomes ten
			// dashes.
			leader.SetInformation(7, "Cy", 1, true, PhysType.YellowFlagCarActionSummary.DidNotPit, false, false);
			Assert.Equal("7", leader.place);
			Assert.Equal("-1", leader.lap);
			leader.ClearInformation();
			Assert.Equal("----------", leader.driverName);
		}
		finally
		{
			Object.DestroyImmediate(summary.gameObject);
			Object.DestroyImmediate(leader.gameObject);
		}
	}

	static T child<T>(Transform parent, string name) where T : Component
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go.AddComponent<T>();
	}

	[Fact]
	public void TheCareerPayoutShowsEachPayoutInTheRowNamedForIt()
	{
		// The game master's career status outside the game project: a team payout of 10000 and a
		// merchandise payout of 100000.
		var gm = new DORNEMEXGameMaster();
		// The game master's private career status is replaced by a fake, and an options hub is
		// made from a blank event info.
		typeof(DORNEMEXGameMaster).GetField("m_career_status_state", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(gm, new DORNEMEXFakeCareerStatusState());
		DORNEMEXOptionsHub.Create(ScriptableObject.CreateInstance<EventInfo>());
		// The payout panel as its prefab holds it: each row with its logo, amount and animator.
		var panel = new GameObject("CareerPayout");
		// Kept inactive while it is built, so the payout component does not start until every row
		// exists. Activating it below is what fills the texts.
		panel.SetActive(false);
		foreach (var name in new[] { "EventPurseRow", "MerchandisePayoutRow", "TeamPayoutRow", "PracticePayoutRow" })
		{
			var r = child<Transform>(panel.transform, name);
			child<Image>(r, "Logo");
			child<TextMeshProUGUI>(r, "MoneyText");
			child<Animator>(r, "PayoutRow");
			// Only EventPurseRow gets a FinishText; the other rows get a PracticePayoutTitle.
			child<TextMeshProUGUI>(r, name == "EventPurseRow" ? "FinishText" : "PracticePayoutTitle");
		}
		child<TextMeshProUGUI>(panel.transform, "TotalMoneyText");
		panel.AddComponent<VSCareerPayout>();
		try
		{
			panel.SetActive(true);
			// Amounts carry a dollar sign and comma thousands separators.
			Assert.Equal("$100,000", panel.transform.Find("MerchandisePayoutRow/MoneyText").GetComponent<TextMeshProUGUI>().text);
			Assert.Equal("$10,000", panel.transform.Find("TeamPayoutRow/MoneyText").GetComponent<TextMeshProUGUI>().text);
		}
		finally
		{
			Object.DestroyImmediate(panel);
			// The hub and the game master's static g_global are cleared so later tests start
			// without them.
			DORNEMEXOptionsHub.GetGlobal().Destroy();
			typeof(DORNEMEXGameMaster).GetField("g_global", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		}
	}
}
