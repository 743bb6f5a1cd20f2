using DORNEMEX;
using PhysType;

/// <summary>
/// One social message with the conditions that make it eligible to play.
/// </summary>
public interface ITweetInfo
{
    int id { get; }
    string fileName { get; }

    // When there is more than one tweet that could occur under a condition, pick the one with
    // the highest priority to play. Use a random number to vary the Tweet on repeated plays
    // when priority is equal.
    int priority { get; }

    // required to have the given tweet played before this one can be eligible to play
    int prerequisiteId { get; }

    // If this tweet has no restrictions or if the restrictions don't interfere 
    // tweets with the same file name and activatin conditions should never repeat
    // otherwise the second version of the tweet will be marked as played & removed
    bool isRepeatable { get; }

    // controls when the tweet will be considered
    ConditionalMessageType messageType { get; }

    // Some tweets are post race updates and some are tweets about planned behavior 
    NewsMessageStyle newsMessageStyle { get; }

    // This is to distinguish Markus, Dele and Charlie tweets
    AgentPersona agentPersona { get; }

    // When TTYS is open after a race, which all league managers do, MessageIndex updates to upcoming races.
    bool postRace { get; }

    // When the player is using invite accept mode
    LeagueId league { get; }

    // For MGN-24283, an instant replay satisfies the "not racing in league" condition for the next race
    bool racingInLeague { get; }

    // Requires starting pole
    HotSeatMessageRequirement isHotSeat { get; }

    // Ending the season
    int seasonCount { get; }
    /// <summary>
    /// Season conditions are checked together, so a tweet can require a finished season with a
    /// standing within a bound.
    /// </summary>
    bool isSeasonFinished { get; }
    bool isPostSeason { get; }
    int seasonStanding { get; }
    int maxSeasonStanding { get; }
    int fansRequired { get; }
    int careerEarnings { get; }

    // Who won
    WinMessageRequirement didWin { get; }
    /// <summary>
    /// Finish thresholds are separate flags, so a message can target any one band.
    /// </summary>
    bool gotTop5 { get; }
    bool gotTop10 { get; }
    bool gotTop20 { get; }

    // Winning games
    int numberOfWins { get; }
    int numberOfRaces { get; }
    int winsInARow { get; }
    int lifetimeWins { get; }

    // Rivalry + friendship
    int incidentCount { get; }
    AIIncidentType incidentSeverity { get; }
    IncidentComparison incidentComparison { get; }
    bool recentRival { get; }
    bool recentFriend { get; }
    int rivalLevel { get; }
    int rivalCount { get; }
    int friendLevel { get; }
    int friendCount { get; }

    // Slump/streak
    int badFinishFactor { get; }
    int goodFinishFactor { get; }

    // See notes in InfoTweetLoader for explanation.  Leave at 10 for disabled.
    int slumpFactor { get; }
    int streakFactor { get; }

    /// <summary>
    /// Float thresholds on finishing margin, used to pick close-win and close-loss messages.
    /// </summary>
    float closeWinFactor { get; }
    float closeLossFactor { get; }
    bool gainedMomentum { get; }
    bool isInChase { get; }

    bool joinedNewTeam { get; }

    // Team strength
    TeamId teamId { get; }
    /// <summary>
    /// Ranking of the team given by teamId.
    /// </summary>
    int teamRanking { get; }

    PersonaId personaId { get; }

    string videoName { get; }

	// The maximum number of different tweets to use for a given condition
	// Note this maximum size is not used anymore, the size of the array is incorporated the weight when choosing a tweet
	int messageArraySize { get; }

	// Used when a tweet makes reference to someone from a different team. An agent from Charlie's team is shown, but it's Ernie talking about Will
	PersonaId override_display_persona_do_not_use { get; }

    /// <summary>
    /// Picks one of the message variants; its result is meant to be passed to GetMessage.
    /// </summary>
    int GetRandomMessageIndex();
    /// <summary>
    /// Returns the text of the variant at this index.
    /// </summary>
    string GetMessage(int index);

    /// <summary>
    /// Lets the loader assign the id after the tweet is built, so id is not fixed when the object
    /// is created.
    /// </summary>
    void SetId(int tweetId);
}
