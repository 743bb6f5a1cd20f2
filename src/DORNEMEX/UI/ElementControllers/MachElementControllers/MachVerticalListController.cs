/*
 * Binds a vertical list of adjustable option rows: the inherited selection moves between rows,
 * while each row's data control holds its own value. init_list_controller stores the data and
 * visual lists, initialises each visual's arrows from its data control's edges, and then calls the
 * base setup. Up and down move the selected row; left and right change the selected row's value
 * and animate its visual only when the data accepted the change. The by-id methods change a row's
 * data and refresh its visual only while that row is in view, and the snapshot methods compare
 * every row against a saved state.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DORNEMEX.UI.MachUI;
using DORNEMEX.Utility;
using DORNEMEX.Utility.Coroutines;
using DORNEMEX.AudioSystem;
using DORNEMEX.UI.Elements.MachElements;
using System;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
/// <summary>
/// A vertical list whose rows are adjustable option controls. The visual control at index i shows
/// the data control at the same index, except in a windowed list, whose visual controls show the
/// data controls from the window's low index on.
/// </summary>
public class MachVerticalListController<TDataElement, TVisualElement> : 
    AMachListController<TDataElement, TVisualElement>
    where TDataElement : AMachDataElement, IMachMenuButtonDisplayable, IMachVListControllable
    where TVisualElement : Component, IMachVListControlDisplayable, IMachListable<IMachMenuButtonDisplayable>
{
    [SerializeField]
    private TextMeshProUGUI m_title_text;

    [SerializeField]
    private Transform m_wrapper_attach_point;

    /// <summary>
    /// Cached in init_list_controller and moved by update_scroll_window to scroll the rows.
    /// </summary>
    private RectTransform m_wrapper_attach_rect_transform;

    [SerializeField]
    protected bool m_cascades_on;

    [SerializeField]
    protected bool m_cascades_off;

    [SerializeField]
    protected float m_cascades_on_delay = .08f;

    [SerializeField]
    protected float m_cascades_off_delay = .08f;

    /// <summary>
    /// The lists passed to init_list_controller, stored before the base setup runs.
    /// </summary>
    private List<TDataElement> m_data_controls;

    private List<TVisualElement> m_visual_controls;

    /// <summary>
    /// Height of one row, used to size a scrolling canvas and to offset the wrapper when scrolling;
    /// 0 or less skips the sizing.
    /// </summary>
    [SerializeField]
    private float m_height_of_bars;

    /// <summary>
    /// Returns the wrapper's children in hierarchy order, one entry per child.
    /// </summary>
    protected List<TVisualElement> get_display_elements()
    {
        List<TVisualElement> retList = new List<TVisualElement>();
        for(int i = 0; i < m_wrapper_attach_point.childCount; ++i)
        {
            TVisualElement vis_el = 
                m_wrapper_attach_point
                .GetChild(i)
                .GetComponent<TVisualElement>();
            retList.Add(vis_el);
        }
        return retList;
    }

    /// <summary>
    /// The visual control that shows data_idx, or -1 when a windowed list has it out of view.
    /// </summary>
    private int get_visual_idx(int data_idx)
    {
        // Example: a windowed list with low index 3 maps data index 5 to visual 2 and data index 1
        // to -1. A scrolling canvas uses the data index as is, and a negative low index counts as
        // 0.
        int visual_idx = is_scrolling_canvas() ? data_idx : data_idx - DORNEMEXMath.iMax(0, m_display_low_idx);
        return (visual_idx >= 0 && visual_idx < m_visual_controls.Count) ? visual_idx : -1;
    }

    protected override void init_list_controller(        
        List<TDataElement> data_els, 
        List<TVisualElement> display_btns, 
        string starting_id,
        DORNEMEXAnimationSystem anim_system)
    {
        m_data_controls = data_els;
        m_visual_controls = display_btns;

        m_wrapper_attach_rect_transform = m_wrapper_attach_point.gameObject.GetComponent<RectTransform>();

        // Reads data at the same index as each display button, so there must be at least as many
        // data elements as buttons.
        for(int i = 0; i < display_btns.Count; ++i)
        {
            m_visual_controls[i].InitVisuals(
                m_data_controls[i].IsAtLowEdge(), 
                m_data_controls[i].IsAtHighEdge(),
                anim_system);
        }

        // Example: bar height 40 and window size 5 give the parent layout a minimum height of 200.
        if(is_scrolling_canvas() && m_height_of_bars > 0)
        {
            (m_wrapper_attach_point.transform.parent.GetComponent<LayoutElement>()).minHeight = 
                m_height_of_bars * m_window_size;
        }

        // Runs last so the base setup sees the stored lists and the initialised visuals.
        base.init_list_controller(data_els, display_btns, starting_id, anim_system);
    }

    /// <summary>
    /// Counts visible elements from index 0 through idx, then subtracts one. Example: idx 4 with
    /// elements 1 and 3 hidden gives 3 visible, so 2; with none visible the result is -1.
    /// </summary>
    private int find_count_from_top(int idx)
    {
        int count = 0;
        for(int i = idx; i >= 0; --i)
        {
            if(m_data_els[i].IsVisible())
            {
                ++count;
            }
        }

        return count - 1;
    }

    protected override bool update_scroll_window(int display_low_idx, int display_high_idx)
    {
        bool state_changed = base.update_scroll_window(display_low_idx, display_high_idx);

        // Offsets the wrapper upward by find_count_from_top of the low index times the bar height.
        // Example: a count of 2 with 40-unit bars gives 80.
        m_wrapper_attach_rect_transform.anchoredPosition =
            new Vector3(0, m_height_of_bars * find_count_from_top(display_low_idx),0);

        return state_changed;
    }

    protected override void set_enabled(bool enabled)
    {
        // Needs a valid m_selected_display_idx; the visual is updated before the base state.
        m_visual_controls[m_selected_display_idx].SetEnabled(enabled);

        base.set_enabled(enabled);
    }

    /// <summary>
    /// Ends at once when there is no Animator, leaving only the rows to animate.
    /// </summary>
    private IEnumerator do_controller_transition_on()
    {
        Animator anim = GetComponent<Animator>();
        if(anim != null)
        {
            DORNEMEXAnimator dornemex_anim = new DORNEMEXAnimator(anim, ANIM_STATE_TRANSITION_ON, false);
            yield return m_anim_sys.PlayTransition(dornemex_anim, false);
        }
    }

    private IEnumerator do_controller_transition_off()
    {
        Animator anim = GetComponent<Animator>();
        if(anim != null)
        {
            DORNEMEXAnimator dornemex_anim = new DORNEMEXAnimator(anim, ANIM_STATE_TRANSITION_OFF, false);
            yield return m_anim_sys.PlayTransition(dornemex_anim, false);
        }
    }

    /// <summary>
    /// Animator state names for this object's own Animator, if it has one.
    /// </summary>
    private const string ANIM_STATE_TRANSITION_ON = "TransitionOn";
    private const string ANIM_STATE_TRANSITION_OFF = "TransitionOff";
    
    public void SetTitle(string title)
    {
        m_title_text.text = title;
    }

    /// <summary>
    /// Moves the selected row; the result of the step chooses the sound.
    /// </summary>
    public void SelectUp()
    {
        play_select_sounds(decrement_selected());
    }

    public void SelectDown()
    {
        play_select_sounds(increment_selected());
    }

    // Decrements the selected sub control if there's a valid option
    // This function plays the sound of the decrementing
    public IEnumerator SelectLeft()
    {
        // Get the value setting for what we just selected
        bool success = m_data_controls[m_selected_data_idx].Decrement();
        
        // The visual animates only if the data control accepted the step. The low-edge flag is
        // read after the change so the arrows match the new value, and the sound plays once the
        // animation ends.
        if(success)
        {
            yield return 
                m_visual_controls[m_selected_display_idx]
                .Decrement(m_data_controls[m_selected_data_idx].IsAtLowEdge());
        }

        play_select_sounds(success);
    }

    // Increments the selected sub control if there's a valid option
    // This function plays the sound of the incrementing
    public IEnumerator SelectRight()
    {
        bool success = m_data_controls[m_selected_data_idx].Increment();

        // Mirror of SelectLeft, using the high edge.
        if(success)
        {
            yield return 
                m_visual_controls[m_selected_display_idx]
                .Increment(m_data_controls[m_selected_data_idx].IsAtHighEdge());
        }

        play_select_sounds(success);
    }

    public override IEnumerator TransitionOn()
    {
        if(m_cascades_on)
        {
            yield return AnimationHelper.CascadeTransition(
                m_anim_sys, 
                m_display_btns, 
                do_controller_transition_on, 
                "VisualTransitionOn",
                m_cascades_on_delay);
        }
        else
        {
            yield return AnimationHelper.ParallelTransition(
                m_anim_sys, 
                m_display_btns, 
                do_controller_transition_on, 
                "VisualTransitionOn");
        }
    }

    public override IEnumerator TransitionOff()
    {
        if(m_cascades_off)
        {
            yield return AnimationHelper.CascadeTransition(
                m_anim_sys, 
                m_display_btns, 
                do_controller_transition_off, 
                "VisualTransitionOff",
                m_cascades_off_delay);
        }
        else
        {
            yield return AnimationHelper.ParallelTransition(
                m_anim_sys, 
                m_display_btns, 
                do_controller_transition_off, 
                "VisualTransitionOff");
        }
    }

    public override TPayload GetSelectedPayload<TPayload>()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Scans all data elements and returns the payload of the first one whose id matches.
    /// </summary>
    public TPayload GetPayloadById<TPayload>(string id)
    {
        for(int i = 0; i < m_data_els.Count; ++i)
        {
            if(m_data_els[i].GetId() == id)
            {
                return m_data_els[i].GetPayload<TPayload>();
            }
        }
        throw new NotImplementedException();
    }

    // Allows control of the sub controls from outside the menu
    public void SetSubControlSelectedById(string wrapper_id, string control_id)
    {
        // The new selection is always stored; the arrows are refreshed only when the row is on
        // screen.
        int idx = get_idx_of(wrapper_id);
        m_data_controls[idx].SetSelectedById(control_id);
        int visual_idx = get_visual_idx(idx);
        if(visual_idx >= 0)
        {
            m_visual_controls[visual_idx].SetArrowStatus(
                m_data_controls[idx].IsAtLowEdge(), 
                m_data_controls[idx].IsAtHighEdge());
        }
    }

    public int GetSubControlNumberOfChoices(string wrapper_id)
    {
        int idx = get_idx_of(wrapper_id);

        return m_data_controls[idx].GetCurrentNumberOfChoices();
    }

    public void SetSubControlNumberOfChoices(string wrapper_id, int max_choices)
    {
        int idx = get_idx_of(wrapper_id);

        // The choice count is left untouched when it already matches. The arrows are refreshed
        // either way while the row is in view.
        if(m_data_controls[idx].GetCurrentNumberOfChoices() != max_choices)
        {
            m_data_controls[idx].SetNumberOfChoices(max_choices);
        }

        int visual_idx = get_visual_idx(idx);
        if(visual_idx >= 0)
        {
            m_visual_controls[visual_idx].SetArrowStatus(
                m_data_controls[idx].IsAtLowEdge(), 
                m_data_controls[idx].IsAtHighEdge());
        }
    }

    public bool IsVisible(string wrapper_id)
    {
        int idx = get_idx_of(wrapper_id);

        return m_data_controls[idx].IsVisible();
    }

    public void SetTitle(string wrapper_id, string title)
    {
        int idx = get_idx_of(wrapper_id);

        // The data control keeps the title even when its row is out of view.
        m_data_controls[idx].SetTitle(title);

        int visual_idx = get_visual_idx(idx);
        if(visual_idx >= 0)
        {
            m_visual_controls[visual_idx].SetTitle(title);
        }
    }

    public void SaveSnapshot()
    {
        for(int i = 0; i < m_data_controls.Count; ++i)
        {
            m_data_controls[i].SaveSnapshot();
        }
    }

    /// <summary>
    /// Stops at the first changed control; an empty list reports no change.
    /// </summary>
    public bool ChangedFromSnapshot()
    {
        for(int i = 0; i < m_data_controls.Count; ++i)
        {
            if(m_data_controls[i].ChangedFromSnapshot())
            {
                return true;
            }
        }

        return false;
    }

    public Vector3 GetSelectVisualPosition()
    {
        // World position of the parent of the selected row's attach point.
        return m_visual_controls[m_selected_display_idx].GetAttachPoint().transform.parent.position;
    }
}
}
