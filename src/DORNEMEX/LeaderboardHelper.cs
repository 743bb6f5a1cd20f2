using DORNEMEX.Types;

namespace DORNEMEX
{
    /// <summary>
    /// Names of the online leaderboards and of the time frames they are queried over. A board's
    /// name is the same whether a result is posted to it or it is queried.
    /// </summary>
    public static class LeaderboardHelper
    {
        public enum Kind
        {
            Daily,
            Weekly,
            AllTime
        }

        /// <summary>
        /// Fastest laps are kept apart for expert drivers and for drivers using aids; the other
        /// names are the ones the menus use for the same two boards.
        /// </summary>
        public enum DrivingAidsMode
        {
            NORMAL,
            EXPERT,
            Basic = NORMAL,
            Casual = NORMAL,
            Expert = EXPERT
        }

        /// <summary>
        /// The name the service knows the time frame by.
        /// </summary>
        public static string GetKindString(Kind kind)
        {
            switch (kind)
            {
                case Kind.Daily: return "daily";
                case Kind.Weekly: return "weekly";
                default: return "alltime";
            }
        }

        /// <summary>
        /// The time frame as the menus show it.
        /// </summary>
        public static string GetKindPublicString(Kind kind)
        {
            switch (kind)
            {
                case Kind.Daily: return "Daily";
                case Kind.Weekly: return "Weekly";
                default: return "All Time";
            }
        }

        /// <summary>
        /// One board a track, league and aids mode, e.g. "best_lap.{track}.{league}.expert".
        /// </summary>
        public static string GetBestLapTimeName(TrackId track_id, LeagueId league, DrivingAidsMode driving_aids)
        {
            return string.Format("best_lap.{0}.{1}.{2}", track_id, league, driving_aids == DrivingAidsMode.EXPERT ? "expert" : "normal");
        }

        public static string GetRacesCompletedName()
        {
            return "races_completed";
        }

        public static string GetWinsName()
        {
            return "wins";
        }
    }
}
