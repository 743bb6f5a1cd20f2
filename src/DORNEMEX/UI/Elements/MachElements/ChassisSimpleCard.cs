/*
 * Shows a chassis type name on a button whose look is set by playing named Animator states.
 * SetData sets the name and picks a state. The card keeps its own selected flag, so rebinding
 * keeps a selected card highlighted. A serialized display-only option swaps the idle deselected
 * look for a separate state.
 */
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{

    public class ChassisSimpleCard : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
    {
        [SerializeField]
        private TMPro.TextMeshProUGUI m_type_name;
        [SerializeField] private Animator m_button_animator;
        [SerializeField] private bool m_display_only = false;

        /// <summary>
        /// State names are hashed once per instance, so each Play call takes the integer hash
        /// instead of a string.
        /// </summary>
        int normal_anim = Animator.StringToHash("Button_Normal");
        int deselected_anim = Animator.StringToHash("Button_Deselected");
        int highlighted_anim = Animator.StringToHash("Button_Highlighted");
        int displayonly_anim = Animator.StringToHash("Button_DisplayOnly");

        bool m_is_selected = false;

        IMachMenuButtonDisplayable m_data = null;

        void set_state_to_displayonly()
        {
            m_button_animator.Play(displayonly_anim);
        }

        void set_state_to_regular()
        {
            m_button_animator.Play(normal_anim);
        }

        void set_state_to_disabled()
        {
            m_button_animator.Play(deselected_anim);
        }

        void set_state_to_selected()
        {
            m_button_animator.Play(highlighted_anim);
            m_is_selected = true;
        }

        /// <summary>
        /// Both branches play the "Button_Deselected" state; the disabled one reaches it through
        /// set_state_to_disabled.
        /// </summary>
        void set_state_to_deselected()
        {
            if (!m_data.IsEnabled())
                set_state_to_disabled();
            else
                m_button_animator.Play(deselected_anim);

            m_is_selected = false;
        }

        void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
        {
            m_data = data;

            if (m_data.IsEnabled())
            {
                m_type_name.text = m_data.GetTitle();

                // Order matters: selected beats display-only, which beats deselected, so a
                // selected display-only card still shows the highlighted state.
                if (m_is_selected)
                    set_state_to_selected();
                else if (m_display_only)
                    set_state_to_displayonly();
                else
                    set_state_to_deselected();
            }
            else
            {
                // Disabled data leaves the name text from the previous binding.
                set_state_to_disabled();
            }

            this.gameObject.SetActive(m_data.IsVisible());
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnSelected()
        {
            set_state_to_selected();
        }

        System.Collections.IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted()
        {
            // There is no interaction animation; the enumerator ends at once.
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
