using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DORNEMEX;
using DORNEMEX.Game;
using DORNEMEX.GameState;
using DORNEMEX.Globals;
using DORNEMEX.TrackData;
using DORNEMEX.Types;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Career_NewsHeadlines;
using DORNEMEX.UI.Screens.Common_TrophyGrid;
using DORNEMEX.Utility.Coroutines;
using DORNEMEX.Utility.MemCard;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class AwardTests
{
	/// <summary>
	/// Private fields are included, since the engine fills an asset's serialized fields whatever
	/// their access.
	/// </summary>
	const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	// Sets a field as the engine would when it loads the asset.
	static void set(object target, string field, object value)
	{
		// A private field declared on a base class is not returned through the derived type, so
		// each type up the chain is asked in turn.
		for (var t = target.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(field, ALL);
			if (f != null) { f.SetValue(target, value); return; }
		}
		// A field name found on no type fails here, so a renamed field stops the test instead of
		// leaving a default in place.
		throw new MissingFieldException(target.GetType().Name, field);
	}

	static object get(object target, string field)
	{
		// Only the runtime type is asked, so the field must be visible from it; for a private
		// field of a base class GetField returns null and this call throws.
		return target.GetType().GetField(field, ALL).GetValue(target);
	}

	static T asset<T>(string id) where T : ScriptableObject
	{
		var a = ScriptableObject.CreateInstance<T>();
		// The id goes into the JSON text unescaped, so it must hold no quote or backslash.
		JsonConvert.PopulateObject("{\"m_id\":{\"m_val\":\"" + id + "\"}}", a);
		return a;
	}

	// The game's start, with a player state and an unlock manager.
	static void start()
	{
		TestGame.Start();
		new DLCUnlockManager();
	}

	// Runs `job` in the career, with the current league "Cup" holding `events` and the game data
	// holding `tweets`, as the start would have loaded them from the game's data, then puts back
	// what was.
	static void in_league(EventInfo[] events, TweetInfo[] tweets, Action<LeagueId> job)
	{
		start();
		var info = ScriptableObject.CreateInstance<LeagueInfo>();
		set(info, "_id_asset", asset<LeagueIdAsset>("Cup"));
		var event_list = ScriptableObject.CreateInstance<EventResourceList>();
		set(event_list, "m_list", new List<EventInfo>(events));
		var go = new GameObject("League");
		// Components added to an inactive object are not woken, so the store's fields can all be
		// set before it wakes.
		go.SetActive(false);
		var store = go.AddComponent<LeagueDataStore>();
		set(store, "m_event_res_list", Object.Instantiate(event_list));
		var personas = ScriptableObject.CreateInstance<PersonaResourceList>();
		set(personas, "m_list", new List<Persona>());
		set(store, "m_career_persona_res_list", Object.Instantiate(personas));
		// Waking now runs the store's start-up with the event list and personas already in place.
		go.SetActive(true);

		var tweet_list = ScriptableObject.CreateInstance<TweetResourceList>();
		set(tweet_list, "m_list", new List<TweetInfo>(tweets));
		// The tweet list is set before InitializeGameData, which builds the game data from it.
		var warehouse = new GameObject("GameData").AddComponent<GameDataWarehouse>();
		set(warehouse, "m_tweetResourceList", Object.Instantiate(tweet_list));
		((IGameDataWarehouse)warehouse).InitializeGameData();

		// The manager is process-wide; a new one is made only when no LeagueManager exists yet.
		LeagueManager lm = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance as LeagueManager ?? new LeagueManager();
		var stores = new LiteDictionary<LeagueId, LeagueDataStore>(8);
		stores.Add(info.id, store);
		new MemCardSystem();
		// Each put records the field's value before replacing it, and the finally block writes
		// them back in the same order, so a field put twice would end at the value between its two
		// puts.
		var was = new List<(object, string, object)>();
		void put(object o, string f, object v) { was.Add((o, f, get(o, f))); set(o, f, v); }
		put(lm, "m_cur_league_info", info);
		put(lm, "m_cur_data_store", store);
		put(lm, "m_data_stores", stores);
		put(lm, "m_valid_ids", new List<LeagueId> { info.id });
		put(GameDataManager.Instance, "m_present_warehouse", warehouse);
		// The career's game state, as the game state makes it for the career mode.
		put(Object.FindObjectOfType<GSProxy>(), "m_game_state", new CareerState());
		// The old values go back even when an assertion in job throws, so the next test starts
		// from the same singletons.
		try
		{
			job(info.id);
		}
		finally
		{
			foreach (var (o, f, v) in was)
				set(o, f, v);
		}
	}

	static TweetInfo tweet(ConditionalMessageType type, int priority, string text)
	{
		// Not post-race and with a single text, so by default a message is eligible at once and is
		// offered as that text.
		var t = ScriptableObject.CreateInstance<TweetInfo>();
		set(t, "_messageType", type);
		set(t, "_priority", priority);
		set(t, "_postRaceOnly", false);
		set(t, "_messages", new[] { text });
		return t;
	}

	static string[] texts(List<TweetDisplayInfo> l) { return l.ConvertAll(x => x.message).ToArray(); }

	[Fact]
	public void TheFeedOffersTheBestEligibleMessageOnceAndAfterItsPrerequisite()
	{
		var open = tweet(ConditionalMessageType.TWEET, 2, "open");
		var other_league = tweet(ConditionalMessageType.TWEET, 9, "other league");
		set(other_league, "_league", asset<LeagueIdAsset>("Trucks"));
		var after_race = tweet(ConditionalMessageType.TWEET, 7, "after race");
		set(after_race, "_postRaceOnly", true);
		var follow_up = tweet(ConditionalMessageType.TWEET, 5, "follow up");
		set(follow_up, "_prerequisite", open);
		var mentor = tweet(ConditionalMessageType.MENTOR, 1, "mentor");

		in_league(new EventInfo[0], new[] { open, other_league, after_race, follow_up, mentor }, league =>
		{
			ITweetManager tm = new TweetManager();
			// Of the five messages only "open" is offered, though others rank higher: "other
			// league" belongs to Trucks, "after race" waits for a race, "follow up" waits for
			// "open" to be seen, and the mentor message is in its own feed.
			Assert.Equal(new[] { "open" }, texts(tm.GetTweets()));
			Assert.Equal(new[] { "mentor" }, texts(tm.GetMentorMessages()));

			tm.NotifyTweetViewed(tm.GetTweets()[0]);
			Assert.Equal(new[] { "follow up" }, texts(tm.GetTweets()));
			tm.NotifyTweetViewed(tm.GetTweets()[0]);
			// Viewing "follow up" leaves nothing, so a seen message is not offered again.
			Assert.Empty(tm.GetTweets());

			((TweetManager)tm).SetLastEvent(EventId.FabricateEventId("Cup#1"));
			// With a last event set, the post-race message becomes eligible.
			Assert.Equal(new[] { "after race" }, texts(tm.GetTweets()));

			// What was seen is kept in the save.
			var loaded = new TweetManager();
			Assert.True(loaded.NotifyLoad(((TweetManager)tm).GetSaveData()));
			// The loaded manager has no last event, so "after race" is held and the two seen
			// messages stay seen.
			Assert.Empty(((ITweetManager)loaded).GetTweets());
			// Null save data is refused.
			Assert.False(loaded.NotifyLoad(null));
		});
	}

	// Each message offered in turn, as the career's message runner shows and marks them.
	static string[] all_offered(ITweetManager tm)
	{
		var l = new List<string>();
		// The first message offered is taken and marked viewed each time, so the list is in
		// offering order; the loop ends only when viewing empties the feed, so a message still
		// offered after it is viewed keeps it going.
		for (List<TweetDisplayInfo> t = tm.GetTweets(); t.Count > 0; t = tm.GetTweets())
		{
			l.Add(t[0].message);
			tm.NotifyTweetViewed(t[0]);
		}
		return l.ToArray();
	}

	[Fact]
	public void ACareerMessageIsOfferedOnlyWhileTheCareerStateMeetsEachConditionItSets()
	{
		var team_asset = asset<TeamIdAsset>("Blue");
		var season_end = tweet(ConditionalMessageType.TWEET, 5, "season end");
		foreach (var (f, v) in new (string, object)[] { ("_racingInLeague", true), ("_isHotSeat", HotSeatMessageRequirement.IS_A_HOT_SEAT),
			("_seasonCount", 2), ("_isSeasonFinished", true), ("_isPostSeason", true), ("_seasonStandings", 2), ("_maxSeasonStanding", 5) })
			set(season_end, f, v);
		var results = tweet(ConditionalMessageType.TWEET, 4, "results");
		foreach (var (f, v) in new (string, object)[] { ("_didWin", WinMessageRequirement.DID_WIN), ("_gotTop5", true), ("_numberOfWins", 2),
			("_lifetimeWins", 7), ("_numberOfRaces", 4), ("_winsInARow", 2), ("_fansRequired", 500), ("_careerEarnings", 20000) })
			set(results, f, v);
		var relations = tweet(ConditionalMessageType.TWEET, 3, "relations");
		foreach (var (f, v) in new (string, object)[] { ("_incidentCount", 2), ("_incidentSeverity", PhysType.AIIncidentType.Moderate),
			("_incidentComparison", IncidentComparison.EQUAL_OR_WORSE), ("_recentRival", true), ("_recentFriend", true),
			("_rivalLevel", 1), ("_rivalCount", 2), ("_friendLevel", 1), ("_friendCount", 1) })
			set(relations, f, v);
		var team = tweet(ConditionalMessageType.TWEET, 2, "team");
		foreach (var (f, v) in new (string, object)[] { ("_gainedMomentum", true), ("_isInChase", true), ("_teamIdAsset", team_asset), ("_teamRanking", 2) })
			set(team, f, v);
		var close_win = tweet(ConditionalMessageType.TWEET, 9, "close win");
		set(close_win, "_closeWinFactor", 0.5f);
		var close_loss = tweet(ConditionalMessageType.TWEET, 8, "close loss");
		set(close_loss, "_closeLossFactor", 0.5f);
		var pleasant = tweet(ConditionalMessageType.TWEET, 6, "pleasant");
		set(pleasant, "_incidentSeverity", PhysType.AIIncidentType.PleasantInteraction);
		var open = tweet(ConditionalMessageType.TWEET, 1, "open");
		var schedule = new List<SeasonEvent>();
		foreach (string id in new[] { "Cup#1", "Cup#2" })
		{
			var ev = race("Oval", "Oval", "", false);
			set(ev, "_id_asset", asset<EventIdAsset>(id));
			schedule.Add(new SeasonEvent());
			set(schedule[schedule.Count - 1], "_eventInfo", ev);
		}
		// Its id and ranking 2 meet the "team" message's _teamIdAsset and _teamRanking.
		var fake_team = CareerScreenTests.Fake<ITeamDisplay>.Make(("get_id", team_asset.id), ("get_ranking", 2));
		// The last race's incidents, with each other driver.
		List<IncidentPacket> incidents(params PhysType.AIIncidentType[] types)
		{
			return types.Select((type, i) => new IncidentPacket(PersonaId.FabricatePersonaId("Driver" + i), type)).ToList();
		}
		// Every entry meets the conditions set above, e.g. GetFans 500 against _fansRequired 500
		// and GetPointsPos 4 against _maxSeasonStanding 5. Keys are member names answered by every
		// fake built from this table; "incidents" is read only by offered.
		var met = new Dictionary<string, object> {
			["PlayerIsInLeague"] = true, ["GetActiveHotSeat"] = new HotSeatDisplay(), ["GetSeasonCount"] = 2, ["IsSeasonFinished"] = true,
			["GetCurrentState"] = CareerProgressState.POST_SEASON, ["GetPointsPos"] = 4,
			["GetSeasonSchedule"] = schedule, ["GetFinishPos"] = 0, ["GetTotalSeasonWins"] = 2,
			["CalcTotalWins"] = 7, ["GetRacesRaced"] = 4, ["GetWinStreak"] = 2, ["GetFans"] = 500, ["GetLifetimeEarnings"] = 20000,
			["GetRecentPosUpRaceTimeDelta"] = -1f, ["GetRecentPosDownRaceTimeDelta"] = 0.3f,
			["incidents"] = incidents(PhysType.AIIncidentType.Severe, PhysType.AIIncidentType.Moderate, PhysType.AIIncidentType.PleasantInteraction),
			["GetRecentRivalsList"] = new List<ResponseDisplay> { new ResponseDisplay() }, ["GetRecentFriendsList"] = new List<ResponseDisplay> { new ResponseDisplay() },
			["GetRivalCountByAngerLevel"] = 2, ["GetFriendCountByFriendLevel"] = 1,
			["JustGainedMomentum"] = true, ["IsInChase"] = true, ["GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague"] = fake_team,
		};

		in_league(new EventInfo[0], new[] { season_end, results, relations, team, close_win, close_loss, pleasant, open }, league =>
		{
			var proxy = Object.FindObjectOfType<GSProxy>();
			// Taken from the career state before it is replaced, so the fakes still hand back the
			// game data holding these tweets.
			var data = ((IGameState)get(proxy, "m_game_state")).GetGameDataProvider();
			// The offered messages, with the career state meeting all conditions but the changed ones.
			string[] offered(EventId last_event, params (string name, object value)[] changed)
			{
				// A copy, so one call's changes never reach the next.
				var a = new Dictionary<string, object>(met);
				foreach (var (n, v) in changed) a[n] = v;
				// The career progress reads the last race's incidents from its relation manager.
				var relation_manager = new RelationManager();
				relation_manager.ReportIncidents((List<IncidentPacket>)a["incidents"], TrackType.SHORT);
				// The counts come from a real relation manager; the default three packets meet the
				// "relations" message's _incidentCount of 2.
				a["GetRecentIncidentCount"] = relation_manager.GetRecentIncidentCount();
				// The argument array holds the severity asked about in x[0].
				a["HadRecentIncidentofSeverity"] = (Func<object[], object>)(x => relation_manager.HadRecentIncidentOfSeverity((PhysType.AIIncidentType)x[0]));
				var all = a.Select(kv => (kv.Key, kv.Value)).ToArray();
				var progress = CareerScreenTests.Fake<ICareerProgress>.Make(all.Concat(new (string, object)[] {
					("GetCareerPlayerState", CareerScreenTests.Fake<ICareerPlayerState>.Make(all)),
					("GetCurrentSeasonProgress", CareerScreenTests.Fake<ISeasonProgress>.Make(all)),
					("GetCurrentSeasonProgressPlayerViewModel", CareerScreenTests.Fake<ISeasonProgressPlayerViewModel>.Make(all)) }).ToArray());
				set(proxy, "m_game_state", CareerScreenTests.Fake<IGameState>.Make(("GetGameDataProvider", data),
					("GetCareerProgress", progress), ("GetCareerCompany", CareerScreenTests.Fake<ICareerCompany>.Make(all))));
				// A new manager on each call, so messages marked seen by an earlier call are
				// offered again.
				var tm = new TweetManager();
				tm.SetLastEvent(last_event);
				return all_offered(tm);
			}

			EventId cup2 = EventId.FabricateEventId("Cup#2");
			// In falling priority 9, 6, 5, 4, 3, 2, 1; "close loss" (8) is held while the last
			// race is won at finishing position 0.
			string[] every = { "close win", "pleasant", "season end", "results", "relations", "team", "open" };
			string[] all_but(params string[] held) { return every.Except(held).ToArray(); }
			Assert.Equal(every, offered(cup2));
			// One condition of a message fails: that message alone is held back.
			Assert.Equal(all_but("results"), offered(cup2, ("GetFans", 499)));
			// Finishing at position 1 holds both messages that need a win.
			Assert.Equal(all_but("close win", "results"), offered(cup2, ("GetFinishPos", 1)));
			// With no last event, or one outside the schedule of Cup#1 and Cup#2, "close win" and
			// "results" are held just as after a loss.
			Assert.Equal(all_but("close win", "results"), offered(null));
			Assert.Equal(all_but("close win", "results"), offered(EventId.FabricateEventId("Cup#9")));
			// Points position 5 is past _maxSeasonStanding 5, while 4 passes.
			Assert.Equal(all_but("season end"), offered(cup2, ("GetPointsPos", 5)));
			Assert.Equal(all_but("season end"), offered(cup2, ("GetActiveHotSeat", null)));
			Assert.Equal(all_but("season end"), offered(cup2, ("GetCurrentState", CareerProgressState.END_OF_SEASON)));
			// One rival at that anger level is fewer than the two asked.
			Assert.Equal(all_but("relations"), offered(cup2, ("GetRivalCountByAngerLevel", 1)));
			Assert.Equal(all_but("team"), offered(cup2, ("JustGainedMomentum", false)));
			Assert.Equal(all_but("team"),
				offered(cup2, ("GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague", CareerScreenTests.Fake<ITeamDisplay>.Make(("get_id", team_asset.id), ("get_ranking", 3)))));
			// The finishing margins: a win or a loss by more than the factor is not close.
			Assert.Equal(all_but("close win"), offered(cup2, ("GetRecentPosDownRaceTimeDelta", 0.8f)));
			// A loss by 0.3 is within the 0.5 factor, so "close loss" comes first at priority 8.
			Assert.Equal(new[] { "close loss" }.Concat(all_but("close win", "results")),
				offered(cup2, ("GetFinishPos", 1), ("GetRecentPosUpRaceTimeDelta", 0.3f)));
			Assert.Equal(all_but("close win", "results"), offered(cup2, ("GetFinishPos", 1), ("GetRecentPosUpRaceTimeDelta", 0.8f)));
			// The incidents: too few, none as bad as asked, no pleasant interaction (pleasant ones are no incidents).
			Assert.Equal(all_but("relations"), offered(cup2, ("incidents", incidents(PhysType.AIIncidentType.Severe, PhysType.AIIncidentType.PleasantInteraction))));
			Assert.Equal(all_but("relations"), offered(cup2, ("incidents", incidents(PhysType.AIIncidentType.Mild, PhysType.AIIncidentType.Mild, PhysType.AIIncidentType.PleasantInteraction))));
			// Without the pleasant packet only "pleasant" is held; the severe and moderate ones
			// still meet "relations".
			Assert.Equal(all_but("pleasant"), offered(cup2, ("incidents", incidents(PhysType.AIIncidentType.Severe, PhysType.AIIncidentType.Moderate))));
		});
	}

	[Fact]
	public void NewsOfTheCurrentLeagueTellsOfTheLastEventAndARepeatableStoryComesBack()
	{
		var news = tweet(ConditionalMessageType.NEWS, 1, "headline");
		set(news, "_league", asset<LeagueIdAsset>("Cup"));
		set(news, "_repeatable", true);
		set(news, "_newsMessageStyle", NewsMessageStyle.DOUBLE);

		in_league(new EventInfo[0], new[] { news }, league =>
		{
			var tm = new TweetManager();
			EventId last = EventId.FabricateEventId("Cup#3");
			tm.SetLastEvent(last);
			List<CareerNewsDisplayInfo> l = ((ITweetManager)tm).GetCareerNews();
			Assert.Single(l);
			Assert.Equal("headline", l[0].headline);
			Assert.Equal(NewsMessageStyle.DOUBLE, l[0].newsMessageStyle);
			// The story carries the same event id object that was set as the last event.
			Assert.Same(last, l[0].eventId);
			Assert.Equal(league, l[0].league);

			((ITweetManager)tm).NotifyNewsViewed(l[0]);
			// A repeatable story is still listed after it is viewed, and news never enters the
			// tweet feed.
			Assert.Single(((ITweetManager)tm).GetCareerNews());
			Assert.Empty(((ITweetManager)tm).GetTweets());
		});
	}

	[Fact]
	public void AStoryWithoutAHeadlineIsHeadedByItsEventsTrack()
	{
		var ev = race("Oval", "Oval", "", false);
		set(ev, "_id_asset", asset<EventIdAsset>("Cup#3"));
		set((TrackInfo)ev.track, "_fullName", "Oval Speedway");

		in_league(new[] { ev }, new TweetInfo[0], league =>
		{
			var story = new CareerNewsDisplayInfo(0, NewsMessageStyle.BIG_PHOTO, league, null, ev.id, null, "", "Rookie signs");
			var screen = new KeptScreen();
			TestScreen.Run(new Career_NewsHeadlinesHandler(story), screen, new MachUIInputState());

			// The empty headline is replaced by one made from the full name of the event's track.
			Assert.Equal("Oval Speedway To Host Prestigious Sponsor Showcase", screen.sent["SetHeadline"]);
			Assert.Equal("Rookie signs", screen.sent["SetSubHeader"]);
		});
	}

	// A screen that keeps what its handler sends it.
	class KeptScreen : TestScreen, IMachScreen
	{
		public Dictionary<string, object> sent = new Dictionary<string, object>();
		/// <summary>
		/// Listing IMachScreen again maps the interface's DoImmediateAction to this method, which
		/// hides TestScreen's; only the last value sent under each name is kept.
		/// </summary>
		public new void DoImmediateAction<T>(string name, T t) { sent[name] = t; }
	}

	static EventInfo race(string track_id, string name, string unlock_key, bool hidden)
	{
		var track = ScriptableObject.CreateInstance<TrackInfo>();
		set(track, "_id_asset", asset<TrackIdAsset>(track_id));
		set(track, "_trackName", name);
		var ev = ScriptableObject.CreateInstance<EventInfo>();
		set(ev, "_track", track);
		set(ev, "_unlock_key", unlock_key);
		set(ev, "_is_hidden_from_event_choosers", hidden);
		return ev;
	}

	[Fact]
	public void TheTrophyRoomListsEachTrackOfTheLeagueOnceWithThePlayersRecord()
	{
		// Two events at Mile give one row, the hidden Road event gives none, and Dirt, the one
		// event with an unlock key, is listed with GetBool true.
		var events = new[] {
			race("Mile", "Mile", "", false), race("Mile", "Mile", "", false),
			race("Road", "Road", "", true), race("Dirt", "Dirt", "DirtPack", false) };
		in_league(events, new TweetInfo[0], league =>
		{
			TrackRecord record = GSProxy.playerState.GetTrackRecord(league, TrackId.FabricateTrackId("Mile"), 0);
			// Set before the screen runs, so the Mile row shows 5 races and 2 wins.
			record.races = 5;
			record.wins = 2;
			var screen = new KeptScreen();
			var handler = new Common_TrophyGridHandler();
			TestScreen.Run(handler, screen, new MachUIInputState { CANCEL_BTN = true });

			Assert.Equal(HandlerAction.HA_BACK, handler.GetReturnValue().actionToExit);
			var rows = (List<TrophyRowDataElement>)screen.sent["SetRows"];
			Assert.Equal(new[] { "Mile", "Dirt" }, rows.ConvertAll(r => r.GetTitle()).ToArray());
			Assert.Equal(5, rows[0].GetInt());
			Assert.Equal(2, rows[0].GetInt2());
			Assert.False(rows[0].GetBool());
			Assert.True(rows[1].GetBool());
		});
	}

	static ParticipantSeasonStats stats(PersonaId persona, int finish, int wins, bool dlc)
	{
		return new ParticipantSeasonStats { personaId = persona, finishPosition = finish, wins = wins, races = 10, hasRacedDLC = dlc };
	}

	[Fact]
	public void CareerRecordsAddEachPastSeasonOnceAndCountTitlesWon()
	{
		PersonaId me = PersonaId.CAREER_PERSONA_ID;
		PersonaId rival = PersonaId.FabricatePersonaId("Rival");
		IHistoricSeasons seasons = new HistoricSeasons();
		// Titles go to finishing position 0 and every season has 10 races: my wins are 2 + 5 + 4 =
		// 11 and my races 3 × 10 = 30.
		seasons.AddPastSeason(new HistoricSeasonData(new List<ParticipantSeasonStats> { stats(rival, 0, 9, false), stats(me, 1, 2, false) }, 0, 10, false));
		// A null season is not counted, so three seasons remain.
		seasons.AddPastSeason(null);
		seasons.AddPastSeason(new HistoricSeasonData(new List<ParticipantSeasonStats> { stats(me, 0, 5, true) }, 1, 10, true));
		seasons.AddPastSeason(new HistoricSeasonData(new List<ParticipantSeasonStats> { stats(me, 0, 4, false) }, 2, 10, false));

		Assert.Equal(11, SeasonHistorian.GetTotalWins(seasons, me));
		Assert.Equal(30, SeasonHistorian.GetTotalRaces(seasons, me));
		Assert.Equal(3, SeasonHistorian.GetTotalSeasons(seasons, me));
		Assert.Equal(2, SeasonHistorian.CalcChampionshipWins(seasons, me, false));
		Assert.Equal(1, SeasonHistorian.CalcChampionshipWins(seasons, me, true));
		Assert.Equal(1, SeasonHistorian.CalcChampionshipWins(seasons, rival, false));
		Assert.Equal(0, SeasonHistorian.GetTotalWins(new HistoricSeasons(), me));
	}

	[Fact]
	public void WithoutASteamClientNoNewContentIsAnnouncedAndNoUserIsSignedIn()
	{
		start();
		Assert.Null(DLCNotificationUI.MaybeDoNewDLCNotification());
		// Clearing the shown flag still brings nothing, so nothing is offered at all rather than
		// held as already shown.
		DLCNotificationUI.ClearDisplayedFlag();
		Assert.Null(DLCNotificationUI.MaybeDoNewDLCNotification());

		IPlatformUserFeatures user = PlatformProxy.platformUserFeatures;
		var begin = new NestedCoroutineIterator(user.UserBegin());
		// At most ten frames, so a sign-in that never finishes cannot hold up the test.
		for (int frame = 0; frame < 10 && begin.Update(); ++frame) { }
		Assert.Equal("", user.GetUserInfo().name);
		Assert.False(SteamManager.Initialized);
	}
}
