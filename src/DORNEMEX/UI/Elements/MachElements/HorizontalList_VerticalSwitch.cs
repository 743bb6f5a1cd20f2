/*
 * Drives a numeric switch inside a menu list: Update writes the data's integer each frame. Two
 * arrow children, ArrowDown for decrement and ArrowUp for increment, are wrapped in ArrowAnims.
 * InitVisuals must run before the other members, because it finds the arrows and builds the
 * ArrowAnims they use. Arrows stay hidden unless the element is selected. The low and high edge
 * flags, set by InitVisuals, SetArrowStatus, Increment and Decrement, are passed to the arrows
 * when shown.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class HorizontalList_VerticalSwitch : AMachVListSwitchable
    {
        //editor
        [SerializeField] private TextMeshProUGUI switch_text;

        protected DORNEMEXAnimationSystem m_anim_sys;
        private bool m_is_at_low_edge;
        private bool m_is_at_high_edge;
        private GameObject left_button;
        private GameObject right_button;
        private Animator m_decrement_arrow_anim;
        private Animator m_increment_arrow_anim;

        protected bool m_is_selected = false;
        private ArrowAnims decrement_arrow;
        private ArrowAnims increment_arrow;

        /// <summary>
        /// Iterator method, so nothing runs until the caller iterates it. Moving up clears the
        /// low-edge flag, presses the increment arrow with the new edge flag, and returns the
        /// decrement arrow to normal.
        /// </summary>
        public override IEnumerator Increment(bool is_at_edge)
        {
            m_is_at_high_edge = is_at_edge;
            m_is_at_low_edge = false;
            increment_arrow.PressAndPossiblyHide(is_at_edge);
            decrement_arrow.NormalArrow();
            yield break;
        }

        public override IEnumerator Decrement(bool is_at_edge)
        {
            m_is_at_high_edge = false;
            m_is_at_low_edge = is_at_edge;
            decrement_arrow.PressAndPossiblyHide(is_at_edge);
            increment_arrow.NormalArrow();
            yield break;
        }

        public override void InitVisuals(bool is_at_low_edge, bool is_at_high_edge, DORNEMEXAnimationSystem anim_system)
        {
            m_anim_sys = anim_system;
            m_is_at_low_edge = is_at_low_edge;
            m_is_at_high_edge = is_at_high_edge;
            // transform.Find looks only at direct children by name, and reading gameObject from a
            // missing child throws, so both arrow objects must exist.
            left_button = transform.Find("ArrowDown").gameObject;
            right_button = transform.Find("ArrowUp").gameObject;

            m_decrement_arrow_anim = left_button.GetComponent<Animator>();
            m_increment_arrow_anim = right_button.GetComponent<Animator>();

            decrement_arrow = new ArrowAnims(m_decrement_arrow_anim, m_anim_sys);
            increment_arrow = new ArrowAnims(m_increment_arrow_anim, m_anim_sys);

            hide_arrows();
        }

        public override void SetArrowStatus(bool is_at_low_edge, bool is_at_high_edge)
        {
            m_is_at_low_edge = is_at_low_edge;
            m_is_at_high_edge = is_at_high_edge;
            // Arrows are only redrawn while selected; otherwise the flags are kept for the next
            // show_arrows.
            if (m_is_selected) show_arrows();
        }

        /// <summary>
        /// Enabling here means the selected look with arrows shown; disabling means the regular
        /// look with arrows hidden.
        /// </summary>
        public override void SetEnabled(bool enable)
        {
            if( enable )
            {
                set_state_to_selected();
            }
            else
            {
                set_state_to_regular();
            }
        }

        private void show_arrows()
        {
            // Arrow animations are skipped while this object is inactive.
            if( gameObject.activeSelf )
            {
                decrement_arrow.ToggleArrow(m_is_at_low_edge);
                increment_arrow.ToggleArrow(m_is_at_high_edge);
            }
        }

        private void hide_arrows()
        {
            if( gameObject.activeSelf )
            {
                decrement_arrow.TurnOffArrow();
                increment_arrow.TurnOffArrow();
            }
        }

        private void set_state_to_selected()
        {
            m_is_selected = true;
            show_arrows();
        }

        /// <summary>
        /// Unlike set_state_to_regular, this leaves m_is_selected as it was.
        /// </summary>
        private void set_state_to_disabled()
        {
            hide_arrows();
        }

        private void set_state_to_regular()
        {
            m_is_selected = false;
            hide_arrows();
        }

        #region IMachListable Methods

        public override void SetData(IMachMenuButtonDisplayable data)
        {
            m_data = data;

            // Visibility is set before the state, so the activeSelf check in show_arrows and
            // hide_arrows sees the new value.
            gameObject.SetActive(m_data.IsVisible());

            if( m_data.IsEnabled() )
            {
                if( m_is_selected )
                {
                    set_state_to_selected();
                }
                else
                {
                    set_state_to_regular();
                }
            }
            else
            {
                set_state_to_disabled();
            }
        }

        public override void OnSelected()
        {
            set_state_to_selected();
        }

        public override void OnDeselected()
        {
            if( m_data.IsEnabled() )
            {
                set_state_to_regular();
            }
            else
            {
                set_state_to_disabled();
            }
        }

        #endregion

        // animation update tick
        private void Update()
        {
            if( m_data != null)
            {
                // N0 formats with group separators and no decimals; in an English culture, 12345
                // shows as 12,345.
                switch_text.text = m_data.GetInt().ToString("N0");
            }
            else
            {
                switch_text.text = "";
            }
        }
    }
}
