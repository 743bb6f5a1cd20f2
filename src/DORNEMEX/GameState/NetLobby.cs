/*
 * Wraps one browsed session's info record as an INetLobby; nearly every property forwards a field
 * of that record. The nested TimeoutData captures the timeout value, timer state, session state
 * and the real time at construction, so the countdown keeps advancing on each read without a new
 * browse. Both the lobby timeout string and the pause permission come from TimeoutData. The
 * wrapper adds host, privacy and tournament rules before pause permission is granted.
 */
using System.Text;
using UnityEngine;

namespace DORNEMEX.GameState
{
    public class NetLobby : INetLobby
    {
        /// <summary>
        /// Immutable snapshot of the lobby timer; remaining time is computed from the snapshot plus
        /// the real time that has passed since it was taken.
        /// </summary>
        private struct TimeoutData
        {
            private readonly float m_value;
            private readonly DORNEMEX.NG.NetGameTimeoutState m_state;
            private readonly DORNEMEX.NG.NetGameSessionState m_session_state;
            /// <summary>
            /// Real time at construction, the reference point for elapsed time in GetTimeRemaining.
            /// </summary>
            private readonly float m_refresh_t;

            /// <summary>
            /// realtimeSinceStartup ignores the game's time scale, so the countdown keeps running
            /// while the game is paused or slowed.
            /// </summary>
            private static float now()
            {
                return Time.realtimeSinceStartup;
            }

            public TimeoutData(int value,
                               DORNEMEX.NG.NetGameTimeoutState state,
                               DORNEMEX.NG.NetGameSessionState session_state)
            {
                // Converts milliseconds to seconds, e.g. 90000 becomes 90.0.
                m_value = value * 0.001f;
                m_state = state;
                m_session_state = session_state;
                m_refresh_t = now();
            }

            /// <summary>
            /// Only a COUNTING timer counts down: 90 s captured 30 s ago gives 60, and the result
            /// clamps at 0. An EXPIRED timer gives 0, and every other state gives -1.
            /// </summary>
            public float GetTimeRemaining()
            {
                switch(m_state)
                {
                case DORNEMEX.NG.NetGameTimeoutState.COUNTING:
                    {
                        var elapsed = now() - m_refresh_t;
                        var remaining = Mathf.Max(0.0f, m_value - elapsed);
                        return remaining;
                    }
                case DORNEMEX.NG.NetGameTimeoutState.EXPIRED:
                    return 0.0f;
                default:
                    return -1.0f;
                }
            }

            /// <summary>
            /// Any remaining time above one hour is read as a paused timer, both in the permission
            /// check and in the time string.
            /// </summary>
            private static bool is_timer_paused(float time)
            {
                return time > 3600.0f;
            }

            /// <summary>
            /// Pausing is only offered for a counting timer in the LOBBY state; the paused check
            /// then decides which way the toggle goes.
            /// </summary>
            public LobbyTimerPermission get_lobby_timer_permission()
            {
                if(m_session_state != DORNEMEX.NG.NetGameSessionState.LOBBY ||
                   m_state != DORNEMEX.NG.NetGameTimeoutState.COUNTING)
                {
                    return LobbyTimerPermission.None;
                }

                if(is_timer_paused(GetTimeRemaining()))
                {
                    return LobbyTimerPermission.CanUnpause;
                }
                else
                {
                    return LobbyTimerPermission.CanPause;
                }
            }

            /// <summary>
            /// LOAD_AND_SYNC hides the text, other non-lobby states show the server's friendly
            /// status, and only LOBBY sessions format the timer.
            /// </summary>
            public string GetLobbyTimeString(string friendlyStatus)
            {
                if(m_session_state == DORNEMEX.NG.NetGameSessionState.LOAD_AND_SYNC)
                {
                    // hide status if loading
                    return "";
                }
                else if(m_session_state != DORNEMEX.NG.NetGameSessionState.LOBBY)
                {
                    return friendlyStatus;
                }

                switch(m_state)
                {
                case DORNEMEX.NG.NetGameTimeoutState.UNKNOWN:
                case DORNEMEX.NG.NetGameTimeoutState.INVALID:
                    return "";
                case DORNEMEX.NG.NetGameTimeoutState.INFINITE:
                    return "Waiting . . .";
                case DORNEMEX.NG.NetGameTimeoutState.EXPIRED:
                    return "";
                // Covers COUNTING and any timer state not listed above.
                default:
                    float time_remain = GetTimeRemaining();
                    if(is_timer_paused(time_remain))
                    {
                        return "Paused";
                    }
                    var sb = new StringBuilder(64);
                    // Both casts truncate, so 125.7 s gives minutes 2 and seconds 5, shown as
                    // "2:05 UNTIL RACE".
                    var minutes = (int)(time_remain / 60);
                    var seconds = (int)(time_remain % 60);
                    sb.AppendFormat("{0}:{1} UNTIL RACE",
                                    minutes.ToString(), seconds.ToString("D2"));
                    return sb.ToString();
                }
            }
        }

