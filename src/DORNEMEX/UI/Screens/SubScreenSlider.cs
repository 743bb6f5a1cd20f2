/*
 * Slides a sub screen in and out by playing named states on one Animator through a shared
 * animation system. Init must run before any other method here: it stores the system and builds
 * the slide sequences and the fixed on-screen and off-screen animators. Slide-off and slide-on
 * sequences each come in left and right versions.
 */
using System.Collections.Generic;
using UnityEngine;

using DORNEMEX;
using DORNEMEX.UI.MachUI;

namespace DORNEMEX.UI.Screens
{
public class SubScreenSlider : MonoBehaviour
{
    [SerializeField]
    private Animator m_anim;

    /// <summary>
    /// Stays null until Init runs; every public method here plays through it.
    /// </summary>
    private DORNEMEXAnimationSystem m_anim_sys;

    private DORNEMEXAnimSequence scroll_off_left;
    private DORNEMEXAnimSequence scroll_off_right;
    private DORNEMEXAnimSequence scroll_on_left;
    private DORNEMEXAnimSequence scroll_on_right;

    private DORNEMEXAnimator on_screen;
    private DORNEMEXAnimator off_screen;

    private DORNEMEXAnimSequence make_transition_off_seq (string name_of_anim) 
    {
        return new DORNEMEXAnimSequence(new List<IAnimatableSequenceBlock>() 
        {
            new DORNEMEXAnimSequenceAnimator(new DORNEMEXAnimator(m_anim, name_of_anim), true)
        });
    }

    /// <summary>
    /// The leading action calls MoveOffScreen, so each slide-on starts from the off-screen pose
    /// whatever the panel showed before.
    /// </summary>
    private DORNEMEXAnimSequence make_transition_on_seq (string name_of_anim) 
    {
        return new DORNEMEXAnimSequence(new List<IAnimatableSequenceBlock>() 
        {
            new DORNEMEXAnimSequenceAction(MoveOffScreen),
            new DORNEMEXAnimSequenceAnimator(new DORNEMEXAnimator(m_anim, name_of_anim), true)
        });
    }

    public void Init (DORNEMEXAnimationSystem anim_sys) 
    {
        m_anim_sys = anim_sys;
        scroll_off_left = make_transition_off_seq("SubScreenSlider_OffLeft");
        scroll_off_right = make_transition_off_seq("SubScreenSlider_OffRight");

        scroll_on_left = make_transition_on_seq("SubScreenSlider_OnLeft");
        scroll_on_right = make_transition_on_seq("SubScreenSlider_OnRight");

        on_screen = new DORNEMEXAnimator(m_anim, "SubScreenSlider_OnScreen");
        off_screen = new DORNEMEXAnimator(m_anim, "SubScreenSlider_OffScreen");
    }


    public void MoveOffScreen() 
    {
        m_anim_sys.PlayDecoration(off_screen);
    }

    public void MoveOnScreen() 
    {
        m_anim_sys.PlayDecoration(on_screen);
    }

    /// <summary>
    /// True picks the OffRight sequence and false picks OffLeft; AnimOn chooses between OnRight and
    /// OnLeft in the same way.
    /// </summary>
    public void AnimOff(bool right) 
    {
        m_anim_sys.PlayDecoration(right ? scroll_off_right : scroll_off_left);
    }

    public void AnimOn(bool right) 
    {
        m_anim_sys.PlayDecoration(right ? scroll_on_right : scroll_on_left);
    }
}
}
