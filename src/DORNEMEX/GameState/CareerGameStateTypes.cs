/*
 * Plain data carriers that hand career and game-state information to display code: season and star
 * summaries, hot-seat and incentive offers, team cards, race and season results, driver relations,
 * chassis and car parts. Where a constructor takes a game object (IHotSeat, star requirements,
 * ITeamInfo, Incentive, IncentiveGoal, TeamChassis, CarPart), it copies the values it needs into
 * public fields. It resolves sprites and names through static lookups such as LeagueManager,
 * TeamDataLibrary and PersonaAssetWarehouse. Larger displays nest smaller ones: team status and
 * invites wrap a TeamDisplay, and a work plan groups a ChassisDisplay with one CarPartDisplay per
 * department. Parameterless constructors leave every field at its default for the caller to fill.
 */
using DORNEMEX.Game;
using System.Collections.Generic;
using UnityEngine;

namespace DORNEMEX.GameState
{
    /// <summary>
    /// Has no constructor of its own, so all five fields start at zero or false until the producer
    /// fills them.
    /// </summary>
    public class CareerCompanySummary
    {
        public int seasonCount;
        public int starCount;
        public int currentRaceCount;
        public int totalRaceCount;
        public bool isInPostseason;
    }
	
	public class RecordData
    {
        public int seasonCount;
        public RecordType type;
    }


    /// <summary>
    /// One season in a series: race progress as current and total counts, and the standings
    /// position. Finished and abandoned are two separate flags, so each is set independently by the
    /// producer.
    /// </summary>
    public class HistoricSeasonSummary
    {
        public LeagueId series;
        public int      currentRaceCount;
        public int      totalRaceCount;
        public int      standings;
        public bool     isFinished;
        public bool     isAbandoned;
    }


    public class HotSeatDisplay
    {
        public HotSeatId id;
        public int finishPosRequired;
        public int payout;
        public string carNumber;
        public Sprite carNumberImg;
        public CarAppearanceId carToDrive;
        public TeamDisplay team;

        public HotSeatDisplay() { }


        /// <summary>
        /// Builds the card from a hot-seat offer. The car number text, the number image and the car
        /// appearance all come from hot_seat.personaToReplace, so the card shows the replaced
        /// driver's number and that persona's default car. The team card is passed in rather than
        /// looked up. Both hot_seat and its personaToReplace are dereferenced directly, so neither
        /// may be null.
        /// </summary>
        public HotSeatDisplay( IHotSeat hot_seat, TeamDisplay _team )
        {
            carNumber = hot_seat.personaToReplace.carNumberString;
            carNumberImg =  PersonaAssetWarehouse.GetCarNumberImage(hot_seat.personaToReplace);
            finishPosRequired = hot_seat.finishPosRequired;
            id = hot_seat.id;
            payout = hot_seat.payout;
            team = _team;
            carToDrive = CarAppearanceManager.GetDefaultCarAppearanceForPersona(hot_seat.personaToReplace.id);
        }
    }


    public class StarDisplay
    {
        public float carUpgradePercent;
        public int fans;
        public int wins;
        public int championshipWins;

        public StarDisplay() { }
        /// <summary>
        /// Copies one set of star requirements, with fanCount landing in fans. StarSummaryDisplay
        /// uses this type both for the targets and for the player's current values, so the two line
        /// up field by field.
        /// </summary>
        public StarDisplay( CareerLeagueData.StarRequirementData star_requirement_data )
        {
            carUpgradePercent = star_requirement_data.carUpgradePercent;
            fans              = star_requirement_data.fanCount;
            wins              = star_requirement_data.wins;
            championshipWins  = star_requirement_data.championshipWins;
        }
    }


    /// <summary>
    /// Keeps base and DLC star progress side by side: a current and a max count for each, plus one
    /// StarDisplay of requirements and one of current values per track. hasUnlockedDLC and isLocked
    /// are only set by the producer, and nothing in this type reads them.
    /// </summary>
    public class StarSummaryDisplay
    {
        public LeagueId leagueId;
        public bool hasUnlockedDLC;
        public int currentStars;
        public int maxStars;
        public int currentDLCStars;
        public int maxDLCStars;

