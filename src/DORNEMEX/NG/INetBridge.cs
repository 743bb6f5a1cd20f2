/*
 * Contract for the online service bridge. Methods that return IEnumerator are run by yielding them
 * in a coroutine. Methods that return INetBridgeOp<T> are enumerators too: the caller yields them
 * to completion and then reads GetResult. Update and FixedUpdate are the per-frame hooks the owner
 * calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WebAPI;
using WebAPI.Net;
using WebAPI.Responses;

namespace DORNEMEX.NG
{
    /// <summary>
    /// The game's side of the online service: the web requests of a session and the live
    /// connection to it. Operations are coroutines; Init must finish before the others are used.
    /// </summary>
    public interface INetBridge
    {
        IEnumerator Init();
        void Dispose();
        /// <summary>
        /// Together with Disconnect and Dispose, this is how a caller leaves a failed or finished
        /// connection.
        /// </summary>
        void ClearErrorState();
        void Disconnect();

        /// <summary>
        /// IsValid and IsInGameSession are plain checks, usable between operations without
        /// yielding.
        /// </summary>
        bool IsValid();
        bool IsInGameSession();

        IPlatformAuth GetPlatform();
        ITitleConnection GetTConn();
        ISyncPointHandler GetSyncPointHandler();

        void Update();
        void FixedUpdate();

        INetBridgeOp<NetGameCreateGameSessionResult> CreateGameSession(NetGameCreateGameSessionParams p);
        IEnumerator SetGameInfo(NetGameSetGameInfoParams p);
        /// <summary>
        /// Paged listing: start_idx is the first entry wanted and cnt how many to return from
        /// there.
        /// </summary>
        INetBridgeOp<NetGameBrowseResult> Browse(int start_idx, int cnt, bool is_kiosk_mode);
        INetBridgeOp<NetGameSessionInfo> GetAnyGameSessionInfo(NetGameId game_id);
        INetBridgeOp<NetGameSessionInfo> GetCurrentGameSessionInfo();
        INetBridgeOp<NetGameSessionInfo> GetRoundInfo(string round_id);
        /// <summary>
        /// trn_user_subgroup also appears in the participant queries below, so a join and those
        /// lookups can name the same subgroup.
        /// </summary>
        INetBridgeOp<NetGameEmptyResult> JoinGameSession(NetGameId id, bool enable_chat, string trn_user_subgroup);
        IEnumerator LeaveGameSession(string reason);

        IEnumerator SetRawUserData(Dictionary<string, string> data);
        IEnumerator SetUserData(NetGameUserState s, NetGameUserConfigParams uc, Action<IWWWResult> success_action);
        IEnumerator SetRaceConfigurationOpinion(int num_laps, float ghostcar_time);

        INetBridgeOp<NetGameUserInfoList> GetUserInfoForCurrentGameSession(string trn_user_subgroup);
        INetBridgeOp<UserSessionInfoList> GetRawParticipantInfoForRound(string round_id, string[] keys);
        INetBridgeOp<NetGameUserInfoList> GetParticipantInfoForRound(string round_id, string trn_user_subgroup);

        INetBridgeOp<StatsResponse> GetStats();
        /// <summary>
        /// Both names are plain strings; LeaderboardHelper builds board names and the service's
        /// time-frame names in this form, and start_at and count page through the board.
        /// </summary>
        INetBridgeOp<LeaderboardQueryResponse> LeaderboardQuery(string lb_name, string kind, int start_at, int count);
        INetBridgeOp<TRNEventInfoResponse> GetTournamentEventInfo(TournamentIdentification tid);
        INetBridgeOp<TRNHistory> GetTournamentHistory(TournamentIdentification tid);
        /// <summary>
        /// Posts go up as one batch, and the coroutine yields nothing back to read.
        /// </summary>
        IEnumerator SubmitLeaderboardPosts(LeaderboardPost[] posts);

        /// <summary>
        /// Lap and race times are tied to a round by round_id, the same id that GetRoundInfo takes.
        /// </summary>
        IEnumerator SubmitLapTime(string round_id, float laptime, int clean_driver_rating);
        IEnumerator SubmitRaceTime(string round_id, float race_time, int laps_down, int finish_place);

        INetBridgeOp<OperationResponse> DoGameOperation(string op);
        IEnumerator KickUser(string userId);
        IEnumerator TestAuthentication();
        IEnumerator ReportConnectionInfo(ConnectionInfoMessage m);
        IEnumerator ConsumeInvitation(string invitation_id);
        IEnumerator InviteABunchOfPeople(string platform_session_id, string[] platform_user_ids);
    }
}
