using DORNEMEX;

/// <summary>
/// A value type, so copies are independent. A default instance has tweetId 0 and a null personaId.
/// </summary>
struct HistoricalTweetInfo
{
    public int tweetId;

    /// <summary>
    /// Initializes a new instance of the <see cref="HistoricalTweetInfo"/> struct.
    /// </summary>
    /// <param name="tweet_id">The actual Id of the tweet. Needed to determine if new tweets of this Id can be added to the career.</param>
    /// <param name="persona_id">The persona of the author of the tweet.</param>
    public HistoricalTweetInfo(int tweet_id, PersonaId persona_id)
    {
        tweetId = tweet_id;
        personaId = persona_id;
    }

    public PersonaId personaId;
}