        public StarDisplay requirements;
        public StarDisplay currentValues;

        public StarDisplay dlcRequirements;
        public StarDisplay currentDLCValues;

        public bool isLocked;
    }

    /// <summary>
    /// Card data for a team. The two-argument constructor copies most properties from ITeamInfo,
    /// while the parameterless one leaves them at their defaults.
    /// </summary>
    public class TeamDisplay : ITeamDisplay
    {
        public TeamId id { get; set; }
        public string teamName { get; set; }
        public Sprite teamLogo { get; set; }
		/// <summary>
		/// The property has no setter and returns a constant, so every TeamDisplay reports
		/// isPlayerOwned as false.
		/// </summary>
		public bool isPlayerOwned { get { return false; } }
        public LeagueId league { get; set; }
        public Sprite leagueLogo { get; set; }
        public int unlockFinishPosition { get; set; }
        public int reputationReq { get; set; }
        public bool noRivalsOnTeamReq { get; set; }
        public int friendInviteReq { get; set; }
        public int ranking { get; set; }
        public int incentiveRating { get; set; }
        public int payout { get; set; }
        public List<IPersona> members { get; set; }
        public Sprite manufacturerLogo { get; set; }
        public string manufacturerName { get; set; }
        public string description { get; set; }
        public SponsorDisplay sponsor { get; set; }


        /// <summary>
        /// Builds a new list with capacity personas.Count and casts each Persona to IPersona,
        /// keeping the same order. The copy is needed because C# generic lists are invariant, so a
        /// List&lt;Persona&gt; cannot be assigned to a List&lt;IPersona&gt;. It also means later
        /// changes to members do not alter the source list. A null personas argument throws on
        /// ForEach.
        /// </summary>
        private List<IPersona> convert_to_ipersona_list( List<Persona> personas )
        {
            List<IPersona> ipersons = new List<IPersona>(personas.Count);
            personas.ForEach( ( Persona p ) =>
            {
                ipersons.Add( (IPersona)p );
            } );
            return ipersons;
        }

        public TeamDisplay() { }
        /// <summary>
        /// Takes a team and an optional sponsor. leagueLogo is looked up through LeagueManager for
        /// team.league at construction time. payout takes the per-race salary, and friendInviteReq
        /// comes from inviteFriendReq. When _sponsor is null, manufacturerName is an empty string
        /// and sponsor stays null.
        /// </summary>
        public TeamDisplay(ITeamInfo team, SponsorDisplay _sponsor)
        {
            id = team.id;
            teamName = team.teamName;
            teamLogo = team.logo;
            league = team.league;
            leagueLogo = LeagueManager.Instance.GetLeagueInfo(team.league).logo;
            unlockFinishPosition = team.unlockFinishPos;
            ranking = team.ranking;
            incentiveRating = team.incentiveRating;
            payout = team.salaryPerRace;
            members = convert_to_ipersona_list(team.members);
            manufacturerLogo = null;    // There is none
            manufacturerName = (_sponsor != null) ? _sponsor.manufacturer.displayName : "";  // We should already have this in memory
            description = team.description;
            reputationReq = team.reputationReq;
            noRivalsOnTeamReq = team.noRivalsOnTeamReq;
            friendInviteReq = team.inviteFriendReq;
            sponsor = _sponsor;
        }
    }


    /// <summary>
    /// Pairs a team card with one met flag for each unlock requirement TeamDisplay carries (finish
    /// position, reputation, no rivals on the team, friend invites), plus whether this is the
    /// player's current team.
    /// </summary>
    public class TeamStatusDisplay
    {
        public TeamDisplay team;
        public bool metPosReq;
        public bool metRepReq;
        public bool metNoRivalsReq;
        public bool metInviteReq;
        public bool isCurrentTeam;
    }
    /// <summary>
    /// Holds the ITeamDisplay interface rather than TeamDisplay, so any implementation of that
    /// interface can be shown as a contract.
    /// </summary>
    public class TeamContractDisplay
    {
        public ITeamDisplay team;
        public bool is_special_invite;
    }

    public class TeamInviteDisplay
    {
        public TeamDisplay team;
        public IPersona invitePersona;
    }

