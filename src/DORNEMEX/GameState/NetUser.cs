/*
 * Turns a network user record into a display-ready lobby participant. The constructor corrects the
 * local-user flag against a known local index and swaps a custom persona for its multiplayer
 * version on remote users. It also preformats the best lap from sortVal and records whether the
 * user is the master. Static helpers convert a whole list, sort by sortVal in place and build
 * placeholder users.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DORNEMEX.GameState
{
    public class NetUser : INetUser
    {
        /// <summary>
        /// Holds the constructor's adjusted copy of the record, so isLocalUser and basePersonaId
        /// can differ from what the caller passed in.
        /// </summary>
        private DORNEMEX.NG.NetGameUserInfo m_data;
        private string m_best_lap_time_string;
        private bool m_is_master_user;
        private ParticipantId m_participant_id;

        #region INetUser
        public bool valid { get { return m_data.valid; } }
        public bool isLocalUser { get { return m_data.isLocalUser; } }
        public bool isMasterUser { get { return m_is_master_user; } }
        public string name { get { return m_data.name; } }
        public string bestLapTimeString { get { return m_best_lap_time_string; } }
        public PersonaId basePersonaId { get { return m_data.base_persona_id; } }
        public ParticipantId participantId { get { return m_participant_id; } }
        public CarAppearanceId appearanceId { get { return m_data.appearance_id; } }
        public string platformUserId { get { return m_data.platformUserId; } }
        public bool isVerifiedUser { get { return m_data.isVerified; } }
        public int mpIdx { get { return m_data.mpIdx; } }
        public string userId { get { return m_data.userId; } }
        public string jingleId { get { return m_data.jingle; } }
        public int rollingPoints { get { return m_data.rollingPoints; } }
        public DORNEMEX.NG.TournamentBadge badge { get { return m_data.badge; } }
        #endregion

        /// <summary>
        /// Only times strictly between 0.1 s and 3600 s are formatted; 0, unset or very large
        /// values give an empty string.
        /// </summary>
        private static string format_best_lap_time(float best_lap_time)
        {
            if(best_lap_time < 3600.0f && best_lap_time > 0.1f)
            {
                string label = "";
                return VSUtil.FormatLapTime(best_lap_time, label);
            }
            return "";
        }

        public NetUser(DORNEMEX.NG.NetGameUserInfo info, string masterUserId, int local_mpidx)
        {
            // A negative local index turns the check off; MakeFake passes -10 for this reason.
            if(local_mpidx >= 0)
            {
                // Can only clear the local flag, never set it: a record claiming to be local but
                // with a different mpIdx is treated as remote.
                if (info.isLocalUser && info.mpIdx != local_mpidx)
                {
                    info.isLocalUser = false;
                }
            }

            m_data = info;

            // We store off the information here instead of having a lambda reference m_data so
            // that we don't box cast m_data, because Unity doesn't do servile class copy
            // constructors, which would result in the boxed version being outdated and useless.

            if ((m_data.base_persona_id == PersonaId.CUSTOM_PLAYER_ID) && (!m_data.isLocalUser))
            {
                // Runs after the local-flag correction, so a user demoted above also gets the
                // multiplayer custom persona.
                m_data.base_persona_id = PersonaId.MULTIPLAYER_CUSTOM_PLAYER_ID;
            }

            // sortVal doubles as the best lap time; this string is built once and not updated
            // later.
            m_best_lap_time_string = format_best_lap_time(info.sortVal);
            // Master status is exact string equality on userId, so a null or mismatched master id
            // marks nobody.
            m_is_master_user = (info.userId == masterUserId);
            m_participant_id = new ParticipantId(m_data.mpIdx);
        }

        public static List<NetUser> ConvertToList(IList<DORNEMEX.NG.NetGameUserInfo> info,
                                                  string master_uid,
                                                  int local_mpidx)
        {
            // send back NetUsers for display on the lobby screen
            List<NetUser> l =
                new List<NetUser>(info.Count);
            // One NetUser per record in input order; invalid records are converted too, and
            // callers can check valid.
            for(int i=0; i<info.Count; i++)
            {
                l.Add(new NetUser(info[i], master_uid, local_mpidx));
            }
            return l;
        }

        /// <summary>
        /// Equal values and any comparison with NaN both return 0.
        /// </summary>
        private static int compare_floats_ascending(float a, float b)
        {
            if(b > a) return -1;
            if(a > b) return 1;
            return 0;
        }

        /// <summary>
        /// Sorts the given list in place, smallest sortVal first, and returns that same list.
        /// </summary>
        public static List<NetUser> Sort(List<NetUser> l)
        {
            l.Sort((a, b) => compare_floats_ascending(a.m_data.sortVal,
                                                      b.m_data.sortVal));
            return l;
        }

        /// <summary>
        /// For fooidx 3 this gives userid-3, sortVal 3 (shown as a 3-second lap), mpIdx 103 and 554
        /// rolling points; the master id "fooman" matches no generated userId, so the user is never
        /// master.
        /// </summary>
        public static NetUser MakeFake(PersonaId bogus_persona_id,
                                       CarAppearanceId bogus_car_appearance,
                                       int fooidx)
        {
            var data = new DORNEMEX.NG.NetGameUserInfo
            {
                valid = true,
                isLocalUser = false,
                userId = string.Format("userid-{0}", fooidx),
                platformUserId = string.Format("plat-{0}", fooidx),
                name = string.Format("name-{0}", fooidx),
                sortVal = fooidx,
                isVerified = false,
                base_persona_id = bogus_persona_id,
                appearance_id = bogus_car_appearance,
                jingle = "",
                rollingPoints = 551 + fooidx,
                mpIdx = 100 + fooidx
            };

            return new NetUser(data, "fooman", -10);
        }
    }

}
