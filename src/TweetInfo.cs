/*
 * Describes one conditional career message as a Unity asset: its trigger requirements,
 * presentation style, optional video and a pool of message texts. Every requirement is exposed
 * unchanged as a read-only property, for other code to test against the career state. The league,
 * team, persona and prerequisite asset references are resolved to ids when read, with a fallback
 * when unassigned. The numeric id is not serialized and must be supplied at runtime through SetId.
 */
using System;
using UnityEngine;

using DORNEMEX;

[Serializable]
public class TweetInfo : ScriptableObject, ITweetInfo
{
	/// <summary>
	/// Not marked SerializeField, so it starts at 0 on every load until SetId assigns it. The
	/// prerequisiteId of other tweets reads this value.
	/// </summary>
	private int _id;
	[SerializeField]
	int _priority;
	[SerializeField]
	TweetInfo _prerequisite;
	/// <summary>
	/// Defaults to true, so a newly created tweet is post-race only unless this is cleared.
	/// </summary>
	[SerializeField]
	bool _postRaceOnly = true;
	[SerializeField]
	bool  _repeatable;
	[SerializeField]
	ConditionalMessageType _messageType;
	[SerializeField]
	NewsMessageStyle _newsMessageStyle;
    [SerializeField]
    AgentPersona _agentPersona;

	#region performance requirements
	[SerializeField]
	LeagueIdAsset _league;
	[SerializeField]
	bool _racingInLeague;
	[SerializeField]
	HotSeatMessageRequirement _isHotSeat;
	[SerializeField]
	int _seasonCount;
	[SerializeField]
	bool _isSeasonFinished;
	[SerializeField]
	bool _isPostSeason;
	[SerializeField]
	int _seasonStandings;
    /// <summary>
    /// Unlike most fields, this one and the others given -1 below start at -1 rather than 0. The
    /// getters return the stored value unchanged, so code comparing against these fields must allow
    /// for -1.
    /// </summary>
    [SerializeField]
    int _maxSeasonStanding = -1;
	[SerializeField]
	int _fansRequired;
	[SerializeField]
	int _careerEarnings;
	[SerializeField]
	WinMessageRequirement _didWin;
	[SerializeField]
	bool _gotTop5;
	[SerializeField]
	bool _gotTop10;
	[SerializeField]
	bool _gotTop20;
	[SerializeField]
	int _numberOfWins;
    [SerializeField]
    int _lifetimeWins = -1;
	[SerializeField]
	int _numberOfRaces;
	[SerializeField]
	int _winsInARow;

	[SerializeField]
	int _incidentCount;
	[SerializeField]
	PhysType.AIIncidentType _incidentSeverity;
    /// <summary>
    /// New assets start with EXACTLY as their comparison mode.
    /// </summary>
    [SerializeField]
    IncidentComparison _incidentComparison = IncidentComparison.EXACTLY;

	[SerializeField]
	bool _recentRival;
	[SerializeField]
	bool _recentFriend;
	[SerializeField]
	int _rivalLevel;
	[SerializeField]
	int _rivalCount;
	[SerializeField]
	int _friendLevel = -1;
	[SerializeField]
	int _friendCount = -1;
	[SerializeField]
	int _badFinishFactor = -1;
	[SerializeField]
	int _goodFinishFactor = -1;
	[SerializeField]
	int _slumpFactor = -1;
	[SerializeField]
	int _streakFactor = -1;
	[SerializeField]
	float _closeWinFactor = -1;
	[SerializeField]
	float _closeLossFactor = -1;

	[SerializeField]
	bool _gainedMomentum;
	[SerializeField]
	bool _isInChase;

	[SerializeField]
	bool _joinedNewTeam;
	[SerializeField]
	int _teamRanking = -1;
	[SerializeField]
	PersonaIdAsset _personaIdAsset;

	[SerializeField]
	TeamIdAsset _teamIdAsset;
	#endregion

	/// <summary>
	/// TextArea only sets the inspector to show 1 to 5 lines. This array is the pool that
	/// GetRandomMessageIndex and GetMessage draw from.
	/// </summary>
	[SerializeField] [TextArea(1, 5)]
	string[] _messages;

	[SerializeField]
	string _videoName;

    [SerializeField]
    PersonaIdAsset _overrideDisplayPersonaDoNotUse;

	#region Interface
	public int id { get { return _id; } }
    public string fileName { get { return name; } }

    public int priority { get { return _priority; } }

