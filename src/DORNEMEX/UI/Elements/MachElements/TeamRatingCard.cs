/*
 * Series rating card showing a series logo and name, and filled and empty star rows for the series
 * and for an optional DLC row. It also shows four requirement rows: car upgrade, fan count, wins
 * and championships. SetData reads every value from numbered getters on the bound data and writes
 * the whole card. The selection helpers draw nothing and only track m_is_selected.
 * GetStarTransform lets outside code get the empty-star slot for a star index.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DORNEMEX.UI.Elements.MachElements {
    public class TeamRatingCard : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable {
        [SerializeField]
        private Image m_series_logo = null;
        [SerializeField]
        private TextMeshProUGUI m_series_name = null;
        [SerializeField]
        private GameObject m_dlc_star_container = null;
        [SerializeField]
        private GameObject[] m_series_stars_filled = null;
        [SerializeField]
        private GameObject[] m_series_stars_empty = null;
        [SerializeField]
        private GameObject[] m_dlc_stars_filled = null;
        [SerializeField]
        private GameObject[] m_dlc_stars_empty = null;
        /// <summary>
        /// Rows for the four criteria in fixed order. At least four must be assigned, and each
        /// row's children named CriteriaLabel, CriteriaProgress and CriteriaIcon are looked up by
        /// name.
        /// </summary>
        [SerializeField]
        private GameObject[] m_criteria = null;

        bool m_is_selected = false;
        IMachMenuButtonDisplayable m_data = null;

        int m_series_stars;
        int m_series_stars_max;
        int m_dlc_stars;
        int m_dlc_stars_max;

        void set_state_to_regular()
        {
        }
        void set_state_to_disabled()
        {
        }
        void set_state_to_selected()
        {
            m_is_selected = true;
        }
        void set_state_to_deselected()
        {
            if (!m_data.IsEnabled())
                set_state_to_disabled();

            m_is_selected = false;
        }

        /// <summary>
        /// Integer criteria print plain numbers. The row is hidden when the requirement is 0 and
        /// counts as achieved once the value reaches the requirement: 3 wins of 5 shows "3 / 5"
        /// with the icon off, while 5 of 5 turns the icon on.
        /// </summary>
        void set_criteria(int idx, string label, int value, int requirement)
        {
            _set_criteria_helper(idx, label, value.ToString(), requirement.ToString(), requirement != 0, value >= requirement);
        }
        /// <summary>
        /// Float criteria print both sides as percentages and use the same rules for hiding at 0
        /// and achieving at value &gt;= requirement.
        /// </summary>
        void set_criteria(int idx, string label, float value, float requirement)
        {
            _set_criteria_helper(idx, label, DORNEMEX.Utility.StringUtil.MakePercentageString(value), DORNEMEX.Utility.StringUtil.MakePercentageString(requirement), requirement != 0, value >= requirement);
        }
        void _set_criteria_helper(int idx, string label, string val, string req, bool visible, bool achieved)
        {
            m_criteria[idx].SetActive(visible);

            // Children are found by name on every call rather than cached.
            var text_label = VSUtil.FindChildComponent<TextMeshProUGUI>(m_criteria[idx], "CriteriaLabel");
            var text_progress = VSUtil.FindChildComponent<TextMeshProUGUI>(m_criteria[idx], "CriteriaProgress");
            GameObject icon_complete = VSUtil.FindChildComponent<Transform>(m_criteria[idx], "CriteriaIcon").gameObject;

            text_label.text = label;
            // Rich text enlarges the current value and applies the SecondAccent style, leaving the
            // requirement plain after the slash.
            text_progress.text = String.Format("<size=28><style=\"SecondAccent\">{0}</style></size> / {1}", val, req);
            
            icon_complete.SetActive(achieved);
        }

        /// <summary>
        /// Only empty-star objects are returned. A star index at or past the filled array's length
        /// maps to the empty slot whose index equals that length.
        /// </summary>
        public Transform GetStarTransform(int star, bool is_dlc) {
            if(!is_dlc) {
                if (star < m_series_stars_filled.Length) 
                    return m_series_stars_empty[star].transform;
                else
                    return m_series_stars_empty[m_series_stars_filled.Length].transform;
            } 
            else {
                if (star < m_dlc_stars_filled.Length) 
                    return m_dlc_stars_empty[star].transform;
                else
                    return m_dlc_stars_empty[m_dlc_stars_filled.Length].transform;
            }
        }

        public void SetData(IMachMenuButtonDisplayable data)
        {
            m_data = data;
            if (m_data.IsEnabled())
            {
                m_series_logo.sprite = m_data.GetImage();
                m_series_name.text = m_data.GetLabel();

                m_series_stars = m_data.GetInt();
                m_series_stars_max = m_data.GetInt2();
                // The loop runs over the filled array's length and uses the same index into the
                // empty array, so the empty array needs at least as many slots. With 2 stars, a
                // max of 4 and 5 slots, slots 0-1 show filled and empty, slots 2-3 only empty, and
                // slot 4 neither.
                for (int i = 0; i < m_series_stars_filled.Length; ++i) {
                    m_series_stars_filled[i].SetActive(i < m_series_stars);
                    m_series_stars_empty[i].SetActive(i < m_series_stars_max);
                }

                m_dlc_stars = m_data.GetInt3();
                m_dlc_stars_max = m_data.GetInt4();
                for (int i = 0; i < m_dlc_stars_filled.Length; ++i) {
                    m_dlc_stars_filled[i].SetActive(i < m_dlc_stars);
                    m_dlc_stars_empty[i].SetActive(i < m_dlc_stars_max);
                }
                // The whole DLC row is shown or hidden by GetBool after its stars have been set.
                m_dlc_star_container.SetActive(m_data.GetBool());
                
                // Car upgrade uses the float overload and shows percentages; the other three rows
                // use ints.
                set_criteria(0, "Car Upgrade", m_data.GetFloat(), m_data.GetFloat2());
                set_criteria(1, "Fan Count", m_data.GetInt5(), m_data.GetInt6());
                set_criteria(2, "Wins", m_data.GetInt7(), m_data.GetInt8());
                set_criteria(3, "Championships", m_data.GetInt9(), m_data.GetInt10());

                if (m_is_selected)
                    set_state_to_selected();
                else
                    set_state_to_deselected();
            }
            else
                set_state_to_disabled();

            gameObject.SetActive(m_data.IsVisible());
        }
        void IMachListable<IMachMenuButtonDisplayable>.OnSelected()
        {
            set_state_to_selected();
        }
        System.Collections.IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted()
        {
            yield break;
        }
        void IMachListable<IMachMenuButtonDisplayable>.OnDeselected()
        {
            set_state_to_deselected();
        }
        bool IMachListable<IMachMenuButtonDisplayable>.IsEnabled()
        {
            return m_data.IsEnabled();
        }
        bool IMachListable<IMachMenuButtonDisplayable>.IsSelectable()
        {
            return m_data.IsSelectable();
        }
        bool IMachListable<IMachMenuButtonDisplayable>.IsVisible()
        {
            return m_data.IsVisible();
        }
    }
}
