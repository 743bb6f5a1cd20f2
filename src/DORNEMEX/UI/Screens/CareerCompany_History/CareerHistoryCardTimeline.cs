/*
 * Draws one series bar on a season card. Its width is a share of the root's width, its fill shows
 * the races run so far, and a separate overlay marks an abandoned season. The series color is
 * applied to the listed images and both labels. The end cap swaps to a championship version on a
 * title win, and the ordinal finish label shows only for positive positions.
 */
using DORNEMEX.Utility;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Screens.CareerCompany_History
{
    public class CareerHistoryCardTimeline : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI m_series_name = null;
        [SerializeField]
        private RectTransform m_root = null;
        [SerializeField]
        private RectTransform m_timeline = null;
        [SerializeField]
        private Image m_fill = null;
        [SerializeField]
        private GameObject m_abandonded_fill = null;
        [SerializeField]
        private Image[] m_images_to_colorize = null;
        [SerializeField]
        private GameObject m_endcap = null;
        [SerializeField]
        private GameObject m_endcap_championship = null;

        [SerializeField]
        private TextMeshProUGUI m_finish_pos = null;

        public void SetData(string series_name, Color _color, float percentage_of_root, float fill_amount, int finish_pos, bool championship_win, bool is_abandoned)
        {
            m_series_name.text = series_name;

            // Only the width changes: a 400-wide root and a 0.6 share give a 240-wide bar, and the
            // bar keeps its own height.
            m_timeline.sizeDelta = new Vector2(m_root.rect.width * percentage_of_root, m_timeline.sizeDelta.y);

			m_fill.fillAmount = fill_amount;

            m_abandonded_fill.SetActive(is_abandoned);

            Array.ForEach(m_images_to_colorize, im => im.color = _color);

            m_series_name.color = _color;

            m_finish_pos.color = _color;

			m_endcap.SetActive(!championship_win);

			m_endcap_championship.SetActive(championship_win);

			// Hides the ordinal label for both 0 (a championship) and -1 (an unfinished season).
			m_finish_pos.gameObject.SetActive(finish_pos > 0);

            if(finish_pos > 0)
            {
                m_finish_pos.text = StringUtil.MakeOrdinalString(finish_pos);
            }
		}
    }
}
