/*
 * Shows a career series entry with its title, logos, star rating or team cost, and an Active or
 * Abandoned status badge, highlighted through OverlapingButtonAnimationSystem. SetData first sets
 * the highlight state and visibility, then unpacks the item's generic getters into
 * set_data_helper; a null item clears the content instead. Start initializes the animation system,
 * and the selection callbacks only toggle its selected flag.
 */
using DORNEMEX;
using DORNEMEX.Utility;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class CareerEditSeriesElement : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
    {
        #region cached components
        [SerializeField] private TextMeshProUGUI m_league_title_text;
        [SerializeField] private Image[] m_logo_images;
        [SerializeField] private OrderedImageDisplay m_star_display;
        [SerializeField] private GameObject m_status_display;
        [SerializeField] private TextMeshProUGUI m_status_text;
        [SerializeField] private Image m_status_icon;
        [SerializeField] private GameObject m_team_cost_display;
        [SerializeField] private TextMeshProUGUI m_team_cost;
        // highlight
        [SerializeField] private OverlapingButtonAnimationSystem m_overlaping_button_anim_sys;
        #endregion
        #region private members
        private IMachMenuButtonDisplayable m_data = null;
        #endregion
        #region private
        private void set_state_to_regular(bool instant)
        {
            m_overlaping_button_anim_sys.SetSelected(false, instant);
        }

        /// <summary>
        /// Disabled shares the unselected animation state; no separate dimmed look is applied.
        /// </summary>
        private void set_state_to_disabled(bool instant)
        {
            m_overlaping_button_anim_sys.SetSelected(false, instant);
        }

        private void set_state_to_selected(bool instant)
        {
            m_overlaping_button_anim_sys.SetSelected(true, instant);
        }
        /// <summary>
        /// Leaving selection picks disabled or regular from the item's current enabled flag; both
        /// animate.
        /// </summary>
        private void set_state_to_deselected()
        {
            if (!m_data.IsEnabled()) 
            {
                set_state_to_disabled(false);
            }
            else 
            {
                set_state_to_regular(false);
            }
        }

        /// <summary>
        /// A series with a team shows its stars, one without a team shows its team cost instead.
        /// </summary>
        private void set_data_helper(
            string league_title,
            Sprite series_logo,
            int star_count,
            int team_cost,
            bool has_team,
            bool is_active,
            bool is_abandoned )
        {
            m_league_title_text.text = league_title;
            Array.ForEach(m_logo_images, (Image i) => { i.sprite = series_logo; });

            // This visibility is overwritten by the branch below; active takes precedence over
            // abandoned, and either one shows the badge.
            m_status_display.SetActive(is_active);
            m_star_display.gameObject.SetActive(has_team);
            m_star_display.SetData(star_count);
            m_team_cost_display.SetActive(!has_team);
            m_team_cost.text = StringUtil.MakeCashString(team_cost);

            if (is_active)
            {
                m_status_display.SetActive(true);
                m_status_text.text = "Active";
                m_status_icon.sprite = MachStyleSupplier.seriesActiveSprite;
            }
            else if (is_abandoned)
            {
                m_status_display.SetActive(true);
                m_status_text.text = "Abandoned";
                m_status_icon.sprite = MachStyleSupplier.seriesAbandonedSprite;
            }
            else
            {
                m_status_display.SetActive(false);
            }
        }
        #endregion

        #region Unity
        void Start()
        {
            m_overlaping_button_anim_sys.Init();
        }
        #endregion

        #region IMachListable interface

        void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
        {
            m_data = data;

            if (m_data != null && m_data.IsEnabled())
            {
                if (m_overlaping_button_anim_sys.GetSelected())
                {
                    set_state_to_selected(false);
                }
                else
                {
                    set_state_to_regular(true);
                }
            }
            else
            {
                set_state_to_disabled(true);
            }

            // With no item the element keeps its current active state instead of hiding.
            this.gameObject.SetActive(m_data != null ? m_data.IsVisible() : this.gameObject.activeSelf);

            if (m_data != null)
            {
                set_data_helper(
                    m_data.GetTitle(),
                    m_data.GetImage(),
                    m_data.GetInt(), // Stars
                    m_data.GetInt2(), // TeamCost
                    m_data.GetBool(), // HasTeam
                    m_data.GetBool2(), // IsActive
                    m_data.GetBool3()); // IsAbandoned
            }
            else
            {
                // Blank values hide the stars and the badge and show the cost display with a zero
                // amount.
                set_data_helper("", null, 0, 0, false, false, false);
            }
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnSelected()
        {
            set_state_to_selected(false);
        }

        IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted()
        { 
            yield return m_overlaping_button_anim_sys.OnInteracted();
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnDeselected()
        {
            set_state_to_deselected();
        }

        /// <summary>
        /// These queries read the stored item and expect SetData to have supplied a non-null one.
        /// </summary>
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
        #endregion
    }
}
