/*
 * Provides the fixed display labels for manager cards and a MonoBehaviour that fills one manager
 * info panel, either with a manager's photo, name and two bonus percentages, or with an empty "--"
 * state. In both states the type labels and photo outlines are tinted with the color the caller
 * passes in.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

using DORNEMEX.Utility;

namespace DORNEMEX.UI.Screens
{
    namespace CareerCompany_Managers
    {
        /// <summary>
        /// Shared label text; the screens pick the BONUS1 and BONUS2 labels by manager type to
        /// match the factors they display.
        /// </summary>
        public class CareerManagerConstants
        {
            public const string BUSINESS_MGR_LABEL = "Business Manager";
            public const string BUSINESS_MGR_BONUS1_LABEL = "Sponsor Goal Bonus";
            public const string BUSINESS_MGR_BONUS2_LABEL = "Merch Bonus";
            public const string FACILITY_MGR_LABEL = "Facility Manager";
            public const string FACILITY_MGR_BONUS1_LABEL = "Car Part Discount";
            public const string FACILITY_MGR_BONUS2_LABEL = "Repair Discount";
            public const string NO_MGR_LABEL = "No Manager Available";
        }

        /// <summary>
        /// One manager panel with separate filled and empty slot objects, exactly one of which is
        /// active after SetData.
        /// </summary>
        public class SeriesManagerInfo : MonoBehaviour
        {
            [SerializeField] GameObject m_slot_filled;
            [SerializeField] GameObject m_slot_empty;

            [SerializeField] Image m_photo;
            [SerializeField] Image[] m_photo_outline;

            [SerializeField] TextMeshProUGUI m_name;
            [SerializeField] TextMeshProUGUI[] m_type_label;
            [SerializeField] TextMeshProUGUI m_bonus1;
            [SerializeField] TextMeshProUGUI m_bonus1_label;
            [SerializeField] TextMeshProUGUI m_bonus2;
            [SerializeField] TextMeshProUGUI m_bonus2_label;

            /// <summary>
            /// Shortcut for the empty state, using the "No Manager Available" label and the
            /// disabled color.
            /// </summary>
            public void SetData()
            {
                SetData(false, CareerManagerConstants.NO_MGR_LABEL, "", 0, "--", 0, "--", null, MachStyleSupplier.careerManagerColorDisabled);
            }

            /// <summary>
            /// When has_manager is false, name, photo and both bonus values and labels are ignored
            /// and the panel shows "--"; mgr_type_label and c are applied in both cases.
            /// </summary>
            public void SetData(bool has_manager, string mgr_type_label, string name, float bonus1, string label1, float bonus2, string label2, Sprite photo, Color c)
            {
                m_slot_filled.SetActive(has_manager);
                m_slot_empty.SetActive(!has_manager);

                if (has_manager) {
                    m_photo.sprite = photo;
                    // The image is hidden when a manager has no photo, rather than showing an
                    // empty sprite.
                    m_photo.enabled = photo != null;
                    m_name.text = name;
                    m_bonus1_label.text = label1;
                    m_bonus2_label.text = label2;
                    // Bonus values are expected to be display percents already, as
                    // CareerProgressUtil.ConvertManagerFactorToDisplayFloatPercent produces in the
                    // screens that call this.
                    m_bonus1.text = StringUtil.MakePercentageWithDecimalString(bonus1);
                    m_bonus2.text = StringUtil.MakePercentageWithDecimalString(bonus2);
                }
                else {
                    m_photo.sprite = null;
                    m_photo.enabled = false;
                    m_name.text = "";
                    m_bonus1_label.text = "--";
                    m_bonus2_label.text = "--";
                    m_bonus1.text = "--";
                    m_bonus2.text = "--";
                }

                // Every type label and every outline image gets the same color, so the panel's
                // accent follows the manager type or the disabled color.
                Array.ForEach(m_type_label, label => { label.text = mgr_type_label; label.color = c; });
                Array.ForEach(m_photo_outline, im => { im.color = c; });
            }
        }
    }
}
