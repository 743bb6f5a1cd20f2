using System;
using System.Collections.Generic;
using System.Collections;
using DORNEMEX;

namespace WebAPI
{
    using Request;
    using Responses;
    using ApplicationData;

    using www_operation_f        = Func<IEnumerator<IWWWResult>>;        // function creator for an operation
    using www_chain_operation_f  = Func<IWWWResult, IEnumerator<IWWWResult>>;  // function creator for an operation, given the prior operation's result

    // Implementation of a WWWService for use in the test harness and any other case
    // it's appropriate to strategize the call order. Specifically, the intended idea
    // is that we want to be able to dynamically re-authenticate in a "just-in-time" 
    // model. Since the authentication key can of course expire in the process of
    // using the data.
    internal class BrowseServiceAPI : WebAPI.IWWWService
    {
        #region private members
        // Web server connection. 
        private WebapiBridge m_wb;

        // Platform authentication support. 
        private IPlatformAuth m_plat_auth;

        // Currently cached authentication key. 
        private string m_auth_key;

        // Currently cached user session id. 
        private string m_user_session_id;

        // When pending operations expire. 
        private DateTime m_pending_op_expire;

        // List of operations. 
        private IEnumerator<IWWWResult> m_pending_operation;

        // Primitive to allow us to re-use the parsing code necessary to complete
        // operations. Usable in the form of:
        // return run_op_then(<action>, <follow-up>);
        private IEnumerator<IWWWResult> run_op_then(www_operation_f f, www_chain_operation_f next_op)
        {
            // The first non-null result of f is not forwarded; it goes to next_op, and the
            // enumerator that returns replaces f's for the rest of the loop. f's remaining items
            // are never read. Nulls pass through as waiting frames, and with next_op null every
            // result is forwarded. If f ends without a non-null result, only nulls come out.
            var e = f.Invoke();
            while(e.MoveNext()) {
                if (e.Current != null) {

                    if (next_op != null) {
                        // no more results from this operation. switch
                        // to the new one. 
                        e = next_op(e.Current);
                        // Clearing next_op makes the switch happen once. The follow-up's results
                        // are then forwarded, not chained again.
                        next_op = null;
                    } else {
                        // forward the result
                        yield return e.Current;
                    }
                } else {
                    // yield a no-op
                    yield return null;
                }
            }
        }

        // a run_op_then() call has successfully completed. return the final result. 
        private IEnumerator<IWWWResult> finish_operation(IWWWResult r)
        {
            // This wraps a single result as an enumerator so it can stand in where a follow-up
            // operation is expected.
            yield return r;
        }

        // Given a function to perform some operation, return a new function
        // that will process the provided single result and attempt to cache
        // and refresh the stored session authentication ID, followed by completing
        // the operation if it succeeds. 
        private www_chain_operation_f handle_reauth_result(www_operation_f retry_f)
        {
            return r => {
                // The token and session id must be stored before retrying. The retry lambdas read
                // m_auth_key when they are invoked, so this is what makes the retry carry the
                // fresh token.
                if (r.Error () == null) {
                    var success_obj = r.Data () as InternalResponse.UserSessionCreateResponse;
                    m_auth_key = success_obj.dornemex_token;
                    m_user_session_id = success_obj.session_id;

                    return retry_f ();
                } else {
                    // A failed login ends the chain with the login's own error result, not the
                    // original 403.
                    return finish_operation (r);
                }
            };
        }

        // Given a function to perform some arbitrary operation, return a function
        // that will attempt to perform a re-authenticating process. 
        private www_chain_operation_f handle_create_request(www_operation_f retry_f)
        {
            return r => {
                if (r.Error () == null) {
                    // The platform auth's result data is expected to be the
                    // UserSessionCreateRequest that Login posts.
                    var req = r.Data () as UserSessionCreateRequest;
                    return run_op_then (
                        () => m_wb.Login(req),
                        handle_reauth_result (retry_f)
                    );
                } else {
                    return finish_operation (r);
                }
            };
        }

        // Given a function to perform some arbitrary web operation, return a function
        // which if successful will attempt to do platform reauthentication
        // and the app-level reauthentication call, if the plat successfully
        // authenticates. 
        // Note that we always produce that function, because we may try to do this
        // dynamically if we never got an okay from the platform auth.
        private www_chain_operation_f attempt_reauth_func(www_operation_f retry_f)
        {
            return r => {
                // Only a 403 starts reauthentication; every other status and any transport error
                // is returned as is. Without platform auth, the 403 itself is returned.
                if (r.StatusCode () == 403) {
                    if (m_plat_auth != null) {
                        // The chain is platform request, then Login, then retry_f once. retry_f is
                        // the bare operation without another reauth wrapper, so a second 403 is
                        // returned instead of looping.
                        return run_op_then (
                            m_plat_auth.MakeUserCreateRequest,
                            handle_create_request (retry_f)
                        );
                    }
                }

                return finish_operation (r);
            };
        }

