using System;
using System.Collections.Generic;
using System.Reflection;
using DORNEMEX;
using DORNEMEX.GameState;
using DORNEMEX.Globals;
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
	const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	// Sets a field as the engine would when it loads the asset.
	static void set(object target, string field, object value)
	{
		for (var t = target.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(field, ALL);
			if (f != null) { f.SetValue(target, value); return; }
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}

	static object get(object target, string field)
	{
		return target.GetType().GetField(field, ALL).GetValue(target);
	}

	static T asset<T>(string id) where T : ScriptableObject
	{
		var a = ScriptableObject.CreateInstance<T>();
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
		go.SetActive(false);
		var store = go.AddComponent<LeagueDataStore>();
		set(store, "m_event_res_list", Object.Instantiate(event_list));
		var personas = ScriptableObject.CreateInstance<PersonaResourceList>();
		set(personas, "m_list", new List<Persona>());
		set(store, "m_career_persona_res_list", Object.Instantiate(personas));
		go.SetActive(true);

		var tweet_list = ScriptableObject.CreateInstance<TweetResourceList>();
		set(tweet_list, "m_list", new List<TweetInfo>(tweets));
		var warehouse = new GameObject("GameData").AddComponent<GameDataWarehouse>();
		set(warehouse, "m_tweetResourceList", Object.Instantiate(tweet_list));
		((IGameDataWarehouse)warehouse).InitializeGameData();

		LeagueManager lm = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance as LeagueManager ?? new LeagueManager();
		var stores = new LiteDictionary<LeagueId, LeagueDataStore>(8);
		stores.Add(info.id, store);
		new MemCardSystem();
		var was = new List<(object, string, object)>();
		void put(object o, string f, object v) { was.Add((o, f, get(o, f))); set(o, f, v); }
		put(lm, "m_cur_league_info", info);
		put(lm, "m_cur_data_store", store);
		put(lm, "m_data_stores", stores);
		put(lm, "m_valid_ids", new List<LeagueId> { info.id });
		put(GameDataManager.Instance, "m_present_warehouse", warehouse);
		// The career's game state, as the game state makes it for the career mode.
		put(Object.FindObjectOfType<GSProxy>(), "m_game_state", new CareerState());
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
		var fans = tweet(ConditionalMessageType.TWEET, 8, "fans");
		set(fans, "_fansRequired", 100);
		var mentor = tweet(ConditionalMessageType.MENTOR, 1, "mentor");

		in_league(new EventInfo[0], new[] { open, other_league, after_race, follow_up, fans, mentor }, league =>
		{
			ITweetManager tm = new TweetManager();
			Assert.Equal(new[] { "open" }, texts(tm.GetTweets()));
			Assert.Equal(new[] { "mentor" }, texts(tm.GetMentorMessages()));

			tm.NotifyTweetViewed(tm.GetTweets()[0]);
			Assert.Equal(new[] { "follow up" }, texts(tm.GetTweets()));
			tm.NotifyTweetViewed(tm.GetTweets()[0]);
			Assert.Empty(tm.GetTweets());

			((TweetManager)tm).SetLastEvent(EventId.FabricateEventId("Cup#1"));
			Assert.Equal(new[] { "after race" }, texts(tm.GetTweets()));

			// What was seen is kept in the save.
			var loaded = new TweetManager();
			Assert.True(loaded.NotifyLoad(((TweetManager)tm).GetSaveData()));
			Assert.Empty(((ITweetManager)loaded).GetTweets());
			Assert.False(loaded.NotifyLoad(null));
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
			Assert.Same(last, l[0].eventId);
			Assert.Equal(league, l[0].league);

			((ITweetManager)tm).NotifyNewsViewed(l[0]);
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

			Assert.Equal("Oval Speedway To Host Prestigious Sponsor Showcase", screen.sent["SetHeadline"]);
			Assert.Equal("Rookie signs", screen.sent["SetSubHeader"]);
		});
	}

	// A screen that keeps what its handler sends it.
	class KeptScreen : TestScreen, IMachScreen
	{
		public Dictionary<string, object> sent = new Dictionary<string, object>();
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
		var events = new[] {
			race("Mile", "Mile", "", false), race("Mile", "Mile", "", false),
			race("Road", "Road", "", true), race("Dirt", "Dirt", "DirtPack", false) };
		in_league(events, new TweetInfo[0], league =>
		{
			TrackRecord record = GSProxy.playerState.GetTrackRecord(league, TrackId.FabricateTrackId("Mile"), 0);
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
		seasons.AddPastSeason(new HistoricSeasonData(new List<ParticipantSeasonStats> { stats(rival, 0, 9, false), stats(me, 1, 2, false) }, 0, 10, false));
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
		DLCNotificationUI.ClearDisplayedFlag();
		Assert.Null(DLCNotificationUI.MaybeDoNewDLCNotification());

		IPlatformUserFeatures user = PlatformProxy.platformUserFeatures;
		var begin = new NestedCoroutineIterator(user.UserBegin());
		for (int frame = 0; frame < 10 && begin.Update(); ++frame) { }
		Assert.Equal("", user.GetUserInfo().name);
		Assert.False(SteamManager.Initialized);
	}
}
