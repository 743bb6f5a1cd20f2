/*
 * Fills a contract panel from plain values: goal and race titles with plural suffixes, a per-race
 * history strip, payout and bonus amounts, and a count of achieved goals.
 */
using DORNEMEX.UI;
using DORNEMEX.Utility;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace DORNEMEX.UI.Elements.MachElements
{
    public class IncentiveContractDisplay : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI m_goal_title;
        [SerializeField] private TextMeshProUGUI m_race_title;
        [SerializeField] private GameObject m_payout_display;
        [SerializeField] private TextMeshProUGUI m_payout_amount;
        [SerializeField] private GameObject m_bonus_display;
        [SerializeField] private TextMeshProUGUI m_bonus_amount;
        [SerializeField] private OrderedImageDisplay m_goal_history;
        [SerializeField] private TextMeshProUGUI m_history_title;

        private IMachMenuButtonDisplayable m_data;
 
        public void SetData(int goal_total, string goal_name, int race_count, bool[] goal_history, int payout, int bonus, bool success)
        {
            m_goal_title.text = goal_total.ToString() + " " + goal_name + StringUtil.PluralSuffix(goal_total);
            m_race_title.text = "within " + race_count + " Race" + StringUtil.PluralSuffix(race_count);

            m_goal_history.SetData("", race_count, race_count, goal_history);

            m_payout_amount.text = StringUtil.MakeCashString(payout);
            // Payout appears only on success, and the bonus only on success with a positive
            // amount.
            m_payout_display.SetActive(success);

            m_bonus_amount.text = StringUtil.MakeCashString(bonus);
            m_bonus_display.SetActive(success && bonus > 0);

            int current_success = 0;

            // Counts the true entries in the history. For example, [true, false, true] with
            // goal_total 3 reads 2 / 3 Achieved.
            for( int i = 0; i < goal_history.Length; i++ )
            {
                current_success += goal_history[i] ? 1 : 0;
            }
            m_history_title.text = current_success + " / " + goal_total + " Achieved";
        }
    }
}
