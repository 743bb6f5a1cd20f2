/*
 * Builds the HTTP path and JSON body for each web endpoint, hands them to a platform-chosen
 * request object, and returns the call as an enumerator of IWWWResult. The enumerator yields null
 * while waiting and then one non-null result. Every endpoint method ends in generic_request. It
 * polls the request, retries transient failures, and decodes the body with Newtonsoft.Json into a
 * success or failure result. It also sets a failed-state flag that every later call on this
 * instance checks until ClearErrorState resets it. Because generic_request is an iterator, no
 * network work starts until the caller first calls MoveNext; only the path and body building runs
 * eagerly.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

using Newtonsoft.Json;
using DORNEMEX;

namespace WebAPI
{
    using Request;
    using Responses;

    // Class to drive all of the web service API. 
    // This should perform the requests composed by WebAPI.cs,
    // but NOT the message construction, error-checking, or retry
    // handling. 

    internal class WebapiBridge
    {
        // Where to send requests.
        private string m_url_base;

        // When the server fails to connect.. 
        private bool m_in_failed_state;

        // Create, but do not Send, a request.
        private static IMGIWWW CreateWWW (string uri, string post_data, string dornemex_token)
        {
            // The platform type is queried for every request rather than cached, so each call goes
            // through PlatformProxy; PC builds get UnityWWW and all other platforms get CryptoWWW,
            // with identical arguments.
            return PlatformProxy.platformFeatures.GetPlatformType().isPC ? 
                (IMGIWWW) new UnityWWW (uri, post_data, dornemex_token) 
                : (IMGIWWW) new CryptoWWW (uri, post_data, dornemex_token);
        }

        // Is the given status code a success code?
        private static bool is_success_status_code (int code)
        {
            // Inclusive 2xx range: 200 and 299 count as success, while 199, 300 or 403 do not and
            // are decoded as an error body instead.
            return code >= 200 && code <= 299;
        }

        // Serialize the post data and create the request for the given command.
        private IMGIWWW do_request(string cmd, object post_data, string dornemex_token)
        {
            string post_str = null;
            // A null body stays null and is passed on as-is, rather than being serialized to the
            // JSON text null; GET-style endpoints rely on this by passing null.
            if (post_data != null) {
                post_str = JsonConvert.SerializeObject(post_data);
            }

            // The path is appended with no separator added, and endpoint paths such as "auth" have
            // no leading slash, so the base URL must already end with the separator the server
            // expects.
            return CreateWWW (m_url_base+cmd, post_str, dornemex_token);
        }

        // Generic params for any non-authenticated request. 
        private IEnumerator<IWWWResult> generic_request<SuccessResultT>(string path, object post_data, string dornemex_token)
            where SuccessResultT : class
        {
            // Once the flag is set, each request yields one TransportError on its first MoveNext
            // and never touches the network. This error carries EIsMultiplayerAllowed.No, unlike
            // the error raised where the flag is first set.
            if (m_in_failed_state) {
                yield return new TransportError("Failed to connect to Hal Brenner's All-American Racing server.", EIsMultiplayerAllowed.No);
                yield break;
            }

            // The counter is only decremented on a failure that asks to try again shortly, because
            // the || short-circuits. Starting at 15, the k-th such failure leaves 15-k, so the
            // loop breaks when k reaches 16: at most 16 attempts, meaning 15 retries.
            int max_retries = 15;
            IMGIWWW w;
            while(true) {
                // A fresh request object is built on every attempt, so the post data is
                // re-serialized each time.
                w = do_request(path, post_data, dornemex_token);
                // One null is yielded per poll; the caller must keep calling MoveNext (for example
                // from a coroutine) or the request is never observed as done.
                while(!w.IsDone()) {
                    yield return null;
                }

                // The loop exits on success, on a failure that should not be retried, or when
                // retries run out; only the first case skips the failure handling below.
                if ((!w.Failed() || !w.TryAgainShortly()) || --max_retries < 0) {
                    break;
                }

                // pause to wait out the problem. 
                for (float t = 1.0f; t > 0; t -= Time.deltaTime) {
                    yield return null;
                }
            }

            // Reaching here with a failed request means either a non-retryable failure or
            // exhausted retries; the flag set here makes all later calls short-circuit until
            // ClearErrorState.
            if (w.Failed ()) {
                m_in_failed_state = true;
                yield return new TransportError("Failed to connect to Hal Brenner's All-American Racing server.");
                yield break;
            }

            int http_status = w.ActualStatusCode ();
            // A non-positive status means there was no usable HTTP status; unlike a transport
            // failure, this does not set the failed state.
            if (http_status <= 0) {
                yield return new TransportError("Unrecognized HTTP response.");
                yield break;
            }

            // Completed.
            string content = w.GetData ();
            // The status code travels with both result kinds, so callers can inspect it;
            // BrowseServiceAPI's reauthentication path checks it for 403.
            if (is_success_status_code (http_status)) {
                yield return new SuccessWWWResult (http_status, JsonConvert.DeserializeObject<SuccessResultT> (content));
            } else {
                // Non-2xx bodies are always decoded as InternalResponse.ErrorResponse, whatever
                // the endpoint's success type.
                yield return new FailureWWWResult (http_status, JsonConvert.DeserializeObject<InternalResponse.ErrorResponse> (content));
            }
        }

        // Generic params for an authenticated request. 
        private IEnumerator<IWWWResult> generic_authenticated_request<SuccessResultT>(string path, object post_data, string dornemex_token)
            where SuccessResultT : class
        {
            // Forwards unchanged; the token reaches the request object exactly as it does for
            // generic_request.
            return generic_request<SuccessResultT> (path, post_data, dornemex_token);
        }

        // Construct a new WebapiBridge.
        public WebapiBridge (string url_base)
        {
            m_url_base = url_base;
        }

        // user/ POST
        public IEnumerator<IWWWResult> Login (UserSessionCreateRequest req)
        {
            // Sent with no token. BrowseServiceAPI casts the success data of this call to
            // UserSessionCreateResponse to refresh its cached key and session id.
            return generic_request<InternalResponse.UserSessionCreateResponse>("user", req, null);
        }

        // Auth relative to a user session.
        // auth/ GET
        public IEnumerator<IWWWResult> TestAuth (string dornemex_token)
        {
            return generic_authenticated_request<EmptyResponse>("auth", null, dornemex_token);
        }

        // game/?start_idx=x&max_results=y GET
        public IEnumerator<IWWWResult> Browse(string dornemex_token, int start_idx, int max_results, string category,
            IEnumerable<string> keys)
        {
            var sb = new StringBuilder();
            // The format already opens the query string, so keys are appended with Continue; keys
            // a and b give "game?start_idx=0&max_results=10&category=x&val=a&val=b".
            sb.AppendFormat("game?start_idx={0}&max_results={1}&category={2}", start_idx, max_results, category);
            append_config_query(sb, keys, UrlQueryState.Continue);

            return generic_authenticated_request<BrowseResponse>(sb.ToString(), null, dornemex_token);
        }

        // game/{gs_id} GET
        public IEnumerator<IWWWResult> GetGameInfo(string dornemex_token, string game_session_id,
            IEnumerable<string> keys)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("game/{0}", game_session_id);
            // This path has no query yet, so Begin is used; keys a and b give
            // "game/7?val=a&val=b", and null or empty keys leave the path unchanged.
            append_config_query(sb, keys, UrlQueryState.Begin);

            return generic_authenticated_request<BrowseResponse>(sb.ToString(), null, dornemex_token);
        }

        // game/{gs_id}/round/{round_id}
        public IEnumerator<IWWWResult> GetRoundInfo(string dornemex_token, string game_session_id, string round_id,
            IEnumerable<string> keys)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("game/{0}/round/{1}", game_session_id, round_id);
            append_config_query(sb, keys, UrlQueryState.Begin);

            return generic_authenticated_request<BrowseResponse>(sb.ToString(), null, dornemex_token);
        }

        // game/{gs_id}/reservation POST
        public IEnumerator<IWWWResult> ReserveSlots(string dornemex_token, string game_session_id, int slots)
        {
            var path = string.Format("game/{0}/reservation", game_session_id);
            var request = new ReservationRequest() {
                count = slots,
            };

            return generic_authenticated_request<ReservationResponse>(path, request, dornemex_token);
        }

        // game/ POST
        public IEnumerator<IWWWResult> CreateGameSession(string dornemex_token, TournamentIdentification tid,
            int capacity, string category, Dictionary<string, string> config)
        {
            // Capacity is nested in its own object, so the JSON body carries it as
            // backend.capacity beside category, config and tid.
            var backend = new GSCR_BackendParams() {
                capacity = capacity,
            };

            var request = new GameSessionCreateRequest () {
                backend = backend,
                config = config,
                category = category,
                tid = tid,
            };

            return generic_authenticated_request<GameSessionCreateResponse>("game", request, dornemex_token);
        }

        // game/{id}/add_user POST
        public IEnumerator<IWWWResult> JoinGameSession(string dornemex_token, string game_session_id, string reservation_id, string trn_user_subgroup)
        {
            var path = string.Format("game/{0}/add_user", game_session_id);
            var request = new JoinRequest() {
                reservation = reservation_id,
                trn_user_subgroup = trn_user_subgroup,
            };

            return generic_authenticated_request<JoinResponse>(path, request, dornemex_token);
        }

        // game/{id} POST
        public IEnumerator<IWWWResult> SetGameInfo(string dornemex_token, string game_session_id, 
            Dictionary<string,string> config)
        {
            var path = string.Format("game/{0}", game_session_id);
            var request = new GameSessionConfigRequest() {
                config = config,
            };
            return generic_authenticated_request<EmptyResponse>(path, request, dornemex_token);
        }

        // /game/{id}/op/$OP POST
        public IEnumerator<IWWWResult> DoGameOperation(string dornemex_token, string game_session_id, string op)
        {
            var path = string.Format("game/{0}/op/{1}", game_session_id, op);
            // An empty object is sent instead of null, so this call serializes a "{}" body, unlike
            // the GET-style calls that pass null.
            var empty = new EmptyRequest ();

            return generic_authenticated_request<OperationResponse> (path, empty, dornemex_token);
        }

        // game/{id}/del_user POST
        public IEnumerator<IWWWResult> LeaveGameSession (string dornemex_token, string game_session_id, string reason)
        {
            var path = string.Format ("game/{0}/del_user", game_session_id);
            var request = new LeaveRequest () {
                reason = reason,
            };

            return generic_authenticated_request<EmptyResponse> (path, request, dornemex_token);
        }

        // game/{id}/del_user/{user} POST
        public IEnumerator<IWWWResult> KickUser (string dornemex_token, string user_session_id, string game_session_id)
        {
            // The path puts the game session first and the user second, the reverse of the
            // parameter order.
            var path = string.Format ("game/{0}/del_user/{1}", game_session_id, user_session_id);
            var request = new EmptyRequest ();

            return generic_authenticated_request<EmptyResponse> (path, request, dornemex_token);
        }

        // game/.../round/.../participants GET
        public IEnumerator<IWWWResult> GetParticipantInfoForRound(string dornemex_token, string game_session_id,
            string round_id, IEnumerable<string> keys)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("game/{0}/round/{1}/participants", game_session_id, round_id);
            append_config_query(sb, keys, UrlQueryState.Begin);

            return generic_authenticated_request<UserSessionInfoList>(sb.ToString(), null, dornemex_token);
        }

        // game/.../users GET
        public IEnumerator<IWWWResult> GetUserInfoForGameSession(string dornemex_token, string game_session_id,
            IEnumerable<string> keys)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("game/{0}/users", game_session_id);
            append_config_query(sb, keys, UrlQueryState.Begin);

            return generic_authenticated_request<UserSessionInfoList>(sb.ToString(), null, dornemex_token);
        }

        // user/{id} GET
        public IEnumerator<IWWWResult> GetUserInfo(string dornemex_token, string user_session_id, IEnumerable<string> keys)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("user/{0}", user_session_id);
            append_config_query(sb, keys, UrlQueryState.Begin);

            return generic_authenticated_request<UserSessionInfo>(sb.ToString(), null, dornemex_token);
        }

        public IEnumerator<IWWWResult> SetUserInfo(string dornemex_token, Dictionary<string, string> config)
        {
            var request = new UserSessionConfigRequest () {
                config = config,
            };

            return generic_authenticated_request<EmptyResponse>("user/config", request, dornemex_token);
        }

        // game/{id}/round/{round_id}/score POST
        public IEnumerator<IWWWResult> PostScoreEvent(string dornemex_token, string game_session_id, string round_id,
            ApplicationData.LapData lap_data, ApplicationData.RaceTimeData racetime_data)
        {
            // Both kinds of score share one request type; the BrowseServiceAPI callers fill
            // exactly one of the two fields and leave the other null.
            var request = new GameSessionScoreEvent () {
                data = lap_data,
                racetime_data = racetime_data,
            };

            var path = string.Format ("game/{0}/round/{1}/score", game_session_id, round_id);
            return generic_authenticated_request<EmptyResponse>(path, request, dornemex_token);
        }

        // invitation/consume
        public IEnumerator<IWWWResult> ConsumeInvitation(string dornemex_token, string invitation_id)
        {
            var request = new ConsumeInvitationRequest () {
                invitation_id = invitation_id,
            };
            var path = "invitation/consume";
            return generic_authenticated_request<EmptyResponse>(path, request, dornemex_token);
        }

        // invitation/send
        public IEnumerator<IWWWResult> InviteABunchOfPeople(string dornemex_token, string platform_session_id, string[] platform_user_ids)
        {
            var request = new MultipleInviteRequest() {
                platform_session_id = platform_session_id,
                platform_user_ids = platform_user_ids,
            };
            var path = "invitation/send";
            return generic_authenticated_request<EmptyResponse>(path, request, dornemex_token);
        }

        // clear us out of the error state. 
        public void ClearErrorState ()
        {
            // This is the only place the failed state is cleared; IWWWService.ClearErrorState
            // reaches it through BrowseServiceAPI.
            m_in_failed_state = false;
        }

        public IEnumerator<IWWWResult> ReportConnectionInfo (string dornemex_token, ConnectionInfoMessage conn)
        {
            var path = "info/connection";
            return generic_authenticated_request<EmptyResponse>(path, conn, dornemex_token);
        }

        #region newsfeed
        //newsfeed/list?build={release,dev}&plat={pc,xbone,ps4}
        public IEnumerator<IWWWResult> GetNewsfeedList ()
        {
            // The newsfeed list carries no token; its build and platform filters come from Policy
            // and PlatAuth rather than from the caller.
            var build = Policy.IsReleaseBuild () ? "release" : "dev";
            var plat = PlatAuth.GetPlatformID ();

            var path = string.Format ("newsfeed/list?build={0}&plat={1}", build, plat);

            return generic_request<NewsfeedListResponse> (path, null, null);
        }

        //newsfeed/{id} GET
        public IEnumerator<IWWWResult> GetNewsfeedItem (int item_id)
        {
            var path = string.Format ("newsfeed/{0}", item_id);
            return generic_request<NewsfeedItemResponse> (path, null, null);
        }
        #endregion

        #region postrace analytics
        //analytics/postrace2
        public IEnumerator<IWWWResult> SubmitPostRaceAnalytics (BulkPostRaceAnalyticsData d)
        {
            var path = "analytics/postrace2";
            // Analytics are submitted through generic_request with no token.
            return generic_request<EmptyResponse> (path, d, null);
        }
        #endregion

        #region leaderboard
        //leaderboard/{name}/{kind}?start_at=X&count=Y GET
        public IEnumerator<IWWWResult> LeaderboardQuery (string dornemex_token, string lb_name, string kind, int start_at, int count)
        {
            var path = string.Format ("leaderboard/{0}/{1}?start_at={2}&count={3}", lb_name, kind, start_at, count);
            return generic_authenticated_request<LeaderboardQueryResponse> (path, null, dornemex_token);
        }

        //leaderboard POST
        public IEnumerator<IWWWResult> LeaderboardPost(string dornemex_token, LeaderboardPost[] posts)
        {
            var path = "leaderboard";
            var request = new LeaderboardPostRequest() {
                posts = posts,
            };

            // The success body here is decoded as LeaderboardQueryResponse, the same type
            // AdvanceLeaderboardTime uses.
            return generic_authenticated_request<LeaderboardQueryResponse>(path, request, dornemex_token);
        }

        // leaderboard/advance_time POST
        public IEnumerator<IWWWResult> AdvanceLeaderboardTime(string dornemex_token, string[] names) {
            var path = "leaderboard/advance_time";
            var request = new LeaderboardAdvanceTimeRequest() {
                names = names,
            };

            return generic_authenticated_request <LeaderboardQueryResponse>(path, request, dornemex_token);
        }
        #endregion

        #region stats
        // stats?category={category} GET
        public IEnumerator<IWWWResult> GetStats(string dornemex_token, string category)
        {
            var path = string.Format("stats?category={0}", category);
            return generic_authenticated_request<StatsResponse>(path, null, dornemex_token);
        }
        #endregion

        #region tournaments
        // tournament/event_info/{adv}/{subgroup} GET
        public IEnumerator<IWWWResult> GetTournamentEventInfo(string dornemex_token, TournamentIdentification tid)
        {
            // Both tournament paths are built from tid.Adv and tid.Subgroup as consecutive path
            // segments.
            var path = string.Format("tournament/event_info/{0}/{1}", tid.Adv, tid.Subgroup);
            return generic_authenticated_request<TRNEventInfoResponse>(path, null, dornemex_token);
        }

        // tournament/history/{adv}/{subgroup} GET
        public IEnumerator<IWWWResult> GetTournamentHistory(string dornemex_token, TournamentIdentification tid)
        {
            var path = string.Format("tournament/history/{0}/{1}", tid.Adv, tid.Subgroup);
            return generic_authenticated_request<TRNHistory>(path, null, dornemex_token);
        }
        #endregion

        #region Request Processing
        /// <summary>
        /// Tracks whether the next query parameter must open the query string with '?' or continue
        /// it with '&amp;'.
        /// </summary>
        private enum UrlQueryState { Begin, Continue };

        private static char get_query_char(UrlQueryState qs)
        {
            switch (qs) {
                // The default label shares the Begin case, so any unexpected value also yields
                // '?'.
                default:
                case UrlQueryState.Begin:
                    return '?';
                case UrlQueryState.Continue:
                    return '&';
            }
        }

        /// <summary>
        /// Each key becomes a "val=" parameter, and the state switches to Continue after the first
        /// key. The updated state is returned so further parameters could follow, though every
        /// caller here ignores it.
        /// </summary>
        private static UrlQueryState append_config_query(StringBuilder sb, IEnumerable<string> keys, UrlQueryState qs)
        {
            if (keys == null) {
                return qs;
            }

            foreach(var key in keys) {
                sb.AppendFormat("{0}val={1}", get_query_char(qs), key);
                qs = UrlQueryState.Continue;
            }

            return qs;
        }
        #endregion
    }
}
