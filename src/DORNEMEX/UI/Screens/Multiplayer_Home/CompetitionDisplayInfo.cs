/*
 * Carries the values shown for one competition: its event state, remaining-time text, event id,
 * class, rank, bracket size and three race times. The three constructors fill progressively more
 * fields, and any field not supplied gets a sentinel: null event id, TournamentClass.Invalid, or
 * -1 for rank, bracket size and times.
 */
using DORNEMEX.GameState;
using WebAPI.Responses;

namespace DORNEMEX.UI.Screens.Multiplayer_Home
{
    public class CompetitionDisplayInfo
    {
        public TRNEventState eventState;
        /// <summary>
        /// Held as ready-made text and never parsed here.
        /// </summary>
        public string minutesRemaining;
        public EventId eventId;
        public TournamentClass rsClass;
        public int rank;
        public int bracketSize;
        /// <summary>
        /// Double, unlike the two float times below; all three use -1 to mean unset.
        /// </summary>
        public double raceTime;
        public float leaderRaceTime;
        public float lastRaceTime;
        
        /// <summary>
        /// With no event id, eventId stays null, so readers must check it before use.
        /// </summary>
        public CompetitionDisplayInfo(TRNEventState event_state, string minutes_remaining)
        {
            this.eventState = event_state;
            this.minutesRemaining = minutes_remaining;
            this.eventId = null;
            this.rsClass = TournamentClass.Invalid;
            this.rank = -1;
            this.bracketSize = -1;
            this.raceTime = -1;
            this.leaderRaceTime = -1;
            this.lastRaceTime = -1;
        }
        
        /// <summary>
        /// Same sentinels as the two-argument form, with only the event id added.
        /// </summary>
        public CompetitionDisplayInfo(TRNEventState event_state, string minutes_remaining, EventId event_id)
        {
            this.eventState = event_state;
            this.minutesRemaining = minutes_remaining;
            this.eventId = event_id;
            this.rsClass = TournamentClass.Invalid;
            this.rank = -1;
            this.bracketSize = -1;
            this.raceTime = -1;
            this.leaderRaceTime = -1;
            this.lastRaceTime = -1;
        }
        
        /// <summary>
        /// Stores every argument unchanged without validation, so callers pass -1 or Invalid
        /// themselves to mark missing values.
        /// </summary>
        public CompetitionDisplayInfo(TRNEventState event_state, string minutes_remaining, EventId event_id, TournamentClass rs_class, int _rank, int bracket_size, double race_time, float leader_time, float last_time)
        {
            this.eventState = event_state;
            this.minutesRemaining = minutes_remaining;
            this.eventId = event_id;
            this.rsClass = rs_class;
            this.rank = _rank;
            this.bracketSize = bracket_size;
            this.raceTime = race_time;
            this.leaderRaceTime = leader_time;
            this.lastRaceTime = last_time;
        }
    }
}