        // Run only one operation at a time. "f" is a primitive function which,
        // when run, gives us an ongoing stream of IWWWResults. We can attempt
        // to retry it later if we fail, 
        private IEnumerator<IWWWResult> do_only_one_simultaneous_operation(www_operation_f f)
        {
            // This waits while another operation holds the slot, but only until 10 seconds after
            // that operation started. The limit is wall-clock time, unlike the frame-based retry
            // pause. A request still in its own retry loop after 10 seconds no longer blocks the
            // next one, so the two can overlap.
            while(m_pending_operation != null) {
                if (!(DateTime.Now < m_pending_op_expire)) {
                    // Due to the risks of de-syncing the connection, we will only
                    // wait up to 10 seconds for a pending op before starting the next. 
                    break;
                }
                yield return null;
            }

            // Claim the slot and restart the 10-second window for whoever waits next.
            m_pending_op_expire = DateTime.Now.AddSeconds(10.0);
            var e = m_pending_operation = f();
            while(e.MoveNext()) {
                if (e.Current != null) {
                    // The slot is released at the first non-null result, which for a run_op_then
                    // chain is the final one. That keeps the whole reauth-and-retry sequence
                    // inside one slot. If the caller stops iterating before that, the slot stays
                    // taken and later operations wait out the 10 seconds.
                    m_pending_operation = null;
                }
                yield return e.Current;
            }

        }

        // Given a function which runs some www operation, produce a function which,
        // when called, will run that operation followed by a funciton which will
        // attempt to reauth our state
        private www_operation_f auto_reauth(www_operation_f f)
        {
            // Each call builds a fresh chain. f is passed twice: once to run now and once as the
            // retry after reauthentication.
            return () => run_op_then (
                f,
                attempt_reauth_func (f)
            );
        }

        // Given a function to run some www operation, and assuming we are already
        // authenticated, return an op that will attempt to just-in-time reauthenticate
        // if we need to.
        private IEnumerator<IWWWResult> run_authenticated_op(www_operation_f f)
        {
            // The slot wraps the reauth logic, so login and retry run in the same slot as the
            // original request.
            return do_only_one_simultaneous_operation (auto_reauth (f));
        }

        // Given a function which executes some series of IWWWResults, give a function
        // which will produce a chain operation which runs the second only if the prior
        // succeeds. 
        private www_chain_operation_f run_if_successful_func(www_operation_f f)
        {
            return r => {
                // The follow-up runs only if the preceding result has no error; otherwise that
                // result ends the chain.
                if (r.Error() != null) {
                    return finish_operation (r);
                } else {
                    return f ();
                }
            };
        }

        // There are occasions where the client must become online before attempting
        // to communicate. Matchmaking is one. Invitations are the other.
        private IEnumerator<IWWWResult> become_online_then(www_operation_f f)
        {
            // BecomeOnline runs before, and outside, the one-at-a-time slot. If it fails, its
            // error result is returned and f never runs. With no platform auth or no hook, f runs
            // directly.
            if (m_plat_auth != null) {
                var hook = m_plat_auth.OnlineHook ();
                if (hook != null) {
                    return run_op_then (
                        () => hook.BecomeOnline(),
                        run_if_successful_func (f)
                    );
                }
            }

            // There is no platform auth supporting becoming online, so proceed directly
            return f();
        }
        #endregion

        // Initialize. Uses the path in url_path as the base url for all operations. 
        // 'plat_auth' is an optional provider which can be used to generate
        // a platform authentication request in order to dynamically authenticate us
        // with the server if we get an authentication request. 
        public BrowseServiceAPI(string url_base, IPlatformAuth plat_auth)
        {
            m_wb = new WebapiBridge(url_base);
            m_plat_auth = plat_auth;

            // While these are actually references, they don't refer to live values yet.
            m_auth_key = "invalid";
            // These are placeholders until a login succeeds: authenticated calls send "invalid" as
            // the token and UserID returns "invalid". Login happens only after a request comes
            // back 403.
            m_user_session_id = "invalid";
        }

        #region IWWWService Implementation
        // Clear us out of our error state. 
        void IWWWService.ClearErrorState ()
        {
            m_wb.ClearErrorState ();
        }

        // get user session id, possibly invalid.
        string IWWWService.UserID()
        {
            return m_user_session_id;
        }

        // test with the database that we are properly authenticated
        // auth/ GET
        IEnumerator<IWWWResult> IWWWService.TestAuth()
        {
            return run_authenticated_op (
                () => m_wb.TestAuth (m_auth_key)
           );
        }

