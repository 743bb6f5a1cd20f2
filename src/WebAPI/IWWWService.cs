/*
 * Declares the online operations behind one interface: game sessions and their rounds, user info,
 * lap and race events, invitations, news, analytics, leaderboards, stats and tournament data. A
 * caller steps an operation's enumerator with MoveNext until it ends and then reads the final
 * Current as its IWWWResult. ClearErrorState and UserID return at once, without an enumerator.
 */
using System.Collections.Generic;

namespace WebAPI
{
    /// <summary>
    /// The game's web service. Each operation is an enumerator that yields null while the request
    /// runs and ends with one IWWWResult.
    /// </summary>
    public interface IWWWService
    {
        void ClearErrorState();

        string UserID();

        IEnumerator<IWWWResult> TestAuth();

        IEnumerator<IWWWResult> Browse(int start_idx, int max_results, string category, IEnumerable<string> keys);

        IEnumerator<IWWWResult> CreateGameSession(TournamentIdentification tid, int capacity, string category, Dictionary<string, string> config);

        /// <summary>
        /// JoinGameSession takes a reservation id, so it follows a reservation on the same session.
        /// </summary>
        IEnumerator<IWWWResult> ReserveSlots(string game_session_id, int slots);

        IEnumerator<IWWWResult> JoinGameSession(string game_session_id, string reservation_id, string trn_user_subgroup);

        IEnumerator<IWWWResult> LeaveGameSession(string game_session_id, string reason);

        IEnumerator<IWWWResult> KickUser(string user_session_id, string game_session_id);

        /// <summary>
        /// SetGameInfo and SetUserInfo send key-value string pairs; the matching Get calls name the
        /// keys to read back.
        /// </summary>
        IEnumerator<IWWWResult> SetGameInfo(string game_session_id, Dictionary<string, string> config);

        IEnumerator<IWWWResult> DoGameOperation(string game_session_id, string operation);

        IEnumerator<IWWWResult> GetGameInfo(string game_session_id, IEnumerable<string> keys);

        /// <summary>
        /// Round calls take both the session id and a round id, as do the lap and race-time posts
        /// below.
        /// </summary>
        IEnumerator<IWWWResult> GetRoundInfo(string game_session_id, string round_id, IEnumerable<string> keys);

        IEnumerator<IWWWResult> GetParticipantInfoForRound(string game_session_id, string round_id, IEnumerable<string> keys);

        IEnumerator<IWWWResult> SetUserInfo(Dictionary<string, string> config);

        IEnumerator<IWWWResult> GetUserInfo(string user_session_id, IEnumerable<string> keys);

        IEnumerator<IWWWResult> GetUserInfoForGameSession(string game_session_id, IEnumerable<string> keys);

        /// <summary>
        /// Posts one lap to a round; PostRaceTimeEvent posts a finished race to a round the same
        /// way.
        /// </summary>
        IEnumerator<IWWWResult> PostLapEvent(string game_session_id, string round_id, ApplicationData.LapData lap_event);

        IEnumerator<IWWWResult> PostRaceTimeEvent(string game_session_id, string round_id, ApplicationData.RaceTimeData racetime_event);

        IEnumerator<IWWWResult> ConsumeInvitation(string invitation_id);

        IEnumerator<IWWWResult> InviteABunchOfPeople(string platform_session_id, string[] platform_user_ids);

        IEnumerator<IWWWResult> ReportConnectionInfo(ConnectionInfoMessage conn);

        IEnumerator<IWWWResult> GetNewsfeedList();

        IEnumerator<IWWWResult> GetNewsfeedItem(int item_id);

        IEnumerator<IWWWResult> SubmitPostRaceAnalytics(BulkPostRaceAnalyticsData d);

        /// <summary>
        /// Reads count entries of one leaderboard, starting at start_at.
        /// </summary>
        IEnumerator<IWWWResult> LeaderboardQuery(string lb_name, string kind, int start_at, int count);

        IEnumerator<IWWWResult> SubmitLeaderboardPosts(LeaderboardPost[] posts);

        IEnumerator<IWWWResult> AdvanceLeaderboardTime(string[] names);

        IEnumerator<IWWWResult> GetStats(string category);

        /// <summary>
        /// Tournament calls take the same TournamentIdentification that CreateGameSession takes.
        /// </summary>
        IEnumerator<IWWWResult> GetTournamentEventInfo(TournamentIdentification tid);

        IEnumerator<IWWWResult> GetTournamentHistory(TournamentIdentification tid);
    }
}
