/*
 * Plain value structs that carry leaderboard data to the screen. LeaderboardEntryInfo pairs an
 * entry array with the board type it came from and is the argument the home handler passes to the
 * "SetLeaderboards" screen action. TitleDisplayInfo groups heading fields for a board view: names,
 * physics flag, league logo, board type and page.
 */
#region Using Statements
using UnityEngine;
using EventId = global::EventId;
#endregion 

namespace DORNEMEX.UI.Screens.Multiplayer_Home
{
    public struct TitleDisplayInfo
    {
        public string categoryName;
        public string subCategoryName;
        public string trackName;
        public bool simPhysics;
        public Sprite leagueLogo;
        public LeaderboardSearchParams.LeaderboardType boardType;
        public int pageNumber;

        /// <summary>
        /// Only copies each argument into its field; a default-constructed TitleDisplayInfo instead
        /// has null strings and logo, simPhysics false and pageNumber 0.
        /// </summary>
        public TitleDisplayInfo( LeaderboardSearchParams.LeaderboardType board_type, string category_name, string sub_category_name, string track_name, bool sim_physics, Sprite league_logo, int page_number)
        {
            trackName = track_name;
            categoryName = category_name;
            subCategoryName = sub_category_name;
            simPhysics = sim_physics;
            leagueLogo = league_logo;
            boardType = board_type;
            pageNumber = page_number;
        }
    }

    public struct LeaderboardEntryInfo
    {
        public WebAPI.Responses.LeaderboardEntry[] entryList;
        public LeaderboardSearchParams.LeaderboardType boardType;

        /// <summary>
        /// _entries can be null: the home handler builds this with null when its leaderboard query
        /// produced no value, so readers of entryList must handle that case.
        /// </summary>
        public LeaderboardEntryInfo( WebAPI.Responses.LeaderboardEntry[] _entries, LeaderboardSearchParams.LeaderboardType board_type)
        {
            entryList = _entries;
            boardType = board_type;
        }

    }
}
