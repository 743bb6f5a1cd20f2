namespace DORNEMEX.UI.Screens.Multiplayer_Leaderboards
{
    internal class Multiplayer_LeaderboardConstants
    {
      // option ids and limits used by the leaderboard screen
      public const string SERIES_ID    = "Series";
      public const string LEADERBOARD_TYPE_ID = "Category";
      public const string TIMEFRAME_ID = "Timeframe";
      public const string TRACK_ID     = "Track";
      /// <summary>
      /// Entries requested per query, so at most ten rows are shown.
      /// </summary>
      public const int MAX_USERS = 10;

    }
}
