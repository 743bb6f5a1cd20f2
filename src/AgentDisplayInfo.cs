using UnityEngine;

using DORNEMEX;

/// <summary>
/// Agent-message counterpart of TweetDisplayInfo. It carries only an agent persona and text, with
/// no league or video.
/// </summary>
public class AgentDisplayInfo
{
    public int tweetId;

    /// <summary>
    /// shortname of the agent's name
    /// </summary>
    public AgentPersona agentPersona;

    /// <summary>
    /// message to display
    /// </summary>
    public string message;

    /// <param name="tweet_id">The actual Id of the tweet</param>
    /// <param name="agent_persona">shortname of the agent's name</param>
    /// <param name="_message">message to display</param>
    public AgentDisplayInfo(int tweet_id, AgentPersona agent_persona, string _message)
    {
        tweetId = tweet_id;
        agentPersona = agent_persona;
        message = _message;
    }
}
