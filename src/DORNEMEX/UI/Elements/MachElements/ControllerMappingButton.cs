/*
 * Shows one row of a controller-mapping list: either a category heading or an action with its
 * device mappings, chosen per row by the data's GetBool. InitVisuals must run first, because it
 * sets the fonts and builds the selected and deselected animators. SetData then fills the texts
 * and applies a style without animation. OnSelected and OnDeselected restyle the row and play the
 * matching decoration through the inherited animation system when the Animator is active.
 * m_is_selected tracks selection, so a rebound row keeps its highlight.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Elements.MachElements
{

    public class ControllerMappingButton : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
    {
        [SerializeField] private GameObject m_category_display;
        [SerializeField] private TMPro.TextMeshProUGUI m_category_text;
        [SerializeField] private TMPro.TextMeshProUGUI m_label_text;
        [SerializeField] private UnityEngine.UI.Image m_label_bg;
        [SerializeField] private GameObject m_button_display;
        [SerializeField] private TMPro.TextMeshProUGUI m_device_mappings;

        /// <summary>
        /// Passed as the loop flag to both animators, so neither one loops.
        /// </summary>
        bool DOESNT_LOOP = false;
        private const string ON_SELECTED = "On_Selected";
        private const string ON_DESELECTED = "On_Deselected";

        bool m_is_selected = false;

        IMachMenuButtonDisplayable m_data = null;

        [SerializeField] private Animator m_anim;
        /// <summary>
        /// Built in InitVisuals only when an Animator is assigned; until then they stay null.
        /// </summary>
        DORNEMEXAnimator m_anim_selected;
        DORNEMEXAnimator m_anim_deselected;

        void set_state_to_selected(bool is_animated)
        {
            m_is_selected = true;
            set_selected_style();

            // The decoration only plays when it is requested and the Animator exists and is active
            // and enabled; the style is applied either way.
            if (is_animated && m_anim != null && m_anim.isActiveAndEnabled)
            {
                m_anim_system.PlayDecoration(m_anim_selected);
            }
        }

        void set_state_to_regular(bool is_animated)
        {
            m_is_selected = false;
            set_deselected_style();

            if (is_animated && m_anim != null && m_anim.isActiveAndEnabled)
            {
                m_anim_system.PlayDecoration(m_anim_deselected);
            }
        }

        /// <summary>
        /// Disabled rows get the disabled font size and colours; the mappings text colour is not
        /// changed here.
        /// </summary>
        void set_state_to_disabled()
        {
            m_is_selected = false;

            //set the correct fonts here for branding.
            if (m_label_text != null)
            {
                m_label_text.fontSize = MachStyleSupplier.verticalListWrapperDisabledTextSize;
                m_label_text.color = MachStyleSupplier.verticalListDisabledTextColor;
            }

            if (m_label_bg != null)
            {
                m_label_bg.color = MachStyleSupplier.verticalListWrapperDisabled;
            }
        }

        void set_state_to_deselected(bool animated)
        {
            if (!m_data.IsEnabled())
                set_state_to_disabled();
            else
                set_state_to_regular(animated);

            m_is_selected = false;
        }

        public void set_deselected_style()
        {
            m_label_text.color = MachStyleSupplier.verticalListTextColor;
            m_device_mappings.color = MachStyleSupplier.verticalListTextColor;

            if (m_label_bg != null)
            {
                m_label_bg.color = MachStyleSupplier.verticalListWrapperUnselected;
            }
        }

        public void set_selected_style()
        {
            m_label_text.color = MachStyleSupplier.verticalListSelectedTextColor;
            m_device_mappings.color = MachStyleSupplier.verticalListSelectedTextColor;

            if (m_label_bg != null)
            {
                m_label_bg.color = MachStyleSupplier.verticalListWrapperSelected;
            }
        }

        public void InitVisuals()
        {
            // m_button_display is switched on for the setup and off again at the end, leaving it
            // hidden until SetData shows it for action rows.
            m_button_display.SetActive(true);


            m_label_text.font = MachStyleSupplier.primaryRegularFont;
            m_label_text.font = MachStyleSupplier.primaryRegularFont;
            m_device_mappings.font = MachStyleSupplier.primaryRegularFont;

            if (m_anim != null)
            {
                m_anim_selected = new DORNEMEXAnimator(m_anim, ON_SELECTED, DOESNT_LOOP);
                m_anim_deselected = new DORNEMEXAnimator(m_anim, ON_DESELECTED, DOESNT_LOOP);
            }

            m_button_display.SetActive(false);
        }

        void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
        {
            m_data = data;

            if (m_data.IsEnabled())
            {
                // GetBool true marks an action row: the button display and label background show
                // and the category heading hides. False shows only the heading. Both texts take
                // the title, so either layout has it.
                m_category_display.SetActive(!m_data.GetBool());
                m_button_display.SetActive(m_data.GetBool());
                m_label_bg.gameObject.SetActive(m_data.GetBool());
                m_label_text.text = m_data.GetTitle();
                m_category_text.text = m_data.GetTitle();
                m_device_mappings.text = m_data.GetSubHeading();

                // Rebinding restyles without animation, and a row selected before the rebind stays
                // selected.
                if (m_is_selected)
                    set_state_to_selected(false);
                else
                    set_state_to_regular(false);
            }
            else
            {
                // Disabled rows blank the label and mappings, so no text from an earlier binding
                // remains.
                m_label_text.text = "";
                m_device_mappings.text = "";
                set_state_to_disabled();
            }

            this.gameObject.SetActive(m_data.IsVisible());
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnSelected()
        {
            // Selection from the list animates, unlike the restyle in SetData.
            set_state_to_selected(true);
        }

        IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted()
        {
            yield break;
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnDeselected()
        {
            set_state_to_deselected(true);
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
