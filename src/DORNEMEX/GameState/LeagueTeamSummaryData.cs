/*
 * Snapshot of one league's star progress and the player's status in it, for display. The
 * constructor fills every field once and the getters only read them. The logo and short name are
 * looked up from LeagueManager on each call instead of being stored.
 */
using UnityEngine;

namespace DORNEMEX.GameState
{
    public class LeagueTeamSummaryData
    {
        /// <summary>
        /// The three flags arrive as unlocked, has a team, currently in, and each is stored in the
        /// field its getter reads. The base and DLC star counts are kept apart.
        /// </summary>
        public LeagueTeamSummaryData(LeagueId league_id, int star_count, int star_count_max, int dlc_star_count, int dlc_star_count_max, bool is_unlocked, bool has_a_team, bool is_currently_in)
        {
            m_league_id = league_id;
            m_star_count = star_count;
            m_star_count_max = star_count_max;
            m_dlc_star_count = dlc_star_count;
            m_dlc_star_count_max = dlc_star_count_max;
            m_is_currently_participating_in = is_currently_in;
            m_has_a_team = has_a_team;
            m_is_unlocked = is_unlocked;
        }


        public bool     IsLeagueUnlocked()          { return m_is_unlocked; }
        public bool     IsLeagueTeamStarted()       { return m_has_a_team; }
        public bool     IsPlayerCurrentlyInLeague() { return m_is_currently_participating_in; }
        public int      GetStarCount()              { return m_star_count; }
        public int      GetStarCountMax()           { return m_star_count_max; }
        public int      GetDLCStarCount()           { return m_dlc_star_count; }
        public int      GetDLCStarCountMax()        { return m_dlc_star_count_max; }
        public LeagueId GetLeagueId()               { return m_league_id; }


        /// <summary>
        /// Reads the league info on every call, so the result follows LeagueManager's current data
        /// for that league.
        /// </summary>
        public Sprite GetLeagueLogo()
        {
            return LeagueManager.Instance.GetLeagueInfo(m_league_id).logo;
        }


        public string GetLeagueName()
        {
            return LeagueManager.Instance.GetLeagueInfo(m_league_id).shortName;
        }


        LeagueId m_league_id;
        int m_star_count;
        int m_star_count_max;
        int m_dlc_star_count;
        int m_dlc_star_count_max;
        bool m_is_currently_participating_in;
        bool m_has_a_team;
        bool m_is_unlocked;

    }
}
