/*
 * Fills a car part card from an IMachMenuButtonDisplayable item and restyles its texts, icon,
 * brand logo and two fill bars for regular, disabled and selected states. SetData picks one of
 * three layouts: a live part when the item is enabled, an empty slot with the empty display when
 * GetInt is negative, and otherwise a "None" placeholder with dashed values. The OnSelected and
 * OnDeselected callbacks only swap colors, while m_is_selected remembers the selection so that a
 * later SetData reapplies the right style. The state methods work on the stored item, so SetData
 * has to run before any of them.
 */
using DORNEMEX;
using DORNEMEX.Game;
using DORNEMEX.UI.Elements.MachElements;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using System;
namespace DORNEMEX.UI.Elements.MachElements
{
    public class CarPartCard : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
    {
        private const bool IS_NOT_LOOPING = false;
        private const bool IS_SKIPPABLE = true;
        /// <summary>
        /// Placeholder shown for the condition text and both performance numbers when the slot
        /// holds no part.
        /// </summary>
        private const String EMPTY_TEXT = "--";

        #region cached components
        [SerializeField] private TextMeshProUGUI m_part_type;
        [SerializeField] private TextMeshProUGUI m_part_name;
        [SerializeField] private TextMeshProUGUI m_part_rank;
        [SerializeField] private Image m_part_icon;
        [SerializeField] private GameObject m_warning_icon;

        [SerializeField] private TextMeshProUGUI m_performance;

        [SerializeField] private FillBar m_condition_fill_bar;
        [SerializeField] private TextMeshProUGUI m_condition;
        [SerializeField] private TextMeshProUGUI m_condition_label;

        [SerializeField] private FillBar m_durability_fill_bar_static;
        [SerializeField] private TextMeshProUGUI m_durability;
        [SerializeField] private TextMeshProUGUI m_durability_label;

        [SerializeField] private Image m_brand;
        [SerializeField] private GameObject m_empty_display;

        #endregion
        #region private members
        /// <summary>
        /// Item last passed to SetData; the state methods and the IsEnabled, IsSelectable and
        /// IsVisible queries dereference it.
        /// </summary>
        private IMachMenuButtonDisplayable m_data = null;
        /// <summary>
        /// Set by the selected state and cleared by the deselected state; SetData reads it so a
        /// card refreshed while selected keeps its highlight.
        /// </summary>
        private bool m_is_selected;
        #endregion
        #region private

        /// <summary>
        /// Enabled, unselected look: plain text colors, except the condition text and condition bar
        /// fill, which take the threshold color for the part's condition status.
        /// </summary>
        private void set_state_to_regular()
        {
            GameState.CarPartDisplay part_display = m_data.GetCarPartDisplay();

            m_part_type.color = MachStyleSupplier.mainTextColor;
            m_part_name.color = MachStyleSupplier.mainTextColor;
            m_part_rank.color = MachStyleSupplier.mainTextColor;
            m_performance.color = MachStyleSupplier.mainTextColor;
            m_condition.color = DORNEMEX.Utility.CareerProgressUtil.GetPartConditionThresholdColor(part_display.conditionStatus);
            m_condition_label.color = MachStyleSupplier.mainTextColor;
            m_durability.color = MachStyleSupplier.mainTextColor;
            m_durability_label.color = MachStyleSupplier.mainTextColor;
            m_part_icon.color = MachStyleSupplier.iconColor;
            // Only the brand logo's alpha changes between states, keeping its RGB: 0.25 here, 0.15
            // when disabled and 1.0 when selected.
            m_brand.color = new Color(m_brand.color.r, m_brand.color.g, m_brand.color.b, 0.25f);
            m_condition_fill_bar.SetSelected(false, false);
            m_condition_fill_bar.SetFillColor(DORNEMEX.Utility.CareerProgressUtil.GetPartConditionThresholdColor(part_display.conditionStatus));
            m_durability_fill_bar_static.SetSelected(false, false);
        }

        /// <summary>
        /// Dimmed look for disabled items and empty slots; unlike the regular state it does not
        /// read the item, and it leaves m_is_selected unchanged.
        /// </summary>
        private void set_state_to_disabled()
        {
            m_part_type.color = MachStyleSupplier.mainTextColorDisabled;
            m_part_name.color = MachStyleSupplier.mainTextColorDisabled;
            m_part_rank.color = MachStyleSupplier.mainTextColorDisabled;
            m_performance.color = MachStyleSupplier.mainTextColorDisabled;
            m_condition.color = MachStyleSupplier.mainTextColorDisabled;
            m_condition_label.color = MachStyleSupplier.mainTextColorDisabled;
            m_durability.color = MachStyleSupplier.mainTextColorDisabled;
            m_durability_label.color = MachStyleSupplier.mainTextColorDisabled;
            m_part_icon.color = MachStyleSupplier.iconColorDisabled;
            m_brand.color = new Color(m_brand.color.r, m_brand.color.g, m_brand.color.b, 0.15f);
            m_condition_fill_bar.SetSelected(false, true);
            m_durability_fill_bar_static.SetSelected(false, true);
        }

