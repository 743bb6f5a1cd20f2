/*
 * Draws one tick of the race-count scale: the number is always written, but the label and tall
 * line show only on multiples of ten, e.g. 20 shows them and 23 hides them.
 */
using TMPro;
using UnityEngine;

namespace DORNEMEX.UI.Screens.CareerCompany_History
{
    public class CareerHistoryCardTick : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI m_count_label = null;
        [SerializeField]
        private GameObject m_tall_line = null;

        public void SetData(int i)
        {
            bool show_tall_line = i % 10 == 0;

            m_count_label.text = i.ToString();
            m_count_label.gameObject.SetActive(show_tall_line);

            m_tall_line.SetActive(show_tall_line);
        }
    }
}
