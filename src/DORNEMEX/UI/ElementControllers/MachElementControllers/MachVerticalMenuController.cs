/*
 * Vertical list controller that adds up/down selection, window shifting and wrap queries to the
 * inherited list state, plus on/off transitions and runtime button placement. Selection calls move
 * the inherited selected index and pass the moved-or-not result to play_select_sounds. While
 * m_is_enabled is false, every navigation call except GetSelectableElementCount does nothing or
 * returns false. The transitions play this object's own Animator state alongside a per-button
 * visual state, staggered or together, so m_anim_sys and m_display_btns must be set before they
 * run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.Utility.Coroutines;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.MachUI;
using UnityEngine;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class MachVerticalMenuController<TElement, TVisualElement> : AMachListController<TElement, TVisualElement>
        where TElement : AMachDataElement, IMachMenuButtonDisplayable
        where TVisualElement : Component, IMachListable<IMachMenuButtonDisplayable>
    {
        #region Member variables
        /// <summary>
        /// Stagger between successive buttons handed to CascadeTransition; each delay is read only
        /// while the matching cascade flag is true.
        /// </summary>
        [SerializeField] protected float m_cascades_on_delay = 0.05f;
        [SerializeField] protected float m_cascades_off_delay = 0.05f;
        [SerializeField] protected bool m_cascades_on = false;
        [SerializeField] protected bool m_cascades_off = false;

        /// <summary>
        /// Parent whose children get_display_elements reads and under which AddButton stacks new
        /// buttons.
        /// </summary>
        [SerializeField] protected Transform m_menu_attach_point;

        /// <summary>
        /// Starts true; subclasses that override set_enabled write it.
        /// </summary>
        protected bool m_is_enabled = true;

        /// <summary>
        /// State names played on the Animator attached to this same object.
        /// </summary>
        private const string ANIM_STATE_TRANSITION_ON = "VerticalMenuMoveOn";
        private const string ANIM_STATE_TRANSITION_OFF = "VerticalMenuMoveOff";
        private const string ANIM_STATE_START_OFFSCREEN = "StartOffScreen";
        #endregion //Member Variables

        #region private functions

        #region Animator functions
        /// <summary>
        /// Builds a fresh DORNEMEXAnimator on each call and yields what PlayTransition returns, so
        /// the running coroutine waits on it. TransitionOn hands this method to AnimationHelper as
        /// the menu's own part of the transition.
        /// </summary>
        private IEnumerator do_controller_transition_on()
        {
            DORNEMEXAnimator menu_transition_on = new DORNEMEXAnimator(this.GetComponent<Animator>(), ANIM_STATE_TRANSITION_ON, false);
            yield return m_anim_sys.PlayTransition(menu_transition_on, false);
        }

        private IEnumerator do_controller_transition_off()
        {
            DORNEMEXAnimator menu_transition_off = new DORNEMEXAnimator(this.GetComponent<Animator>(), ANIM_STATE_TRANSITION_OFF, false);
            yield return m_anim_sys.PlayTransition(menu_transition_off, false);
        }
        #endregion //Animator functions

        /// <summary>
        /// Keeps child order; a child without a TVisualElement adds a null entry, so the list
        /// length always equals childCount.
        /// </summary>
        protected List<TVisualElement> get_display_elements ()
        {
            List<TVisualElement> all_buttons = new List<TVisualElement>();
            for (int i = 0; i < m_menu_attach_point.childCount; i++)
            {
                TVisualElement button = m_menu_attach_point.GetChild(i).GetComponent<TVisualElement>();
                all_buttons.Add (button);
            }
            return all_buttons;
        }
        #endregion //private functions

        #region public functions

        /// <summary>
        /// Up maps to decrement_selected. While disabled it returns false without touching the
        /// selection or calling play_select_sounds.
        /// </summary>
        public virtual bool SelectUp()
        {
            if (m_is_enabled)
            {
                bool did_select = this.decrement_selected();
                play_select_sounds(did_select);
                return did_select;
            }
            return false;
        }

        public virtual bool SelectDown()
        {
            if (m_is_enabled)
            {
                bool did_select = this.increment_selected();
                play_select_sounds(did_select);
                return did_select;
            }
            return false;
        }

        /// <summary>
        /// Both wrap queries return false while disabled, whatever the selected index is.
        /// </summary>
        public virtual bool WillWrapOnUpAtThisValue ()
        {
            return (m_is_enabled && will_wrap_on_up_at_value (m_selected_data_idx));
        }

        public virtual bool WillWrapOnDownAtThisValue ()
        {
            return (m_is_enabled && will_wrap_on_down_at_value (m_selected_data_idx));
        }

        /// <summary>
        /// Unlike the navigation methods, this is not gated by m_is_enabled.
        /// </summary>
        public virtual int GetSelectableElementCount()
        {
            return get_selectable_elements();
        }

        /// <summary>
        /// Gated like SelectUp, but the moved-or-not result only feeds play_select_sounds and is
        /// not returned.
        /// </summary>
        public void ShiftWindowUp()
        {
            if (m_is_enabled)
            {
                play_select_sounds (this.decrement_window());
            }
        }

        public void ShiftWindowDown()
        {
            if(m_is_enabled)
            {
                play_select_sounds (this.increment_window());
            }
        }

        /// <summary>
        /// Indexes m_data_els directly, so the data must already be set and the selected index must
        /// be in range.
        /// </summary>
        public int GetSelectedDataInt4()
        {
            return m_data_els[this.m_selected_data_idx].GetInt4();
        }

        /// <summary>
        /// Before any data is set it returns default(T), which is null for reference types and 0
        /// for numbers, instead of deferring to the base.
        /// </summary>
        public override T GetSelectedPayload<T> ()
        {
            if (m_data_els == null)
            {
                return default(T);
            }

            return base.GetSelectedPayload<T>();
        }
        #endregion //public functions

        #region overrides
        public override IEnumerator TransitionOn()
        {
            if (m_cascades_on)
            {
                yield return AnimationHelper.CascadeTransition(m_anim_sys, m_display_btns, do_controller_transition_on, "VisualTransitionOn", m_cascades_on_delay);
            }
            else
            {
                yield return AnimationHelper.ParallelTransition(m_anim_sys, m_display_btns, do_controller_transition_on, "VisualTransitionOn");
            }

            // Runs only after the whole on-transition has finished. The bounds check skips it when
            // no valid row is selected, such as a negative index. The highlight starts as its own
            // coroutine and is not awaited.
            if (m_selected_display_idx >= 0 && m_selected_display_idx < m_display_btns.Count)
            {
                DORNEMEXCoroutine.StartCoroutine(AnimationHelper.MaybePlayAnimation(m_anim_sys, m_display_btns[m_selected_display_idx], "VisualOnSelected"));
            }
        }

        /// <summary>
        /// Mirrors TransitionOn with the off states, but plays no selected-row animation
        /// afterwards.
        /// </summary>
        public override IEnumerator TransitionOff()
        {
            if (m_cascades_off)
            {
                yield return AnimationHelper.CascadeTransition(m_anim_sys, m_display_btns, do_controller_transition_off, "VisualTransitionOff", m_cascades_off_delay);
            }
            else
            {
                yield return AnimationHelper.ParallelTransition(m_anim_sys, m_display_btns, do_controller_transition_off, "VisualTransitionOff");
            }
        }

        /// <summary>
        /// Plays the off-screen state through PlayDecoration and returns at once, rather than
        /// yielding a transition.
        /// </summary>
        public void StartOffScreen ()
        {
            DORNEMEXAnimator controller_off_screen = new DORNEMEXAnimator(this.GetComponent<Animator>(), ANIM_STATE_START_OFFSCREEN, false);
            m_anim_sys.PlayDecoration(controller_off_screen);
        }

        public void AddButton(GameObject button_to_attach, float spacing_of_buttons = 20.0f)
        {
            // Counted before SetParent so the new button is not included; its slot index equals
            // the number of children already attached.
            int button_count = this.m_menu_attach_point.transform.childCount;
            RectTransform button_to_attach_rect = button_to_attach.GetComponent<RectTransform>();
            button_to_attach.transform.SetParent(this.m_menu_attach_point.transform, false);
            RectTransform attach_point_defining_rect = this.m_menu_attach_point.GetComponent<RectTransform>();

            // y = -(h + spacing) * n + H/2 - h/2, where h is the button's sizeDelta height and H
            // is the attach point's. Example: with h 60, spacing 20 and H 400, n 0 gives 170 and n
            // 2 gives 10, so each slot sits 80 lower. With centred pivots, the first button's top
            // meets the attach point's top.
            button_to_attach.transform.localPosition = new Vector3(0, (button_to_attach_rect.sizeDelta.y + spacing_of_buttons) * (-button_count) + (attach_point_defining_rect.sizeDelta.y * 0.5f) - (button_to_attach_rect.sizeDelta.y * 0.5f), 0); 

        }
        #endregion //overrides
    }
}
