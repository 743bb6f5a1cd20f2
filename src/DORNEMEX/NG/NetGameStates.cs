namespace DORNEMEX.NG
{
    /// <summary>
    /// Lobby types. The names travel to the server as text; the zero member is what an unknown
    /// name parses to.
    /// </summary>
    public enum NetGameSessionType
    {
        INVALID_SESSION,
        HOST,
        NORMAL,
        NO_RULES,
        DUEL,
        NORULES_TOURNAMENT,
        QUALIFY,
        UNKNOWN
    }

    public enum NetGameSessionState
    {
        INVALID,
        LOBBY,
        LOAD_AND_SYNC,
        RACING,
        POSTRACE
    }

    public enum NetGameUserState
    {
        INVALID,
        LOBBY,
        LOADED_AND_SYNCED,
        FINISHED
    }

    /// <summary>
    /// A timeout of zero or more milliseconds is COUNTING; the server sends the other states as
    /// their negative values.
    /// </summary>
    public enum NetGameTimeoutState
    {
        COUNTING = 0,
        INFINITE = -1,
        EXPIRED = -2,
        UNKNOWN = -3,
        INVALID = -4
    }
}
