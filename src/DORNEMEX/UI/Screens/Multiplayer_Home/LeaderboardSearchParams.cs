/*
 * Tracks a position in one ordered, wrapping sequence of leaderboard pages and lets the UI step
 * forward or back through it one page at a time. Fastest-lap pages come first: tracks in
 * string-sorted id order, then each league that has an event on that track, then each timeframe.
 * Races pages and then wins pages follow, one per timeframe. A nested per-track class keeps league
 * and timeframe counters, while the outer class keeps the type, track and timeframe counters plus
 * a 1-based page number. IncrementSearch and DecrementSearch move one step and carry into the next
 * or previous type. SetSearch jumps straight to a page, and the getters read the current page's
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DORNEMEX.UI.Screens.Multiplayer_Home {
    public class LeaderboardSearchParams {
        /// <summary>
        /// Enumerates one track's league × timeframe options like a two-digit counter, with
        /// timeframe as the low digit. The league list holds only unlocked leagues whose event list
        /// contains this track, in the order ForAllUnlockedLeagues visits them.
        /// </summary>
        private class TrackLeaderboardSearchParams {
            private TrackId m_track;

            /// <summary>
            /// Indexes into m_timeframe and m_league_list respectively.
            /// </summary>
            private int m_timeframe_counter;
            private int m_league_counter;

            private List<LeaderboardHelper.Kind> m_timeframe = new List<LeaderboardHelper.Kind>();
            private List<LeagueId> m_league_list = new List<LeagueId>();

            public TrackLeaderboardSearchParams(TrackId track_id) {
                m_track = track_id;
                // The return inside the lambda only ends this league's callback at the first
                // matching event, so each league is added at most once even if it races the track
                // several times.
                LeagueManager.ForAllUnlockedLeagues((league) => {
                    var league_multiplayer_events = DORNEMEX.Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueDataProvider(league).eventList;
                    foreach(EventInfo event_ in league_multiplayer_events) {
                        if(event_.track.id == track_id) {
                            m_league_list.Add(league);
                            return;
                        }
                    }

                });
                m_timeframe.Add(LeaderboardHelper.Kind.Daily);
                m_timeframe.Add(LeaderboardHelper.Kind.Weekly);
                m_timeframe.Add(LeaderboardHelper.Kind.AllTime);
            }
            /// <summary>
            /// Moves to the first option: the first league with Daily.
            /// </summary>
            public void ResetCounters() {
                m_timeframe_counter = 0;
                m_league_counter = 0;
            }

            /// <summary>
            /// Moves to the last option: the last league with AllTime. Callers only use this on
            /// tracks whose GetOptionCount is nonzero.
            /// </summary>
            public void MaxOutCounters() {
                m_timeframe_counter = m_timeframe.Count - 1;
                m_league_counter = m_league_list.Count - 1;
            }

            /// <summary>
            /// For example, 2 leagues × 3 timeframes gives 6 options. A track that no unlocked
            /// league races has 0 options and is skipped by the outer stepping code.
            /// </summary>
            public int GetOptionCount() {
                return m_league_list.Count * m_timeframe.Count;
            }

            /// <summary>
            /// Gives the 0-based position of the current option among GetOptionCount options. For
            /// example, league 1 with AllTime (index 2) gives 1*3+2 = 5, the last of 6.
            /// </summary>
            public int GetSearchIndex() {
                return m_league_counter * m_timeframe.Count + m_timeframe_counter;
            }

            /// <summary>
            /// A league or timeframe that is not in this track's lists falls back to index 0 rather
            /// than leaving a negative counter.
            /// </summary>
            public void SetSearch(LeagueId series, LeaderboardHelper.Kind timeframe) {
                m_league_counter = m_league_list.FindIndex((x) => x == series);
                if(m_league_counter < 0) {
                    m_league_counter = 0;
                }
                m_timeframe_counter = m_timeframe.FindIndex((x) => x == timeframe);
                if(m_timeframe_counter < 0) {
                    m_timeframe_counter = 0;
                }
            }

            /// <summary>
            /// Returns false without moving when already on the last option or when there are no
            /// options; the caller reads false as the signal to go to the next track. Timeframe
            /// rolls over into league, so (league 0, AllTime) becomes (league 1, Daily).
            /// </summary>
            public bool Increment() {
                if(is_at_end()) {
                    return false;
                }

                m_timeframe_counter++;
                if (m_timeframe_counter >= m_timeframe.Count) {
                    m_timeframe_counter = 0;
                    m_league_counter++;
                }
                return true;
            }

            /// <summary>
            /// Mirror of Increment: returns false at the first option, and Daily rolls back to the
            /// previous league's AllTime.
            /// </summary>
            public bool Decrement() {
                if(is_at_start()) {
                    return false;
                }

                m_timeframe_counter--;
                if (m_timeframe_counter < 0) {
                    m_timeframe_counter = m_timeframe.Count - 1;
                    m_league_counter--;
                }
                return true;
            }
            public TrackId GetTackId() {
                return m_track;
            }

            /// <summary>
            /// Only valid while the track has at least one league, since it indexes the list
            /// directly.
            /// </summary>
            public LeagueId GetSeries() {
                return m_league_list[m_league_counter];
            }

            public LeaderboardHelper.Kind GetTimeframe() {
                return m_timeframe[m_timeframe_counter];
            }

            /// <summary>
            /// An empty league list counts as both end and start, so both Increment and Decrement
            /// refuse to move.
            /// </summary>
            private bool is_at_end() {
                return (m_league_list.Count == 0
                        || (m_timeframe_counter >= m_timeframe.Count - 1 
                        && m_league_counter >= m_league_list.Count - 1));
            }

            private bool is_at_start() {
                return (m_league_list.Count == 0
                        || (m_timeframe_counter <= 0 
                        && m_league_counter <= 0));
            }
        }

        /// <summary>
        /// Display names for the selectable leaderboard types; MAX has no entry.
        /// </summary>
        static readonly IList<LeaderboardTypeInfo> m_leaderboard_types =
            new ReadOnlyCollection<LeaderboardTypeInfo>(new LeaderboardTypeInfo[] {   
                new LeaderboardTypeInfo(LeaderboardType.FASTESTLAP, "Fastest Lap"),
                new LeaderboardTypeInfo(LeaderboardType.RACES, "Races"),
                new LeaderboardTypeInfo(LeaderboardType.WINS, "Wins"),
            });

        public class LeaderboardTypeInfo : TrackSettingsConfig.EnumStringPair<LeaderboardType> {
            public LeaderboardTypeInfo(LeaderboardType t, string displayText) : base(t, displayText) { }
        }

        /// <summary>
        /// Sorting compares track ids by their string form, which sets the order of fastest-lap
        /// pages.
        /// </summary>
        private int SortByName(TrackLeaderboardSearchParams a, TrackLeaderboardSearchParams b) {
            return String.Compare(a.GetTackId().ToString(), b.GetTackId().ToString());
        }

        public static IList<LeaderboardTypeInfo> GetAvailableLeaderboardTypes() {
            return m_leaderboard_types;
        }

        public static LeaderboardTypeInfo GetLeaderboardTypeInfo(LeaderboardType w) {
            return find_x(m_leaderboard_types, w);
        }

        /// <summary>
        /// Linear search comparing each entry's t with Equals. It returns default(T), which is null
        /// for this class type, when nothing matches, as for MAX.
        /// </summary>
        private static T find_x<T, EnumT>(IList<T> l, EnumT e) where T : TrackSettingsConfig.EnumStringPair<EnumT> where EnumT : IComparable {
            for (int i = 0; i < l.Count; ++i) {
                if (l[i].t.Equals(e))
                    return l[i];
            }
            return default(T);
        }


        /// <summary>
        /// The constructor uses MAX as a count, so m_leaderboard_list holds FASTESTLAP, RACES and
        /// WINS in that order.
        /// </summary>
        public enum LeaderboardType {
            FASTESTLAP,
            RACES,
            WINS,
            MAX
        }

        private List<TrackLeaderboardSearchParams> m_track_list = new List<TrackLeaderboardSearchParams>();
        private List<LeaderboardType> m_leaderboard_list = new List<LeaderboardType>();
        /// <summary>
        /// Timeframes that RACES and WINS step through, indexed by the outer m_timeframe_counter.
        /// </summary>
        private List<LeaderboardHelper.Kind> m_timeframe = new List<LeaderboardHelper.Kind>();

        public LeaderboardSearchParams() {
            var track_list = DORNEMEX.GameState.GSProxy.gameState.GetGameDataProvider().trackList;

            for(int i = 0; i < track_list.Count; i++) {
                m_track_list.Add(new TrackLeaderboardSearchParams(track_list[i].id));
            }

            m_track_list.Sort(SortByName);

            for(int i = 0; i < (int)LeaderboardType.MAX; i++) {
                m_leaderboard_list.Add((LeaderboardType)i);
            }

            m_timeframe.Add(LeaderboardHelper.Kind.Daily);
            m_timeframe.Add(LeaderboardHelper.Kind.Weekly);
            m_timeframe.Add(LeaderboardHelper.Kind.AllTime);
        }

        /// <summary>
        /// m_track_counter is read only while the type is FASTESTLAP, and m_timeframe_counter only
        /// while it is RACES or WINS.
        /// </summary>
        int m_track_counter;
        int m_leaderboard_counter;
        int m_timeframe_counter;
        
        /// <summary>
        /// Bumps the page number first, then advances within the current type. For fastest lap, the
        /// track's own counter advances; for races and wins, the shared timeframe counter does.
        /// Once past the last page of a type, control passes to increment_leaderboard_counter.
        /// </summary>
        public void IncrementSearch() {
            m_current_page_count++;
            switch(m_leaderboard_list[m_leaderboard_counter]) {
                case LeaderboardType.FASTESTLAP:
                if(!m_track_list[m_track_counter].Increment()) {
                    // This track has no options left, so move to the next track with options and
                    // start at its first option.
                    m_track_counter++;
                    while(m_track_counter < m_track_list.Count && m_track_list[m_track_counter].GetOptionCount() == 0) {
                        m_track_counter++;
                    }
                    // No later track has options, so the track counter is clamped back into range
                    // and the search moves on to RACES.
                    if(m_track_counter >= m_track_list.Count) {
                        m_track_counter = m_track_list.Count - 1;
                        increment_leaderboard_counter();
                        return;
                    } else {
                        m_track_list[m_track_counter].ResetCounters();
                    }
                }
                    break;
                case LeaderboardType.RACES:
                    m_timeframe_counter++;
                    if(m_timeframe_counter >= m_timeframe.Count) {
                        increment_leaderboard_counter();
                        return;
                    }
                    break;
                case LeaderboardType.WINS:
                    m_timeframe_counter++;
                    if(m_timeframe_counter >= m_timeframe.Count) {
                        increment_leaderboard_counter();
                        return;
                    }
                    break;
                case LeaderboardType.MAX:
                    increment_leaderboard_counter();
                    break;
            }
        }

        /// <summary>
        /// Mirror of IncrementSearch. Going back from the Daily page of RACES, for example, lands
        /// on the last option of the last fastest-lap track that has options.
        /// </summary>
        public void DecrementSearch() {
            m_current_page_count--;
            switch(m_leaderboard_list[m_leaderboard_counter]) {
                case LeaderboardType.FASTESTLAP:
                if(!m_track_list[m_track_counter].Decrement()) {
                    // Before the first option of this track, step to the previous track with
                    // options and land on its last option.
                    m_track_counter--;
                    while(m_track_counter >= 0 && m_track_list[m_track_counter].GetOptionCount() == 0) {
                        m_track_counter--;
                    }
                    if(m_track_counter < 0) {
                        m_track_counter = 0;
                        decrement_leaderboard_counter();
                        return;
                    } else {
                        m_track_list[m_track_counter].MaxOutCounters();
                    }
                }
                break;
                case LeaderboardType.RACES:
                    m_timeframe_counter--;
                    if(m_timeframe_counter < 0) {
                        decrement_leaderboard_counter();
                        return;
                    }
                    break;
                case LeaderboardType.WINS:
                    m_timeframe_counter--;
                    if(m_timeframe_counter < 0) {
                        decrement_leaderboard_counter();
                        return;
                    }
                    break;
                case LeaderboardType.MAX:
                    break;
            }
        }

        /// <summary>
        /// Cached after the first nonzero result. For example, tracks with 6, 3, 0 and 6 options
        /// give 15, plus 3 × 2 for races and wins, for a total of 21.
        /// </summary>
        int m_total_options = 0;
        public int GetOptionsCount() {
            if(m_total_options > 0) {
                return m_total_options;
            }
            m_total_options = 0;
            foreach(var track in m_track_list) {
                m_total_options += track.GetOptionCount();
            }
            // Assume all leaderboards cycle 3 timeframes
            m_total_options += (m_timeframe.Count * 2);
            return m_total_options;
        }

        /// <summary>
        /// 1-based number of the current page. A value of 0 or below makes GetCurrentPageCount
        /// rebuild it from the counters.
        /// </summary>
        int m_current_page_count;
        public int GetCurrentPageCount() {
            if(m_current_page_count > 0) {
                return m_current_page_count;
            }

            m_current_page_count = search_for_current_page_count();
            return m_current_page_count;
        }

        public LeaderboardType GetLeaderBoardType() {
            return m_leaderboard_list[m_leaderboard_counter];
        }

        /// <summary>
        /// Fastest-lap pages take the timeframe from the current track, races and wins pages take
        /// it from the shared counter, and anything else reports AllTime.
        /// </summary>
        public LeaderboardHelper.Kind GetTimeFrame() {
            switch(m_leaderboard_list[m_leaderboard_counter]) {
                case LeaderboardType.FASTESTLAP:
                    return m_track_list[m_track_counter].GetTimeframe();
                case LeaderboardType.RACES:
                case LeaderboardType.WINS:
                    return m_timeframe[m_timeframe_counter];
                case LeaderboardType.MAX:
                default:
                    return LeaderboardHelper.Kind.AllTime;
            }
        }

        /// <summary>
        /// Only fastest-lap pages are tied to a track, so other types return null.
        /// </summary>
        public TrackId GetTrackId() {
            switch(m_leaderboard_list[m_leaderboard_counter]) {
                case LeaderboardType.FASTESTLAP:
                    return m_track_list[m_track_counter].GetTackId();
                case LeaderboardType.RACES:
                case LeaderboardType.WINS:
                case LeaderboardType.MAX:
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only fastest-lap pages have a league, so other types return LeagueId.Invalid.
        /// </summary>
        public LeagueId GetSeries() {
            switch(m_leaderboard_list[m_leaderboard_counter]) {
                case LeaderboardType.FASTESTLAP:
                    return m_track_list[m_track_counter].GetSeries();
                case LeaderboardType.RACES:
                case LeaderboardType.WINS:
                case LeaderboardType.MAX:
                default:
                    return LeagueId.Invalid;
            }
        }

        /// <summary>
        /// Rotates the type counter forward, wrapping, until it matches board_type. For fastest
        /// lap, it then finds the track with ==, falling back to the first track, and lets that
        /// track pick its league and timeframe. For other types, it rotates the shared timeframe
        /// counter the same way.
        /// </summary>
        public void SetSearch(LeaderboardType board_type, LeaderboardHelper.Kind timeframe, LeagueId series, TrackId track) {
            if(board_type == LeaderboardType.FASTESTLAP) {
                while(m_leaderboard_list[m_leaderboard_counter] != board_type) {
                    m_leaderboard_counter++;
                    if(m_leaderboard_counter >= m_leaderboard_list.Count) {
                        m_leaderboard_counter = 0;
                    }
                }

                m_track_counter = m_track_list.FindIndex((x) => x.GetTackId() == track);
                if(m_track_counter < 0) {
                    m_track_counter = 0;
                }

                m_track_list[m_track_counter].SetSearch(series, timeframe);
            } else {
                while(m_leaderboard_list[m_leaderboard_counter] != board_type) {
                    m_leaderboard_counter++;
                    if(m_leaderboard_counter >= m_leaderboard_list.Count) {
                        m_leaderboard_counter = 0;
                    }
                }
                while(m_timeframe[m_timeframe_counter] != timeframe) {
                    m_timeframe_counter++;
                    if(m_timeframe_counter >= m_timeframe.Count) {
                        m_timeframe_counter = 0;
                    }
                }
            }
            // The page number has to be rebuilt because the jump can skip any number of pages.
            m_current_page_count = search_for_current_page_count();
        }

        /// <summary>
        /// Moves to the next type and starts it at Daily. Wrapping past WINS returns to FASTESTLAP
        /// and sets the page number to 0, so the next GetCurrentPageCount rebuilds it as 1.
        /// Entering FASTESTLAP lands on the first option of the first track that has options.
        /// </summary>
        void increment_leaderboard_counter() {
            m_leaderboard_counter++;
            m_timeframe_counter = 0;

            if(m_leaderboard_counter >= m_leaderboard_list.Count) {
                m_leaderboard_counter = 0;
                m_current_page_count = 0;
            }

            if(m_leaderboard_list[m_leaderboard_counter] == LeaderboardType.FASTESTLAP) {
                m_track_counter = 0;
                while(m_track_counter < m_track_list.Count && m_track_list[m_track_counter].GetOptionCount() == 0) {
                    m_track_counter++;
                }
                if(m_track_counter >= m_track_list.Count) {
                    // No track has any option, so FASTESTLAP has no pages to show.
                    m_track_counter = 0;
                    // The recursive call steps on to RACES, so the search never rests on an empty
                    // fastest-lap type.
                    increment_leaderboard_counter();
                    return;
                }
                m_track_list[m_track_counter].ResetCounters();
            }
        }

        /// <summary>
        /// Moves to the previous type and starts it at AllTime. Wrapping below FASTESTLAP goes to
        /// WINS and sets the page number to m_total_options, the last page, which holds the total
        /// once GetOptionsCount has run.
        /// </summary>
        void decrement_leaderboard_counter() {
            m_leaderboard_counter--;
            m_timeframe_counter = m_timeframe.Count - 1;
            
            if(m_leaderboard_counter < 0) {
                m_leaderboard_counter = m_leaderboard_list.Count - 1;
                m_current_page_count = m_total_options;
            }

            if(m_leaderboard_list[m_leaderboard_counter] == LeaderboardType.FASTESTLAP) {
                // Entering FASTESTLAP backwards lands on the last option of the last track with
                // options.
                m_track_counter = m_track_list.Count - 1;
                while(m_track_counter >= 0 && m_track_list[m_track_counter].GetOptionCount() == 0) {
                    m_track_counter--;
                }
                if(m_track_counter < 0) {
                    m_track_counter = 0;
                    // No track has options, so the recursive call keeps stepping back past
                    // FASTESTLAP to WINS.
                    decrement_leaderboard_counter();
                    return;
                }
                m_track_list[m_track_counter].MaxOutCounters();
            }
        }

        /// <summary>
        /// Adds up every page before the current one: all pages of earlier types plus the offset
        /// inside the current type. For example, with 15 fastest-lap options and the search on WINS
        /// at Weekly (index 1), the result is 15 + 3 + 1 + 1 = 20.
        /// </summary>
        int search_for_current_page_count() {
            int page_count = 0;

            for(int i = 0; i <= m_leaderboard_counter; i++) {
                if(m_leaderboard_list[i] == LeaderboardType.FASTESTLAP) {
                    if(i == m_leaderboard_counter) {
                        // Within FASTESTLAP, earlier tracks add all their options and the current
                        // track adds its search index. For example, a first track with 6 options
                        // and a current search index of 2 gives 6 + 2 + 1 = 9.
                        for(int j = 0; j <= m_track_counter; j++) {
                            if(j == m_track_counter) {
                                page_count += m_track_list[j].GetSearchIndex();
                            } else {
                                page_count += m_track_list[j].GetOptionCount();
                            }
                        }
                    } else {
                        foreach(var track in m_track_list) {
                            page_count += track.GetOptionCount();
                        }
                    }
                } else {
                    if(i == m_leaderboard_counter) {
                        page_count += m_timeframe_counter;
                    } else {
                        page_count += m_timeframe.Count;
                    }
                }
            }

            // The + 1 turns the 0-based offset into the 1-based page number shown to the user.
            return page_count + 1;
        }
    }
}