	public int prerequisiteId 
    { 
        get 
        { 
            // An unassigned prerequisite gives -1. An assigned one gives that asset's runtime id,
            // which is 0 until its own SetId runs.
            return _prerequisite == null ? -1 : _prerequisite.id; 
        } 
    }


	public bool isRepeatable { get { return _repeatable; } }

	public ConditionalMessageType messageType { get { return _messageType; } }

	public NewsMessageStyle newsMessageStyle { get { return _newsMessageStyle; } }

    public AgentPersona agentPersona { get { return _agentPersona; } }
    public bool postRace { get { return _postRaceOnly; } }

    /// <summary>
    /// An unassigned league asset maps to LeagueId.Invalid, whereas unassigned team and persona
    /// assets below map to null.
    /// </summary>
    public LeagueId league { get { return (_league != null) ? _league.id : LeagueId.Invalid; } }

	public bool racingInLeague { get { return _racingInLeague; } }
	public HotSeatMessageRequirement isHotSeat { get { return _isHotSeat; } }
	public int seasonCount { get { return _seasonCount; } }
	public bool isSeasonFinished { get { return _isSeasonFinished; } }
	public bool isPostSeason { get { return _isPostSeason; } }
	public int seasonStanding { get { return _seasonStandings; } }
    public int maxSeasonStanding { get { return _maxSeasonStanding; } }
	public int fansRequired { get { return _fansRequired; } }
	public int careerEarnings {get { return _careerEarnings; } }
	public WinMessageRequirement didWin { get { return _didWin; } }
	public bool gotTop5 { get { return _gotTop5; } }
	public bool gotTop10 { get { return _gotTop10; } }
	public bool gotTop20 { get { return _gotTop20; } }
	public int numberOfWins { get { return _numberOfWins; } }
    public int numberOfRaces { get { return _numberOfRaces; } }
    public int winsInARow { get { return _winsInARow; } }
    public int lifetimeWins { get { return _lifetimeWins; } }

    public int incidentCount { get { return _incidentCount; } }
    public PhysType.AIIncidentType incidentSeverity { get { return _incidentSeverity; } }
    public IncidentComparison incidentComparison { get { return _incidentComparison; } }

    public bool recentRival { get { return _recentRival; } }
    public bool recentFriend { get { return _recentFriend; } }
    public int rivalLevel { get { return _rivalLevel; } }
    public int rivalCount { get { return _rivalCount; } }
    public int friendLevel { get { return _friendLevel; } }
    public int friendCount { get { return _friendCount; } }
    public int badFinishFactor { get { return _badFinishFactor; } }
    public int goodFinishFactor { get { return _goodFinishFactor; } }
    public int slumpFactor { get { return _slumpFactor; } }
    public int streakFactor { get { return _streakFactor; } }
    public float closeWinFactor { get { return _closeWinFactor; } }
    public float closeLossFactor { get { return _closeLossFactor; } }

    public bool gainedMomentum { get { return _gainedMomentum; } }
    public bool isInChase { get { return _isInChase; } }

    public bool joinedNewTeam { get { return _joinedNewTeam; } }
    public TeamId teamId { get { return _teamIdAsset != null ? _teamIdAsset.id : null; } }
    public int teamRanking { get { return _teamRanking; } }
	public PersonaId personaId { get { return _personaIdAsset != null ? _personaIdAsset.id : null; } }

	/// <summary>
	/// Counts the serialized messages; an empty array gives 0.
	/// </summary>
	public int messageArraySize { get { return _messages.Length; } }
    public string videoName { get { return _videoName; } } 
    public PersonaId override_display_persona_do_not_use { get { return _overrideDisplayPersonaDoNotUse != null ? _overrideDisplayPersonaDoNotUse.id : null; } }

	/// <summary>
	/// Returns the serialized array itself, not a copy, so writes to it change this asset's
	/// messages.
	/// </summary>
	public string[] rawMessages { get { return _messages; } }

	public int GetRandomMessageIndex()
	{
		// Unity's integer Range excludes the upper bound, so with 3 messages the result is 0, 1 or
		// 2. With no messages it returns 0, which GetMessage cannot index.
		return UnityEngine.Random.Range(0, _messages.Length);
	}

	public string GetMessage(int index)
	{
		// There is no bounds check beyond the array's own, so an index outside 0..Length-1 throws
		// IndexOutOfRangeException.
		return _messages[index];
	}
	#endregion Interface

	public void SetId(int tweetId)
	{
		_id = tweetId;
	}
}
