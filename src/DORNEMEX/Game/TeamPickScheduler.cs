/*
 * Decides when a special invite should be offered and whether a team-pick slot may be added after
 * an event. ShouldAddTeamPickSlot first rules out hot-seat play, events the player is not racing
 * in, and events missing from the schedule passed to the constructor. It then defers to the same
 * helper that ShouldAddTeamPickSlotIgnoringSchedule calls directly.
 */
using UnityEngine;
using DORNEMEX.EventData;

namespace DORNEMEX.Game
{
    public class TeamPickScheduler
    {
        //let designers easily tweak the mundane numbers
        const int ALL_COUNT = 2;
        const int UNSAVORY_COUNT = 3;
        const int FRIENDLY_COUNT = 4;
        const int UPSTANDING_COUNT = 5;
        const int UNSAVORY_REP_REQ = -2;
        const int FRIENDLY_REP_REQ = 2;
        const int UPSTANDING_REP_REQ = 4;

        /// <summary>
        /// Number of team-pick slots needed before a special invite can trigger.
        /// </summary>
        const int SPECIAL_INVITE_COUNT_REQ = 4;

        IEventList m_team_pick_schedule;

        public TeamPickScheduler(IEventList team_pick_schedule)
        {
            m_team_pick_schedule = team_pick_schedule;
        }


        private bool should_add_team_pick_slot_helper(int team_pick_slot_count, int rep)
        {
            return false;
        }

        public bool ShouldTriggerSpecialInvite(int team_pick_slot_count, bool already_has_special_invite)
        {
            if (already_has_special_invite)
            {
                return false;
            }
            bool met_count_req = false;
            // With the threshold of 4, a count of 4 or more triggers the invite and 3 does not,
            // provided no invite exists yet.
            met_count_req = (team_pick_slot_count >= SPECIAL_INVITE_COUNT_REQ);

            if (met_count_req)
            {
                return true;
            }

            return false;
        }

        public bool ShouldAddTeamPickSlot(LeagueId league, IEventInfo event_info, int team_pick_slot_count, int rep,
                                            bool player_in_race, bool is_hot_seat)
        {
            //exit condition one: the player hasn't rolled a race
            if (is_hot_seat)
            {
                return false;
            }

            //exit condition two: the player in the race is offered no choice
            if (player_in_race == false)
            {
                return false;
            }

            //exit condition three: the event is not in the team pick schedule
            IEventInfo sched_event = m_team_pick_schedule.GetById(event_info.id);
            if (sched_event == null)
            {
                return false;
            }

            return should_add_team_pick_slot_helper(team_pick_slot_count, rep);
        }


        public bool ShouldAddTeamPickSlotIgnoringSchedule(int team_pick_slot_count, int rep)
        {
            return should_add_team_pick_slot_helper(team_pick_slot_count, rep);
        }
    }
}
