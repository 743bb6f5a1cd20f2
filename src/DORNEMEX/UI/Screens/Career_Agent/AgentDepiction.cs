namespace DORNEMEX.UI.Screens.Career_Agent
{
    /// <summary>
    /// Which character the agent screen shows.
    /// </summary>
    public enum AgentDepiction
    {
        AGENT,
        FRIEND,
    }
}
