/*
 * Drives career screen handlers against faked career data and checks what each handler sends to
 * its screen and what it hands back when it exits. Fake<T> answers interface calls from a table
 * keyed by method name. in_career puts a faked game state and current league into the game's
 * singletons for the length of one test body, then restores them. KeptScreen records every action
 * a handler sends; TestScreen.Run feeds one input, and run_with_popups keeps the window manager
 * stepping so that confirm popups open and get answered. Answers given as functions are read on
 * every call, so a test can change a captured local and run a fresh handler to see a different
 * branch.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DORNEMEX;
using DORNEMEX.Game;
using DORNEMEX.GameData;
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.CareerCompany_EditActiveLeague;
using DORNEMEX.UI.Screens.CareerCompany_LeagueCareerSelection;
using DORNEMEX.UI.Screens.CareerCompany_Managers;
using DORNEMEX.UI.Screens.CareerCompany_TeamSummary;
using DORNEMEX.UI.Screens.Career_LogoSelection;
using DORNEMEX.UI.Screens.Career_NewsHeadlines;
using DORNEMEX.UI.Screens.Championship_SeasonScheduleUpdate;
using DORNEMEX.UI.Screens.Career_PostSeasonConfirm;
using DORNEMEX.UI.Screens.Career_PostSeasonSplash;
using DORNEMEX.UI.Screens.Career_SponsorSelection;
using DORNEMEX.UI.Screens.Career_TabRoot;
using DORNEMEX.UI.Screens.Popups.Career_IncentiveSelection_Popup;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class CareerScreenTests
{
	// An interface answered from `answers` by member name (properties as get_x), else with defaults:
	// the career data the screens read, as the career's own classes would hand it to them.
	public class Fake<T> : DispatchProxy
	{
		/// <summary>
		/// Overloads share one name and so share one answer; a property's getter is looked up as
		/// get_ followed by the property name.
		/// </summary>
		public Dictionary<string, Func<object[], object>> answers;

		protected override object Invoke(MethodInfo m, object[] args)
		{
			// An unanswered call returns the default of a value type (0, false or an empty struct)
			// and null for void or reference types, so a fake with no answers hands back only
			// empty results.
			if (answers.TryGetValue(m.Name, out var f)) return f(args);
			return m.ReturnType.IsValueType && m.ReturnType != typeof(void) ? Activator.CreateInstance(m.ReturnType) : null;
		}

		public static T Make(params (string name, object value)[] a)
		{
			// DispatchProxy.Create needs T to be an interface; it returns a proxy whose calls all
			// arrive at Invoke.
			T t = DispatchProxy.Create<T, Fake<T>>();
			var d = new Dictionary<string, Func<object[], object>>();
			// A value already typed Func<object[], object> is called with the arguments each time,
			// giving a live answer; anything else is captured and returned as a constant. The
			// tests cast their lambdas to that type so they are taken as functions, not constants.
			foreach (var (n, v) in a) d[n] = v as Func<object[], object> ?? (_ => v);
			((Fake<T>)(object)t).answers = d;
			return t;
		}
	}

	class KeptScreen : TestScreen, IMachScreen
	{
		public Dictionary<string, object> sent = new Dictionary<string, object>();
		public List<object> log = new List<object>();
		/// <summary>
		/// Because the class re-declares IMachScreen, handler calls made through that interface
		/// land here; sent keeps the latest value for each action name, and log keeps every value
		/// in order.
		/// </summary>
		public new void DoImmediateAction<T>(string name, T t) { sent[name] = t; log.Add(t); }
	}

	static readonly MachUIInputState ACCEPT = new MachUIInputState { ACCEPT_BTN = true };
	static readonly MachUIInputState CANCEL = new MachUIInputState { CANCEL_BTN = true };

	/// <summary>
	/// Reads a non-public field through the object's runtime type, without walking base classes for
	/// their private fields.
	/// </summary>
	static object field(object o, string f)
	{
		return o.GetType().GetField(f, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
	}

	static void set_field(object o, string f, object v)
	{
		// DeclaredOnly on each base type in turn reaches private fields of base classes, which one
		// lookup on the derived type would not; if no type declares the field,
		// MissingFieldException is thrown.
		for (var t = o.GetType(); t != null; t = t.BaseType)
		{
			var fi = t.GetField(f, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (fi != null) { fi.SetValue(o, v); return; }
		}
		throw new MissingFieldException(o.GetType().Name, f);
	}

	/// <summary>
	/// The event id and the track name are both set to track_name, so a test can tell events apart
	/// by the track names a screen shows.
	/// </summary>
	static SeasonEvent race_at(string track_name)
	{
		var ida = ScriptableObject.CreateInstance<EventIdAsset>();
		JsonConvert.PopulateObject("{\"m_id\":{\"m_val\":\"" + track_name + "\"}}", ida);
		var track = ScriptableObject.CreateInstance<TrackInfo>();
		set_field(track, "_trackName", track_name);
		var ev = ScriptableObject.CreateInstance<EventInfo>();
		set_field(ev, "_track", track);
		set_field(ev, "_id_asset", ida);
		var se = new SeasonEvent();
		set_field(se, "_eventInfo", ev);
		return se;
	}

	/// <summary>
	/// Fills a new id asset's m_id and returns its public id property, cast to the id type the test
	/// names.
	/// </summary>
	static TId id<TAsset, TId>(string val) where TAsset : ScriptableObject
	{
		var a = ScriptableObject.CreateInstance<TAsset>();
		JsonConvert.PopulateObject("{\"m_id\":{\"m_val\":\"" + val + "\"}}", a);
		return (TId)a.GetType().GetProperty("id").GetValue(a);
	}

	// Runs `job` with the career's company and progress as the game state hands them to the
	// screens, and `league` as the current league, then puts back what was.
	static void in_career(ICareerCompany company, ICareerProgress progress, ILeagueInfo league, Action job)
	{
		TestGame.Start();
		var proxy = Object.FindObjectOfType<GSProxy>();
		// An existing LeagueManager instance is used if there is one; otherwise a new one is made
		// here.
		LeagueManager lm = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance as LeagueManager ?? new LeagueManager();
		// The old values are read before any swap, so the finally block can put them back even
		// when the job's asserts throw.
		object old_state = field(proxy, "m_game_state"), old_league = field(lm, "m_cur_league_info");
		// The faked game state answers only these two calls; any other call gets the defaults.
		set_field(proxy, "m_game_state", Fake<IGameState>.Make(("GetCareerCompany", company), ("GetCareerProgress", progress)));
		set_field(lm, "m_cur_league_info", league);
		try { job(); }
		finally
		{
			set_field(proxy, "m_game_state", old_state);
			set_field(lm, "m_cur_league_info", old_league);
		}
	}

	static ILeagueInfo league(string short_name, string full_name)
	{
		return Fake<ILeagueInfo>.Make(("get_id", LeagueId.FabricateLeagueId(short_name)), ("get_shortName", short_name), ("get_fullName", full_name));
	}

	[Fact]
	public void TheTabRootBarShowsTheRaceStartTotalsAndCancelLeavesTheCareer()
	{
		// The player state holds 900 fans and 7000 money, while the race result display starts at
		// 100 and 2500; the bar is expected to show the start values.
		var player = Fake<ICareerPlayerState>.Make(("GetFans", 900), ("GetMoney", 7000));
		var progress = Fake<ICareerProgress>.Make(("GetCareerPlayerState", player),
			("GetRaceResultDisplay", new RaceResultDisplay { fanStart = 100, moneyStart = 2500 }));
		var company = Fake<ICareerCompany>.Make(("GetTotalStarCount", 4));
		in_career(company, progress, league("Cup", "Cup Series"), () =>
		{
			var screen = new KeptScreen();
			var handler = new Career_TabRootHandler(CareerTabStartScreen.DEFAULT, false);
			TestScreen.Run(handler, screen, CANCEL);

			var bar = (Mach_CareerStatusDisplay.StatusBarDisplayInfo)screen.sent["InitializeCareerStatusBar"];
			Assert.Equal(100, bar.fanCount);
			Assert.Equal(2500, bar.moneyCount);
			Assert.Equal(4, bar.starCount);
			// Cancel on the tab root exits with HA_BACK and the EXIT selection.
			Assert.Equal(HandlerAction.HA_BACK, handler.GetReturnValue().actionToExit);
			Assert.Equal(Career_TabRootReturn.ReturnValue.EXIT, handler.GetReturnValue().selection);
		});
	}

	[Fact]
	public void TheConfirmScreenOffersAddingASeriesOnlyWhenAllowedAndHandsTheChoiceOn()
	{
		// A function answer hands each call a new empty team list instead of one shared instance.
		var company = Fake<ICareerCompany>.Make(("GetSeasonCount", 2), ("GetAllJoinedTeams", (Func<object[], object>)(_ => new List<ITeamDisplay>())));
		in_career(company, Fake<ICareerProgress>.Make(), null, () =>
		{
			var screen = new KeptScreen();
			// values holds the screen's answer when the handler asks it for GetSelected.
			screen.values["GetSelected"] = Career_PostSeasonConfirmReturn.ReturnValue.ADD_SERIES;
			// The second argument allows adding a series: true gives two buttons here, and false
			// below gives only CONFIRM.
			var handler = new Career_PostSeasonConfirmHandler(HandlerAction.HA_PRESENT, true);
			TestScreen.Run(handler, screen, ACCEPT);
			Assert.Equal(2, screen.sent["UpdateSeasonCount"]);
			Assert.Equal(2, ((List<ButtonDisplayParams>)screen.sent["SetButtons"]).Count);
			Assert.Equal(HandlerAction.HA_ACCEPT, handler.GetReturnValue().actionToExit);
			Assert.Equal(Career_PostSeasonConfirmReturn.ReturnValue.ADD_SERIES, handler.GetReturnValue().returnValue);

			screen = new KeptScreen();
			screen.values["GetSelected"] = Career_PostSeasonConfirmReturn.ReturnValue.BACK;
			handler = new Career_PostSeasonConfirmHandler(HandlerAction.HA_PRESENT, false);
			TestScreen.Run(handler, screen, ACCEPT);
			var buttons = (List<ButtonDisplayParams>)screen.sent["SetButtons"];
			Assert.Equal(Career_PostSeasonConfirmReturn.ReturnValue.CONFIRM, Assert.Single(buttons).returnValue);
			// With BACK selected, accept exits through HA_BACK_ALT while still handing BACK on as
			// the choice.
			Assert.Equal(HandlerAction.HA_BACK_ALT, handler.GetReturnValue().actionToExit);
			Assert.Equal(Career_PostSeasonConfirmReturn.ReturnValue.BACK, handler.GetReturnValue().returnValue);
		});
	}

	[Fact]
	public void APresetLogoIsTakenWithItsOwnNameAndCancelIsRefusedOnTheIntroPath()
	{
		var hawk = Fake<ICustomTeamLogo>.Make(("get_teamName", "Hawk Racing"), ("get_id", id<CustomTeamLogoIdAsset, CustomTeamLogoId>("hawk")));
		bool intro = true;
		var company = Fake<ICareerCompany>.Make(("ShouldTakeIntroPath", (Func<object[], object>)(_ => intro)));
		// Progress and league are null here, so the logo handler must not read them.
		in_career(company, null, null, () =>
		{
			// payload is the logo the screen hands back as the current pick.
			var screen = new KeptScreen { payload = hawk };
			var handler = new Career_LogoSelectionHandler();
			// On the intro path the back button is hidden and cancel is ignored, so the handler
			// has no return value.
			TestScreen.Run(handler, screen, CANCEL);
			Assert.False((bool)screen.sent["ShowBackButton"]);
			Assert.Null(handler.GetReturnValue());

			TestScreen.Run(handler = new Career_LogoSelectionHandler(), screen, ACCEPT);
			Assert.True(handler.GetReturnValue().accept);
			Assert.Equal("Hawk Racing", handler.GetReturnValue().teamName);
			Assert.Equal("hawk", handler.GetReturnValue().selectedLogo.ToString());

			// intro is read by the company fake on each call, so clearing it sends the next
			// handler down the non-intro path, where cancel exits.
			intro = false;
			TestScreen.Run(handler = new Career_LogoSelectionHandler(), screen, CANCEL);
			Assert.Equal(HandlerAction.HA_BACK_ALT, handler.GetReturnValue().actionToExit);
			Assert.False(handler.GetReturnValue().accept);
		});
	}

	[Fact]
	public void TheSplashTellsAFirstSeasonFromAContinuedOrNewTeamAndAcceptGoesOn()
	{
		int season = 1;
		bool owns_team = false;
		var company = Fake<ICareerCompany>.Make(("GetSeasonCount", (Func<object[], object>)(_ => season)));
		var progress = Fake<ICareerProgress>.Make(("HasPlayerOwnedTeamInLeague", (Func<object[], object>)(_ => owns_team)));
		in_career(company, progress, league("Trucks", "Truck Series"), () =>
		{
			// Each call runs a new splash handler, so it picks up the current season and owns_team
			// values.
			string description()
			{
				var screen = new KeptScreen();
				var handler = new Career_PostSeasonSplashHandler(null);
				TestScreen.Run(handler, screen, ACCEPT);
				Assert.Equal(HandlerAction.HA_ACCEPT_NO_ANIM, handler.GetReturnValue().actionToExit);
				return (string)screen.sent["SetDescription"];
			}
			// Season 1 gives the first-season text with the league's full name; at season 3 with
			// no team the short name is used; owning a team gives the continuing text.
			Assert.StartsWith("Before you race your first season in Truck Series,", description());
			season = 3;
			Assert.Equal("This will be your first season racing in Trucks.", description());
			owns_team = true;
			Assert.Equal("You are continuing your team in this series.", description());
		});
	}

	[Fact]
	public void TheSponsorPickedOnScreenIsHandedOnWithTheLeaguesSeasonLength()
	{
		// Three empty events give a season length of 3, the schedule's count.
		var schedule = new List<SeasonEvent> { new SeasonEvent(), new SeasonEvent(), new SeasonEvent() };
		var season = Fake<ISeasonProgress>.Make(("GetSeasonSchedule", schedule));
		var sponsors = new List<SponsorDisplay> { new SponsorDisplay() };
		var progress = Fake<ICareerProgress>.Make(("GetSeasonProgressByLeague", season), ("GetAvailableSponsors", sponsors));
		SponsorId picked = id<SponsorIdAsset, SponsorId>("oil");
		in_career(null, progress, league("Cup", "Cup Series"), () =>
		{
			var screen = new KeptScreen { payload = picked };
			var handler = new Career_SponsorSelectionHandler();
			TestScreen.Run(handler, screen, ACCEPT);

			Assert.Equal(3, screen.sent["SetSeasonLength"]);
			var shown = Assert.Single((List<SponsorDisplayInfo>)screen.sent["CreateDisplay"]);
			// The shown sponsor is tagged with the current league's short name, "Cup".
			Assert.Equal("Cup", shown.series.ToString());
			Assert.True(handler.GetReturnValue().accept);
			Assert.Same(picked, handler.GetReturnValue().selectedSponsor);
		});
	}

	[Fact]
	public void TheContractOfferNamesTheTracksItCoversFromTheNextRaceAndHandsOnThePick()
	{
		var schedule = new List<SeasonEvent> { race_at("Mile"), race_at("Road"), race_at("Dirt"), race_at("Oval") };
		// The current event index is 1 (Road), and the easy incentive covers 2 races.
		var season = Fake<ISeasonProgress>.Make(("GetSeasonSchedule", schedule), ("GetCurrentEventIdx", 1));
		var offer = new IncentiveOfferDisplay { easyIncentive = new IncentiveDisplay { numberOfRaces = 2 } };
		var progress = Fake<ICareerProgress>.Make(("GetSeasonProgressByLeague", season), ("GetIncentiveOffer", offer));
		IncentiveId picked = id<IncentiveIdAsset, IncentiveId>("top5");
		in_career(null, progress, league("Cup", "Cup Series"), () =>
		{
			var screen = new KeptScreen { payload = picked };
			var handler = new Career_IncentiveSelection_PopupHandler(HandlerAction.HA_PRESENT);
			TestScreen.Run(handler, screen, ACCEPT);

			// The subtitle lists numberOfRaces tracks from the current index: schedule[1] and
			// schedule[2], Road and Dirt.
			Assert.Equal(new[] { "Road", "Dirt" }, (List<string>)screen.sent["SetSubtitle"]);
			Assert.Same(offer, screen.sent["InitializeDisplay"]);
			Assert.Equal(HandlerAction.HA_ACCEPT, handler.GetReturnValue().actionToExit);
			Assert.Same(picked, handler.GetReturnValue().selectedIncentive);
		});
	}

	[Fact]
	public void AHiredManagerIsPaidForFromTheChosenTeamsLedgerAndJoinsItsTeam()
	{
		var manager = ScriptableObject.CreateInstance<BusinessManagerInfo>();
		// The hire cost of 5000 is the amount the wallet charge below is expected to carry.
		set_field(manager, "m_hire_cost", 5000);
		var cup = LeagueId.FabricateLeagueId("Cup");
		ICompanyManagerTeam team = new CompanyManagerTeam();
		var paid = new List<object[]>();
		// The lead supplies the hireable manager, the single Cup summary is the only team to hire
		// for, that league's progress yields the team, and the wallet records the arguments of
		// each AddTransaction call.
		var company = Fake<ICareerCompany>.Make(
			("GetCompanyManagerLead", Fake<ICompanyManagerLead>.Make(("GetHireableCompanyManager", manager))),
			("GetLeagueTeamSummaries", (Func<object[], object>)(_ => new List<LeagueTeamSummaryData> {
				new LeagueTeamSummaryData(cup, 0, 0, 0, 0, true, true, true) })),
			("GetCareerProgressByLeague", Fake<ICareerProgress>.Make(("GetCompanyManagerTeam", team))),
			("GetWallet", Fake<IWallet>.Make(("AddTransaction", (Func<object[], object>)(a => { paid.Add(a); return null; })))));
		in_career(company, null, league("Cup", "Cup Series"), () =>
		{
			var screen = new KeptScreen();
			screen.values["GetSelectedLeague"] = LeagueId.FabricateLeagueId("Cup");
			var handler = new CareerCompany_ManagerHireHandler();
			TestScreen.Run(handler, screen, ACCEPT);

			Assert.Equal("Hire and Assign Manager", screen.sent["SetAcceptButton"]);
			Assert.Equal(HandlerAction.HA_ACCEPT, handler.GetReturnValue().actionToExit);
			Assert.Same(manager, team.GetManager(DORNEMEX.CompanyManagerType.BUSINESS));
			// Exactly one charge is made, with arguments league, amount and category: Cup, -5000
			// and TEAM_COSTS.
			var charge = Assert.Single(paid);
			Assert.Equal(cup, charge[0]);
			Assert.Equal(-5000, charge[1]);
			Assert.Equal(TransactionCategory.TEAM_COSTS, charge[2]);

			// The new screen shares the old one's values, so the same league stays selected when
			// cancel is pressed.
			TestScreen.Run(handler = new CareerCompany_ManagerHireHandler(), new KeptScreen { values = screen.values }, CANCEL);
			Assert.Equal(HandlerAction.HA_BACK, handler.GetReturnValue().actionToExit);
		});
	}

	// The popup scene's screen as its scene root holds it, keeping what its handler sends it.
	class PopupScreen : KeptScreen, IMachScreen
	{
		public GameObject root;
		/// <summary>
		/// Hides the base GetGameObject; through IMachScreen it returns the root the popup scene
		/// built.
		/// </summary>
		public new GameObject GetGameObject() { return root; }
	}

	class Attach : IUIAttachPoint
	{
		/// <summary>
		/// All three attach points are one object, which run_with_popups destroys when it is done.
		/// </summary>
		public GameObject go = new GameObject("Attach");
		public GameObject GetPopupAttachPoint() { return go; }
		public GameObject GetScreenAttachPoint() { return go; }
		public GameObject GetScreenDarkenerAttachPoint() { return go; }
	}

	// Runs the handler's update with the window manager up for at most 60 frames; each popup it
	// brings up gets `popup_input`. Returns the popups' screens.
	static List<PopupScreen> run_with_popups(IMachScreenHandler handler, TestScreen screen, MachUIInputState input, MachUIInputState popup_input)
	{
		// A new window manager is made before the attach point is set and screens are registered
		// with it.
		new MachUIWindowManager();
		var attach = new Attach();
		MachUIWindowManager.SetUIAttachPoint(attach);
		var popups = new List<PopupScreen>();
		// When a scene is loaded, a root with a canvas is built and a PopupScreen registered for
		// it; its payload OPTION1 is the option the popup hands back.
		StandInPlayer.PopulateScene = scene =>
		{
			var root = new GameObject(scene.name);
			root.AddComponent<Canvas>();
			root.AddComponent<UnityEngine.UI.CanvasScaler>();
			popups.Add(new PopupScreen { root = root, is_popup = true, payload = DORNEMEX.UI.Screens.Popups.BasicPopup.OptionChosen.OPTION1 });
			MachUIWindowManager.RegisterScreen(popups[popups.Count - 1]);
		};
		try
		{
			// Popup handlers go on this stack, so its top tells which handler should receive
			// input.
			var stack = (Stack<IMachScreenHandler>)field(MachUIWindowManager.Instance, "m_screen_handler_stack");
			handler.Init(screen);
			handler.NotifyInput(input);
			var update = new DORNEMEX.Utility.Coroutines.NestedCoroutineIterator(handler.Update());
			// Runs until the update ends or 60 frames pass; the handler's own input is sent only
			// once, before the loop.
			for (int frame = 0; frame < 60 && update.Update(); ++frame)
			{
				StandInPlayer.Step();
				(stack.Count > 0 ? stack.Peek() : handler).NotifyInput(stack.Count > 0 ? popup_input : new MachUIInputState());
			}
			return popups;
		}
		finally
		{
			// The scene hook is cleared so later scene loads build nothing, and the shared attach
			// object is destroyed.
			StandInPlayer.PopulateScene = null;
			Object.DestroyImmediate(attach.go);
		}
	}

	[Fact]
	public void ReplacingTheManagerOfAnotherSeriesNamesThatSeriesAndHiresThere()
	{
		var manager = ScriptableObject.CreateInstance<BusinessManagerInfo>();
		var trucks = LeagueId.FabricateLeagueId("Trucks");
		ICompanyManagerTeam team = new CompanyManagerTeam();
		// The team already has a business manager, so hiring asks through a popup whether to
		// replace it.
		team.AssignManager(DORNEMEX.CompanyManagerType.BUSINESS, ScriptableObject.CreateInstance<BusinessManagerInfo>());
		var company = Fake<ICareerCompany>.Make(
			("GetCompanyManagerLead", Fake<ICompanyManagerLead>.Make(("GetHireableCompanyManager", manager))),
			("GetLeagueTeamSummaries", (Func<object[], object>)(_ => new List<LeagueTeamSummaryData> {
				new LeagueTeamSummaryData(trucks, 0, 0, 0, 0, true, true, true) })),
			("GetCareerProgressByLeague", Fake<ICareerProgress>.Make(("GetCompanyManagerTeam", team))),
			("GetWallet", Fake<IWallet>.Make()));
		// A Trucks LeagueInfo with a short name is put in a warehouse, so the popup text can name
		// that series.
		var info = ScriptableObject.CreateInstance<LeagueInfo>();
		var ida = ScriptableObject.CreateInstance<LeagueIdAsset>();
		JsonConvert.PopulateObject("{\"m_id\":{\"m_val\":\"Trucks\"}}", ida);
		set_field(info, "_id_asset", ida);
		set_field(info, "_short_name", "Trucks");
		var leagues = new GameObject("Leagues").AddComponent<LeagueInfoWarehouse>();
		set_field(leagues, "m_leagues", new List<LeagueInfo> { info });
		// The current league is Cup, but the screen picks Trucks; the popup text is expected to
		// name Trucks.
		in_career(company, null, league("Cup", "Cup Series"), () =>
		{
			var lm = (LeagueManager)LeagueManager.Instance;
			object was = field(lm, "m_present_league_warehouse");
			set_field(lm, "m_present_league_warehouse", leagues);
			try
			{
				var screen = new KeptScreen();
				screen.values["GetSelectedLeague"] = trucks;
				var handler = new CareerCompany_ManagerHireHandler();
				var popup = Assert.Single(run_with_popups(handler, screen, ACCEPT, ACCEPT));

				Assert.Equal("Are you sure you want to fire your existing Trucks Manager and hire this new one?",
					((DORNEMEX.UI.Screens.Popups.BasicPopup.PopupDisplayParams)popup.sent["SetDisplay"]).messageText);
				// Confirming the popup exits with HA_CONFIRM, and the new manager replaces the old
				// one on the team.
				Assert.Equal(HandlerAction.HA_CONFIRM, handler.GetReturnValue().actionToExit);
				Assert.Same(manager, team.GetManager(DORNEMEX.CompanyManagerType.BUSINESS));
			}
			finally
			{
				set_field(lm, "m_present_league_warehouse", was);
				// The present warehouse is put back before the test's leagues object is destroyed.
				Object.Destroy(leagues.gameObject);
			}
		});
	}

	[Fact]
	public void TheFirstSeriesIsFreeWhenTheCareerStartsAndLaterMustFitTheWallet()
	{
		var trucks = LeagueId.FabricateLeagueId("Trucks");
		var summary = new LeagueTeamSummaryData(trucks, 0, 0, 0, 0, true, false, false);
		bool starting = true;
		var company = Fake<ICareerCompany>.Make(
			("ShouldTakeIntroPath", (Func<object[], object>)(_ => starting)),
			("IsCareerInProgress", (Func<object[], object>)(_ => !starting)),
			("GetLeagueTeamSummaries", (Func<object[], object>)(_ => new List<LeagueTeamSummaryData> { summary })),
			("GetLeagueTeamSummaryByLeague", summary), ("GetMoney", 1000), ("GetNewTeamCostByLeague", 5000));
		in_career(company, null, null, () =>
		{
			var screen = new KeptScreen { payload = trucks };
			var handler = new CareerCompany_EditActiveLeagueHandler();
			TestScreen.Run(handler, screen, ACCEPT);
			// While starting out, the title flag is true and the team cost shown is 0, so the
			// first series is free.
			Assert.True((bool)screen.sent["SetTitle"]);
			Assert.Equal(0, ((List<EditLeagueSummary>)screen.sent["SetSeasonDisplay"])[0].teamCost);
			Assert.Equal(CareerCompany_LeagueCareerSelectionReturn.ReturnValue.SEASON_SELECTED, handler.GetReturnValue().selection);
			Assert.Same(trucks, handler.GetReturnValue().league_selection);

			// With starting cleared, the cost of 5000 exceeds the 1000 held: the add button is
			// disabled and accept leaves no return value.
			starting = false;
			TestScreen.Run(handler = new CareerCompany_EditActiveLeagueHandler(), screen, ACCEPT);
			Assert.True((bool)screen.sent["DisableAddButton"]);
			Assert.Null(handler.GetReturnValue());
			// Cancel leaves with BACK.
			TestScreen.Run(handler = new CareerCompany_EditActiveLeagueHandler(), screen, CANCEL);
			Assert.Equal(CareerCompany_LeagueCareerSelectionReturn.ReturnValue.BACK, handler.GetReturnValue().selection);
		});
	}

	[Fact]
	public void TheCompanyHomeStartsTheNextSeasonOnceAllSeriesAreDoneElseContinuesTheActiveOne()
	{
		bool complete = true;
		var cup = LeagueId.FabricateLeagueId("Cup");
		var logos = Fake<ICustomTeamLogoList>.Make(("GetById", Fake<ICustomTeamLogo>.Make()));
		var company = Fake<ICareerCompany>.Make(("GetSeasonCount", 3),
			("AreAllActiveSeriesComplete", (Func<object[], object>)(_ => complete)),
			("GetCustomTeamLogoList", logos),
			("GetLeagueTeamSummaries", (Func<object[], object>)(_ => new List<LeagueTeamSummaryData>())),
			("GetActiveCareerProgressSummaries", (Func<object[], object>)(_ => new List<CareerProgressSummary> { new CareerProgressSummary { leagueId = cup } })));
		in_career(company, null, null, () =>
		{
			var screen = new KeptScreen();
			// The selected id keeps its trailing space, as the handler's button ids are expected
			// to have.
			screen.values["GetSelectedId"] = "START SEASON ";
			var handler = new CareerCompany_TeamSummaryHandler();
			TestScreen.Run(handler, screen, ACCEPT);
			var buttons = (System.Collections.ICollection)screen.sent["InitializeSelectionMenu"];
			// With every series complete, the menu has three buttons and the start choice leads to
			// the post-season.
			Assert.Equal(3, buttons.Count);
			Assert.Equal(CareerCompany_TabRootReturn.ReturnValue.START_POST_SEASON, handler.GetReturnValue().selection);

			// Once a series is still running, the menu drops to two buttons and continuing opens
			// the first active series' league.
			complete = false;
			screen.values["GetSelectedId"] = "CONTINUE SEASON ";
			TestScreen.Run(handler = new CareerCompany_TeamSummaryHandler(), screen, ACCEPT);
			Assert.Equal(2, ((System.Collections.ICollection)screen.sent["InitializeSelectionMenu"]).Count);
			Assert.Equal(CareerCompany_TabRootReturn.ReturnValue.LEAGUE_CAREER, handler.GetReturnValue().selection);
			Assert.Same(cup, handler.GetReturnValue().selected_league);
		});
	}

	[Fact]
	public void TheScheduleShowsTheResultOnTheRaceDayThenTheNextRaceWithItsPlaceInTheSeason()
	{
		var schedule = new List<SeasonEvent> { race_at("Mile"), race_at("Road"), race_at("Dirt") };
		var cup = LeagueId.FabricateLeagueId("Cup");
		// Race 0 is on Monday and race 1 on Thursday; the current event day holds race 2.
		var week = new List<CalendarDay> {
			new CalendarDay { dayOfWeek = DORNEMEX.GameState.DayOfWeek.MONDAY, todaysEvent = schedule[0].eventInfo, eventsLeague = cup },
			new CalendarDay { dayOfWeek = DORNEMEX.GameState.DayOfWeek.THURSDAY, todaysEvent = schedule[1].eventInfo, eventsLeague = cup } };
		var progress = Fake<ICareerProgress>.Make(("GetSeasonProgressByLeague", Fake<ISeasonProgress>.Make(("GetSeasonSchedule", schedule))),
			("GetCurrentEventDay", new CalendarDay { todaysEvent = schedule[2].eventInfo, eventsLeague = cup }));
		in_career(Fake<ICareerCompany>.Make(("GetSeasonCount", 2)), progress, league("Cup", "Cup Series"), () =>
		{
			var screen = new KeptScreen();
			// The handler is made for Thursday, and finishPos 3 is the result shown for that day's
			// race.
			var handler = new Career_SeasonScheduleUpdateHandler(DORNEMEX.GameState.DayOfWeek.THURSDAY, 0, week, new RaceResultDisplay { finishPos = 3 });
			// A blank input is passed: the handler must finish on its own.
			TestScreen.Run(handler, screen, new MachUIInputState());

			var shown = screen.log.FindAll(x => x is SeasonEventDisplayParams).ConvertAll(x => (SeasonEventDisplayParams)x);
			// The day's race (index 1) is shown first and is not marked up next; race 2 follows
			// and is marked as up next.
			Assert.Equal(new[] { 1, 2 }, shown.ConvertAll(p => p.raceIdx));
			Assert.Equal(new[] { false, true }, shown.ConvertAll(p => p.upNext));
			// Each entry carries the schedule length of 3 and a season name built from the season
			// count of 2.
			Assert.All(shown, p => { Assert.Equal(3, p.seasonLength); Assert.Equal("Season 2", p.seasonName); });
			// The result is sent as 4 for finishPos 3, one more than the stored position.
			Assert.Equal(4, screen.sent["SetResult"]);
			Assert.Equal(HandlerAction.HA_UNPRESENT, handler.GetReturnValue().actionToExit);
		});
	}

	[Fact]
	public void ANewsArticleShowsOnlyTheLayoutOfItsStyle()
	{
		// The news component is put on a new object that carries a CanvasGroup.
		var news = new GameObject("Career_NewsHeadlines", typeof(CanvasGroup)).AddComponent<Career_NewsHeadlines>();
		var layouts = new[] { new GameObject("Single"), new GameObject("Double"), new GameObject("BigPhoto") };
		set_field(news, "m_single_driver_article", layouts[0]);
		set_field(news, "m_double_driver_article", layouts[1]);
		set_field(news, "m_big_photo_article", layouts[2]);
		IMachScreen screen = news;
		// Init runs before any action is sent to the screen.
		screen.Init();
		try
		{
			screen.DoImmediateAction("SetArticleStyle", NewsMessageStyle.SINGLE);
			// Only the layout of the set style is active.
			Assert.Equal(new[] { true, false, false }, Array.ConvertAll(layouts, l => l.activeSelf));
			screen.DoImmediateAction("SetArticleStyle", NewsMessageStyle.DOUBLE);
			// After DOUBLE and then BIG_PHOTO, only the last style's layout stays active.
			screen.DoImmediateAction("SetArticleStyle", NewsMessageStyle.BIG_PHOTO);
			Assert.Equal(new[] { false, false, true }, Array.ConvertAll(layouts, l => l.activeSelf));
		}
		finally
		{
			Object.DestroyImmediate(news.gameObject);
			// The layouts aren't children of the news object, so they are destroyed on their own.
			Array.ForEach(layouts, Object.DestroyImmediate);
		}
	}
}
