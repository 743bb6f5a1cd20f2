/*
 * Defines the payloads and results exchanged with the web API. Plain field-only classes carry race
 * analytics, leaderboard posts and connection info, beside a two-part tournament key. A success
 * result carries a status code and data and reports no error. The error results implement both
 * IWWWResult and IWWWError and return themselves from Error(), so a caller can test Error() for
 * null and then read the details from that same object.
 */
using DORNEMEX.GameState;
using UnityEngine;
using UnityEngine.Networking;

namespace WebAPI
{
    /// <summary>
    /// One record per race; BulkPostRaceAnalyticsData groups several of them in its races array.
    /// </summary>
    public class PostRaceAnalyticsData
    {
        public int user_id;
        public string platform;
        public string gamestate_name;
        public string league;
        public string event_name;
        public string track_name;
        public string heat_name;
        public bool is_showcase;
        public string setup_name;
        public string car_appearance_id;
        public string camera_type;

        public class Settings
        {
            public string ai_factor;
            public int custom_ai;
            public string race_length;
            public string flags;
            public string damage;
        }
        public Settings settings;
        public int ai_strength;
        public int start_pos;
        public float qualify_time;
        public int finish_pos;
        public float fastest_lap;

        public int total_races;
        public bool steering_wheel;
        public string controller_name;
    }

    public class BulkPostRaceAnalyticsData
    {
        public PostRaceAnalyticsData[] races;
    }

    public class LeaderboardPost
    {
        public string name;
        public float val;

        public static LeaderboardPost Create(string name, float val)
        {
            return new LeaderboardPost { name = name, val = val };
        }
    }

    public class ConnectionInfoMessage
    {
        public string game_id;
        public string round_id;
        public int twoway;
    }



    public class TournamentIdentification
    {
        public string Adv, Subgroup;

        public TournamentIdentification(string adv,string subgroup)
        {
            Adv = adv;
            Subgroup = subgroup;
        }

        /// <summary>
        /// Joins the two parts with no separator, so "A" and "B" give "AB".
        /// </summary>
        public override string ToString()
        {
            return Adv + Subgroup;
        }
    }

    /// <summary>
    /// Returns every error detail exactly as supplied to the constructor, and as a result it never
    /// carries data.
    /// </summary>
    public class GenericErrorResult : IWWWResult, IWWWError
    {
        string m_msg;
        int m_status_code;
        EErrorTermination m_term;
        EIsMultiplayerAllowed m_is_multiplayer_allowed;

        int IWWWResult.StatusCode()
        {
            return m_status_code;
        }
        int IWWWError.StatusCode()
        {
            return m_status_code;
        }

        IWWWError IWWWResult.Error()
        {
            return this;
        }

        object IWWWResult.Data()
        {
            return null;
        }

        public GenericErrorResult(int status_code,string msg, EErrorTermination term, EIsMultiplayerAllowed is_multiplayer_allowed)
        {
            m_status_code = status_code;
            m_msg = msg;
            m_term = term;
            m_is_multiplayer_allowed = is_multiplayer_allowed;
        }

        string IWWWError.Description()
        {
            return m_msg;
        }

        EErrorTermination IWWWError.Termination()
        {
            return m_term;
        }

        EIsMultiplayerAllowed IWWWError.IsMultiplayerAllowed()
        {
            return m_is_multiplayer_allowed;
        }
    }

    public class TransportError : GenericErrorResult
    {
        /// <summary>
        /// Fixes the status code at 418 and the termination at User. This one-argument form also
        /// allows multiplayer, while the other overload lets the caller choose.
        /// </summary>
        public TransportError(string msg) : base(418, msg, EErrorTermination.User, EIsMultiplayerAllowed.Yes)
        {
        }
        public TransportError(string msg, EIsMultiplayerAllowed q) : base(418, msg, EErrorTermination.User, q)
        {
        }
    }

    class SuccessWWWResult : IWWWResult
    {
        int m_status_code;
        object m_data;

        public SuccessWWWResult(int status_code, object data)
        {
            m_status_code = status_code;
            m_data = data;
        }

        int IWWWResult.StatusCode()
        {
            return m_status_code;
        }
        object IWWWResult.Data()
        {
            return m_data;
        }

        IWWWError IWWWResult.Error()
        {
            return null;
        }
    }

    /// <summary>
    /// Derives its error details from an optional ErrorResponse; a null response or a null
    /// description counts as not displayable.
    /// </summary>
    class FailureWWWResult : IWWWResult, IWWWError
    {
        int m_status_code;
        InternalResponse.ErrorResponse m_err;

        public FailureWWWResult(int status_code, InternalResponse.ErrorResponse err)
        {
            m_status_code = status_code;
            m_err = err;
        }

        int IWWWResult.StatusCode()
        {
            return m_status_code;
        }

        object IWWWResult.Data()
        {
            return null;
        }

        IWWWError IWWWResult.Error()
        {
            return this;
        }

        bool is_displayable_error()
        {
            return m_err != null && m_err.description != null;
        }

        int IWWWError.StatusCode()
        {
            return m_status_code;
        }

        string IWWWError.Description()
        {
            // A missing response or description yields an empty string rather than null.
            return is_displayable_error()
                ? m_err.description
                : "";
        }

        EErrorTermination IWWWError.Termination()
        {
            // User termination needs both a displayable description and the show flag; anything
            // else, including a null response, is reported as System.
            return is_displayable_error() && m_err.show
                ? EErrorTermination.User
                : EErrorTermination.System;
        }

        EIsMultiplayerAllowed IWWWError.IsMultiplayerAllowed()
        {
            // The flags are checked in order, so log_in_again wins over no_mp. A response with
            // both set yields LoginAgain, one with only no_mp yields No, and a null response or
            // one with neither flag yields Yes.
            return m_err == null
                ? EIsMultiplayerAllowed.Yes
                : m_err.log_in_again
                    ? EIsMultiplayerAllowed.LoginAgain
                    : m_err.no_mp
                        ? EIsMultiplayerAllowed.No
	                    : EIsMultiplayerAllowed.Yes;
        }
    }
}