    public class IncentiveDisplay
    {
        public IncentiveId id;
        public int numberOfRaces;
        public int numberOfRacesCompleted;
        public IncentiveGoalDisplay[] goals;
        public long payout;

        public IncentiveDisplay() { }

        // initialized from an Incentive object
        public IncentiveDisplay(Incentive incentive)
        {
            // Copies the incentive's race counts and payout.
            this.id = incentive.id;
            this.numberOfRaces = incentive.races;
            this.numberOfRacesCompleted = incentive.racesCompleted;
            // goals is sized to incentive.goals.Count and filled in the same order with a
            // converted snapshot of each goal. An incentive with no goals gives an empty array,
            // not null.
            this.goals = new IncentiveGoalDisplay[incentive.goals.Count];
            for (int i = 0; i < incentive.goals.Count; i++)
            {
                this.goals[i] = new IncentiveGoalDisplay(incentive.goals[i]);
            }
            this.payout = incentive.payout;
        }
    }

    public class IncentiveGoalDisplay
    {
        public int numberOfRaces;
        public int successes;
        public bool[] performanceHistory;
        public string goalDescription;

        public IncentiveGoalDisplay() { }
        
        // initialized from an IncentiveGoal object
        public IncentiveGoalDisplay(IncentiveGoal g)
        {
            this.numberOfRaces = g.races;
            this.successes = g.successes;
            // The description is taken from the goal's goalName.
            this.goalDescription = g.goal.goalName;
            // The history is copied into a fresh array of the same length with Array.Copy. The
            // display therefore keeps the values it had at construction even if the goal's own
            // array changes later. This lets IncentiveGoalDisplayDelta hold an initial and a
            // current snapshot that stay distinct.
            this.performanceHistory = new bool[g.performanceHistory.Length];
            System.Array.Copy(g.performanceHistory, this.performanceHistory, g.performanceHistory.Length);
        }
    }

    /// <summary>
    /// Before-and-after pair for one goal, each an IncentiveGoalDisplay built at a different
    /// moment.
    /// </summary>
    public class IncentiveGoalDisplayDelta
    {
        public IncentiveGoalDisplay initialGoal;
        public IncentiveGoalDisplay currentGoal;
    }
    
    /// <summary>
    /// Outcome of an incentive after a race: per-goal before-and-after pairs, base and bonus
    /// payout, and completed-race counts before and after. It also carries money and fan totals at
    /// start and finish, with money held as long and fans as int.
    /// </summary>
    public class IncentiveResultDisplay
    {
        public IncentiveId id;
        public IncentiveGoalDisplayDelta[] goals;
        public int basePayout;
        public int bonusPayout;
        public int initialNumberOfRacesCompleted;
        public int currentNumberOfRacesCompleted;
        public int numberOfRaces;
        public bool complete;
        public bool success;
        public Sprite teamLogo;
        public long moneyStart;
        public long moneyFinish;
        public int fanStart;
        public int fanFinish;
    }

    public class SimResultDisplay
    {
        public ILeagueInfo league;
        public SeasonEvent seasonEvent;
        public string winnerNumber;
        public Sprite winnerNumberImg;
        public string winnerName;
    }

    public class RaceResultDisplay
    {
        public int moneyStart;
        public int moneyFinish;
        public int fanStart;
        public int fanFinish;
        public int finishPos;
        public IEventInfo eventInfo;
        /// <summary>
        /// Two chassis snapshots, one taken before the race and one after, so the results screen
        /// can compare part values.
        /// </summary>
        public ChassisDisplay chassisBeforeRace;
        public ChassisDisplay chassisAfterRace;
        public ReturnDamageState returnDamageState;
        /// <summary>
        /// Both helpers subtract start from finish. A race that begins at 1000 money and ends at
        /// 1500 gives 500, and a drop gives a negative number; the fan helper works the same way.
        /// Money here is int, unlike the long money fields of HotSeatOfferDisplay and
        /// IncentiveResultDisplay.
        /// </summary>
        public int moneyGained() { return moneyFinish - moneyStart; }
        public int fansGained() { return fanFinish - fanStart; }
    }

    public class OfferDisplay
    {
        public int weekNumber;
        public bool hasOffer;
    }