        /// <summary>
        /// Built once in the constructor from the same info record as m_data.
        /// </summary>
        private TimeoutData m_timeout;
        private DORNEMEX.NG.NetGameSessionInfo m_data;

        #region INetLobby
        public DORNEMEX.NG.NetGameId id { get { return m_data.id; } }
        public LeagueId league { get { return m_data.league; } }
        public PhysType.StageConfiguration stageCfg { get { return m_data.stageCfg; } }
        public string platformSessionId { get { return m_data.platformSessionId; } }
        public string platformCorrelationId { get { return m_data.platformCorrelationId; } }
        public string debug_name { get { return m_data.id._id;  } }
        public TrackSettingsConfig.RaceLengthType raceLength { get { return m_data.raceLength; } }
        public TrackSettingsConfig.WearFactorType wearFactor { get { return m_data.wearFactor; } }
        public TrackSettingsConfig.FlagSettingsType flagSetting { get { return m_data.flagSetting; } }
        public int numLaps { get { return m_data.numLaps; } }
        public int curPlayers { get { return m_data.curPlayers; } }
        public int maxPlayers { get { return m_data.maxPlayers; } }
        public string friendlyStatus { get { return m_data.friendlyState; } }
        /// <summary>
        /// Recomputed on every read, so the countdown text changes without a new browse.
        /// </summary>
        public string lobbyTimeoutString { get { return m_timeout.GetLobbyTimeString(friendlyStatus); } }
        public DORNEMEX.NG.NetGameSessionState status { get { return m_data.state; } }
        public EventId eventId { get { return m_data.eventId; } }
        public string eventSetResourceId { get { return m_data.eventSetResourceId; } }
        public DORNEMEX.NG.NetGameSessionType sessionType { get { return m_data.sessionType; } }
        public string masterName { get { return m_data.masterName; } }
        public bool masterIsVerified { get { return m_data.masterIsVerified; } }
        public bool sessionIsPrivate { get { return m_data.sessionIsPrivate; } }
        public bool forceSimPhysics { get { return m_data.forceSimPhysics; } }
        public bool allowCustomSetups { get { return m_data.allowCustomSetups; } }
        public TrackSettingsConfig.DamageSettings damageMode { get { return m_data.damageMode; } }
        public bool enableChat { get { return m_data.enableChat; } }
        public bool enableAI { get { return m_data.enableAI; } }
        public string drivingBackwardsRule { get { return m_data.drivingBackwardsRule; } }
        public string masterUserId { get { return m_data.masterUserId; } }
        public string roundId { get { return m_data.roundId; } }
        public TournamentClass tournamentClass { get { return m_data.tournamentClass; } }
        public string friendlyTrackName { get { return m_data.friendlyTrackName; } }
        public GameYearManager.GameYear gameYear { get { return m_data.gameYear; } }
        public int liveDataInterval { get { return m_data.liveDataInterval; } }
        public string purpose { get { return m_data.purpose; } }
        public bool isProMode { get { return m_data.isProMode; } }

        /// <summary>
        /// The timer's reference time is taken here, so a lobby's countdown starts from the moment
        /// this object is created.
        /// </summary>
        public NetLobby(DORNEMEX.NG.NetGameSessionInfo info)
        {
            m_data = info;
            m_timeout = new TimeoutData(info.timeoutValue,
                                        info.timeoutState,
                                        info.state);
        }

        /// <summary>
        /// Checks run in order: tournament lobbies never pause, then public lobbies the user does
        /// not host never pause; private lobbies and hosted sessions fall through to the timer's
        /// own state.
        /// </summary>
        public LobbyTimerPermission get_lobby_timer_permission()
        {
            if(tournamentClass != TournamentClass.Invalid)
            {
                // tournament lobbys cant be paused...
                return LobbyTimerPermission.None;
            }

            if(sessionType != DORNEMEX.NG.NetGameSessionType.HOST &&
               !sessionIsPrivate)
            {
                // can't pause public games when not the host
                return LobbyTimerPermission.None;
            }

            return m_timeout.get_lobby_timer_permission();
        }
        #endregion
    }
}