        // game/ GET with parameters
        IEnumerator<IWWWResult> IWWWService.Browse(int start_idx, int max_results, string category,
            IEnumerable<string> keys)
        {
            return run_authenticated_op (
                () => m_wb.Browse (m_auth_key, start_idx, max_results, category, keys)
           );
        }

        // game/ POST
        IEnumerator<IWWWResult> IWWWService.CreateGameSession(TournamentIdentification tid, int capacity, string category,
            Dictionary<string, string> config)
        {
            // Becoming online comes first, and the authenticated request and its slot wait for it.
            return become_online_then (() => 
                run_authenticated_op (
                    () => m_wb.CreateGameSession (m_auth_key, tid, capacity, category, config)
                )
           );
        }

        // game/{id}/reservation POST
        IEnumerator<IWWWResult> IWWWService.ReserveSlots(string game_session_id, int slots)
        {
            return run_authenticated_op (
                () => m_wb.ReserveSlots (m_auth_key, game_session_id, slots)
            );
        }

        // game/{id}/add_user POST
        IEnumerator<IWWWResult> IWWWService.JoinGameSession(string game_session_id, string reservation_id, string trn_user_subgroup)
        {
            return become_online_then (
                () => run_authenticated_op (
                    () => m_wb.JoinGameSession(m_auth_key, game_session_id, reservation_id, trn_user_subgroup)
                )
            );
        }

        // game/{id}/del_user POST
        IEnumerator<IWWWResult> IWWWService.LeaveGameSession(string game_session_id, string reason)
        {
            return run_authenticated_op (
                () => m_wb.LeaveGameSession (m_auth_key, game_session_id, reason)
           );
        }

        // game/{id}/del_user/{user} POST
        IEnumerator<IWWWResult> IWWWService.KickUser(string user_session_id, string game_session_id)
        {
            return run_authenticated_op (
                () => m_wb.KickUser (m_auth_key, user_session_id, game_session_id)
           );
        }

        // game/{id} POST
        IEnumerator<IWWWResult> IWWWService.SetGameInfo(string game_session_id, Dictionary<string,string> config)
        {
            return run_authenticated_op (
                () => m_wb.SetGameInfo(m_auth_key, game_session_id, config)
           );
        }

        // game/{id}/op/$OP POST
        IEnumerator<IWWWResult> IWWWService.DoGameOperation(string game_session_id, string operation)
        {
            return run_authenticated_op (
                () => m_wb.DoGameOperation (m_auth_key, game_session_id, operation)
            );
        }

        // game/{id} GET
        IEnumerator<IWWWResult> IWWWService.GetGameInfo (string game_session_id, IEnumerable<string> keys)
        {
            return run_authenticated_op (
                () => m_wb.GetGameInfo (m_auth_key, game_session_id, keys)
           );
        }

        // game/{id}/round/{round_id} GET
        IEnumerator<IWWWResult> IWWWService.GetRoundInfo (string game_session_id, string round_id, IEnumerable<string> keys)
        {
            return run_authenticated_op (
                () => m_wb.GetRoundInfo (m_auth_key, game_session_id, round_id, keys)
            );
        }

        // game/{id}/round/{round_id}/participants GET
        IEnumerator<IWWWResult> IWWWService.GetParticipantInfoForRound (string game_session_id, string round_id, IEnumerable<string> keys)
        {
            return run_authenticated_op (
                () => m_wb.GetParticipantInfoForRound (m_auth_key, game_session_id, round_id, keys)
           );
        }

        // user/config POST
        IEnumerator<IWWWResult> IWWWService.SetUserInfo(Dictionary<string, string> config)
        {
            return run_authenticated_op (
                () => m_wb.SetUserInfo (m_auth_key, config)
            );
        }

        // user/{id} GET
        IEnumerator<IWWWResult> IWWWService.GetUserInfo (string user_session_id, IEnumerable<string> keys)
        {
            return run_authenticated_op (
                () => m_wb.GetUserInfo (m_auth_key, user_session_id, keys)
            );
        }

        // game/{id}/users GET
        IEnumerator<IWWWResult> IWWWService.GetUserInfoForGameSession (string game_session_id, IEnumerable<string> keys)
        {
            return run_authenticated_op (
                () => m_wb.GetUserInfoForGameSession (m_auth_key, game_session_id, keys)
           );
        }

        // game/{id}/round/{round_id}/score POST
        IEnumerator<IWWWResult> IWWWService.PostLapEvent(string game_session_id, string round_id, ApplicationData.LapData lap_event)
        {
            // Lap events and race-time events share the score endpoint; each sends its own payload
            // and null for the other.
            return run_authenticated_op (
                () => m_wb.PostScoreEvent (m_auth_key, game_session_id, round_id, lap_event, null)
           );
        }

