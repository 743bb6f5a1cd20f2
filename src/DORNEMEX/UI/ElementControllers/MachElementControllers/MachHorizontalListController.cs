/*
 * Drives a horizontal row of visual buttons over a list of data elements through the base list
 * controller. Initialize binds the buttons, taken from a passed array or from the attach point's
 * children, and hands both lists to init_list_controller. The select and window-shift methods step
 * the base selection and pass the step's result to play_select_sounds, but only while m_is_enabled
 * holds. When it is false they do nothing, and GetSelectedPayload returns default. TransitionOn
 * and TransitionOff run the buttons' visual transition either staggered or together, next to the
 * controller's own Animator state when one is attached.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

using DORNEMEX.Types;
using DORNEMEX.UI.MachUI;
using DORNEMEX.Utility;
using DORNEMEX.Utility.Coroutines;
using DORNEMEX.AudioSystem;
using DORNEMEX.UI.Elements.MachElements;
using System;
using System.Collections.Generic;

// This list controlller shows a fixed number of display elements, and can scroll through the 
// entire set of data elements
namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
public class MachHorizontalListController<TDataElement, TVisualElement> : AMachListController<TDataElement, TVisualElement> 
    where TDataElement : AMachDataElement, IMachMenuButtonDisplayable
    where TVisualElement : Component, IMachListable<IMachMenuButtonDisplayable>
{
    /// <summary>
    /// Gates every selection and window step and GetSelectedPayload; GetPayloadById does not check
    /// it.
    /// </summary>
    protected bool m_is_enabled = true; 

    /// <summary>
    /// Animator state names played on this object's own Animator, if it has one.
    /// </summary>
    private const string ANIM_STATE_TRANSITION_ON = "HorizontalMenuMoveOn";
    private const string ANIM_STATE_TRANSITION_OFF = "HorizontalMenuMoveOff";

    [SerializeField]
    protected Transform m_button_attach_point;

    [SerializeField]
    protected TextMeshProUGUI m_title_text;

    [SerializeField]
    protected bool m_cascades_on;

    [SerializeField]
    protected bool m_cascades_off;

    /// <summary>
    /// Delay in seconds between successive buttons when the on transition cascades; it is unused
    /// when m_cascades_on is false.
    /// </summary>
    [SerializeField]
    protected float m_cascades_on_delay = .08f;

    [SerializeField]
    protected float m_cascades_off_delay = .08f;

    private IEnumerator do_controller_transition_on()
    {
        // Without an Animator the coroutine ends at once, so only the buttons animate.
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

    public void SetTitle(string title)
    {
        m_title_text.text = title;
    }

    public virtual void SelectLeft()
    {
        if(m_is_enabled)
        {
            play_select_sounds(decrement_selected());
        }
    }

    /// <summary>
    /// Moves the selection exactly as SelectLeft does but plays no sound.
    /// </summary>
    public virtual void SelectLeftSilently()
    {
        if(m_is_enabled) { decrement_selected(); }
    }

    public virtual void SelectRight()
    {
        if(m_is_enabled)
        {
            play_select_sounds(increment_selected());
        }
    }

    public virtual void SelectRightSilently()
    {
        if(m_is_enabled) { increment_selected(); }
    }

    /// <summary>
    /// Shifts the visible window rather than the selection, then plays the select sounds for the
    /// outcome of that shift.
    /// </summary>
    public void ShiftWindowLeft()
    {
        if(m_is_enabled)
        {
            play_select_sounds(decrement_window());
        }
    }

    public void ShiftWindowRight()
    {
        if(m_is_enabled)
        {
            play_select_sounds(increment_window());
        }
    }

    public override TPayload GetSelectedPayload<TPayload>()
    {
        if(m_is_enabled)
        {
            return base.GetSelectedPayload<TPayload>();
        }
        else
        {
            return default(TPayload);
        }
    }

    /// <summary>
    /// Scans linearly and returns the payload of the first element whose id matches; m_is_enabled
    /// is not checked.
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

    public override IEnumerator TransitionOn()
    {
        // Cascade passes m_cascades_on_delay so the buttons start one after another; the parallel
        // form takes no delay.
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

    // Attaches a button to the layout group without resizing it
    public void AddButton(GameObject button_to_attach)
    {
        // Counted before SetParent, so it is the new button's zero-based slot. Example: button
        // width 100, parent width 500 and two existing children give x = 120 * 2 - 250 + 50 = 40,
        // while slot 0 lands at -250 + 50 = -200, with 20 units of gap between buttons.
        int num_childs = m_button_attach_point.transform.childCount;

        RectTransform added_button_rect = button_to_attach.GetComponent<RectTransform>();
        // Passing false keeps the button's local layout values instead of its world position; its
        // x is then overwritten below.
        button_to_attach.transform.SetParent(m_button_attach_point.transform, false);

        RectTransform parent_rect = m_button_attach_point.GetComponent<RectTransform>();
        
        button_to_attach.transform.localPosition = 
            new Vector3(
                (added_button_rect.sizeDelta.x + 20) * num_childs  
                    - parent_rect.sizeDelta.x * .5f 
                    + added_button_rect.sizeDelta.x * .5f,
                0,
                0);
    }

    // Initializes the horizontal menu from the given visual elements
    public virtual void Initialize(
        List<TDataElement> data_els,
        GameObject[] visual_els,
        string starting_id,
        DORNEMEXAnimationSystem anim_system)
    {
        // Fill the button list
        List<TVisualElement> display_btns = new List<TVisualElement>();
        // Takes at most as many buttons as there are data elements. Example: five visual elements
        // and three data elements bind only the first three.
        for(int i = 0; i < visual_els.Length && i < data_els.Count; ++i)
        {
            TVisualElement vis_el = visual_els[i].GetComponent<TVisualElement>();
            display_btns.Add(vis_el);
        }

        init_list_controller(data_els, display_btns, starting_id, anim_system);
    }

    public virtual void Initialize(
        List<TDataElement> data_els,
        string starting_id,
        DORNEMEXAnimationSystem anim_system)
    {
        // Fill the button list
        List<TVisualElement> display_btns = new List<TVisualElement>();
        // Same cap as the overload above, but the buttons are the attach point's children in
        // hierarchy order.
        for(int i = 0; i < m_button_attach_point.childCount && i < data_els.Count; ++i)
        {
            TVisualElement vis_el = 
                m_button_attach_point
                .GetChild(i)
                .GetComponent<TVisualElement>();

            display_btns.Add(vis_el);
        }

        init_list_controller(data_els, display_btns, starting_id, anim_system);
    }
}
}
