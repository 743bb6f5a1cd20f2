/*
 * Shows the local player's Rolling Season results as a row of track cards, then reveals an accept
 * prompt. A handler feeds the screen through two string-keyed immediate actions that mach_init
 * registers. "SetUserName" puts the player name on the display. "InitializeScreen" builds the
 * cards from the tracker's list for a participant. When the screen transitions on, it waits, plays
 * the display's update animation, pauses again, and only then enables the accept button that init
 * hid.
 */
using System.Collections;
using UnityEngine;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.GameState;
using DORNEMEX.Utility;

namespace DORNEMEX.UI.Screens.Multiplayer_RollingSeasonUpdate
{
    /// <summary>
    /// Rolling Season points anouncement after opponent's game completes
    /// Displays points earned and current leaderboard rank
    /// </summary>
    public class Multiplayer_RollingSeasonUpdate : AMachScreen
    {
        [SerializeField]
        private RollingSeasonPointsDisplay m_season_displays = default;
        [SerializeField]
        private Elements.ButtonPrompt m_accept_button = default;

        /// <summary>
        /// Running point totals filled by init_rolling_seasons; they start at zero and each call
        /// adds to them.
        /// </summary>
        private int m_p1_total_old = 0;
        private int m_p1_total_new = 0;
        private const bool ALLOWS_SKIPPING = true;

        private const float PRE_ANIMATION_DELAY = 1f;
        private const float PRE_LEADER_AWARD_DELAY = 0.25f;

        protected override void mach_init()
        {
            // Stays hidden until mach_transition_on has finished its animations, so the prompt
            // cannot appear early.
            m_accept_button.gameObject.SetActive(false);

            // These action names must match the strings the handler passes to DoImmediateAction.
            m_msg_handler_registry.RegisterImmediateAction<RollingSeason_User_Name>("SetUserName", set_title);
            m_msg_handler_registry.RegisterImmediateAction<ParticipantId>("InitializeScreen", init_rolling_seasons);
        }
        private RollingSeasonDataElement make_rolling_card_data(RollingSeasonEvent event_data)
        {
            // A null event still yields a card (a blank one), so the card list keeps the same
            // length and order as the tracker list.
            if (event_data != null) {
                var rollingCard = new RollingSeasonDataElement(
                  GSProxy.gameState.GetGameDataProvider().trackList.GetById(event_data.TrackId).trackName,
                  event_data.Points,
                  event_data.Place);
                rollingCard.SetPayload(event_data.Points);
                return rollingCard;
            } else {
                // blank card
                return new RollingSeasonDataElement();
            }
        }

        private void init_rolling_seasons(ParticipantId user_pid)
        {
            IRollingSeasonTracker tracker = GSProxy.gameState.GetRollingSeasonTracker();
            var rolling_season_data = new System.Collections.Generic.List<RollingSeasonDataElement>();
            var event_data = tracker.GetList(user_pid);
            for (int i=0; i < event_data.Count; ++i)
            {
                rolling_season_data.Add(make_rolling_card_data(event_data[i]));
                if (event_data[i] != null) {
                    // The first entry counts only toward the old total, middle entries only toward
                    // the new, and the last toward both. For points 5, 3, 2 this gives old 7 and
                    // new 5, and a single entry counts only toward old.
                    if(i==0) { // first one
                        m_p1_total_old += event_data[i].Points;
                    } else if (i < event_data.Count - 1) { // not last one
                        m_p1_total_new += event_data[i].Points;
                    } else { // last one
                        m_p1_total_old += event_data[i].Points;
                        m_p1_total_new += event_data[i].Points;
                    }
                }
            }

            // With one player there is no leader to show.
            m_season_displays.Initialize(rolling_season_data, is_leader: false);
        }

        private void set_title(RollingSeason_User_Name user)
        {
            m_season_displays.SetPlayerName(user.name);
        }

        protected override IEnumerator mach_transition_on()
        {
            // pause for impact before the animations start
            yield return new WaitForSeconds(PRE_ANIMATION_DELAY);

            // update tracks playing sounds
            yield return m_season_displays.Animate_Update(ALLOWS_SKIPPING);

            // extra pause so things don't feel rushed
            yield return new WaitForSeconds(PRE_LEADER_AWARD_DELAY);

            // show leaderboard button only after everything else is done
            m_accept_button.gameObject.SetActive(true);
        }
    }
}
