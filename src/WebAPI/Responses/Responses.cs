namespace WebAPI.Responses
{
    /// <summary>
    /// The body of a request whose answer carries no data.
    /// </summary>
    public class EmptyResponse
    {
    }

    public class ReservationResponse
    {
    }

    public class GameSessionCreateResponse
    {
        public string id;
    }

    /// <summary>
    /// The server's own counts for a session: users in it and its capacity.
    /// </summary>
    public class GameSessionServerInfo
    {
        public int users;
        public int cap;
    }

    /// <summary>
    /// One game session. fields holds the values of the keys the request asked for, in the same
    /// order.
    /// </summary>
    public class GameSessionInfo
    {
        public string id;
        public GameSessionServerInfo srv;
        public string[] fields;
    }

    public class BrowseResponse
    {
        public GameSessionInfo[] games;
    }

    /// <summary>
    /// A user's session id and multiplayer index.
    /// </summary>
    public class UserSessionUser
    {
        public string user;
        public int idx;
    }

    /// <summary>
    /// One user. fields holds the values of the keys the request asked for, in the same order.
    /// </summary>
    public class UserSessionInfo
    {
        public UserSessionUser user;
        public string[] fields;
    }

    public class UserSessionInfoList
    {
        public UserSessionInfo[] users;
    }

    public class OperationResponse
    {
    }

    public class StatsResponse
    {
        public int active_players;
        public int active_lobbies;
        public int races_in_last_24hours;
        public int total_races;
    }
}
