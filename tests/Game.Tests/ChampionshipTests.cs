/*
 * Tests championship-mode screens: what the series and season popups return on accept and cancel,
 * the series list's title as it scrolls, which hub choices count as going to a race, and a saved
 * season slot's JSON round trip. Popup handlers run through TestScreen against a fake screen. The
 * list test builds by hand what the prefab would hold and restores the style supplier in finally.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using DORNEMEX.Utility.FileIO;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Championship_SeriesSelectionPopup;
using DORNEMEX.UI.Screens.Championship_TabRoot;
using DORNEMEX.UI.Screens.Championship_TypePopup;
using DORNEMEX.Utility.Coroutines;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class ChampionshipTests
{
	// A championship popup: `payload` is the highlighted card, which is enabled.
	static void run(IMachScreenHandler handler, object payload, MachUIInputState input)
	{
		// IsSelectedEnabled is preset to true so the highlighted card counts as enabled.
		var screen = new TestScreen { payload = payload, is_popup = true };
		screen.values["IsSelectedEnabled"] = true;
		TestScreen.Run(handler, screen, input);
	}

	[Fact]
	public void ChoosingASeriesReturnsTheHighlightedLeague()
	{
		LeagueId league = LeagueId.FabricateLeagueId("TRUCKS");
		var handler = new Championship_SeriesSelectionPopupHandler(LeagueId.Invalid);
		run(handler, league, new MachUIInputState { ACCEPT_BTN = true });

		Assert.Equal(HandlerAction.HA_ACCEPT, handler.GetReturnValue().actionToExit);
		Assert.Equal(Championship_SeriesSelectionPopupReturn.ReturnValue.SEASON_SELECTED, handler.GetReturnValue().selection);
		// Expects the same object as the payload: the highlighted league id is handed back as it
		// was given.
		Assert.Same(league, handler.GetReturnValue().league_selection);
	}

	[Fact]
	public void BackingOutOfTheSeriesOrSeasonPopupSelectsNothing()
	{
		var series = new Championship_SeriesSelectionPopupHandler(LeagueId.Invalid);
		run(series, LeagueId.FabricateLeagueId("TRUCKS"), new MachUIInputState { CANCEL_BTN = true });
		// Cancel gives BACK and no league, even though a card was highlighted.
		Assert.Equal(Championship_SeriesSelectionPopupReturn.ReturnValue.BACK, series.GetReturnValue().selection);
		Assert.Null(series.GetReturnValue().league_selection);

		var season = new Championship_TypePopupHandler(LeagueId.Invalid, null, null, true);
		run(season, null, new MachUIInputState { CANCEL_BTN = true });
		Assert.Equal(HandlerAction.HA_BACK, season.GetReturnValue().actionToExit);
		Assert.Equal(Championship_TypePopupReturn.ReturnValue.BACK, season.GetReturnValue().selection);
	}

	[Fact]
	public void AcceptingAnEnabledSeasonStartsTheCreateFlowsNextStep()
	{
		// Accept with no payload still selects a season, since the screen reports the selection as
		// enabled.
		var handler = new Championship_TypePopupHandler(LeagueId.Invalid, null, null, true);
		run(handler, null, new MachUIInputState { ACCEPT_BTN = true });

		Assert.Equal(HandlerAction.HA_ACCEPT, handler.GetReturnValue().actionToExit);
		Assert.Equal(Championship_TypePopupReturn.ReturnValue.SEASON_SELECTED, handler.GetReturnValue().selection);
	}

	static void set(object o, string field, object v)
	{
		// The loop has no end test: a missing field runs past the last base type and throws once t
		// is null.
		for (var t = o.GetType(); ; t = t.BaseType)
			if (t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) is FieldInfo f) { f.SetValue(o, v); return; }
	}

	[Fact]
	public void ASeriesTileScrolledOntoADisabledSeriesShowsThatSeries()
	{
		// The palette becomes the style supplier for this test. The previous supplier is kept so
		// finally can put it back.
		var palette = new GameObject("Palette").AddComponent<DORNEMEX.MachStyleSupplierInstance>();
		var style = typeof(MachStyleSupplier).GetField("m_style_supplier", BindingFlags.Instance | BindingFlags.NonPublic);
		object was = style.GetValue(MachStyleSupplier.Instance);
		style.SetValue(MachStyleSupplier.Instance, palette);
		// The list as the popup's prefab holds it: one tile in view, scrolling through the series.
		var list = new GameObject("List", typeof(RectTransform)).AddComponent<ChampionshipSeriesSelectHorizontalListController>();
		// Populate fills the list's serialized settings from JSON once single quotes become double
		// quotes. Looping and sound are off.
		TestGame.Populate("{'m_list_scrolls':true,'m_window_size':1,'m_list_loops':false,'m_plays_sound':false,'m_does_not_listen_to_screen_history':true}".Replace('\'', '"'), list);
		set(list, "m_rect_transform", list.GetComponent<RectTransform>());
		set(list, "m_button_attach_point", list.transform);
		var tile = new GameObject("Tile", typeof(RectTransform));
		tile.transform.SetParent(list.transform);
		var anim = tile.AddComponent<OverlapingButtonAnimationSystem>();
		TestGame.Populate("{'m_button_scaler_anims':[],'m_selection_colorized_images':[],'m_extra_canvas_groups_that_fade':[],'m_extra_label_texts':[],'m_recolorizing_icons':[]}".Replace('\'', '"'), anim);
		// The element's title text, empty logo array and animation system are set by reflection,
		// as the prefab wires them.
		var element = tile.AddComponent<ChampionshipSeriesSelectElement>();
		var title = tile.AddComponent<TMPro.TextMeshProUGUI>();
		set(element, "m_title_text", title);
		set(element, "m_logos", new UnityEngine.UI.Image[0]);
		set(element, "m_overlaping_button_anim_sys", anim);
		try
		{
			// Trucks is disabled through its displayable interface before the list receives it.
			var trucks = new ChampionshipSeriesDataElement("Trucks", null, "TRUCKS");
			((IMachMenuButtonDisplayable)trucks).SetIsEnabled(false);
			// CUP is the starting series, so the tile first shows Cup.
			list.Initialize(new List<ChampionshipSeriesDataElement> { new ChampionshipSeriesDataElement("Cup", null, "CUP"), trucks }, "CUP", new DORNEMEXAnimationSystem());
			Assert.Equal("Cup", title.text);
			// Scrolling right onto the disabled Trucks entry still puts its title on the tile.
			list.SelectRight();
			Assert.Equal("Trucks", title.text);
		}
		finally
		{
			style.SetValue(MachStyleSupplier.Instance, was);
			// Destroying the list's GameObject also destroys the tile parented under it.
			Object.DestroyImmediate(list.gameObject);
			Object.DestroyImmediate(palette.gameObject);
		}
	}

	[Fact]
	public void OnlyRaceAndCompetitionChoicesLeaveTheSeasonHubForARace()
	{
		Assert.True(Championship_TabRootReturn.IsRaceValue(Championship_TabRootReturn.ReturnValue.RACE));
		Assert.True(Championship_TabRootReturn.IsRaceValue(Championship_TabRootReturn.ReturnValue.COMPETITION));
		Assert.False(Championship_TabRootReturn.IsRaceValue(Championship_TabRootReturn.ReturnValue.OPTIONS));
		Assert.False(Championship_TabRootReturn.IsRaceValue(Championship_TabRootReturn.ReturnValue.END_SEASON));
	}

	[Fact]
	public void ASavedSeasonSlotLoadsBackWithItsSeasonAndStats()
	{
		// Slot 2, with an id read from JSON and header stats for event 3 of 10, fourth place and
		// 120 points.
		var node = new ChampionshipStateProvider.ChampionshipSeasonNode
		{
			seasonSlotIdx = 2,
			seasonId = JsonConvert.DeserializeObject<SeasonId>("{\"m_val\":\"FALL_SERIES\"}"),
			peekableStats = new ChampionshipStateProvider.ChampionshipHeaderStats { currentEvent = 3, eventCount = 10, currentPlace = 4, currentPoints = 120 }
		};
		var serializer = new JsonStreamSerializer();
		var stream = new MemoryStream();
		serializer.Serialize(stream, node);
		// Rewound so the same stream is read back.
		stream.Position = 0;

		var loaded = serializer.Deserialize<ChampionshipStateProvider.ChampionshipSeasonNode>(stream);
		Assert.Equal(node.seasonId, loaded.seasonId);
		Assert.Equal(2, loaded.seasonSlotIdx);
		Assert.Equal(3, loaded.peekableStats.currentEvent);
		Assert.Equal(10, loaded.peekableStats.eventCount);
		Assert.Equal(120, loaded.peekableStats.currentPoints);
	}
}
