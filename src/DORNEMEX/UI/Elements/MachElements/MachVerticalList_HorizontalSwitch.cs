/*
 * Shows a text label with a left and a right arrow for a row whose value is stepped with Increment
 * and Decrement. InitVisuals has to run first: it finds the "ArrowLeft" and "ArrowRight" children
 * and wraps their Animators in ArrowAnims, which Increment, Decrement and the show/hide helpers
 * then use. Two edge flags record whether the lowest or highest value is showing, and they decide
 * how each arrow looks. Selecting the row shows the arrows and deselecting it hides them. Update
 * copies the data's label into the text every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class MachVerticalList_HorizontalSwitch : AMachVListSwitchable
    {
        [SerializeField] private TextMeshProUGUI switch_text;
        protected DORNEMEXAnimationSystem m_anim_sys;

        /// <summary>
        /// Set by InitVisuals, SetArrowStatus and the step methods; Decrement does nothing while it
        /// is true.
        /// </summary>
        private bool m_is_at_low_edge;  // whether we are currently displaying the lowest element
        private bool m_is_at_high_edge; // whether we are currently displaying the highest element

        private GameObject left_button;
        private GameObject right_button;

        private Animator m_decrement_arrow_anim;
        private Animator m_increment_arrow_anim;

        /// <summary>
        /// The arrows show only while this is true; SetArrowStatus reads it to decide whether to
        /// redraw them.
        /// </summary>
        protected bool m_is_selected = false;

        private ArrowAnims decrement_arrow;
        private ArrowAnims increment_arrow;

        /// <summary>
        /// If the high edge is already showing, nothing happens, so extra presses at the top don't
        /// replay the press animation. Otherwise stepping up always leaves the low edge. For
        /// example, Increment(true) sets the high flag and calls PressAndPossiblyHide(true); every
        /// later Increment then returns at once until Decrement or SetArrowStatus clears the flag.
        /// </summary>
        public override IEnumerator Increment(bool is_at_edge)
        {
            if (!m_is_at_high_edge)
            {
                m_is_at_high_edge = is_at_edge;
                m_is_at_low_edge = false;

                increment_arrow.PressAndPossiblyHide(is_at_edge);
                decrement_arrow.NormalArrow();
            }
            yield break;
        }
        /// <summary>
        /// Mirrors Increment: it is ignored at the low edge, always clears the high flag, and
        /// restores the increment arrow to normal.
        /// </summary>
        public override IEnumerator Decrement(bool is_at_edge)
        {
            if (!m_is_at_low_edge)
            {
                m_is_at_high_edge = false;
                m_is_at_low_edge = is_at_edge;

                decrement_arrow.PressAndPossiblyHide(is_at_edge);
                increment_arrow.NormalArrow();

            }
            yield break;
        }
        /// <summary>
        /// Builds the two ArrowAnims that every other arrow call uses. It then hides the arrows, so
        /// the row starts out looking unselected.
        /// </summary>
        public override void InitVisuals(bool is_at_low_edge, bool is_at_high_edge, DORNEMEXAnimationSystem anim_system)
        {
            m_anim_sys = anim_system;

            switch_text.font = MachStyleSupplier.primaryRegularFont;

            m_is_at_low_edge = is_at_low_edge;
            m_is_at_high_edge = is_at_high_edge;

            left_button = this.transform.Find("ArrowLeft").gameObject;
            right_button = this.transform.Find("ArrowRight").gameObject;

            m_decrement_arrow_anim = left_button.GetComponent<Animator>();
            m_increment_arrow_anim = right_button.GetComponent<Animator>();

            decrement_arrow = new ArrowAnims(m_decrement_arrow_anim, m_anim_sys);
            increment_arrow = new ArrowAnims(m_increment_arrow_anim, m_anim_sys);

            hide_arrows();
        }
        /// <summary>
        /// Always stores the new edge flags but redraws the arrows only while selected; an
        /// unselected row keeps its arrows hidden and the flags take effect at the next selection.
        /// </summary>
        public override void SetArrowStatus(bool is_at_low_edge, bool is_at_high_edge)
        {

            m_is_at_low_edge = is_at_low_edge;
            m_is_at_high_edge = is_at_high_edge;
            if (m_is_selected)
            {
                show_arrows();
            }
        }
        /// <summary>
        /// enable=true applies the selected style and shows the arrows; false applies the regular
        /// style.
        /// </summary>
        public override void SetEnabled(bool enable)
        {
            if (enable)
            {
                set_state_to_selected();
            }
            else
            {
                set_state_to_regular();
            }
        }
        /// <summary>
        /// Each arrow gets its own edge flag so ArrowAnims can decide how that side looks. On an
        /// inactive object nothing is touched.
        /// </summary>
        private void show_arrows()
        {
            if (gameObject.activeSelf)
            {
                decrement_arrow.ToggleArrow(m_is_at_low_edge);
                increment_arrow.ToggleArrow(m_is_at_high_edge);
            }
        }
        private void hide_arrows()
        {
            if (gameObject.activeSelf)
            {
                decrement_arrow.TurnOffArrow();
                increment_arrow.TurnOffArrow();
            }
        }
        private void set_state_to_selected()
        {
            switch_text.fontSize = MachStyleSupplier.verticalListSwitchSelectedTextSize;
            switch_text.color = MachStyleSupplier.verticalListSelectedTextColor;
            switch_text.alignment = TextAlignmentOptions.Center;

            m_is_selected = true;
            show_arrows();
        }
        /// <summary>
        /// Leaves m_is_selected unchanged, so a row that is disabled while selected still counts as
        /// selected.
        /// </summary>
        private void set_state_to_disabled()
        {
            switch_text.fontSize = MachStyleSupplier.verticalListSwitchUnselectedTextSize;
            switch_text.color = MachStyleSupplier.verticalListDisabledTextColor;
            switch_text.alignment = TextAlignmentOptions.Center;
            hide_arrows();
        }
        private void set_state_to_regular()
        {
            switch_text.fontSize = MachStyleSupplier.verticalListSwitchUnselectedTextSize;
            switch_text.color = MachStyleSupplier.verticalListTextColor;
            switch_text.alignment = TextAlignmentOptions.Center;
            m_is_selected = false;
            hide_arrows();
        }
        /// <summary>
        /// Visibility is applied first, so on a hidden object the show/hide helpers skip the
        /// arrows. The selected flag carries over from one data object to the next.
        /// </summary>
        public override void SetData(IMachMenuButtonDisplayable data)
        {
            m_data = data;
            gameObject.SetActive(m_data.IsVisible());
            // update visualization depending on state
            if (m_data.IsEnabled())
            {
                if (m_is_selected)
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

        /// <summary>
        /// Reads m_data, so SetData must have been called before this.
        /// </summary>
        public override void OnDeselected()
        {
            if (m_data.IsEnabled())
            {
                set_state_to_regular();
            }
            else
            {
                set_state_to_disabled();
            }
        }

        /// <summary>
        /// Reading the label every frame keeps the text current even when the data changes without
        /// a new SetData call; with no data the text is empty.
        /// </summary>
        private void Update()
        {
            if (m_data != null)
                switch_text.text = m_data.GetLabel();
            else
                switch_text.text = "";
        }

    }
}
