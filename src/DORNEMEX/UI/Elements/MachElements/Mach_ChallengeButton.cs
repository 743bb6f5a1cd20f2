/*
 * Shows a challenge entry with a count, a title and a completed checkbox, and drives its focus
 * look through an OverlapingButtonAnimationSystem. Start calls Init on that system. SetData
 * restores selection from the system's own selected flag, so this button stores no selection
 * field. OnInteracted waits for the system's interaction coroutine to finish.
 */
using DORNEMEX.UI.Elements.MachElements;

using System.Collections;

using UnityEngine;

using TMPro;

namespace DORNEMEX.UI.Elements.MachElements
{
using UI = UnityEngine.UI;

public class Mach_ChallengeButton : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
{

    [SerializeField] private TextMeshProUGUI m_challenge_title;
    [SerializeField] private TextMeshProUGUI m_challenge_count;
    [SerializeField] private OverlapingButtonAnimationSystem m_overlaping_button_anim_sys;

    /// <summary>
    /// Played into the Completed, NotCompleted and DisplayComplete states by the methods below.
    /// </summary>
    [SerializeField] private Animator m_passed_animator;
    private IMachMenuButtonDisplayable m_data;
    

    private void set_state_to_regular(bool instant)
    {
        m_overlaping_button_anim_sys.SetSelected(false, instant);
    }


    private void set_state_to_disabled(bool instant)
    {
        m_overlaping_button_anim_sys.SetSelected(false, instant);
    }

    private void set_state_to_selected(bool instant)
    {
        m_overlaping_button_anim_sys.SetSelected(true, instant);
    }

    /// <summary>
    /// Returns to unselected with animation rather than instantly. The disabled and regular paths
    /// both pass false to SetSelected.
    /// </summary>
    private void set_state_to_deselected()
    {
        if (m_data.IsEnabled() == false)
        {
            set_state_to_disabled(false);
        }
        else
        {
            set_state_to_regular(false);
        }
    }

    private void Start()
    {
        m_overlaping_button_anim_sys.Init();
    }

    /// <summary>
    /// Text and the checkbox are updated only for enabled data, so a disabled button keeps whatever
    /// it showed before. A still-selected button re-animates to selected, while an unselected one
    /// snaps to regular instantly.
    /// </summary>
    void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
    {
        m_data = data;


        if (m_data.IsEnabled())
        {
            m_challenge_count.text = m_data.GetLabel();
            m_challenge_title.text = m_data.GetLabel3();

            //Completed Checkbox

            if (m_data.GetBool() == true)
            {
                // The animator jumps straight to the matching state, without the DisplayComplete
                // transition that PlayCheckMark plays.
                DoCheckboxCompleteAnim();
            }
            else
            {
                DoCheckboxNotCompletedAnim();
            }


            if(m_overlaping_button_anim_sys.GetSelected())
            {
                set_state_to_selected(false);
            }
            else
            {
                set_state_to_regular(true);
            }
        }
        else
        {
            set_state_to_disabled(true);
        }

        gameObject.SetActive(m_data.IsVisible());
    }

    

    void IMachListable<IMachMenuButtonDisplayable>.OnSelected()
    {
        set_state_to_selected(false);
    }

    IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted()
    {
        yield return m_overlaping_button_anim_sys.OnInteracted();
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

    /// <summary>
    /// Uses m_anim_system, which is not declared in this class and so comes from AMachVisual.
    /// </summary>
    public IEnumerator PlayCheckMark()
    {
        // Plays the DisplayComplete state once and waits for the transition through m_anim_system.
        DORNEMEXAnimator checkmark_anim = new DORNEMEXAnimator(m_passed_animator, "DisplayComplete", loop:false);
        yield return m_anim_system.PlayTransition(checkmark_anim, false);
        
    }

    public void DoCheckboxCompleteAnim()
    {
        m_passed_animator.Play("Completed");
    }

    public void DoCheckboxNotCompletedAnim()
    {
        m_passed_animator.Play("NotCompleted");
    }
}

}
