using DORNEMEX;
using DORNEMEX.GameState;

namespace WebAPI.Responses
{
    /// <summary>
    /// The phases of a tournament, in the order it goes through them.
    /// </summary>
    public enum TRNEventState
    {
        ES_Invalid,
        ES_Init,
        ES_RegularSeason,
        ES_PostRegularSeason,
        ES_WaitingForFinalSeason,
        ES_FinalSeason,
        ES_PostFinalSeason,
        ES_Complete
    }

    /// <summary>
    /// The league and event a tournament is raced in.
    /// </summary>
    public class TRNEventConfig
    {
        public string league;
        public string event_id;

        public LeagueId GetLeague()
        {
            return string.IsNullOrEmpty(league) ? LeagueId.Invalid : LeagueId.FabricateLeagueId(league);
        }

        public EventId GetEventId()
        {
            return string.IsNullOrEmpty(event_id) ? null : EventId.FabricateEventId(event_id);
        }
    }

    public class TRNClassBracket
    {
        public TournamentClass Class;
        public int PlayerCount;
    }

    /// <summary>
    /// The running tournament. MinutesRemaining is negative when the phase has no end time.
    /// </summary>
    public class TRNActiveEventInfo
    {
        public TRNEventState State;
        public TRNEventConfig Config;
        public TRNClassBracket[] ClassBrackets;
        public int MinutesRemaining = -1;

        /// <summary>
        /// The time left as text, e.g. "2d 5h", "3h 20m" or "45m"; "None" when there is no end
        /// time.
        /// </summary>
        public string FriendlyMinutesRemaining()
        {
            if (MinutesRemaining < 0)
                return "None";

            int days = MinutesRemaining / (24 * 60);
            int hours = (MinutesRemaining / 60) % 24;
            int minutes = MinutesRemaining % 60;

            if (days > 0)
                return string.Format("{0}d {1}h", days, hours);
            if (hours > 0)
                return string.Format("{0}h {1}m", hours, minutes);
            return string.Format("{0}m", minutes);
        }
    }

    /// <summary>
    /// The user's standing in a tournament. A rank without a race time is a placeholder.
    /// </summary>
    public class TRNRank
    {
        public TournamentClass RSClass;
        public int Rank;
        public float RaceTime;

        public bool IsBogus()
        {
            return RaceTime <= 0f;
        }
    }

    public class TRNEventInfoResponse
    {
        public TRNActiveEventInfo EventInfo;
        public TRNRank RegularSeasonRank;
        public TRNRank FinalRank;
        public TournamentClass LeaderboardClass;
        public LeaderboardEntry[] Leaderboard;
        public LeaderboardEntry WorstResultInLeaderboard;
        public int[] CompletedEventsPerClass;

        /// <summary>
        /// "title~message" shown before the user enters, or empty.
        /// </summary>
        public string PopupMessage;
    }

    /// <summary>
    /// A finished tournament the user raced in.
    /// </summary>
    public class TRNPastEvent
    {
        public string event_id;
        public string StartDate;
        public string EndDate;
        public TournamentClass RSClass;
        public int Rank;
        public float RaceTime;

        public EventId GetEventId()
        {
            return string.IsNullOrEmpty(event_id) ? null : EventId.FabricateEventId(event_id);
        }

        public bool IsBogus()
        {
            return RaceTime <= 0f;
        }
    }

    public class TRNHistory
    {
        public TRNPastEvent[] PastEvents;
    }
}
