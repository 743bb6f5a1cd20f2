/*
 * Works as a vertical-list row with a title label and a background. It passes data, selection,
 * stepping, arrow edges and enable state on to an optional inner switch. It can also play
 * "On_Selected" and "On_Deselected" states on its own Animator through m_anim_system. InitVisuals
 * builds those animators, so animated state changes do nothing until it has run on an object with
 * an Animator. The row's own selected flag wins over disabled: a selected row keeps the selected
 * style even when its data is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class MachVerticalList_Wrapper : AMachVerticalListBase
    {
        [SerializeField] private AMachVListSwitchable m_switch;
        [SerializeField] private TextMeshProUGUI label_text = null;
        [SerializeField] private Image label_bg = null;
        [SerializeField] private GameObject attach_point = null;
        [SerializeField] private bool m_use_local_label_style = false;

        /// <summary>
        /// Passed as the loop setting to both DORNEMEXAnimator instances.
        /// </summary>
        private bool DOESNT_LOOP = false;
        /// <summary>
        /// The Animator on this object, if there is one. The animated state changes also check that
        /// it is active and enabled.
        /// </summary>
        private Animator m_anim;
        private DORNEMEXAnimator m_anim_selected;
        private DORNEMEXAnimator m_anim_deselected;
        private const string ON_SELECTED = "On_Selected";
        private const string ON_DESELECTED = "On_Deselected";
        private bool m_is_selected = false;

        /// <summary>
        /// The flag and style always change. The animation plays only when asked for: OnSelected
        /// passes true, while SetData and SetEnabled pass false, so refreshing data doesn't replay
        /// it.
        /// </summary>
        private void set_state_to_selected(bool is_animated)
        {
            m_is_selected = true;
            set_selected_style();
            if (is_animated && m_anim != null && m_anim.isActiveAndEnabled)
            {
                m_anim_system.PlayDecoration(m_anim_selected);
            }
        }

        private void set_state_to_regular(bool is_animated)
        {
            m_is_selected = false;

            set_deselected_style();

            if (is_animated && m_anim != null && m_anim.isActiveAndEnabled)
            {

                m_anim_system.PlayDecoration(m_anim_deselected);
            }
        }
        /// <summary>
        /// Does not call the switch's OnDeselected. Each switch styles its own disabled state from
        /// the data it gets in SetData.
        /// </summary>
        private void set_state_to_disabled()
        {
            m_is_selected = false;
            if (label_text != null)
            {
                label_text.fontSize = MachStyleSupplier.verticalListWrapperDisabledTextSize;
                label_text.color = MachStyleSupplier.verticalListDisabledTextColor;
            }

            if (label_bg != null)
            {
                label_bg.color = MachStyleSupplier.verticalListWrapperDisabled;
            }
        }

        /// <summary>
        /// Public, and it forwards to the switch's OnSelected, so the row and its inner switch
        /// change style together.
        /// </summary>
        public void set_selected_style()
        {
            if (label_text != null)
            {
                label_text.fontSize = MachStyleSupplier.verticalListWrapperSelectedTextSize;
                label_text.color = MachStyleSupplier.verticalListSelectedTextColor;
            }

            if (label_bg != null)
            {
                label_bg.color = MachStyleSupplier.verticalListWrapperSelected;
            }

            if (m_switch != null)
            {
                m_switch.OnSelected();
            }
        }
        public void set_deselected_style()
        {
            if (label_text != null)
            {
                label_text.fontSize = MachStyleSupplier.verticalListWrapperUnselectedTextSize;
                label_text.color = MachStyleSupplier.verticalListTextColor;
            }

            if (label_bg != null)
            {
                label_bg.color = MachStyleSupplier.verticalListWrapperUnselected;
            }

            if (m_switch != null)
            {
                m_switch.OnDeselected();
            }
        }


        /// <summary>
        /// The switch gets its data before the row's state is applied, because the state methods
        /// then call the switch's selection handlers, and those read that data. For example, if a
        /// selected row receives disabled data, the switch first styles itself as disabled, then
        /// set_state_to_selected calls the switch's OnSelected, which gives it the selected style
        /// again.
        /// </summary>
        public override void SetData(IMachMenuButtonDisplayable data)
        {
            m_data = data;
            gameObject.SetActive(m_data.IsVisible());
            if (label_text != null)
            {
                label_text.text = m_data.GetTitle();
            }
            if (m_switch != null)
            {
                m_switch.SetData(data);
            }

            if (m_is_selected)
            {
                set_state_to_selected(false);
            }
            else if (m_data.IsEnabled())
            {
                set_state_to_regular(false);
            }
            else
            {
                set_state_to_disabled();
            }

        }

        public override void OnSelected()
        {
            set_state_to_selected(true);
        }

        /// <summary>
        /// Needs m_data from SetData. When the data is disabled, the deselect animation is not
        /// played.
        /// </summary>
        public override void OnDeselected()
        {
            if (m_data.IsEnabled())
            {
                set_state_to_regular(true);
            }
            else
            {
                set_state_to_disabled();
            }
        }

        public override IEnumerator OnInteracted()
        {
            if (m_switch != null)
            {
                m_switch.OnInteracted();
            }
            yield break;
        }

        /// <summary>
        /// When the caller runs this as a Unity coroutine, it waits for the switch's Increment to
        /// finish. Without a switch, it ends at once.
        /// </summary>
        public override IEnumerator Increment(bool is_at_edge)
        {
            if (m_switch != null)
            {
                yield return m_switch.Increment(is_at_edge);
            }
            else
            {
                yield break;
            }

        }

        public override IEnumerator Decrement(bool is_at_edge)
        {
            if (m_switch != null)
            {
                yield return m_switch.Decrement(is_at_edge);
            }
            else
            {
                yield break;
            }
        }

        /// <summary>
        /// m_use_local_label_style keeps the label's own font. The edge flags and animation system
        /// go straight to the switch. Both animators are created only when this object has an
        /// Animator.
        /// </summary>
        public override void InitVisuals(bool is_at_low_edge, bool is_at_high_edge, DORNEMEXAnimationSystem anim_system)
        {
            if (label_text != null && !m_use_local_label_style)
            {
                label_text.font = MachStyleSupplier.primaryRegularFont;
            }
            if (m_switch != null)
            {
                m_switch.InitVisuals(is_at_low_edge, is_at_high_edge, anim_system);
            }
            m_anim = gameObject.GetComponent<Animator>();
            if (m_anim != null)
            {
                m_anim_selected = new DORNEMEXAnimator(m_anim, ON_SELECTED, DOESNT_LOOP);
                m_anim_deselected = new DORNEMEXAnimator(m_anim, ON_DESELECTED, DOESNT_LOOP);
            }

        }
        public override void SetArrowStatus(bool is_at_low_edge, bool is_at_high_edge)
        {
            if (m_switch != null)
            {
                m_switch.SetArrowStatus(is_at_low_edge, is_at_high_edge);
            }
        }
        /// <summary>
        /// The precedence is the same as in SetData, with the enable argument in place of the
        /// data's IsEnabled. The switch receives the flag afterwards; on the horizontal-switch and
        /// preset rows, true puts them in their selected style.
        /// </summary>
        public override void SetEnabled(bool enable)
        {
            if (m_is_selected)
            {
                set_state_to_selected(false);
            }
            else if (enable)
            {
                set_state_to_regular(false);
            }
            else
            {
                set_state_to_disabled();
            }
            if (m_switch != null)
            {
                m_switch.SetEnabled(enable);
            }
        }


        /// <summary>
        /// Needs label_text assigned, since it is used here without a check.
        /// </summary>
        public override void SetTitle(string title)
        {
            label_text.text = title;
        }


        /// <summary>
        /// Returns null when no attach point was assigned in the inspector.
        /// </summary>
        public override GameObject GetAttachPoint()
        {
            return attach_point;
        }

    }
}