    /// <summary>
    /// Hot-seat offer data together with its outcome. The goal finish position and payout sit
    /// beside finishResult and success, and money and fans have start and finish values like the
    /// other result types.
    /// </summary>
    public class HotSeatOfferDisplay
    {
        public Sprite       teamLogo;
        public int          teamRating;
        public string       teamName;
        public ILeagueInfo  leagueInfo;
        public IEventInfo   eventInfo;
        public string       trackName;
        public string       carNumber;
        public int          finishPosGoal;
        public int          payout;
        public HotSeatOfferType        offerType;
        public int          finishResult;
        public bool         success;
        public DayOfWeek weekDay;
        public long moneyStart;
        public long moneyFinish;
        public int fanStart;
        public int fanFinish;
    }

    /// <summary>
    /// Offers three incentive tiers at once, along with the team logo, the current standings
    /// position and the position at which the payout can next be upgraded.
    /// </summary>
    public class IncentiveOfferDisplay
    {
        public IncentiveDisplay easyIncentive;
        public IncentiveDisplay mediumIncentive;
        public IncentiveDisplay hardIncentive;

        public Sprite teamLogo;

        public bool canUpgradePayout;
        public int currentStandingsPos;
        public int nextUpgradeStandingsPos;
    }

    public class NewStarAwardedDisplay
    {
        public StarSummaryDisplay originalStarSummary;
        public StarSummaryDisplay finalStarSummary;

        /// <summary>
        /// Sets both summaries to null explicitly; reference fields would already be null by
        /// default.
        /// </summary>
        public NewStarAwardedDisplay()
        {
            originalStarSummary = null;
            finalStarSummary = null;
        }

        public NewStarAwardedDisplay(StarSummaryDisplay old, StarSummaryDisplay final)
        {
            originalStarSummary = old;
            finalStarSummary = final;
        }

        /// <summary>
        /// Copies only the two references. StarSummaryDisplay is a class, so the new object shares
        /// the same summary instances as orig, and a change to either summary shows through both.
        /// </summary>
        public NewStarAwardedDisplay(NewStarAwardedDisplay orig)
        {
            originalStarSummary = orig.originalStarSummary;
            finalStarSummary = orig.finalStarSummary;
        }
    }

    public class SeasonCompletionDisplay
    {
        public SeasonSummaryNode seasonSummary;
    }

    /// <summary>
    /// One season's wrap-up: league, final standings position, payout, the full standings table,
    /// and the player's result at each event in array order.
    /// </summary>
    public class SeasonSummaryNode
    {
        public LeagueId league;
        public int standingsPosition;
        public int payoutAmount;

        public SPParticipantStandingsDisplayRow[] standingsResults;

        public SeasonSummaryPlayerPositionNode[] playerPositionDuringSeason;
        public int[] playerSeasonalFinishPosition;  // this is to be used to track who finished where for these series
    }
    /// <summary>
    /// One entry per event, pairing the result with the event's id.
    /// </summary>
    public class SeasonSummaryPlayerPositionNode
    {
        public int result;
        public EventId eventId;
    }

    public class RelationDisplay
    {
        public PersonaId personaId;
        public Sprite headShot;
        public string carNumber;
        public Sprite carNumberImg;
        public string driverName;
        public string driverLastName;
        public int score;

        /// <summary>
        /// Fixed relationship scale returned as constants: scores run from maxAnger -140 to
        /// maxFriendly 140 around baseScore 0. Mad is at -100 and friendly at 100, and the first
        /// pleasant and angry levels are at 20 and -20. For example, a score of 50 is above
        /// pleasantLevel1Threshold but below friendlyThreshold, and -110 is past madThreshold. This
        /// type stores the score only and compares it with none of these values.
        /// </summary>
        public int maxAnger          { get { return -140; } }
        public int baseScore         { get { return 0; } }
        public int madThreshold      { get { return -100; } }
        public int maxFriendly       { get { return 140; } }
        public int friendlyThreshold { get { return 100; } }
        public int pleasantLevel1Threshold { get { return 20; } }
        public int angryLevel1Threshold { get { return -20; } }
    }