        /// <summary>
        /// Highlighted look; here the condition text loses its threshold color and takes the
        /// selected text color like the other labels.
        /// </summary>
        private void set_state_to_selected()
        {
            m_is_selected = true;

            m_part_type.color = MachStyleSupplier.mainTextColorSelected;
            m_part_name.color = MachStyleSupplier.mainTextColorSelected;
            m_part_rank.color = MachStyleSupplier.mainTextColorSelected;
            m_performance.color = MachStyleSupplier.mainTextColorSelected;
            m_condition.color = MachStyleSupplier.mainTextColorSelected;
            m_condition_label.color = MachStyleSupplier.mainTextColorSelected;
            m_durability.color = MachStyleSupplier.mainTextColorSelected;
            m_durability_label.color = MachStyleSupplier.mainTextColorSelected;
            m_part_icon.color = MachStyleSupplier.iconColorSelectedAlt;
            m_brand.color = new Color(m_brand.color.r, m_brand.color.g, m_brand.color.b, 1.0f); 
            m_condition_fill_bar.SetSelected(true, false);
            m_durability_fill_bar_static.SetSelected(true, false);
        }

        /// <summary>
        /// Leaving selection falls back to the disabled or regular look, depending on whether the
        /// item is enabled at that moment.
        /// </summary>
        private void set_state_to_deselected()
        {
            if (!m_data.IsEnabled())
            {
                set_state_to_disabled();
            }
            else
            {
                set_state_to_regular();
            }

            m_is_selected = false;
        }

        #endregion

        #region IMachListable interface

        /// <summary>
        /// Icon and department name are written for all three layouts; everything else depends on
        /// the branch below.
        /// </summary>
        void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
        {
            m_data = data;

            GameState.CarPartDisplay part_display = m_data.GetCarPartDisplay();
            m_part_icon.sprite = part_display.icon;
            m_part_type.text = DORNEMEX.Utility.CareerProgressUtil.GetTeamDepartmentTypeFriendlyName(part_display.partType);

            if (m_data.IsEnabled())
            {
                m_empty_display.SetActive(false);
                m_part_name.text = part_display.name;
                m_condition_fill_bar.gameObject.SetActive(true);
                m_durability_fill_bar_static.gameObject.SetActive(true);
                m_part_rank.text = DORNEMEX.Utility.CareerProgressUtil.GetPartRankFriendlyName(part_display.rank);
                m_brand.enabled = true;
                m_brand.sprite = part_display.brandLogo;
                // Performance reads current over max with the max at half size, e.g. 62 and 80
                // give "62<size=50%> / 80</size>".
                m_performance.text = string.Format("{0}<size=50%> / {1}</size>", part_display.performanceSkill, part_display.performanceSkillMax);

                m_durability_fill_bar_static.SetFillBar(part_display.durability, part_display.durabilityMax, false);
                // Durability goes to MakePercentageString as a fraction, e.g. 30 of 40 gives 0.75;
                // casting both sides to float avoids integer division to 0.
                m_durability.text = DORNEMEX.Utility.StringUtil.MakePercentageString((float)part_display.durability / (float)part_display.durabilityMax);
                m_condition_fill_bar.SetFillBar(part_display.condition, part_display.conditionMax, true);
                m_condition_fill_bar.SetFillColor(DORNEMEX.Utility.CareerProgressUtil.GetPartConditionThresholdColor(part_display.conditionStatus));
                m_condition.text = DORNEMEX.Utility.CareerProgressUtil.GetPartConditionThresholdName(part_display.conditionStatus);
                // The warning icon appears only for the poor and worn-out condition statuses.
                m_warning_icon.SetActive((part_display.conditionStatus == CarPartConditionStatus.CPCS_POOR || part_display.conditionStatus == CarPartConditionStatus.CPCS_WORN_OUT));


                // Reapplies the remembered selection so a data refresh does not drop the
                // highlight.
                if (m_is_selected) set_state_to_selected();
                else set_state_to_deselected();
            }
            else if (m_data.GetInt() < 0)
            {
                m_part_icon.color = MachStyleSupplier.iconColorDisabled;
                m_part_name.text = "";
                m_part_rank.text = "";
                m_brand.enabled = false;
                m_condition.text = "";
                m_condition_fill_bar.SetFillBar(0, 1, false);
                m_condition_fill_bar.gameObject.SetActive(false);
                m_durability_fill_bar_static.SetFillBar(0, 1, false);
                m_durability_fill_bar_static.gameObject.SetActive(false);
                m_performance.text = "";
                m_warning_icon.SetActive(false);
                m_empty_display.SetActive(true);
                set_state_to_disabled();
            }
            else
            {
                // Not enabled and GetInt zero or more: the bars stay visible but empty, and the
                // card shows "None" with dashed values.
                m_part_name.text = "None";
                m_part_rank.text = "";
                m_brand.enabled = false;
                m_condition.text = EMPTY_TEXT;
                m_condition_fill_bar.SetFillBar(0, 1, false);
                m_condition_fill_bar.gameObject.SetActive(true);
                m_durability_fill_bar_static.SetFillBar(0, 1, false);
                m_durability_fill_bar_static.gameObject.SetActive(true);
                m_performance.text = String.Format("{0}<size=50%> / {1}</size>", EMPTY_TEXT, EMPTY_TEXT);
                m_warning_icon.SetActive(false);
                m_empty_display.SetActive(false);
                set_state_to_disabled();
            }

            // Visibility is applied after the content is filled, so a hidden card still holds
            // current data.
            this.gameObject.SetActive(m_data.IsVisible());
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnSelected()
        {
            set_state_to_selected();
        }

        /// <summary>
        /// Interaction has no animation here; the enumerator ends at once.
        /// </summary>
        IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted()
        {
            yield break;
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnDeselected()
        {
            set_state_to_deselected();
        }
        /// <summary>
        /// These queries forward to the stored item and so require SetData to have been called.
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
