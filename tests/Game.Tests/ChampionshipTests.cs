using System.Collections;
using System.IO;
using DORNEMEX.Utility.FileIO;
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
		var screen = new TestScreen { payload = payload, is_popup = true };
		// The handler is told that the highlighted card is enabled.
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
		// The very league object highlighted is returned, not a copy.
		Assert.Same(league, handler.GetReturnValue().league_selection);
	}

	[Fact]
	public void BackingOutOfTheSeriesOrSeasonPopupSelectsNothing()
	{
		var series = new Championship_SeriesSelectionPopupHandler(LeagueId.Invalid);
		run(series, LeagueId.FabricateLeagueId("TRUCKS"), new MachUIInputState { CANCEL_BTN = true });
		Assert.Equal(Championship_SeriesSelectionPopupReturn.ReturnValue.BACK, series.GetReturnValue().selection);
		// Backing out returns no league, so the caller cannot act on the highlighted one.
		Assert.Null(series.GetReturnValue().league_selection);

		var season = new Championship_TypePopupHandler(LeagueId.Invalid, null, null, true);
		run(season, null, new MachUIInputState { CANCEL_BTN = true });
		Assert.Equal(HandlerAction.HA_BACK, season.GetReturnValue().actionToExit);
		Assert.Equal(Championship_TypePopupReturn.ReturnValue.BACK, season.GetReturnValue().selection);
	}

	[Fact]
	public void AcceptingAnEnabledSeasonStartsTheCreateFlowsNextStep()
	{
		var handler = new Championship_TypePopupHandler(LeagueId.Invalid, null, null, true);
		run(handler, null, new MachUIInputState { ACCEPT_BTN = true });

		Assert.Equal(HandlerAction.HA_ACCEPT, handler.GetReturnValue().actionToExit);
		Assert.Equal(Championship_TypePopupReturn.ReturnValue.SEASON_SELECTED, handler.GetReturnValue().selection);
	}

	[Fact]
	public void OnlyRaceAndCompetitionChoicesLeaveTheSeasonHubForARace()
	{
		// Only these two choices take the player out of the hub into a race.
		Assert.True(Championship_TabRootReturn.IsRaceValue(Championship_TabRootReturn.ReturnValue.RACE));
		Assert.True(Championship_TabRootReturn.IsRaceValue(Championship_TabRootReturn.ReturnValue.COMPETITION));
		Assert.False(Championship_TabRootReturn.IsRaceValue(Championship_TabRootReturn.ReturnValue.OPTIONS));
		Assert.False(Championship_TabRootReturn.IsRaceValue(Championship_TabRootReturn.ReturnValue.END_SEASON));
	}

	[Fact]
	public void ASavedSeasonSlotLoadsBackWithItsSeasonAndStats()
	{
		var node = new ChampionshipStateProvider.ChampionshipSeasonNode
		{
			seasonSlotIdx = 2,
			seasonId = JsonConvert.DeserializeObject<SeasonId>("{\"m_val\":\"FALL_SERIES\"}"),
			peekableStats = new ChampionshipStateProvider.ChampionshipHeaderStats { currentEvent = 3, eventCount = 10, currentPlace = 4, currentPoints = 120 }
		};
		var serializer = new JsonStreamSerializer();
		var stream = new MemoryStream();
		serializer.Serialize(stream, node);
		// Serializing leaves the stream at its end, so it must be rewound before reading it back.
		stream.Position = 0;

		var loaded = serializer.Deserialize<ChampionshipStateProvider.ChampionshipSeasonNode>(stream);
		// The season id must compare equal after its round trip.
		Assert.Equal(node.seasonId, loaded.seasonId);
		Assert.Equal(2, loaded.seasonSlotIdx);
		Assert.Equal(3, loaded.peekableStats.currentEvent);
		Assert.Equal(10, loaded.peekableStats.eventCount);
		Assert.Equal(120, loaded.peekableStats.currentPoints);
	}
}