    /// <summary>
    /// A persona's relation as neutral, friend or rival, plus a level. NEUTRAL is the enum's zero
    /// value, so a new ResponseDisplay starts as neutral with level 0.
    /// </summary>
    public class ResponseDisplay
    {
        public enum Status
        {
            NEUTRAL,
            FRIEND,
            RIVAL
        }

        public PersonaId personaId;
        public Status relationshipStatus;
        public int level;
    }


    /// <summary>
    /// Per-part values for one chassis. The constructors fill only the *BonusCurrent fields and
    /// needsRepairs. The Max, Current, ConditionStatus, *BonusPrevious, name and chassisImage
    /// fields stay at their defaults unless the caller sets them.
    /// </summary>
    public class ChassisDisplay
    {
        public string name;
        public int engineMax;
        public int engineCurrent;
        public CarPartConditionStatus engineConditionStatus;
        public int chassisMax;
        public int chassisCurrent;
        public CarPartConditionStatus chassisConditionStatus;
        public int suspensionMax;
        public int suspensionCurrent;
        public CarPartConditionStatus suspensionConditionStatus;
        public int tiresMax;
        public int tiresCurrent;
        public CarPartConditionStatus tiresConditionStatus;
        public int wingsMax;
        public int wingsCurrent;
        public CarPartConditionStatus wingsConditionStatus;
        public Sprite chassisImage;
        public int engineBonusCurrent;
        public int engineBonusPrevious;
        public int chassisBonusCurrent;
        public int chassisBonusPrevious;
        public int suspensionBonusCurrent;
        public int suspensionBonusPrevious;
        public int tiresBonusCurrent;
        public int tiresBonusPrevious;
        public int wingsBonusCurrent;
        public int wingsBonusPrevious;
        public bool needsRepairs;

        /// <summary>
        /// Copies each part value of the chassis into the matching *BonusCurrent field, along with
        /// the needsRepairs flag.
        /// </summary>
        void init(TeamChassis c)
        {
            this.engineBonusCurrent = c.engine;
            this.chassisBonusCurrent = c.chassis;
            this.suspensionBonusCurrent = c.suspension;
            this.tiresBonusCurrent = c.tires;
            this.wingsBonusCurrent = c.wings;
            this.needsRepairs = c.needsRepairs;
        }
        public ChassisDisplay() { }
        public ChassisDisplay(TeamChassis chassis)
        {
            init(chassis);
        }
        /// <summary>
        /// Runs init on the base chassis first, so needsRepairs comes from chassis and not from
        /// adjusted_chassis. It then replaces each *BonusCurrent with the adjusted value minus the
        /// base value. For example, an engine of 50 adjusted to 58 gives engineBonusCurrent 8, and
        /// an unchanged part gives 0.
        /// </summary>
        public ChassisDisplay(TeamChassis chassis, TeamChassis adjusted_chassis)
        {
            init(chassis);
            this.chassisBonusCurrent = adjusted_chassis.chassis - chassis.chassis;
            this.engineBonusCurrent = adjusted_chassis.engine - chassis.engine;
            this.suspensionBonusCurrent = adjusted_chassis.suspension - chassis.suspension;
            this.tiresBonusCurrent = adjusted_chassis.tires - chassis.tires;
            this.wingsBonusCurrent = adjusted_chassis.wings - chassis.wings;
        }
    }

    /// <summary>
    /// Display values for one car part, mostly read through CarPart getters by the constructor; id
    /// is a property over a private field.
    /// </summary>
    public class CarPartDisplay
    {
        private CarPartId car_part_id;
        private Sprite car_part_icon;

        public string name;
        public TeamDepartmentType partType;
        public int performanceSkill;
        public int performanceSkillMax;
        public int durability;
        public int durabilityMax;
        public int repairRate;
        public int repairRateMax;
        public int condition;
        public int conditionMax;
        public CarPartConditionStatus conditionStatus;
        public int rank;
        public bool workComplete;
        public CarPartBrand brand;

