using DORNEMEX;
using UnityEngine;

/// <summary>
/// Mutable carrier for one social message ready for display. Constructor arguments are stored as
/// passed, without checks.
/// </summary>
public class TweetDisplayInfo
{
    public int tweetId;

    /// <summary>
    /// shortname of the car character's first name
    /// </summary>
    public PersonaId persona;

    /// <summary>
    /// message to display
    /// </summary>
    public string message;

    public string videoName;

    /// <summary>
    /// True when the player has seen the video.
    /// </summary>
    public bool hasSeenVideo;

	/// <summary>
	/// The league the message is shown under, as passed by the caller.
	/// </summary>
	public LeagueId league;

    /// <param name="tweet_id">The actual Id of the tweet</param>
    /// <param name="_persona">shortname of the character's first name</param>
    /// <param name="_message">message to display</param>
    /// <param name="video_name">may be empty</param>
    public TweetDisplayInfo(int tweet_id, PersonaId _persona, string _message, string video_name, LeagueId _league)
    {
        tweetId = tweet_id;
        persona = _persona;
        message = _message;
        videoName = video_name;
        // Always starts false. Code that plays the video must set it.
        hasSeenVideo = false;
		league = _league;
    }
}
