/*
 * Shows both split-screen players' rolling season results side by side, then animates the points
 * updating and any change of leader. On init it builds one card list per player from the rolling
 * season tracker. It sums an old and a new total per player, counts player one's events to grant
 * awards, and marks the old leader on each display. The transition waits, animates both displays
 * in parallel with the new leader flagged, moves the leader badge if the leader changed, and then
 * shows the accept button.
 */
using System.Collections.Generic;
using UnityEngine;

using DORNEMEX.Globals;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.Elements;
using DORNEMEX.AudioSystem;
using DORNEMEX.GameState;
using static DORNEMEX.AudioSystem.DORNEMEXAudio;
using static DORNEMEX.CommonStrings;
using DORNEMEX.Utility;

namespace DORNEMEX.UI.Screens.SplitScreen_RollingSeasonUpdate
{
    public class SplitScreen_RollingSeasonUpdate : AMachScreen
    {
        [SerializeField]
        private RollingSeasonPointsDisplay[] m_season_displays = null;
        [SerializeField]
        private ButtonPrompt m_accept_button = null;

        private struct PointTotals
        {
            public int Old;
            public int New;
        }

        /// <summary>
        /// For each player, Old sums every non-null event except the last and New every one except
        /// the first; the array is sized by Player.MAX, while the displays are indexed 0 and 1.
        /// </summary>
        PointTotals[] m_totals = new PointTotals[Player.MAX];

        /// <summary>
        /// Counts only player one's non-null events; it decides which awards are granted.
        /// </summary>
        int m_event_count;

        private const int PLAYER_MAX = 2;
        private const int P1 = 0;
        private const int P2 = 1;

        private const bool ALLOWS_SKIPPING = true;

        private const float PRE_ANIMATION_DELAY = 1.5f;
        private const float PRE_LEADER_AWARD_DELAY = 0.25f;
        private const float DELAY_IN_TRANSFER_OF_WINNER = 0.25f;

        /// <summary>
        /// A null event gives an empty card; otherwise the card shows track name, points and place
        /// and carries the points as its payload.
        /// </summary>
        private RollingSeasonDataElement make_rolling_card_element(RollingSeasonEvent event_data)
        {
            if (event_data == null) return new RollingSeasonDataElement();

            RollingSeasonDataElement rsde = new RollingSeasonDataElement(
                    GSProxy.gameState.GetGameDataProvider().trackList.GetById(event_data.TrackId).trackName,
                    event_data.Points, event_data.Place);

            rsde.SetPayload(event_data.Points);
            return rsde;
        }

        private void init_rolling_seasons()
        {
            var rst = GSProxy.gameState.GetRollingSeasonTracker();
            List<RollingSeasonDataElement>[] rse_lists = new List<RollingSeasonDataElement>[Player.MAX];
            for (int i = 0; i < rse_lists.Length; i++)
            {
                rse_lists[i] = new List<RollingSeasonDataElement>();
            }

            for (int player = 0; player < Player.MAX; player++)
            {
                var part_id = ParticipantId.QUICKRACE_PLAYER_ID[player];
                var rs_list = rst.GetList(part_id);
                for (int i = 0; i < rs_list.Count; i++)
                {
                    var item = rs_list[i];
                    rse_lists[player].Add(make_rolling_card_element(item));
                    if (item != null)
                    {
                        if (player == P1)
                        {
                            m_event_count++;
                        }

                        // Comparing i with P1 (0) picks the first entry. Points 10, 20, 30 give
                        // Old 10+20 = 30 and New 20+30 = 50. A single entry counts only toward Old
                        // and leaves New at 0.
                        if (i == P1)
                        {
                            m_totals[player].Old += item.Points;
                        }
                        else if (i == rs_list.Count - 1)
                        {
                            m_totals[player].New += item.Points;
                        }
                        else
                        {
                            m_totals[player].Old += item.Points;
                            m_totals[player].New += item.Points;
                        }
                    }

                }

                // Award SPLIT_SCREEN_CHAMP for previous rolling season history
                // Award SPLIT_SCREEN_CHAMP_4_RACE if 4 or greater races are completed
                if (player == P1 && m_event_count > 0)
                {
                    AwardManager.NotifyAwardCompleted(AwardType.SPLIT_SCREEN_CHAMP);

                    if (m_event_count >= 4)
                    {
                        AwardManager.NotifyAwardCompleted(AwardType.SPLIT_SCREEN_CHAMP_4_RACE);
                    }
                }

            }

            // A display is marked as leader only on a strict lead in old totals, so a tie marks
            // neither.
            m_season_displays[0].Initialize(rse_lists[0], (m_totals[P1].Old > m_totals[P2].Old));
            m_season_displays[1].Initialize(rse_lists[1], (m_totals[P1].Old < m_totals[P2].Old));
        }

        protected override void mach_init()
        {
            m_accept_button.gameObject.SetActive(false);

            for (int i = 0; i < m_season_displays.Length; i++)
            {
                m_season_displays[i].SetPlayerNumber(i + 1);
            }

            init_rolling_seasons();
        }

        /// <summary>
        /// Waits until the display's show or hide leader transition has finished.
        /// </summary>
        private System.Collections.IEnumerator animate_leader(int p, bool show)
        {
            yield return m_anim_system.PlayTransition(
                m_season_displays[p].Animate_Show_Leader(show));
        }

        protected override System.Collections.IEnumerator mach_transition_on()
        {
            yield return new WaitForSeconds(PRE_ANIMATION_DELAY);

            int p1_t = m_totals[P1].Old;
            int p2_t = m_totals[P2].Old;

            // A tie in old totals gives -1, so any new top counts as a change of leader.
            int old_top = (p1_t > p2_t) ? P1 : P2;
            if (m_totals[P1].Old == m_totals[P2].Old)
            {
                old_top = -1;
            }

            // A tie in new totals picks P2 as top.
            int top = (m_totals[P1].New > m_totals[P2].New) ? P1 : P2;

            List<System.Collections.IEnumerator> crts = new List<System.Collections.IEnumerator>();
            for (int i = 0; i < Player.MAX; i++)
            {
                crts.Add(m_season_displays[i].Animate_Update(i == top));
            }

            yield return ParallelCoroutine.StartCoroutine(crts);

            yield return new WaitForSeconds(DELAY_IN_TRANSFER_OF_WINNER);

            // Old totals 30 and 40 with new totals 50 and 45 give old_top P2 and top P1, so P2's
            // badge is hidden and, after a pause, shown on P1 with a sound.
            if (old_top != top)
            {
                if (old_top >= 0 && p1_t != p2_t)
                {
                    int old_n = (p1_t > p2_t) ? P1 : P2;
                    yield return animate_leader(old_n, false);
                    yield return new WaitForSeconds(DELAY_IN_TRANSFER_OF_WINNER);
                }

                p1_t = m_totals[P1].New;
                p2_t = m_totals[P2].New;

                // When the new totals tie, no leader badge is shown.
                if (p1_t != p2_t)
                {

                    DORNEMEXAudio.PlayUISound(UISound.PresentBig);

                    int top_n = (p1_t > p2_t) ? P1 : P2;
                    yield return animate_leader(top_n, true);
                }
            }

            // The accept button stays hidden from init until every animation above has finished.
            m_accept_button.gameObject.SetActive(true);
        }
    }
}