        public CarPartId id { get { return car_part_id; } set { car_part_id = value; } }
        /// <summary>
        /// Picks the sprite for the part's department from MachStyleSupplier. Any partType other
        /// than the five listed returns null.
        /// </summary>
        public Sprite icon
        {
            get
            {
                switch (partType)
                {
                    case TeamDepartmentType.TDT_ENGINE:
                        return MachStyleSupplier.carEngineSprite;
                    case TeamDepartmentType.TDT_CHASSIS:
                        return MachStyleSupplier.carChassisSprite;
                    case TeamDepartmentType.TDT_SUSPENSION:
                        return MachStyleSupplier.carSuspensionSprite;
                    case TeamDepartmentType.TDT_TIRES:
                        return MachStyleSupplier.carTireSprite;
                    case TeamDepartmentType.TDT_WINGS:
                        return MachStyleSupplier.carWingsSprite;
                }
                return null;
            }
        }

        /// <summary>
        /// Looked up from TeamDataLibrary on every read, so it follows whatever brand is currently
        /// set.
        /// </summary>
        public Sprite brandLogo { get { return TeamDataLibrary.GetBrandLogo(brand); } }


        public CarPartDisplay() { }
        /// <summary>
        /// Several maxima come from TeamDataLibrary for LeagueManager's current league at
        /// construction time. The same part built while another league is current can therefore
        /// show different maxima.
        /// </summary>
        public CarPartDisplay(CarPart car_part)
        {
            id = car_part.id;
            name = car_part.GetName();
            partType = car_part.GetPartType();
            performanceSkill = car_part.GetPerformanceSkill();
            performanceSkillMax = car_part.GetMaxPerformanceSkill();
            // durability and durabilityMax both pass through calculate_display_durability.
            // durabilityMax is fed the league's maximum durability rank, so the two are bounded
            // the same way.
            durability = calculate_display_durability(car_part.GetDurability(), car_part.GetRepairRate(), car_part.GetRank());
            durabilityMax = calculate_display_durability(TeamDataLibrary.GetDurabilityRankMax(LeagueManager.GetCurrentLeagueId()), 
                                                         TeamDataLibrary.GetRepairRankMin(LeagueManager.GetCurrentLeagueId()),
                                                         TeamDataLibrary.GetPartRankMax(LeagueManager.GetCurrentLeagueId()));
            repairRate = car_part.GetRepairRate();
            repairRateMax = TeamDataLibrary.GetRepairRankMax(LeagueManager.GetCurrentLeagueId());
            condition = car_part.condition;
            conditionMax = car_part.GetConditionMax();
            conditionStatus = car_part.GetCarPartConditionStatus();
            rank = car_part.GetRank();
            brand = car_part.GetBrand();
        }

        /// <summary>
        /// Bounds durability to the range 1 to 100 through DORNEMEXMath.iBound. The repair_rate and
        /// rank parameters are accepted but not used.
        /// </summary>
        int calculate_display_durability(int durability, int repair_rate, int rank)
        {
            return DORNEMEXMath.iBound(durability, 1, 100); //rank doesn't matter when calculating durability, durability is now fixed
        }

        private int invert_repair_rank(int rank)
        {
            return TeamDataLibrary.GetRepairRankMax(LeagueManager.GetCurrentLeagueId()) - rank + 1;
        }
    }

    /// <summary>
    /// A part on offer, with its cost, the amount saved and the discount as a float percentage.
    /// </summary>
    public class PurchasableCarPart
    {
        public CarPartDisplay   carPart;
        public int              purchaseCost;
        public int              savingsAmount;
        public float            discountPercentage;
    }


    /// <summary>
    /// A part the player holds, whether it is installed, and the department it belongs to.
    /// </summary>
    public class InstallableCarPart
    {
        public CarPartDisplay carPart;
        public bool isInstalled;
        public TeamDepartmentType department;
    }


    /// <summary>
    /// Work plan for one chassis slot: the chassis display, one part display per department, and
    /// selectedType naming the department in focus.
    /// </summary>
    public class ChassisWorkPlanDisplay
    {
        public int                  slotIdx;
        public ChassisDisplay       chassis;
        public CarPartDisplay       engineCarPart;
        public CarPartDisplay       chassisCarPart;
        public CarPartDisplay       suspensionCarPart;
        public CarPartDisplay       tiresCarPart;
        public CarPartDisplay       wingsCarPart;
        public TeamDepartmentType   selectedType;
    }
}
