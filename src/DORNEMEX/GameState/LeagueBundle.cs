using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

namespace DORNEMEX.GameState
{
    /// <summary>
    /// Holds one value per league known to LeagueManager at construction. The priority lookups walk
    /// the slots in the order m_dict enumerates them, so that order decides which league wins.
    /// </summary>
    [Serializable]
    public class LeagueBundle<T>
    {
        private const string SER_TAB_NAME = "lb_tab";

        /// <summary>
        /// Wrapped container to store per-league data.
        /// </summary>
        [JsonProperty]
        private LiteDictionary<LeagueId, T> m_dict;

        /// <summary>
        /// Gets or sets the element stored for a given league.
        /// </summary>
        /// <param name="league"></param>
        /// <returns></returns>
        public T this[LeagueId league]
        {
            get
            {
                return GetByLeague(league);
            }
            set
            {
                SetByLeague(league, value);
            }
        }

        #region Constructors

        /// <summary>
        /// Ctor. Creates empty storage slots for all leagues
        /// based off of leagues contained in 'LeagueManager'.
        /// </summary>
        public LeagueBundle()
        {
            // Load candidate leagues
            List<LeagueId> candidate_leagues = LeagueManager.GetOrderedLeagues();
            
            // Store em all in a map
            m_dict = new LiteDictionary<LeagueId, T>(candidate_leagues.Count);

            // Init slots for these leagues
            foreach (LeagueId league in candidate_leagues)
            {
                // Slots start at default(T), so reference types read as null until they are set.
                m_dict.Add(league, default(T));
            }
        }

        #endregion

        #region Accessors

        /// <summary>
        /// Sets all league data to 'val'.
        /// </summary>
        /// <param name="val"></param>
        public void SetAllLeagues(T val)
        {
            // Every league receives the same val, so for reference types all leagues share one
            // instance. The constructor overload of SetForEachLeague gives each league its own.
            foreach (var key in m_dict.Keys)
            {
                m_dict[key] = val;
            }
        }
        /// <summary>
        /// Sets the contents of every league to what the predicate
        /// returns when given its current contents and which league it is modifying.
        /// </summary>
        /// <param name="action"></param>
        public void SetForEachLeague(Func<T, LeagueId, T> action)
        {
            foreach (var key in m_dict.Keys)
            {
                T gleam = m_dict[key];

                m_dict[key] = action(gleam, key);
            }
        }
        /// <summary>
        /// For each league, passes the league to the constructor function
        /// and sets the league's content to the result of the constructor function.
        /// </summary>
        /// <param name="constructor"></param>
        public void SetForEachLeague(Func<LeagueId, T> constructor)
        {
            foreach (var key in m_dict.Keys)
            {
                m_dict[key] = constructor(key);
            }
        }
        /// <summary>
        /// For each league, passes the contained value to action.
        /// </summary>
        /// <param name="action"></param>
        public void DoForAllLeagues(Action<T> action)
        {
            foreach (var kvp in m_dict)
            {
                action(kvp.Value);
            }
        }
        /// <summary>
        /// For each league, passes the contained value and that league to action.
        /// </summary>
        /// <param name="action"></param>
        public void DoForAllLeagues(Action<T,LeagueId> action)
        {
            foreach (var kvp in m_dict)
            {
                action(kvp.Value,kvp.Key);
            }
        }
        /// <summary>
        /// For each league, passes the contained value to predicate.
        /// Returns false as soon as the predicate returns false, otherwise true.
        /// </summary>
        /// <param name="test"></param>
        /// <returns></returns>
        public bool TestAllLeagues(Func<T, bool> test)
        {
            // Stops at the first failing value, so later leagues are not tested. With no leagues
            // this returns true.
            foreach (var kvp in m_dict)
            {
                if (!test(kvp.Value))
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Returns the first league where the value passed to the predicate is true. If no value
        /// returns true for the predicate, returns final league value. If searching all leagues,
        /// use TestAllLeagues.
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public T GetByLeaguePriority(Func<T, bool> condition)
        {
            int i = 0;

            foreach (KeyValuePair<LeagueId, T> kvp in m_dict)
            {
                // The last league is returned without calling condition. Condition never sees it,
                // and a bundle with one league always returns that league. E.g. with leagues A, B,
                // C and condition false for A and B, C is returned. With no leagues, default(T).
                if (i == m_dict.Count - 1)
                {
                    return kvp.Value;
                }

                if (condition(kvp.Value))
                {
                    return kvp.Value;
                }

                i++;
            }

            return default(T);
        }
        /// <summary>
        /// Condition runs on every league and the last match wins. With no match, the first
        /// league's value is returned. E.g. with A, B, C and A and C matching, C is returned; with
        /// no match, A. With no leagues, default(T).
        /// </summary>
        public T GetByLeagueReversePriority(Func<T, bool> condition)
        {
            int i = 0;
            T final = default(T);

            foreach (KeyValuePair<LeagueId, T> kvp in m_dict)
            {
                if (i == 0)
                {
                    final = kvp.Value;
                }

                if (condition(kvp.Value))
                {
                    final = kvp.Value;
                }

                i++;
            }

            return final;
        }
        /// <summary>
        /// Same walk as GetByLeaguePriority, but it returns the league, and LeagueId.Invalid when
        /// there are no leagues.
        /// </summary>
        public LeagueId GetLeagueByPriority(Func<T, bool> condition)
        {
            int i = 0;

            foreach (KeyValuePair<LeagueId, T> kvp in m_dict)
            {
                if (i == m_dict.Count - 1)
                {
                    return kvp.Key;
                }

                if (condition(kvp.Value))
                {
                    return kvp.Key;
                }

                i++;
            }

            return LeagueId.Invalid;
        }

        /// <summary>
        /// Return the element stored for a given league.
        /// </summary>
        /// <param name="league"></param>
        /// <returns></returns>
        public T GetByLeague(LeagueId league)
        {
            return m_dict[league];
        }
        /// <summary>
        /// Set the element stored for a given league.
        /// </summary>
        /// <param name="league"></param>
        /// <param name="val"></param>
        public void SetByLeague(LeagueId league, T val)
        {
            m_dict[league] = val;
        }
        /// <summary>
        /// Checks whether league has a corresponding storage slot.
        /// </summary>
        /// <param name="league"></param>
        /// <returns></returns>
        public bool HasLeague(LeagueId league)
        {
            return m_dict.ContainsKey(league);
        }

        #endregion
    }
}
