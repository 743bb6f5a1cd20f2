using System.Collections.Generic;
using WebAPI;
using DORNEMEX.GameState;
using System.Linq;
using UnityEngine;

namespace DORNEMEX.NG
{
    //
    // Result object results.
    //
    public struct NetGameId
    {
        /// <summary>
        /// A null _id marks an invalid id, so default(NetGameId) is invalid too.
        /// </summary>
        public readonly string _id;

        public NetGameId(string s)
        {
            _id = s;
        }

        public override string ToString()
        {
            // Returns null for an invalid id.
            return _id;
        }

        public bool IsValid()
        {
            return _id != null;
        }

        /// <summary>
        /// Same as default(NetGameId): IsValid is false.
        /// </summary>
        public static NetGameId nullId = new NetGameId(null);
    }

    // empty result, all info is in the event which calls this (or not, for Abort, which gets called automatically)
    public class NetGameEmptyResult
    {
    }

    // params we can pass into the CreateGameSession function
    public class NetGameCreateGameSessionParams
    {
        public NetGameSessionType lobbyType;  // select a lobby type that this free content lobby will be used for.
        public int maxPlayers;                // max players
        public string eventSetResourceId;         // set of events that will be used in this lobby
        public bool isPrivate;                // whether this lobby is private or not
        public bool forceSimPhysics;
        public bool allowCustomSetups;
        public LeagueId league;
        public GameYearManager.GameYear gameYear;
        public bool enableChat;
        public bool enableAI;
        public bool isKioskMode;
        public bool randomizeUserList;
        public TournamentIdentification trnId;
    }

    /// <summary>
    /// Track and rule settings. Each field has a same-named counterpart in NetGameSessionInfo.
    /// </summary>
    public class NetGameSetGameInfoParams
    {
        public EventId eventId;
        public TrackSettingsConfig.RaceLengthType raceLength;
        public TrackSettingsConfig.WearFactorType wearFactor;
        public TrackSettingsConfig.FlagSettingsType flagSetting;
        public TrackSettingsConfig.DamageSettings damageMode;
        public int numLaps;
        public string friendlyTrackName;
        public PhysType.StageConfiguration stageCfg;
    }

    // result from CreateGameSession function
    public class NetGameCreateGameSessionResult
    {
        public NetGameId id; // id link to lobby
    }

    // contains info describing a particular game (what we get when we browse)
    public class NetGameSessionInfo
    {
        // Because the players may not have valid game data, please guard against this:
        public NetGameId id;
        public bool valid;

        public LeagueId league;
        public PhysType.StageConfiguration stageCfg;

        // IDs
        public string platformSessionId;
        public string platformCorrelationId;

        public TrackSettingsConfig.RaceLengthType raceLength;
        public TrackSettingsConfig.WearFactorType wearFactor;
        public TrackSettingsConfig.FlagSettingsType flagSetting;

        // Number of laps
        public int numLaps;

        // player count
        public int curPlayers;
        public int maxPlayers;

        // game state
        public string friendlyState;
        public NetGameSessionState state;

        // pre-race timeout
        public NetGameTimeoutState timeoutState;
        public int timeoutValue;

        // round id is KEY for tournaments. All GameSessionInfos will all have the same round id. 
        public string roundId;

        public NetGameSessionType sessionType;

        public EventId eventId;

        public string eventSetResourceId;

        public string friendlyTrackName;

        public GameYearManager.GameYear gameYear;

        // user who created the game
        public string masterUserId;

        public string masterName;

        public bool masterIsVerified;

        // Settings
        public bool sessionIsPrivate;
        public bool forceSimPhysics;
        public bool allowCustomSetups;
        public TrackSettingsConfig.DamageSettings damageMode;
        public bool enableChat;
        public bool enableAI;
        public string drivingBackwardsRule;

        public int liveDataInterval;

        // Race / Spectate
        public string purpose;

        public bool isProMode;
        public TournamentClass tournamentClass;
    }

    // this is the result of a browse game sessions call
    public class NetGameBrowseResult
    {
        public IList<NetGameSessionInfo> games;
    }

    /// <summary>
    /// NetGameUserInfo returns base_persona_id, appearance_id, jingle and rollingPoints, but not
    /// the paintjob string.
    /// </summary>
    public class NetGameUserConfigParams
    {
        // We need to store both the customized paintjob and the base ID.

        public PersonaId base_persona_id;

        public CarAppearanceId appearance_id;

        public string base64_encoded_custom_paintjob;

        public string jingle;
        public int rollingPoints;
    }

    public class TournamentBadge
    {
        private TournamentClass RSClass;
        private int Position;
    }

    public class NetGameUserInfo
    {
        // Because the players may not have valid game data, please guard against this:
        public bool valid;
        public bool isLocalUser;

        public string userId;
        public string platformUserId;

        public string name;

        public float sortVal;

        public bool isVerified;

        public PersonaId base_persona_id;
        public CarAppearanceId appearance_id;
        public string jingle;
        public int rollingPoints;
        public int mpIdx;

        public TournamentBadge badge;
    }

    public class NetGameUserInfoList
    {
        public IList<NetGameUserInfo> users;
    }
}
