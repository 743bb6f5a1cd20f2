/*
 * Lists awards in declaration order from zero. INVALID is -1, and a zeroed AwardType reads as
 * WIN_RACE.
 */
namespace DORNEMEX
{
    public enum AwardType
    {
        WIN_RACE, // must also have a normal distribution score check per track

        WIN_TEN_RACES,
        WIN_TWENTY_FIVE_RACES,
        WIN_FIFTY_RACES,
        WIN_SEVENTY_FIVE_RACES,
        WIN_ONE_HUNDRED_RACES,
        WIN_TWO_HUNDRED_RACES,

        COMPLETE_FULL_RACE,
        WIN_FULL_RACE,

        RACE_ALL_TRACKS,


        SPLIT_SCREEN_CHAMP,
        SPLIT_SCREEN_CHAMP_4_RACE,

        CREATE_CHARACTER,

        CUSTOM_CAR_CREATED,

        SEASON_FINISH_LEAGUE_0,
        SEASON_FINISH_LEAGUE_1,
        SEASON_FINISH_LEAGUE_2,

        SEASON_WIN_LEAGUE_0,
        SEASON_WIN_LEAGUE_1,
        SEASON_WIN_LEAGUE_2,

        CAREER_FINISH_ONE_SEASON,
        CAREER_FINISH_FIVE_SEASONS,
        CAREER_FINISH_TEN_SEASONS,

        CAREER_SIGN_WITH_LEAGUE_0,
        CAREER_SIGN_WITH_LEAGUE_1,
        CAREER_SIGN_WITH_LEAGUE_2,

        FIRST_CAREER_WIN,
        EARN_A_LOT_OF_MONEY,
        FIRST_PART_PURCHASE,

        RACE_MULTIPLAYER, // must also have a normal distribution score check per track
        TEN_MULTIPLAYER_RACES,
        WIN_MULTIPLAYER_RACE,
        TEN_MULTIPLAYER_WINS,

        FIVE_STAR_LEAGUE_0_TEAM,
        FIVE_STAR_LEAGUE_1_TEAM,
        FIVE_STAR_LEAGUE_2_TEAM,

        CAREER_MAX_CHASSIS_LEAGUE_0,
        CAREER_MAX_CHASSIS_LEAGUE_1,
        CAREER_MAX_CHASSIS_LEAGUE_2,

        /// <summary>
        /// MAX is 39. The members after it continue at 40 and up, so a loop from 0 to MAX never
        /// reaches them.
        /// </summary>
        MAX,

        WIN_ALL_DIRT_TRACKS,
        WIN_ALL_ROAD_TRACKS,
        WIN_ALL_SHORT_TRACKS,
        WIN_ALL_SPEEDWAY_TRACKS,
        WIN_ALL_SUPERSPEEDWAY_TRACKS,

        SEASON_WIN_LEAGUE_0_CHAMPIONSHIP,
        SEASON_WIN_LEAGUE_1_CHAMPIONSHIP,
        SEASON_WIN_LEAGUE_2_CHAMPIONSHIP,

        CAREER_LEAGUE_0_PLAYOFFS,
        CAREER_LEAGUE_1_PLAYOFFS,
        CAREER_LEAGUE_2_PLAYOFFS,

        CAREER_MAX_CHASSIS,
        CAREER_MAX_EMPLOYEES,
        CAREER_MAXED_DEPARTMENTS,
        CAREER_MAXED_EMPLOYEE,
        FIRST_EMPLOYEE_TRAINED,
        EMPLOYEE_STAT_MAXED,
        CAREER_SINGLE_DEPARTMENT_MAXED,
        FASTEST_LAP_TIME_0,

        /// <summary>
        /// INVALID is given explicitly as -1, outside the 0-based range, but default(AwardType) is
        /// still WIN_RACE.
        /// </summary>
        INVALID = -1
    }
}
