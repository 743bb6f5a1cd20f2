/*
 * Drives a horizontal carousel whose buttons show a wrapping run of data elements ending at the
 * selected one, with a second set of highlighted buttons for the selection. Setup goes only
 * through the six-argument init_list_controller, which stores both button lists, applies the
 * starting id and optionally the saved history, then binds data. update_animated_selected slides
 * both attach points by one button width, snaps them back, and only then commits the new index and
 * rebinds every button, so the shift looks continuous. The chosen id is then stored in
 * UIScreenHistory.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

using DORNEMEX.Types;
using DORNEMEX.UI.MachUI;
using DORNEMEX.Utility;
using DORNEMEX.Utility.Coroutines;
using DORNEMEX.AudioSystem;
using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    // This menu controller expects that there are exactly five display elements
public class MachHorizontalMenuController<TElement, TVisualElement> : AMachListController<TElement, TVisualElement>
    where TElement : AMachDataElement, IMachMenuButtonDisplayable
    where TVisualElement : Component,IMachListable<IMachMenuButtonDisplayable>
{
    /// <summary>
    /// Buttons that show the selection in their selected visual; filled only by the six-argument
    /// init_list_controller.
    /// </summary>
    private List<TVisualElement> m_highlighted_display_btns;

    [SerializeField]
    protected Transform m_buttons_attach_point;
    [SerializeField]
    protected Transform m_highlight_buttons_attach_point;

    /// <summary>
    /// Distance one step slides both attach points, multiplied by the direction.
    /// </summary>
    [SerializeField]
    protected float m_button_width;

    [SerializeField]
    protected bool m_cascades_on;

    [SerializeField]
    protected bool m_cascades_off;

    [SerializeField]
    protected float m_cascades_on_delay = .05f;

    [SerializeField]
    protected float m_cascades_off_delay = .05f;

    /// <summary>
    /// Seconds one slide takes.
    /// </summary>
    private const float SLIDE_TIME = .15f;
    private IEnumerator slide_buttons_to_new_selected_idx(int direction)
    {
        Vector3 new_btns_pos = m_buttons_attach_point.transform.localPosition;
        Vector3 new_highlight_btns_pos = m_highlight_buttons_attach_point.transform.localPosition;

        // Starting x of each attach point, restored after the slide.
        float init_btns_pos = new_btns_pos.x;

        float init_highlight_btn_pos = new_highlight_btns_pos.x;

        float delta = direction * m_button_width;

        float end_btns_pos = init_btns_pos + delta;

        float end_highlight_btn_pos = init_highlight_btn_pos + delta;

        float cur_btns_pos = init_btns_pos; 

        float cur_highlight_btns_pos = init_btns_pos;

        float slide_time = 0.0f;

        while(cur_btns_pos != end_btns_pos || cur_highlight_btns_pos != end_highlight_btn_pos)
        {
            yield return null;

            slide_time += Time.deltaTime;

            // Fraction of SLIDE_TIME elapsed, clamped to 1 so the lerp stops at the end position.
            float slide_percent = DORNEMEXMath.Min(slide_time/SLIDE_TIME,1.0f);

            cur_btns_pos = Mathf.Lerp(init_btns_pos, end_btns_pos, slide_percent);
            cur_highlight_btns_pos = 
                Mathf.Lerp(init_highlight_btn_pos, end_highlight_btn_pos, slide_percent);

            new_btns_pos.x = cur_btns_pos;
            new_highlight_btns_pos.x = cur_highlight_btns_pos;

            m_buttons_attach_point.transform.localPosition = new_btns_pos;
            m_highlight_buttons_attach_point.transform.localPosition = new_highlight_btns_pos;
        }

        // Both attach points return to their start. The caller rebinds data right after, so the
        // buttons appear to have moved by one slot without a jump.
        new_btns_pos.x = init_btns_pos;
        new_highlight_btns_pos.x = init_highlight_btn_pos;

        m_buttons_attach_point.transform.localPosition = new_btns_pos;
        m_highlight_buttons_attach_point.transform.localPosition = new_highlight_btns_pos;
    }

    /// <summary>
    /// The select sound plays first, then the slide. m_selected_data_idx changes only after the
    /// slide ends, so the buttons keep their old data while moving.
    /// </summary>
    protected override IEnumerator update_animated_selected(int new_idx, int direction)
    {
        // Play sounds and visuals
        DORNEMEXAudio.PlayUISound(UISound.Select);

        // Animate the transition
        yield return slide_buttons_to_new_selected_idx(direction);

        // affect the actual data structures
        m_selected_data_idx = new_idx;
        update_data_to_display_connections();
        
        BaseSingleton<UIScreenHistory>.Instance.SelectionStorageSetSelected(
            m_data_els[m_selected_data_idx].GetId());
    }

    /// <summary>
    /// Does nothing here; setup happens only in the overload below, which also takes the
    /// highlighted buttons and a history preference.
    /// </summary>
    protected override void init_list_controller(
        List<TElement> data_els, 
        List<TVisualElement> display_btns, 
        string starting_id,
        DORNEMEXAnimationSystem anim_system)
    {}

    /// <summary>
    /// No controller-level animation here; the transitions animate only the buttons.
    /// </summary>
    private IEnumerator do_controller_transition_on()
    {
        yield break;
    }

    private IEnumerator do_controller_transition_off()
    {
        yield break;
    }

    protected enum HistoryPreference
    {
        UseHistory,
        DontUseHistory
    }
    /// <summary>
    /// Edges are set up before the starting id is looked up. With UseHistory,
    /// init_selected_from_history runs after the starting index is applied, and the arrows and
    /// bindings are built last.
    /// </summary>
    protected void init_list_controller(
        List<TElement> data_els, 
        List<TVisualElement> display_btns, 
        List<TVisualElement> highlighted_display_btns,
        string starting_id,
        DORNEMEXAnimationSystem anim_system,
        HistoryPreference hp)
    {
        m_anim_sys = anim_system;

        m_data_els = data_els;

        m_display_btns = display_btns;

        m_highlighted_display_btns = highlighted_display_btns;

        init_high_edge();

        init_low_edge();

        int data_idx = get_idx_of(starting_id);
            m_selected_data_idx = data_idx;
        
            // This means no display element is highlighted at the moment
            m_selected_display_idx = -1;
        
        if(hp == HistoryPreference.UseHistory)
        {
            init_selected_from_history();
        }

        create_arrow_animations();

        update_data_to_display_connections();
    }

    protected override void update_data_to_display_connections()
    {
        // Offset from the selected index to the first button; the last button always shows the
        // selected element.
        int scroll_idx = m_display_btns.Count - 1;

        // Falls back to 5 when no window size is set.
        int window_size = m_window_size <= 0 ? 5 : m_window_size;

        for(int i = 0; i < m_display_btns.Count; ++i)
        {
            // Example: 5 buttons, selected 7 gives data index 7 - 4 + 0 = 3 for the first
            // button. Adding window size times the data count keeps the value non-negative at
            // selected 0 while there are at most window size + 1 buttons, without shifting it.
            int new_idx = loop_index(m_selected_data_idx - scroll_idx + i + window_size * m_data_els.Count);

            m_display_btns[i].SetData(m_data_els[new_idx]);
        }

        // Example with two highlighted buttons and selected 7: the indices are 7 + 1 - 1 + 0 = 7
        // and 8, so the run starts at the selection.
        int highlighted_scoll_idx = m_highlighted_display_btns.Count - 1;
        int offset = 1;
        for(int i = 0; i < m_highlighted_display_btns.Count; ++i)
        {
            int new_idx = 
                loop_index(m_selected_data_idx + offset - highlighted_scoll_idx + i);

            m_highlighted_display_btns[i].SetData(m_data_els[new_idx]);
            // Each highlighted button is put in its selected state after every rebinding.
            m_highlighted_display_btns[i].OnSelected();
        }
    }

    /// <summary>
    /// Runs the base animated step and plays the Bonk sound when it reports no move.
    /// </summary>
    public IEnumerator SelectRight()
    {
        DORNEMEXCoroutine<bool> select_right_cort = increment_animated_selected();
        yield return select_right_cort.theCoroutine;

        if(!select_right_cort.returnValue)
        {
            DORNEMEXAudio.PlayUISound(UISound.Bonk);
        }
    }

    public IEnumerator SelectLeft()
    {
        DORNEMEXCoroutine<bool> select_left_cort = decrement_animated_selected();
        yield return select_left_cort.theCoroutine;

        if(!select_left_cort.returnValue)
        {
            DORNEMEXAudio.PlayUISound(UISound.Bonk);
        }
    }

    /// <summary>
    /// Payload of the neighbour to the right, read through the base helper; the selection does not
    /// move.
    /// </summary>
    public TPayload GetRightPayload<TPayload>()
    {
        return get_next_high_payload<TPayload>();
    }

    public TPayload GetLeftPayload<TPayload>()
    {
        return get_next_low_payload<TPayload>();
    }

    public override IEnumerator TransitionOn()
    {
        if(m_display_btns != null)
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

        // Selected animations on the highlighted buttons are started without being awaited, so
        // this coroutine can end while they still play.
        if(m_highlighted_display_btns != null)
        {
            for(int i = 0; i < m_highlighted_display_btns.Count; ++i)
            {
                DORNEMEXCoroutine.StartCoroutine(AnimationHelper.MaybePlayAnimation(
                        m_anim_sys, 
                        m_highlighted_display_btns[i], 
                        "VisualOnSelected"));
            }
        }
    }

    /// <summary>
    /// Only the regular buttons animate off; the highlighted buttons get no off transition here.
    /// </summary>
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
}
}
