/*
 * Holds plain data classes that UI code reads, covering team facilities, bays, departments,
 * sponsors, career progress and accounting, along with game-state classes for multiplayer and null
 * scenes, a player-owned team, and serializable track-record and preferred-driver records. Most
 * display classes fill their fields once, in a constructor, by copying from game objects.
 * FacilityDisplay builds one BayDisplay per bay, and each BayDisplay builds its own chassis, car
 * part and department displays. MultiplayerGameState hands its net game model to the data provider
 * that supplies lists to the game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Object = UnityEngine.Object;
using GameObject = UnityEngine.GameObject;
using DORNEMEX.Game;
using DORNEMEX.Utility;
using DORNEMEX.Types;
using UnityEngine;

namespace DORNEMEX.GameState {
	#region Teams
	/// <summary>
	/// Combination of both TeamWorkPlanBay and Player Uninstalled CarPart Displays
	/// </summary>
	public class BayWorkPlanDisplay {
		/// <summary>
		/// Both fields stay null after the parameterless constructor, so whoever creates this
		/// object must assign them.
		/// </summary>
		public ChassisWorkPlanDisplay chassisWorkPlan;
		public CarPartDisplay[] uninstalledCarParts;

		public BayWorkPlanDisplay() { }
	}
	/// <summary>
	/// Game Class of TeamFacilityDisplay
	/// </summary>
	public class FacilityDisplay {

		//data
		public BayDisplay[] bays;
		/// <summary>
		/// Read from the facility on its own, not derived from bays.Length.
		/// </summary>
		public int bayCountMax;

		public FacilityDisplay() { }
		/// <summary>
		/// Builds one BayDisplay per TeamBay in the order GetBays returns them, so bays[i]
		/// describes facility.GetBays()[i].
		/// </summary>
		public FacilityDisplay(TeamFacility facility) {
			TeamBay[] teamBays = facility.GetBays();
			bays = new BayDisplay[teamBays.Length];
			for (int i = 0; i < teamBays.Length; i++) {
				bays[i] = new BayDisplay(teamBays[i]);
			}

			bayCountMax = facility.GetBayCountMax();

		}
	}

	/// <summary>
	/// Game Class of TeamBayDisplay
	/// </summary>
	public class BayDisplay {

		public DepartmentDisplay[] departments;
		public CarPartDisplay[] carParts;
		public ChassisDisplay allChassis;
		public int carPartCountMax;

		public BayDisplay() { }
		/// <summary>
		/// Wraps the bay's chassis first, then builds car part and department displays that keep
		/// the same indices as bay.ownedParts and bay.departments.
		/// </summary>
		public BayDisplay(TeamBay bay) {

			TeamChassis teamChassis = bay.GetTeamChassis();
			allChassis = new ChassisDisplay(teamChassis);

			carParts = new CarPartDisplay[bay.ownedParts.Length];
			for (int i = 0; i < bay.ownedParts.Length; i++) {
				carParts[i] = new CarPartDisplay(bay.ownedParts[i]);
			}

			departments = new DepartmentDisplay[bay.departments.Length];
			for (int i = 0; i < bay.departments.Length; i++) {
				departments[i] = new DepartmentDisplay(bay.departments[i]);
			}
		}
	}

	/// <summary>
	/// Team Department Management
	/// </summary>
	public class DepartmentDisplay {
		public TeamDepartmentType departmentType;
		public string name;
		public string description;
		public int level;

		public DepartmentDisplay() { }
		/// <summary>
		/// Copies only type, name and description from the department.
		/// </summary>
		public DepartmentDisplay(DORNEMEX.Game.TeamDepartment department) {
			departmentType = department.type;
			name = department.name;
			description = department.description;
		}
	}
	#endregion
	#region Sponsors
	public class SponsorDisplay {
		public SponsorId id;
		public string name;
		public Sprite logo;
		public int racePayout;
		public int signingBonus;
		public string description;
		public int rank;
		public int standingsPosRequirement;
		public int fanCountRequirement;
		public int alignmentRequirement;
		public ManufacturerInfo manufacturer;
		public int[] paintKitSponsorLogoIdxs;
		public CarPartBrand discountBrand;
		public Sprite discountBrandLogo;
		public string discountBrandName;
		public float partDiscount;

		/// <summary>
		/// The logo comes from the caller, not from the sponsor. discountBrandLogo is looked up
		/// through TeamDataLibrary using the discount brand copied just before it, so that
		/// assignment must come first.
		/// </summary>
		public SponsorDisplay(ISponsorInfo sponsor, Sprite _logo) {
			id = sponsor.id;
			name = sponsor.sponsorName;
			logo = _logo;
			racePayout = ((ISponsorInfo)sponsor).perRacePayout;
			signingBonus = ((ISponsorInfo)sponsor).signingBonus;
			description = ((ISponsorInfo)sponsor).description;
			rank = ((ISponsorInfo)sponsor).rank;
			standingsPosRequirement = (sponsor.posReq);
			fanCountRequirement = (sponsor.fanReq);
			alignmentRequirement = ((ISponsorInfo)sponsor).alignReq;
			manufacturer = ((ISponsorInfo)sponsor).manufacturer;
			paintKitSponsorLogoIdxs = ((ISponsorInfo)sponsor).logoIdxs;
			discountBrand = ((ISponsorInfo)sponsor).discountBrand;
			discountBrandLogo = TeamDataLibrary.GetBrandLogo(discountBrand);
			partDiscount = ((ISponsorInfo)sponsor).partDiscount;
		}

		public SponsorDisplay() { }
	}
	/// <summary>
	/// Pairs a sponsor display with the league in which it was earned.
	/// </summary>
	public class RecentlyEarnedSponsor {
		public SponsorDisplay sponsor;
		public LeagueId league;

		public RecentlyEarnedSponsor(SponsorDisplay s, LeagueId l) {
			sponsor = s;
			league = l;
		}
	}
	public class SponsorStatusDisplay {
		public SponsorDisplay sponsor;
		/// <summary>
		/// Each met flag records one requirement (standings position, fan count, alignment),
		/// matching the requirement fields on SponsorDisplay.
		/// </summary>
		public bool metPositionReq;
		public bool metFanCountReq;
		public bool metAlignmentRequirement;
		public bool sponsorAvailable;
		public bool stillPossible;
		public int nextCurrentShowcaseIdx;  // smallest index in the current series showcase that could bring in the sponsor in the amount of standings searched <= fan count
		public int nextRaceCount;  // number of races required to get to nextCurrentShowcaseIdx
		/// <summary>
		/// These three fields mirror stillPossible, nextCurrentShowcaseIdx and nextRaceCount, but
		/// for the lower series.
		/// </summary>
		public bool lowerStillPossible;
		public int lowerSeriesShowcaseIdx;
		public int lowerSeriesRaceCount;
	}
	#endregion

	public class PostSeasonStatus {
		public LeagueId league;
		public PostSeasonState state;
		public bool isPlanned;
		public string carNum;
		public SeasonId seasonId;
	}

	public class CareerStatusPacket {
		public LeagueId currentLeague;
		public LeagueId highestLeague;

		public int numCarParts;
		public bool hasGarage;
	}

	public class CarPerformanceDisplayPacket {
		public int totalInstalled;
		public int maxInstalled;
		public int maxPossible;
		public int maxPurchased;
		/// <summary>
		/// Stores the four counts exactly as given, with no checks between them.
		/// </summary>
		public CarPerformanceDisplayPacket(int total_installed, int max_installed, int max_possible, int max_purchased) {
			totalInstalled = total_installed;
			maxInstalled = max_installed;
			maxPossible = max_possible;
			maxPurchased = max_purchased;
		}
	}

	public class CareerProgressSummary {
		public LeagueId leagueId;
		public int totalRaceCount;
		public int raceCount;
		public int starCount;
		public StarDisplay starRequirements;
		public int dlcStarCount;
		public StarDisplay dlcStarRequirements;
		public bool isFinished;
		public string nextTrack;
		public int currentStandings;
		public int fanCount;
		public bool isRaceAShowcase;
		public CarPerformanceDisplayPacket carPerformancePacket;
		public ParticipantSeasonStats currentSeasonStats;
		public CareerProgressState recentCareerProgressState;
		public bool hasTeam;

		/// <summary>
		/// currentSeasonStats starts as a fresh ParticipantSeasonStats and
		/// recentCareerProgressState starts as PRE_CAREER. Neither has a parameter, so callers that
		/// need other values must set them after construction.
		/// </summary>
		public CareerProgressSummary(LeagueId league_id, int total_race_count, int race_count, int star_count,
			StarDisplay star_requirements, int dlc_star_count, StarDisplay dlc_star_requirements,
			bool is_finished, string next_track, int current_standings, int fan_count,
			bool is_race_a_showcase, CarPerformanceDisplayPacket car_performance_packet, bool has_team) {
			leagueId = league_id;
			nextTrack = next_track;
			totalRaceCount = total_race_count;
			raceCount = race_count;
			starCount = star_count;
			starRequirements = star_requirements;
			dlcStarCount = dlc_star_count;
			dlcStarRequirements = dlc_star_requirements;
			isFinished = is_finished;
			currentStandings = current_standings;
			fanCount = fan_count;
			isRaceAShowcase = is_race_a_showcase;
			carPerformancePacket = car_performance_packet;
			currentSeasonStats = new ParticipantSeasonStats();
			recentCareerProgressState = CareerProgressState.PRE_CAREER;
			hasTeam = has_team;
		}
		public CareerProgressSummary() { }
	}
	public class ShowcaseDisplay {
		public ShowcaseId id;
		public List<SponsorDisplay> currentSeriesSponsors;
		public List<SponsorDisplay> nextSeriesSponsors;
	}
	/// <summary>
	/// Fields are private and exposed only through getters, so a Transaction cannot change after it
	/// is built.
	/// </summary>
	public class Transaction {
		LeagueId m_league_id;
		TransactionCategory m_category;
		string m_description;
		int m_amount;

		public Transaction(LeagueId league, TransactionCategory category, int amount, string description) {
			m_league_id = league;
			m_category = category;
			m_amount = amount;
			m_description = description;
		}
		public LeagueId GetLeagueId() { return m_league_id; }
		public TransactionCategory GetTransactionCategory() { return m_category; }
		public int GetTransactionAmount() { return m_amount; }
		public string GetDescription() { return m_description; }


		/// <summary>
		/// Copies the four private fields into a new TransactionSaveable whose fields are public;
		/// later changes to that object do not affect this Transaction.
		/// </summary>
		public TransactionSaveable GetTransactionSaveable() {
			TransactionSaveable result = new TransactionSaveable();
			result.leagueId = m_league_id;
			result.transactionCategory = m_category;
			result.description = m_description;
			result.amount = m_amount;

			return result;
		}

		public class TransactionSaveable {
			public LeagueId leagueId;
			public TransactionCategory transactionCategory;
			public string description;
			public int amount;
		}

	}
	/// <summary>
	/// Each getter indexes the balance array by casting a TransactionCategory to int. For example,
	/// GetRaceWinnings returns m_category_balances[(int)TransactionCategory.RACE_WINNINGS], so the
	/// array needs a slot for every category read. The array is stored by reference, not copied.
	/// </summary>
	public class LeagueAccountingBreakdown {
		LeagueId m_league;
		int[] m_category_balances;

		public LeagueAccountingBreakdown(LeagueId league, int[] category_balances) {
			m_league = league;
			m_category_balances = category_balances;
		}

		public LeagueId GetLeague() { return m_league; }
		public int GetRaceWinnings() { return m_category_balances[(int)TransactionCategory.RACE_WINNINGS]; }
		public int GetSponsorPayouts() { return m_category_balances[(int)TransactionCategory.SPONSORS]; }
		public int GetMerchandising() { return m_category_balances[(int)TransactionCategory.MERCH]; }
		public int GetTeamCost() { return m_category_balances[(int)TransactionCategory.TEAM_COSTS]; }
		public int GetPartsCost() { return m_category_balances[(int)TransactionCategory.PARTS]; }
		public int GetRepairCosts() { return m_category_balances[(int)TransactionCategory.REPAIR]; }
	}
	/// <summary>
	/// Game State for Multiplayer Games
	/// </summary>
	public class MultiplayerGameState : BaseGameState {
		private INetGameModel m_net_game_model;
		private MultiplayerGameDataProvider m_data_provider;
		private IStageResultHandler m_stage_result_handler;
		private QuickRacePersonaList m_player_drivers;
		/// <summary>
		/// The only collaborator created at field initialisation rather than in the constructor.
		/// </summary>
		private IRollingSeasonTracker m_rolling_season_tracker = new RollingSeasonTracker();

		//GameStatePolicy overrides for Multiplayer
		private static GameStatePolicy make_mp_policy() {
			GameStatePolicy policy = BaseGameState.make_default_policy();
			policy.allowRaceStories = false;
			policy.shouldPlayRaceIntro = false;
			return policy;
		}

		/// <summary>
		/// The net game model must exist before the data provider, because the provider's
		/// constructor is given it. The policy is applied last.
		/// </summary>
		public MultiplayerGameState() {
			m_net_game_model = new NetGameModel();
			m_data_provider = new MultiplayerGameDataProvider(m_net_game_model);
			m_stage_result_handler = new SimpleStageResultHandler();
			m_player_drivers = new QuickRacePersonaList(1);
			SetGameStatePolicy(make_mp_policy());
		}
		public override INetGameModel GetNetGameModel() { return m_net_game_model; }

		public override IGameDataProvider GetGameDataProvider() { return m_data_provider; }

		public override ISelectedDrivers GetSelectedDrivers() { return m_player_drivers; }

		/// <summary>
		/// Ignores car_count and returns the net game model's car list.
		/// </summary>
		public override List<CarEntry> MakeCarList(int car_count) { return m_net_game_model.GetCarList(); }

		public override IStageResultHandler GetStageResultHandler() { return m_stage_result_handler; }

		public override IRollingSeasonTracker GetRollingSeasonTracker() { return m_rolling_season_tracker; }

		public override string GetAnalyticsName() { return "multiplayer"; }

		/// <summary>
		/// Forwards the league change to the selected-driver list.
		/// </summary>
		public override void OnLeagueChanged() { m_player_drivers.OnLeagueChanged(); }

		/// <summary>
		/// The persona list comes from the net game model, with a fallback. Every other list
		/// overridden here returns null, so callers get no team, schedule, hot seat, incentive or
		/// sponsor lists in multiplayer.
		/// </summary>
		private class MultiplayerGameDataProvider : BaseGameDataProvider {
			private INetGameModel m_ngm;
			public MultiplayerGameDataProvider(INetGameModel m) { m_ngm = m; }
			public override IPersonaList personaList {
				get {
					IPersonaList p = m_ngm.GetPersonaList();
					if (p != null) { return p; }
					//if persona list is null from the net game model fall back to the current league.
					return InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueDataProvider().personaList;
				}
			}
			public override ITeamList teamList { get { return null; } }
			public override IEventList hotSeatSchedule { get { return null; } }
			public override IHotSeatList hotSeatList { get { return null; } }
			public override IIncentiveOfferList incentiveOfferList { get { return null; } }
			public override IIncentivePayoutSchedule incentivePayoutSchedule { get { return null; } }
			public override IIncentiveList incentiveList { get { return null; } }
			public override ISponsorInfoList sponsorInfoList { get { return null; } }
			public override IEventList teamPickSchedule { get { return null; } }
		}
	}
	/// <summary>
	/// Game State for Null Scenes
	/// </summary>
	public class NullGameState : BaseGameState {
		/// <summary>
		/// Holds a persona list that serves as the selected drivers and is told about league
		/// changes. MakeCarList returns null whatever the count.
		/// </summary>
		QuickRacePersonaList m_persona_list;
		public NullGameState() { m_persona_list = new QuickRacePersonaList(1); }
		public override List<CarEntry> MakeCarList(int car_count) { return null; }
		public override string GetAnalyticsName() { return "null-game-state"; }
		public override void OnLeagueChanged() { m_persona_list.OnLeagueChanged(); }
		public override ISelectedDrivers GetSelectedDrivers() { return m_persona_list; }
	}
	/// <summary>
	/// Generic Team Class
	/// </summary>
	public class PlayerOwnedTeam : ITeamDisplay {

		/// <summary>
		/// Private state behind the logo id getter and the facility-based members and ranking.
		/// </summary>
		private CustomTeamLogoId m_team_logo_id;
		private DORNEMEX.Game.TeamFacility m_team_facility;

		public TeamId id { get; set; }
		public string teamName {get; set;}
		public UnityEngine.Sprite teamLogo {get; set;}
		public LeagueId league {get; set;}
		public UnityEngine.Sprite leagueLogo {get; set;}

		public int unlockFinishPosition {get; set;}

		public UnityEngine.Sprite manufacturerLogo {get; set;}
		public string manufacturerName {get; set;}

		public string description {get; set;}
		public bool isPlayerOwned { get { return true; } }

		public SponsorDisplay sponsor { get; set; }

		//These cannot be implemented unless teams can compete in other teams leagues
		public int reputationReq { get { return 0; } set {} }
		public bool noRivalsOnTeamReq { get { return false; } set {} }
		public int friendInviteReq { get { return 0; } set {} }
		public int ranking { get { return calculate_player_owned_ranking(); } set { } }
		public int incentiveRating { get { return calculate_player_owned_ranking(); } set {} }
		/// <summary>
		/// Returns the sponsor's per-race payout, or 0 when there is no sponsor.
		/// </summary>
		public int payout { get { return sponsor == null ? 0 : sponsor.racePayout; } set {} }
		/// <summary>
		/// With no facility set this returns a new empty list; the setter discards its value.
		/// </summary>
		public List<IPersona> members { 
			get
			{
				if (m_team_facility == null)
					return new List<IPersona>();
				return m_team_facility.GetMembers();
			}
			set
			{
				//Nothing. Just keep backwards compatibility
			} 
		}

		/// <summary>
		/// The id depends only on the league passed in.
		/// </summary>
		private void init_id(LeagueId league) {
			this.id = TeamId.GetCustomTeamId(league);
		}

		public CustomTeamLogoId GetTeamLogoId() { return m_team_logo_id; }
		public SponsorDisplay GetSponsor() { return this.sponsor; }
		public void SetFacility(DORNEMEX.Game.TeamFacility facility) { m_team_facility = facility; }
		
		/// <summary>
		/// Returns 3 when there is no facility. Otherwise it takes the best GetMaxPerformanceSkill
		/// per department type over the player bay's work plans, sums the five maxima, and divides
		/// by 4, or by 5 when wingsMax is above 0. An average above 20 gives 5, above 10 gives 4,
		/// else 3. For example, engine 30, chassis 20, suspension 10, tires 20 and no wing give
		/// 80/4 = 20, which is not above 20, so 4.
		/// </summary>
		private int calculate_player_owned_ranking() {
			if (m_team_facility == null) { return 3; }
			//first, calculate the average of the top of each tree
			int bayIdx = m_team_facility.GetPlayerBayIdx();
			var workPlans = m_team_facility.GetWorkPlans(bayIdx);
			float averageVal = 0.0f;
			int engineMax = 0;
			int chassisMax = 0;
			int suspensionMax = 0;
			int tiresMax = 0;
			int wingsMax = 0;

			for (int i = 0; i < workPlans.Length; i++) {
				// Looks up the car part each work plan refers to, within the player's bay.
				var part_node = m_team_facility.FindCarPart(bayIdx, workPlans[i].carPartId, true);

				switch (part_node.GetPartType()) {
				case TeamDepartmentType.TDT_ENGINE: {
					engineMax = DORNEMEXMath.iMax(engineMax, part_node.GetMaxPerformanceSkill());
					break;
				}
				case TeamDepartmentType.TDT_CHASSIS: {
					chassisMax = DORNEMEXMath.iMax(chassisMax, part_node.GetMaxPerformanceSkill());
					break;
				}
				case TeamDepartmentType.TDT_SUSPENSION: {
					suspensionMax = DORNEMEXMath.iMax(suspensionMax, part_node.GetMaxPerformanceSkill());
					break;
				}
				case TeamDepartmentType.TDT_TIRES: {
					tiresMax = DORNEMEXMath.iMax(tiresMax, part_node.GetMaxPerformanceSkill());
					break;
				}
				case TeamDepartmentType.TDT_WINGS: {
					// Wing parts only count when the chassis for this team's league has a wing;
					// otherwise wingsMax stays 0 and the divisor stays 4.
					var has_wing = LeagueManager.GetChassisForLeague(league).GetCareerData().HasWing();
					if (has_wing) {
						wingsMax = DORNEMEXMath.iMax(wingsMax, part_node.GetMaxPerformanceSkill());
					}
					break;
				}
				// Part types other than these five do not affect the ranking.
				default:
					break;
				}
			}

			averageVal = engineMax + chassisMax + suspensionMax + tiresMax + wingsMax;
			float denominator = 4;

			//Compensate for the Wing team.
			if (wingsMax > 0) { denominator = 5; }

			averageVal = averageVal / denominator;
			if (averageVal > 20) { return 5; } if (averageVal > 10) { return 4; }
			return 3;

		}
		/// <summary>
		/// The team logo comes from the custom team logo list by id, and the league logo from the
		/// league manager. this.league is set before init_id(league) reads it. manufacturerName
		/// falls back to an empty string with no sponsor, and manufacturerLogo starts null.
		/// </summary>
		public PlayerOwnedTeam(string team_name, CustomTeamLogoId team_logo_id, LeagueId league_type, SponsorDisplay _sponsor) {
			m_team_logo_id = team_logo_id;
			ICustomTeamLogoList customTeamLogos = CareerProgressUtil.GetMiscCareerData().GetCustomTeamLogoList();
			this.teamLogo = customTeamLogos.GetById(team_logo_id).sprite;
			this.teamName = team_name;
			this.league = league_type;
			this.leagueLogo = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(league_type).logo;
			this.sponsor = _sponsor;
			init_id(league);
			manufacturerLogo = null;
			manufacturerName = _sponsor == null ? "" : _sponsor.manufacturer.displayName;
		}
	}

	/// <summary>
	/// Equals and GetHashCode both use all three fields, so equal keys hash alike. For example,
	/// player_idx 1, league hash 2 and track hash 3 give (1*23+2)*23+3 = 578, and overflow wraps in
	/// C#'s default unchecked context.
	/// </summary>
	[System.Serializable]
	internal class TrackKey {

		public TrackId track_id;
		public LeagueId league;
		public int player_idx;

		public TrackKey(LeagueId league, TrackId track_id, int player_idx) {
			this.league = league;
			this.track_id = track_id;
			this.player_idx = player_idx;
		}
		public override int GetHashCode() {
			return ((player_idx * 23 + league.GetHashCode()) * 23 + track_id.GetHashCode());
		}
		/// <summary>
		/// Returns false for null or for any object that is not a TrackKey.
		/// </summary>
		public override bool Equals(object obj) {
			var g = obj as TrackKey;
			if (g == null)
				return false;
			return track_id == g.track_id && league == g.league && player_idx == g.player_idx;
		}
	}


	/// <summary>
	/// Track Records Backup for Career Mode
	/// </summary>
	[System.Serializable]
	public class PerDifficultyData {
		/// <summary>
		/// Per-difficulty results for one track; TrackRecord keeps one of these per trophy
		/// difficulty.
		/// </summary>
		public int wins;
		public int best_finish_place;
		public bool practice_goal_beaten;
		public bool qualify_goal_beaten;


		/// <summary>
		/// Create a record for this difficulty.  One is made for each
		/// difficulty for each track the player has participated on.
		/// </summary>
		public PerDifficultyData() {
			wins = 0;
			// Starts at -1, not 0.
			best_finish_place = -1;
			practice_goal_beaten = false;
			qualify_goal_beaten = false;
		}
	}

	[System.Serializable]
	public class TrackRecord {
		public int races;
		public int mp_races;
		public int wins;
		public int mp_wins;
		public int top_tens;
		public int rating;
		public int win_badge_count;
		public float fastest_lap;
		public PerDifficultyData[] per_difficulty;
		/// <summary>
		/// Entries that are null in the source stay null in the copy. All other TrackRecord fields
		/// come from MemberwiseClone.
		/// </summary>
		public TrackRecord Clone() {
			// MemberwiseClone is shallow, so the per_difficulty array and its PerDifficultyData
			// objects are copied separately and editing a difficulty entry on one leaves the other.
			var result = base.MemberwiseClone() as TrackRecord;
			if (per_difficulty != null) {
				result.per_difficulty = new PerDifficultyData[per_difficulty.Length];
				for (int i = 0; i < per_difficulty.Length; ++i) {
					var src = per_difficulty[i];
					if (src == null)
						continue;
					var copy = new PerDifficultyData();
					copy.wins = src.wins;
					copy.best_finish_place = src.best_finish_place;
					copy.practice_goal_beaten = src.practice_goal_beaten;
					copy.qualify_goal_beaten = src.qualify_goal_beaten;
					result.per_difficulty[i] = copy;
				}
			}
			return result;
		}
		public TrackRecord() {
			// Builds one entry per trophy difficulty level, so (int)difficulty indexes this
			// array directly.
			per_difficulty = new PerDifficultyData[(int)TrackSettingsConfig.AIFactorType.MAX_TROPHY_CATEGORY + 1];
			for (int i = 0; i < per_difficulty.Length; ++i)
				per_difficulty[i] = new PerDifficultyData();
		}

		//return -1 if there are no wins recorded
		public int HighestWinLevelRecorded() {
			for (int i = per_difficulty.Length - 1; i >= 0; i--) {
				if (per_difficulty[i].wins > 0)
					return i;
			}
			return -1;
		}
	}

	/// <summary>
	/// Stores a dictionary entry as a key/value pair with [SerializeField] fields, a form Unity's
	/// serializer can write, which a Dictionary is not.
	/// </summary>
	[System.Serializable]
	class TrackRecordKeyValuePair {
		[SerializeField] public TrackKey key;
		[SerializeField] public TrackRecord value;
		public TrackRecordKeyValuePair(TrackKey key, TrackRecord value) {
			this.key = key;
			this.value = value;
		}
	}
	/// <summary>
	/// Same pair form as above, with an int value per track key.
	/// </summary>
	[System.Serializable]
	class TrackSetupSelectionKeyValuePair {
		[SerializeField] public TrackKey key;
		[SerializeField] public int value;
		public TrackSetupSelectionKeyValuePair(TrackKey key, int value) {
			this.key = key;
			this.value = value;
		}
	}

	[System.Serializable]
	public class GameYearAgnosticStats {
		public int wins;            // wins aggregated across all game years
		public int races;           // races aggregated across all game years
		public float miles_raced;   // miles raced aggregated across all game years
	}
	/// <summary>
	/// These are the keys and values used to build up the serialized array entries that make up a Dictionary of the preferred driver for the player.
	/// </summary>
	[System.Serializable]
	public class PreferredDriverInfo : ISelectedDriverInfo {
		public PersonaId m_base_persona_id;
		public CarAppearanceId m_appearance_id;
		public LeagueId m_league;

		public PersonaId base_persona_id { get { return m_base_persona_id; } }
		public CarAppearanceId appearance_id { get { return m_appearance_id; } }

		public PreferredDriverInfo(PersonaId p, CarAppearanceId a, LeagueId l) {
			m_base_persona_id = p;
			m_appearance_id = a;
			m_league = l;
		}
	}

	/// <summary>
	/// This is a compiled version of all the preferred drivers utilizing Unity's built in deserialization tools.
	/// </summary>
	[System.Serializable]
	public class PreferredDriverInfoForPlayer {
		/// <summary>
		/// SetForLeague keeps at most one entry per league, provided each entry stored carries the
		/// league it was set under.
		/// </summary>
		public List<PreferredDriverInfo> preferred_drivers;

		/// <summary>
		/// Skips null entries and returns -1 when no entry's m_league matches.
		/// </summary>
		private int find_slot_for_league(LeagueId l) {
			return preferred_drivers.FindIndex(delegate (PreferredDriverInfo t) { return t != null && t.m_league == l; });
		}

		public PreferredDriverInfoForPlayer() {
			preferred_drivers = new List<PreferredDriverInfo>();
		}

		/// <summary>
		/// Replaces the entry whose m_league equals l, or appends src. Later lookups match on
		/// src.m_league, not on l.
		/// </summary>
		public void SetForLeague(LeagueId l, PreferredDriverInfo src) {
			int idx = find_slot_for_league(l);
			if (idx < 0) {
				preferred_drivers.Add(src);
				return;
			}
			preferred_drivers[idx] = src;
		}

		/// <summary>
		/// Returns null when no entry exists for the league.
		/// </summary>
		public PreferredDriverInfo GetForLeague(LeagueId l) {
			int idx = find_slot_for_league(l);
			if (idx >= 0)
				return preferred_drivers[idx];
			return null;
		}
	}
}