        // game/{id}/round/{round_id}/score POST
        IEnumerator<IWWWResult> IWWWService.PostRaceTimeEvent(string game_session_id, string round_id, ApplicationData.RaceTimeData racetime_event)
        {
            return run_authenticated_op (
                () => m_wb.PostScoreEvent (m_auth_key, game_session_id, round_id, null, racetime_event)
           );
        }

        // invitation/consume POST
        IEnumerator<IWWWResult> IWWWService.ConsumeInvitation(string invitation_id)
        {
            return run_authenticated_op (
                () => m_wb.ConsumeInvitation (m_auth_key, invitation_id)
            );
        }

        // invitation/send POST
        IEnumerator<IWWWResult> IWWWService.InviteABunchOfPeople(string platform_session_id, string[] platform_user_ids)
        {
            return run_authenticated_op (
                () => m_wb.InviteABunchOfPeople(m_auth_key, platform_session_id, platform_user_ids)
            );
        }

        IEnumerator<IWWWResult> IWWWService.ReportConnectionInfo(ConnectionInfoMessage conn)
        {
            return run_authenticated_op (
                () => m_wb.ReportConnectionInfo (m_auth_key, conn)
            );
        }

        //newsfeed/list GET
        IEnumerator<IWWWResult> IWWWService.GetNewsfeedList()
        {
            // Newsfeed and analytics calls bypass both the one-at-a-time slot and
            // reauthentication.
            return m_wb.GetNewsfeedList ();
        }

        //newsfeed/{id} GET
        IEnumerator<IWWWResult> IWWWService.GetNewsfeedItem(int item_id)
        {
            return m_wb.GetNewsfeedItem (item_id);
        }

        //analytics/postrace2 POST
        IEnumerator<IWWWResult> IWWWService.SubmitPostRaceAnalytics (BulkPostRaceAnalyticsData d)
        {
            return m_wb.SubmitPostRaceAnalytics (d);
        }

        //leaderboard/{name}/{kind} GET
        IEnumerator<IWWWResult> IWWWService.LeaderboardQuery(string lb_name, string kind,
            int start_at, int count)
        {
            return run_authenticated_op (
                () => m_wb.LeaderboardQuery (m_auth_key, lb_name, kind, start_at, count)
            );
        }

        //leaderboard POST
        IEnumerator<IWWWResult> IWWWService.SubmitLeaderboardPosts (LeaderboardPost[] posts)
        {
            return run_authenticated_op (
                () => m_wb.LeaderboardPost (m_auth_key, posts)
            );
        }

        // leaderboard/advance_time POST
        IEnumerator<IWWWResult> IWWWService.AdvanceLeaderboardTime(string[] names)
        {
            return run_authenticated_op (
                () => m_wb.AdvanceLeaderboardTime (m_auth_key, names)
            );
        }

        // stats?category={category} GET
        IEnumerator<IWWWResult> IWWWService.GetStats (string category)
        {
            return run_authenticated_op (
                () => m_wb.GetStats (m_auth_key, category)
            );
        }

        // tournament/event_info/{adv}/{subgroup} GET
        IEnumerator<IWWWResult> IWWWService.GetTournamentEventInfo(TournamentIdentification tid)
        {
            return run_authenticated_op (
                () => m_wb.GetTournamentEventInfo (m_auth_key, tid)
            );
        }

        // tournament/history/{adv}/{subgroup} GET
        IEnumerator<IWWWResult> IWWWService.GetTournamentHistory (TournamentIdentification tid)
        {
            return run_authenticated_op (
                () => m_wb.GetTournamentHistory (m_auth_key, tid)
            );
        }
        #endregion
    }

}


#region api request classes
namespace WebAPI.Request
{
    using ApplicationData;

    public class LeaderboardAdvanceTimeRequest
    {
        public string [] names;
    }

    public class LeaderboardPostRequest
    {
        public LeaderboardPost [] posts;
    }


    public class GSCR_BackendParams
    {
        public int capacity;
    }

    public class GameSessionCreateRequest
    {
        public GSCR_BackendParams backend;
        public string category;
        public Dictionary<string, string> config;
        public TournamentIdentification tid;
    }

    public class JoinRequest
    {
        public string reservation;
        public string trn_user_subgroup;
    }

    public class ReservationRequest
    {
        public int count;
    }

    public class GameSessionConfigRequest
    {
        public Dictionary<string, string> config;
    }

    /// <summary>
    /// This is produced by the platform auth and posted unchanged by Login, so its fields make up
    /// the login body.
    /// </summary>
    public class UserSessionCreateRequest
    {
        public string platform;
        public string auth_token;
        public string version;
        public string client_version;
    }

    /// <summary>
    /// This serializes to "{}", which gives a POST an empty JSON object as its body instead of no
    /// body.
    /// </summary>
    public class EmptyRequest
    {
    }

    public class LeaveRequest
    {
        public string reason;
    }
}
#endregion // api request classes
