/*
 * Pages through every leaderboard search as one flat, wrapping sequence. Fastest-lap searches come
 * first: for each track, each league that uses that track, and each of daily, weekly and all-time.
 * Then come three timeframes of races, then three of wins. LeaderboardSearchParams keeps the
 * current leaderboard type and a shared timeframe counter, while a nested per-track object keeps
 * its own league and timeframe counters for the fastest-lap part. Increment and decrement step
 * through the sequence and keep a 1-based page number in step, and the getters read the current
 * type, timeframe, track and league. A separate class carries display values for one competition
 * entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DORNEMEX;
using DORNEMEX.Types;
using DORNEMEX.UI.Screens.Multiplayer_TabRoot;
using DORNEMEX.GameState;

namespace DORNEMEX.UI.Screens.Multiplayer_Tournament
{
    public class LeaderboardSearchParams
    {
        /// <summary>
        /// MAX only bounds the loop that fills the type list, so it is never one of the paged
        /// types.
        /// </summary>
        public enum LeaderboardType
        {
            FASTESTLAP = 0,
            RACES,
            WINS,
            MAX
        }

        public class LeaderboardTypeInfo : TrackSettingsConfig.EnumStringPair<LeaderboardType>
        {
            public LeaderboardTypeInfo(LeaderboardType t, string displayText) : base(t, displayText) { }
        }

        /// <summary>
        /// A read-only wrapper, so writes through this IList throw NotSupportedException. It has no
        /// entry for MAX.
        /// </summary>
        static readonly IList<LeaderboardTypeInfo> m_leaderboard_types = new ReadOnlyCollection<LeaderboardTypeInfo>(
            new LeaderboardTypeInfo[] {
                new LeaderboardTypeInfo(LeaderboardType.FASTESTLAP, "Fastest Lap"),
                new LeaderboardTypeInfo(LeaderboardType.RACES, "Races"),
                new LeaderboardTypeInfo(LeaderboardType.WINS, "Wins")
            });

        public static IList<LeaderboardTypeInfo> GetAvailableLeaderboardTypes()
        {
            return m_leaderboard_types;
        }

        /// <summary>
        /// Returns null for a type with no entry, such as MAX.
        /// </summary>
        public static LeaderboardTypeInfo GetLeaderboardTypeInfo(LeaderboardType w)
        {
            return find_x(m_leaderboard_types, w);
        }

        /// <summary>
        /// Linear search that compares each pair's t with Equals; returns default(T) when nothing
        /// matches.
        /// </summary>
        static T find_x<T, EnumT>(IList<T> l, EnumT e) where T: TrackSettingsConfig.EnumStringPair<EnumT> where EnumT: IComparable
        {
            for (int i = 0; i < l.Count; ++i)
            {
                EnumT x = l[i].t;
                if (x.Equals(e))
                {
                    return l[i];
                }
            }
            return default(T);
        }

        /// <summary>
        /// Index into m_track_list of the current fastest-lap track.
        /// </summary>
        int m_track_counter;
        /// <summary>
        /// Index into m_leaderboard_list, which holds FASTESTLAP, RACES and WINS in that order.
        /// </summary>
        int m_leaderboard_counter;
        /// <summary>
        /// Timeframe position used only while the type is RACES or WINS; fastest-lap pages use the
        /// track's own counter.
        /// </summary>
        int m_timeframe_counter;
        /// <summary>
        /// Cached total from GetOptionsCount; 0 means it has not been computed yet.
        /// </summary>
        int m_total_options;
        /// <summary>
        /// 1-based page number of the current search; 0 means it must be recomputed from the
        /// counters.
        /// </summary>
        int m_current_page_count;

        List<TrackLeaderboardSearchParams> m_track_list = new List<TrackLeaderboardSearchParams>();
        List<LeaderboardType> m_leaderboard_list = new List<LeaderboardType>();
        List<LeaderboardHelper.Kind> m_timeframe = new List<LeaderboardHelper.Kind>();

        public LeaderboardSearchParams()
        {
            // One entry per track in the game data that has at least one option. The list is then
            // sorted so page order doesn't depend on track-list order.
            ITrackList tracks = GSProxy.gameState.GetGameDataProvider().trackList;
            for (int i = 0; i < tracks.Count; ++i)
            {
                TrackLeaderboardSearchParams track_params = new TrackLeaderboardSearchParams(tracks[i].id);
                // Only tracks used by at least one unlocked league are kept. Each kept track
                // therefore has at least three pages, and its counters never index an empty league
                // list.
                if (track_params.GetOptionCount() > 0)
                    m_track_list.Add(track_params);
            }
            m_track_list.Sort(SortByName);

            // Adds every value below MAX in enum order, giving FASTESTLAP, RACES, WINS; this order
            // is the paging order.
            for (int i = 0; i < (int)LeaderboardType.MAX; ++i)
            {
                m_leaderboard_list.Add((LeaderboardType)i);
            }

            m_timeframe.Add(LeaderboardHelper.Kind.Daily);
            m_timeframe.Add(LeaderboardHelper.Kind.Weekly);
            m_timeframe.Add(LeaderboardHelper.Kind.AllTime);
        }

        int SortByName(TrackLeaderboardSearchParams a, TrackLeaderboardSearchParams b)
        {
            // Orders tracks by the string form of each track id.
            return String.Compare(a.GetTackId().ToString(), b.GetTackId().ToString());
        }

        /// <summary>
        /// Moves one page forward. Fastest lap steps inside the current track first, then to the
        /// next track from its first search, then on to RACES; races and wins step through the
        /// three timeframes. Stepping past the last wins page wraps to the first fastest-lap page
        /// and page 1. For example, with tracks of 6 and 3 pages, one step from the second track's
        /// last page lands on RACES with Daily.
        /// </summary>
        public void IncrementSearch()
        {
            m_current_page_count++;

            switch (m_leaderboard_list[m_leaderboard_counter])
            {
                case LeaderboardType.FASTESTLAP:
                {
                    if (!m_track_list[m_track_counter].Increment())
                    {
                        m_track_counter++;
                        if (m_track_counter >= m_track_list.Count)
                        {
                            // Keeps the track index valid while the type moves on;
                            // increment_leaderboard_counter resets it if the sequence wraps back
                            // to fastest lap.
                            m_track_counter = m_track_list.Count-1;
                            increment_leaderboard_counter();
                        }
                        else
                        {
                            m_track_list[m_track_counter].ResetCounters();
                        }
                    }
                } break;

                case LeaderboardType.RACES:
                {
                    // Once past AllTime, increment_leaderboard_counter moves to the next type and
                    // resets the timeframe to 0.
                    m_timeframe_counter++;
                    if (m_timeframe_counter >= m_timeframe.Count)
                    {
                        increment_leaderboard_counter();
                    }
                } break;

                case LeaderboardType.WINS:
                {
                    m_timeframe_counter++;
                    if (m_timeframe_counter >= m_timeframe.Count)
                    {
                        increment_leaderboard_counter();
                    }
                } break;

                case LeaderboardType.MAX:
                {
                    increment_leaderboard_counter();
                } break;
            }
        }

        /// <summary>
        /// Mirrors IncrementSearch. It steps back inside the track, then to the previous track at
        /// its last search, then to the previous type at its last page. Stepping back from page 1
        /// wraps to the last wins page.
        /// </summary>
        public void DecrementSearch()
        {
            m_current_page_count--;

            switch (m_leaderboard_list[m_leaderboard_counter])
            {
                case LeaderboardType.FASTESTLAP:
                {
                    if (!m_track_list[m_track_counter].Decrement())
                    {
                        m_track_counter--;
                        if (m_track_counter < 0)
                        {
                            // Clamped to 0 before the type changes; decrement_leaderboard_counter
                            // moves it to the last track if the new type is fastest lap.
                            m_track_counter = 0;
                            decrement_leaderboard_counter();
                        }
                        else
                        {
                            m_track_list[m_track_counter].MaxOutCounters();
                        }
                    }
                } break;

                case LeaderboardType.RACES:
                {
                    m_timeframe_counter--;
                    if (m_timeframe_counter < 0)
                    {
                        decrement_leaderboard_counter();
                    }
                } break;

                case LeaderboardType.WINS:
                {
                    m_timeframe_counter--;
                    if (m_timeframe_counter < 0)
                    {
                        decrement_leaderboard_counter();
                    }
                } break;
            }
        }

        /// <summary>
        /// Total pages: every track's league-by-timeframe count, plus three timeframes each for
        /// races and wins. With two tracks of 2 and 1 leagues, that is 6 + 3 + 6 = 15. The total is
        /// cached after the first nonzero result.
        /// </summary>
        public int GetOptionsCount()
        {
            if (m_total_options > 0)
                return m_total_options;

            m_total_options = 0;
            foreach(TrackLeaderboardSearchParams param in m_track_list)
            {
                m_total_options += param.GetOptionCount();
            }

            m_total_options += (m_timeframe.Count * 2);

            return m_total_options;
        }

        public int GetCurrentPageCount()
        {
            // Returns the cached page number. It recomputes from the counters when the value is 0,
            // as it is after construction or after a forward wrap.
            if (m_current_page_count > 0)
                return m_current_page_count;

            m_current_page_count = search_for_current_page_count();
            return m_current_page_count;
        }

        public LeaderboardType GetLeaderBoardType()
        {
            return m_leaderboard_list[m_leaderboard_counter];
        }

        public LeaderboardHelper.Kind GetTimeFrame()
        {
            // Fastest lap uses the current track's timeframe, races and wins use the shared
            // counter, and any other type falls back to AllTime.
            switch(m_leaderboard_list[m_leaderboard_counter])
            {
                case LeaderboardType.FASTESTLAP:
                {
                    return m_track_list[m_track_counter].GetTimeframe();
                }

                case LeaderboardType.RACES:
                case LeaderboardType.WINS:
                {
                    return m_timeframe[m_timeframe_counter];
                }

                default: break;
            }

            return LeaderboardHelper.Kind.AllTime;
        }

        public TrackId GetTrackId()
        {
            // A track id only applies to fastest lap; other types return null.
            switch(m_leaderboard_list[m_leaderboard_counter])
            {
                case LeaderboardType.FASTESTLAP:
                {
                    return m_track_list[m_track_counter].GetTackId();
                }

                case LeaderboardType.RACES:
                case LeaderboardType.WINS:
                default:
                    break;
            }

            return null;
        }

        public LeagueId GetSeries()
        {
            // Only fastest lap has a series; other types return LeagueId.Invalid.
            switch(m_leaderboard_list[m_leaderboard_counter])
            {
                case LeaderboardType.FASTESTLAP:
                {
                    return m_track_list[m_track_counter].GetSeries();
                }

                case LeaderboardType.RACES:
                case LeaderboardType.WINS:
                default:
                    break;
            }

            return LeagueId.Invalid;
        }

        /// <summary>
        /// Jumps straight to a given search and recomputes the page number. The type counter
        /// advances, wrapping, until it matches board_type. For fastest lap, an unknown track falls
        /// back to the first track, and that track falls back to its first league or timeframe when
        /// series or timeframe is not in its lists; m_timeframe_counter is left unchanged. For
        /// races and wins, the shared timeframe counter advances, wrapping, until it matches.
        /// </summary>
        public void SetSearch(LeaderboardType board_type, LeaderboardHelper.Kind timeframe, LeagueId series, TrackId track)
        {
            switch(board_type)
            {
                case LeaderboardType.FASTESTLAP:
                {
                    while(m_leaderboard_list[m_leaderboard_counter] != board_type)
                    {
                        m_leaderboard_counter++;
                        if (m_leaderboard_counter >= m_leaderboard_list.Count)
                        {
                            m_leaderboard_counter = 0;
                        }
                    }

                    // Matches tracks with == on TrackId.
                    m_track_counter = m_track_list.FindIndex(x => x.GetTackId() == track);
                    if (m_track_counter < 0)
                        m_track_counter = 0;

                    m_track_list[m_track_counter].SetSearch(series, timeframe);
                    break;
                }

                case LeaderboardType.RACES:
                case LeaderboardType.WINS:
                default:
                {
                    while(m_leaderboard_list[m_leaderboard_counter] != board_type)
                    {
                        m_leaderboard_counter++;
                        if (m_leaderboard_counter >= m_leaderboard_list.Count)
                        {
                            m_leaderboard_counter = 0;
                        }
                    }

                    while(m_timeframe[m_timeframe_counter] != timeframe)
                    {
                        m_timeframe_counter++;
                        if (m_timeframe_counter >= m_timeframe.Count)
                        {
                            m_timeframe_counter = 0;
                        }
                    }
                    break;
                }
            }

            m_current_page_count = search_for_current_page_count();
        }

        /// <summary>
        /// Moves to the next type and starts it at its first timeframe. Wrapping past WINS returns
        /// to FASTESTLAP and sets the page number to 0, so GetCurrentPageCount recomputes page 1.
        /// Entering fastest lap always starts from the first track with reset counters.
        /// </summary>
        void increment_leaderboard_counter()
        {
            m_leaderboard_counter++;
            m_timeframe_counter = 0;
            if (m_leaderboard_counter >= m_leaderboard_list.Count)
            {
                m_leaderboard_counter = 0;
                m_current_page_count = 0;
            }

            if (m_leaderboard_list[m_leaderboard_counter] == LeaderboardType.FASTESTLAP)
            {
                m_track_counter = 0;
                m_track_list[m_track_counter].ResetCounters();
            }
        }

        /// <summary>
        /// Moves to the previous type and starts it at its last timeframe. Wrapping below
        /// FASTESTLAP goes to WINS and sets the page number to m_total_options, which is the last
        /// page only once GetOptionsCount has filled it; if it is still 0, the next read recomputes
        /// the page number. Entering fastest lap starts from the last track at its last search.
        /// </summary>
        void decrement_leaderboard_counter()
        {
            m_leaderboard_counter--;
            m_timeframe_counter = m_timeframe.Count-1;
            if (m_leaderboard_counter < 0)
            {
                m_leaderboard_counter = m_leaderboard_list.Count-1;
                m_current_page_count = m_total_options;
            }

            if (m_leaderboard_list[m_leaderboard_counter] == LeaderboardType.FASTESTLAP)
            {
                m_track_counter = m_track_list.Count-1;
                m_track_list[m_track_counter].MaxOutCounters();
            }
        }

        /// <summary>
        /// Counts the pages before the current search and adds 1. Earlier types contribute all
        /// their pages, and the current type only those before its position. With tracks of 6 and 3
        /// pages: on RACES with timeframe 2, pages = 6 + 3 + 2 = 11, so the result is 12; on
        /// fastest lap at the second track's search index 1, the result is 6 + 1 + 1 = 8.
        /// </summary>
        int search_for_current_page_count()
        {
            int pages = 0;
            for (int i = 0; i <= m_leaderboard_counter; ++i)
            {
                if (m_leaderboard_list[i] == LeaderboardType.FASTESTLAP)
                {
                    if (i == m_leaderboard_counter)
                    {
                        for (int j =0; j <= m_track_counter; ++j)
                        {
                            if (j == m_track_counter)
                            {
                                // The current track contributes only the searches before its own
                                // position.
                                pages += m_track_list[j].GetSearchIndex();
                            }
                            else
                            {
                                pages += m_track_list[j].GetOptionCount();
                            }
                        }
                    }
                    else
                    {
                        foreach(TrackLeaderboardSearchParams track_param in m_track_list)
                        {
                            pages += track_param.GetOptionCount();
                        }
                    }
                }
                else
                {
                    if (i == m_leaderboard_counter)
                    {
                        pages += m_timeframe_counter;
                    }
                    else
                    {
                        pages += m_timeframe.Count;
                    }
                }
            }

            return pages+1;
        }

        /// <summary>
        /// Holds the search position within one track's fastest-lap pages. League is the outer
        /// counter and timeframe the inner one, so a track with 2 leagues steps through 6 searches.
        /// </summary>
        private class TrackLeaderboardSearchParams
        {
            TrackId m_track;
            List<LeaderboardHelper.Kind> m_timeframe = new List<LeaderboardHelper.Kind>();
            int m_timeframe_counter;
            List<LeagueId> m_league_list = new List<LeagueId>();
            int m_league_counter;

            public TrackLeaderboardSearchParams(TrackId track_id)
            {
                m_track = track_id;
                // Collects each unlocked league whose event list includes this track. The break
                // stops after the first matching event, so a league is not added once per race on
                // that track.
                LeagueManager.ForAllUnlockedLeagues(league =>
                {
                    foreach (EventInfo event_data in InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueDataProvider(league).eventList)
                    {
                        if (event_data.track.id == track_id)
                        {
                            m_league_list.Add(league);
                            break;
                        }
                    }
                });

                m_timeframe.Add(LeaderboardHelper.Kind.Daily);
                m_timeframe.Add(LeaderboardHelper.Kind.Weekly);
                m_timeframe.Add(LeaderboardHelper.Kind.AllTime);
            }

            public void ResetCounters()
            {
                m_timeframe_counter = 0;
                m_league_counter = 0;
            }

            /// <summary>
            /// Moves to the last search of this track.
            /// </summary>
            public void MaxOutCounters()
            {
                m_timeframe_counter = m_timeframe.Count-1;
                m_league_counter = m_league_list.Count-1;
            }

            public int GetOptionCount()
            {
                return (m_league_list.Count * m_timeframe.Count);
            }

            /// <summary>
            /// 0-based position of the current search within this track. With 3 timeframes, league
            /// 1 and timeframe 2 give 1*3 + 2 = 5, the sixth and last of 6.
            /// </summary>
            public int GetSearchIndex()
            {
                return (m_league_counter * m_timeframe.Count) + m_timeframe_counter;
            }

            public void SetSearch(LeagueId series, LeaderboardHelper.Kind timeframe)
            {
                // An unknown series or timeframe falls back to index 0 instead of keeping the -1
                // from FindIndex.
                m_league_counter = m_league_list.FindIndex(x => x == series);
                if (m_league_counter < 0)
                    m_league_counter = 0;
            
                m_timeframe_counter = m_timeframe.FindIndex(x => x == timeframe);
                if (m_timeframe_counter < 0)
                    m_timeframe_counter = 0;
            }

            /// <summary>
            /// Advances the timeframe first and rolls into the next league after AllTime. On the
            /// last search it returns false without moving, which tells the caller to go to the
            /// next track.
            /// </summary>
            public bool Increment()
            {
                if (is_at_end())
                    return false;

                m_timeframe_counter++;
                if (m_timeframe_counter >= m_timeframe.Count)
                {
                    m_timeframe_counter = 0;
                    m_league_counter++;
                }

                return true;
            }

            /// <summary>
            /// Reverse of Increment; on the first search it returns false without moving.
            /// </summary>
            public bool Decrement()
            {
                if (is_at_start())
                    return false;

                m_timeframe_counter--;
                if (m_timeframe_counter < 0)
                {
                    m_timeframe_counter = m_timeframe.Count-1;
                    m_league_counter--;
                }

                return true;
            }

            public TrackId GetTackId()
            {
                return m_track;
            }

            public LeagueId GetSeries()
            {
                return m_league_list[m_league_counter];
            }

            public LeaderboardHelper.Kind GetTimeframe()
            {
                return m_timeframe[m_timeframe_counter];
            }

            /// <summary>
            /// True on the last timeframe of the last league.
            /// </summary>
            bool is_at_end()
            {
                return m_timeframe_counter >= m_timeframe.Count-1 && m_league_counter >= m_league_list.Count-1;
            }

            bool is_at_start()
            {
                return m_timeframe_counter <= 0 && m_league_counter <= 0;
            }
        }
        
    }

    /// <summary>
    /// Display values for one competition entry. The shorter constructors leave the result fields
    /// at -1 and the class at TournamentClass.Invalid, for entries that have only a state and time
    /// remaining, or those plus an event id.
    /// </summary>
    public class CompetitionDisplayInfo
    {
        public WebAPI.Responses.TRNEventState eventState;
        public string minutesRemaining;
        public EventId eventId;
        public TournamentClass rsClass;
        public int rank;
        public int bracketSize;
        public double raceTime;
        public float leaderRaceTime;
        public float lastRaceTime;

        public CompetitionDisplayInfo(WebAPI.Responses.TRNEventState event_state, string minutes_remaining) {
            eventState = event_state;
            minutesRemaining = minutes_remaining;
            eventId = null;
            rsClass = TournamentClass.Invalid;
            rank = -1;
            bracketSize = -1;
            raceTime = -1;
            leaderRaceTime = -1;
            lastRaceTime = -1;
        }

        public CompetitionDisplayInfo(WebAPI.Responses.TRNEventState event_state, string minutes_remaining, 
            EventId event_id) {
            eventState = event_state;
            minutesRemaining = minutes_remaining;
            eventId = event_id;
            rsClass = TournamentClass.Invalid;
            rank = -1;
            bracketSize = -1;
            raceTime = -1;
            leaderRaceTime = -1;
            lastRaceTime = -1;
        }

        public CompetitionDisplayInfo(WebAPI.Responses.TRNEventState event_state, string minutes_remaining, EventId event_id, TournamentClass rs_class, int _rank, int bracket_size, double race_time, float leader_time, float last_time)
        {
            eventState = event_state;
            minutesRemaining = minutes_remaining;
            eventId = event_id;
            rsClass = rs_class;
            rank = _rank;
            bracketSize = bracket_size;
            raceTime = race_time;
            leaderRaceTime = leader_time;
            lastRaceTime = last_time;
        }
    }
}
