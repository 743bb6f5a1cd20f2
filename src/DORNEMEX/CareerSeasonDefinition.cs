/*
 * Answers which seasons a career can run in a given league, from a list of league and season pairs
 * filled in on the asset. The first call to GetByLeague turns that list into a lookup by league
 * id, and every later call reads only that lookup, so edits to the list after the first call are
 * not seen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DORNEMEX
{
    /// <summary>
    /// The seasons a career can run in each league.
    /// </summary>
    [CreateAssetMenu(fileName = "New Career Season Definition.asset", menuName = "DORNEMEX/Career/Career Season Definition")]
    public class CareerSeasonDefinition : ScriptableObject
    {
        [Serializable]
        public class LeagueSeasons
        {
            public LeagueIdAsset league;
            public SeasonResourceList seasons;
        }

        [SerializeField] private List<LeagueSeasons> m_league_seasons = new List<LeagueSeasons>();

        /// <summary>
        /// Built on the first call to GetByLeague; stays null until then.
        /// </summary>
        private Dictionary<LeagueId, ISeasonList> m_lists;

        /// <summary>
        /// The league's seasons; null for a league that has none here.
        /// </summary>
        public ISeasonList GetByLeague(LeagueId league)
        {
            if (m_lists == null)
            {
                m_lists = new Dictionary<LeagueId, ISeasonList>();
                foreach (LeagueSeasons ls in m_league_seasons)
                {
                    // Pairs missing a league or a season list are skipped, so that league reads as
                    // having none.
                    if (ls != null && ls.league != null && ls.seasons != null)
                    {
                        // If two pairs name the same league, the later one replaces the earlier.
                        m_lists[ls.league.id] = new SeasonList(ls.seasons);
                    }
                }
            }

            ISeasonList l;
            return m_lists.TryGetValue(league, out l) ? l : null;
        }
    }
}
