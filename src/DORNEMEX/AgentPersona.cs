namespace DORNEMEX
{
    /// <summary>
    /// Who sends a career message: the player's agent or a friend.
    /// </summary>
    public enum AgentPersona
    {
        AGENT,
        FRIEND,
    }
}
