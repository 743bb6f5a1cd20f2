using DORNEMEX;
using UnityEngine;

/// <summary>
/// News counterpart of TweetDisplayInfo. It carries a style, an event, a photo and a headline pair
/// instead of a single message.
/// </summary>
public class CareerNewsDisplayInfo
{
    public int tweetId;

    public NewsMessageStyle newsMessageStyle;

	public LeagueId league;

    // Character
    public PersonaId persona;

    /// <summary>
    /// The event the story refers to, stored as given.
    /// </summary>
    public EventId eventId;

    /// <summary>
    /// A primary photo such as the character
    /// </summary>
    public Sprite photo;

    public string headline;
    public string subHeadline;

    /// <param name="tweet_id">The actual Id of the tweet</param>
    /// <param name="_persona">shortname of the character's first name</param>
    /// <param name="_headline">Large bolded summary header, may wrap to two lines if needed</param>
    /// <param name="sub_headline">smaller text below the headline</param>
    public CareerNewsDisplayInfo(int tweet_id, NewsMessageStyle news_message_style, LeagueId _league, PersonaId _persona, EventId event_id, Sprite _photo, string _headline, string sub_headline)
    {
        tweetId = tweet_id;
        persona = _persona;
        newsMessageStyle = news_message_style;
        league = _league;
        eventId = event_id;
        photo = _photo;
        headline = _headline;
        subHeadline = sub_headline;
    }
}
