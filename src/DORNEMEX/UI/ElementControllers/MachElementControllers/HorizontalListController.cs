/*
 * Drives a horizontal row of sub-controls whose data and visual elements are paired by list
 * position. Left and right move the selection between sub-controls, while up and down step the
 * selected sub-control's own value. init_list_controller stores both lists, sets each visual's
 * edge arrows and the scroll area's minimum width, then hands off to the base controller.
 * update_scroll_window slides the wrapper by one bar width per visible element before the low
 * index. Value steps go to the data element first, and the visual animates only if the data
 * accepted the step. The snapshot methods let callers check whether any sub-control changed since
 * the last save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.AudioSystem;
using DORNEMEX.UI.MachUI;
using TMPro;
using UnityEngine.UI;
namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class HorizontalListController<TDataElement, TVisualElement> : AMachListController<TDataElement, TVisualElement>
        where TDataElement : AMachDataElement, IMachMenuButtonDisplayable, IMachVListControllable
        where TVisualElement : Component, IMachVListControlDisplayable, IMachListable<IMachMenuButtonDisplayable>
    {
        [SerializeField] private TextMeshProUGUI m_title_text = null;
        [SerializeField] private Transform m_wrapper_attach_point = null;
        /// <summary>
        /// When on, TransitionOn staggers the buttons by m_cascades_on_delay instead of starting
        /// them together.
        /// </summary>
        [SerializeField] protected bool m_cascades_on = false;
        [SerializeField] protected float m_cascades_on_delay = 0.05f;
        [SerializeField] protected bool m_cascades_off = false;
        [SerializeField] protected float m_cascades_off_delay = 0.05f;
        private RectTransform m_wrapper_attach_rect_transform = null;
        /// <summary>
        /// Index i of this list and of m_visual_controls refer to the same sub-control.
        /// </summary>
        private List<TDataElement> m_data_controls = null;
        private List<TVisualElement> m_visual_controls = null;
        /// <summary>
        /// Width of one element in the row. It sets both the scroll area's minimum width and the
        /// scroll offset per visible element. Zero leaves the layout width untouched.
        /// </summary>
        [SerializeField] private float m_width_of_bars = 0;
        /// <summary>
        /// Collects the TVisualElement of each child of the wrapper in sibling order, so list order
        /// follows the hierarchy. A child without that component adds a null entry.
        /// </summary>
        protected List<TVisualElement> get_display_elements()
        {
            List<TVisualElement> display_elements = new List<TVisualElement>();

            for (int i = 0; i < m_wrapper_attach_point.childCount; i++)
            {
                TVisualElement d = m_wrapper_attach_point.GetChild(i).GetComponent<TVisualElement>();
                display_elements.Add(d);
            }

            return display_elements;
        }
        private const string ANIM_STATE_TRANSITION_ON = "TransitionOn";
        private const string ANIM_STATE_TRANSITION_OFF = "TransitionOff";

        /// <summary>
        /// Visual i is initialised from data i, so the data list must be at least as long as the
        /// visual list. The visuals get their edge arrows before the base initialisation runs.
        /// </summary>
        protected override void init_list_controller(List<TDataElement> data_els, List<TVisualElement> display_btns, string starting_id, DORNEMEXAnimationSystem anim_system)
        {
            //set lists
            m_data_controls = data_els;
            m_visual_controls = display_btns;

            //set wrapper for scrolling
            m_wrapper_attach_rect_transform = m_wrapper_attach_point.gameObject.GetComponent<RectTransform>();

            //init visuals
            for(int i = 0; i < display_btns.Count; i++)
            {
                // The edge flags tell the visual whether its value can move lower or higher, so
                // its arrows start in the matching state.
                m_visual_controls[i].InitVisuals(m_data_controls[i].IsAtLowEdge(), m_data_controls[i].IsAtHighEdge(), anim_system);
            }

            if(is_scrolling_canvas())
            {
                //set min width
                if(m_width_of_bars > 0)
                {
                    // Example: bars 120 wide with a window size of 4 give the parent's
                    // LayoutElement a minimum width of 480.
                    m_wrapper_attach_point.transform.parent.GetComponent<LayoutElement>().minWidth = m_width_of_bars * m_window_size;
                }
            }

            base.init_list_controller(data_els, display_btns, starting_id, anim_system);
        }

        /// <summary>
        /// Counts the visible data elements from index 0 through idx inclusive, minus one. When idx
        /// itself is visible, this is its zero-based position among visible elements. Example: for
        /// idx 3 with element 1 hidden, it counts 0, 2 and 3 and returns 2. If none are visible it
        /// returns -1.
        /// </summary>
        private int find_count_from_top(int idx)
        {
            //go down to idx, count up and subtract one for number to "scroll"
            int count = 0;
            for(int i = idx; i >= 0; i--)
            {
                //ignore invisibles
                if(m_data_els[i].IsVisible())
                {
                    count++;
                }
            }
            return count - 1;
        }

        protected override bool update_scroll_window(int display_low_idx, int display_high_idx)
        {
            bool ret = base.update_scroll_window(display_low_idx, display_high_idx);
            // Runs after the base update so the offset uses the new low index. Example: a bar
            // width of 120 with two visible elements before it gives x = 240. anchoredPosition is
            // 2D, so this vector's z is dropped.
            m_wrapper_attach_rect_transform.anchoredPosition = new Vector3(m_width_of_bars * find_count_from_top(display_low_idx), 0, 0);
            return ret;
        }

        protected override void set_enabled(bool enabled)
        {
            //update selected to new status here
            m_visual_controls[m_selected_display_idx].SetEnabled(enabled);

            base.set_enabled(enabled);
        }

        public void SetTitle(string title)
        {
            m_title_text.text = title;
        }

        /// <summary>
        /// Steps the selected sub-control's value up. The visual animates, using the new high-edge
        /// state for its arrows, only when the data element accepted the step. The success or
        /// failure sound plays after that animation finishes.
        /// </summary>
        public IEnumerator SelectUp()
        {
            bool success = m_data_controls[m_selected_data_idx].Increment();
            if(success)
            {
                yield return m_visual_controls[m_selected_display_idx].Increment(m_data_controls[m_selected_data_idx].IsAtHighEdge());
            }
            play_select_sounds(success);
        }

        /// <summary>
        /// Mirror of SelectUp, using Decrement and the low edge.
        /// </summary>
        public IEnumerator SelectDown()
        {
            bool success = m_data_controls[m_selected_data_idx].Decrement();
            if(success)
            {
                yield return m_visual_controls[m_selected_display_idx].Decrement(m_data_controls[m_selected_data_idx].IsAtLowEdge());
            }
            play_select_sounds(success);
        }

        /// <summary>
        /// Moves the selection to the previous sub-control through the base class; whether the move
        /// happened picks the sound.
        /// </summary>
        public void SelectLeft()
        {
            play_select_sounds(decrement_selected());
        }

        /// <summary>
        /// Same as SelectLeft, but moving to the next sub-control.
        /// </summary>
        public void SelectRight()
        {
            play_select_sounds(increment_selected());
        }

        //wrapper controller transition animations, not gated behind display btns
        private IEnumerator do_controller_transition_on()
        {
            // Plays this controller's own TransitionOn state through the shared animation system.
            // Without an Animator on this object, the coroutine ends at once and plays nothing.
            Animator anim = GetComponent<Animator>();

            if (anim != null)
            {
                DORNEMEXAnimator m_anim = new DORNEMEXAnimator(anim, ANIM_STATE_TRANSITION_ON, false);

                yield return m_anim_sys.PlayTransition(m_anim, false);
            }
        }

        /// <summary>
        /// Same as the on transition, but with the TransitionOff state.
        /// </summary>
        private IEnumerator do_controller_transition_off()
        {
            Animator anim = GetComponent<Animator>();

            if (anim != null)
            {
                DORNEMEXAnimator m_anim = new DORNEMEXAnimator(anim, ANIM_STATE_TRANSITION_OFF, false);

                yield return m_anim_sys.PlayTransition(m_anim, false);
            }
        }

        /// <summary>
        /// Plays VisualTransitionOn on every display button, staggered or all together, along with
        /// the controller's own on transition.
        /// </summary>
        public override IEnumerator TransitionOn()
        {
            if(m_cascades_on)
            {
                //also coordinate passing anything back to ourselves
                yield return AnimationHelper.CascadeTransition(m_anim_sys, m_display_btns, do_controller_transition_on, "VisualTransitionOn", m_cascades_on_delay);
            }
            else
            {
                yield return AnimationHelper.ParallelTransition(m_anim_sys, m_display_btns, do_controller_transition_on, "VisualTransitionOn");
            }

            //after this animation, play selected anim
            if(m_selected_display_idx >= 0 && m_selected_display_idx < m_display_btns.Count)
            {
                // Started as a separate coroutine, so TransitionOn returns without waiting for it.
                // The range check skips it when the selected display index is unset or past the
                // end.
                StartCoroutine(AnimationHelper.MaybePlayAnimation(m_anim_sys, m_display_btns[m_selected_display_idx], "VisualOnSelected"));
            }
        }

        /// <summary>
        /// Unlike TransitionOn, nothing extra plays for the selected button when turning off.
        /// </summary>
        public override IEnumerator TransitionOff()
        {
            if (m_cascades_off)
            {
                //also coordinate passing anything back to ourselves
                yield return AnimationHelper.CascadeTransition(m_anim_sys, m_display_btns, do_controller_transition_off, "VisualTransitionOff", m_cascades_off_delay);
            }
            else
            {
                yield return AnimationHelper.ParallelTransition(m_anim_sys, m_display_btns, do_controller_transition_off, "VisualTransitionOff");
            }
        }

        /// <summary>
        /// Linear search that returns the payload of the first element with this id. If no id
        /// matches, it returns default(TPayload), which is null for reference types.
        /// </summary>
        public TPayload GetPayloadById<TPayload>(string id)
        {
            for (int i = 0; i < m_data_els.Count; i++)
            {
                if (m_data_els[i].GetId() == id)
                {
                    return m_data_els[i].GetPayload<TPayload>();
                }
            }
            return default(TPayload);
        }

        /// <summary>
        /// Sets which choice is selected within one sub-control, then refreshes that visual's
        /// arrows so they match the data element's new edge state.
        /// </summary>
        public void SetSubControlSelectedById(string wrapper_id, string control_id)
        {
            int wrapper_idx = get_idx_of(wrapper_id);
            m_data_controls[wrapper_idx].SetSelectedById(control_id);

            m_visual_controls[wrapper_idx].SetArrowStatus(m_data_controls[wrapper_idx].IsAtLowEdge(), m_data_controls[wrapper_idx].IsAtHighEdge());
        }

        public void SetSubControlNumberOfChoices(string wrapper_id, int max_choices)
        {
            int wrapper_idx = get_idx_of(wrapper_id);
            //limit update to changes in options
            if (m_data_controls[wrapper_idx].GetCurrentNumberOfChoices() != max_choices)
            {
                // A new choice count can move the edges, so the arrows are refreshed right after.
                m_data_controls[wrapper_idx].SetNumberOfChoices(max_choices);

                m_visual_controls[wrapper_idx].SetArrowStatus(m_data_controls[wrapper_idx].IsAtLowEdge(), m_data_controls[wrapper_idx].IsAtHighEdge());
            }
        }

        /// <summary>
        /// Writes the title to both halves of the pair, keeping the data element in step with what
        /// is shown.
        /// </summary>
        public void SetTitle(string wrapper_id, string title)
        {
            int data_idx = get_idx_of(wrapper_id);
            m_data_controls[data_idx].SetTitle(title);
            m_visual_controls[data_idx].SetTitle(title);
        }

        /// <summary>
        /// Asks each data element to record its current state; use it with ChangedFromSnapshot to
        /// detect edits.
        /// </summary>
        public void SaveSnapshot()
        {
            for(int i = 0; i < m_data_controls.Count; i++)
            {
                m_data_controls[i].SaveSnapshot();
            }
        }

        /// <summary>
        /// Returns true as soon as any data element reports a change. Returns false for an empty
        /// list or when none changed.
        /// </summary>
        public bool ChangedFromSnapshot()
        {
            for (int i = 0; i < m_data_controls.Count; i++)
            {
                if (m_data_controls[i].ChangedFromSnapshot())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
