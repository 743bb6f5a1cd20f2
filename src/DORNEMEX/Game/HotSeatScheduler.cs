/*
 * Decides whether an event counts as a hot-seat event and builds HotSeat objects. The constructor
 * keeps an event schedule and a pool of hot-seat entries, and every public method reads those two.
 * IsEventHotSeat scans the schedule for a matching id, and IsFirstHotSeat checks only its first
 * entry. MakeHotSeat looks up a pool entry by id, while MakeRandomHotSeat first picks a team
 * member at random, then a random pool entry of the requested rank. Both wrap the pool entry, the
 * team and the persona being replaced in a new HotSeat. The league parameters are not read by any
 * method here.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using DORNEMEX.HotSeatData;

namespace DORNEMEX.Game
{
    public class HotSeatScheduler
    {
        IEventList m_hot_seat_schedule;
        IHotSeatList m_hot_seat_list;

        /// <summary>
        /// Linear scan in schedule order that stops at the first id match, so a duplicate id in the
        /// schedule changes nothing.
        /// </summary>
        bool is_event_hot_seat(IEventList hot_seat_schedule, EventId event_id)
        {
            for (int i = 0; i < hot_seat_schedule.Count; i++)
            {
                EventId id_list = hot_seat_schedule[i].id;
                if (id_list == event_id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Keeps list order and returns an empty list when no entry has that ranking.
        /// </summary>
        List<IHotSeat> find_hot_seats_by_rank(int rank, IHotSeatList hot_seat_list)
        {
            List<IHotSeat> search_results = new List<IHotSeat>();
            for (int i = 0; i < hot_seat_list.Count; i++)
            {
                if (hot_seat_list[i].ranking == rank)
                {
                    search_results.Add(hot_seat_list[i]);
                }
            }

            return search_results;
        }

        IHotSeat get_random_hot_seat_by_rank(int rank, IHotSeatList hot_seat_list)
        {
            List<IHotSeat> hot_seat_candidates = find_hot_seats_by_rank(rank, hot_seat_list);

            int arrayLastIndex = hot_seat_candidates.Count - 1;

            // The int overload of Random.Range excludes its maximum, so Range(0, Count) gives
            // 0..Count-1. For example, 3 candidates yield 0, 1 or 2. With no candidates of this
            // rank the list is empty, and indexing it throws, so callers must ask for a rank that
            // exists in the pool.
            int randomIndex = UnityEngine.Random.Range(0, arrayLastIndex + 1);

            UnityEngine.Debug.Assert(0 <= randomIndex && randomIndex <= arrayLastIndex);

            return hot_seat_candidates[randomIndex];
        }

        IHotSeat make_hot_seat(int rank, IHotSeatList hot_seat_list, ITeamInfo team, IPersona driver_to_replace)
        {
            return new HotSeat(get_random_hot_seat_by_rank(rank, hot_seat_list), team, driver_to_replace);
        }

        public bool IsEventHotSeat(EventId event_id, LeagueId league)
        {
            return is_event_hot_seat(m_hot_seat_schedule, event_id);
        }

        /// <summary>
        /// Only schedule position 0 is compared, so this is true for exactly one event id, and the
        /// schedule must hold at least one entry.
        /// </summary>
        public bool IsFirstHotSeat(EventId event_id, LeagueId league)
        {
            return m_hot_seat_schedule[0].id == event_id;
        }

        /// <summary>
        /// Selects the pool entry by id rather than by rank; rank plays no part on this path.
        /// </summary>
        public IHotSeat MakeHotSeat(HotSeatId hot_seat_id, ITeamInfo team_info, IPersona persona_to_replace, LeagueId league)
        {
            return new HotSeat(m_hot_seat_list.GetById(hot_seat_id), team_info, persona_to_replace);
        }

        public IHotSeat MakeRandomHotSeat(int rank, ITeamInfo team)
        {
            // Same exclusive-maximum pick as above, so every member is equally likely; the team
            // must have at least one member.
            int arrayLastIndex = team.members.Count - 1;
            int randomIndex = UnityEngine.Random.Range(0, arrayLastIndex + 1);

            IPersona persona_to_replace = team.members[randomIndex];

            return make_hot_seat(rank, m_hot_seat_list, team, persona_to_replace);
        }

        public HotSeatScheduler(IEventList hot_seat_schedule, IHotSeatList hot_seat_list)
        {
            m_hot_seat_list = hot_seat_list;
            m_hot_seat_schedule = hot_seat_schedule;
        }
    }
}
