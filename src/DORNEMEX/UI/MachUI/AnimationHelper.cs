/*
 * Helpers for Unity UI transitions that play a named Animator state on a set of components, either
 * all at once or as a staggered cascade. Both ParallelTransition and CascadeTransition turn the
 * components into coroutines, append the caller's controller work, and yield on
 * ParallelCoroutine.StartCoroutine with that list. Each component is filtered through
 * has_animation, so a component with no Animator, a disabled Animator, or no matching state is
 * skipped rather than treated as an error.
 */
using DORNEMEX.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DORNEMEX.UI.MachUI
{

public class AnimationHelper {

    /// <summary>
    /// Animator state names passed as anim_state; has_animation looks each one up by
    /// Animator.StringToHash on layer 0 only.
    /// </summary>
    public const string SCREEN_TRANSITION_ON = "ScreenTransitionOn";
    public const string SCREEN_TRANSITION_OFF = "ScreenTransitionOff";
    public const string SCREEN_TRANSITION_ON_ALT = "ScreenTransitionOnAlt";
    public const string SCREEN_TRANSITION_OFF_ALT = "ScreenTransitionOffAlt";

    public const string VISUAL_TRANSITION_ON = "VisualTransitionOn";
    public const string VISUAL_TRANSITION_OFF = "VisualTransitionOff";

    public const string VISUAL_ON_SELECT = "VisualOnSelected";
    public const string VISUAL_ON_DESELECT = "VisualOnDeselected";
    public const string VISUAL_ON_INTERACT = "VisualOnInteract";

    /// <summary>
    /// The controller work is added after the animation coroutines, so it sits at the end of the
    /// list given to ParallelCoroutine.StartCoroutine; the outer coroutine resumes only when that
    /// call's yield completes.
    /// </summary>
    public static IEnumerator ParallelTransition<T>(DORNEMEXAnimationSystem anim_system, List<T> components, Func<IEnumerator> controller_transition_work, string animation_state) where T : Component
    {
        List<IEnumerator> coroutines = FindAnimations(anim_system, components, animation_state);

        // Start the controller work last, so that it takes priority over the screen animations
        coroutines.Add(controller_transition_work());
        yield return ParallelCoroutine.StartCoroutine(coroutines);
    }



    /// <summary>
    /// Because MaybePlayAnimation is an iterator, none of its checks run here; the
    /// activeInHierarchy and Animator checks happen on first MoveNext, so they see object state at
    /// playback time. A null list gives an empty list.
    /// </summary>
    public static List<IEnumerator> FindAnimations<T>(DORNEMEXAnimationSystem anim_system, List<T> components, string animation_state) where T : Component
    {
        List<IEnumerator> futures = new List<IEnumerator>();
        if (components != null)
        {
            for (int i = 0; i < components.Count; ++i)
            {
                futures.Add(MaybePlayAnimation(anim_system, components[i], animation_state));
            }
        }
        return futures;
    }

    /// <summary>
    /// For every component that has the state, the sequence gets one animator block followed by one
    /// wait of delay, so three animated components with delay 0.1 give six blocks: anim, wait 0.1,
    /// anim, wait 0.1, anim, wait 0.1. Skipped components add no wait. Unlike FindAnimations,
    /// components must not be null.
    /// </summary>
    public static IEnumerator CascadeTransition<T>(DORNEMEXAnimationSystem anim_system, List<T> components, Func<IEnumerator> controller_transition_work, string anim_state, float delay) where T : Component
    {
        List<IAnimatableSequenceBlock> anim_blocks = new List<IAnimatableSequenceBlock>();

        // Build a sequence of animation calls into anim_blocks
        for (int i = 0; i < components.Count; ++i)
        {
            Animator anim = components[i].GetComponent<Animator>();
            if (anim != null && has_animation(anim, anim_state))
            {
                DORNEMEXAnimator new_anim = new DORNEMEXAnimator(anim, anim_state, false);
                anim_blocks.Add(new DORNEMEXAnimSequenceAnimator(new_anim, false));
                anim_blocks.Add(new DORNEMEXAnimSequenceWait(delay));
            }
        }

        // Spawn the cascade, and run it in parallel with other transition work in the controller
        List<IEnumerator> coroutines = new List<IEnumerator>();
        if (anim_blocks != null)
        {
            coroutines.Add(do_cascade(anim_system, new DORNEMEXAnimSequence(anim_blocks, false)));
        }

        // Start the controller work last, so that it takes priority over the screen animations
        coroutines.Add(controller_transition_work());
        yield return ParallelCoroutine.StartCoroutine(coroutines);
    }

    static IEnumerator do_cascade(DORNEMEXAnimationSystem anim_system, DORNEMEXAnimSequence anim_seq)
    {
        yield return anim_system.PlayTransition(anim_seq, false);
    }

    static IEnumerator play_animation(DORNEMEXAnimationSystem anim_system, Animator animator, string anim_state)
    {
        DORNEMEXAnimator new_anim = new DORNEMEXAnimator(animator, anim_state, false);
        yield return anim_system.PlayTransition(new_anim, false);
    }

    /// <summary>
    /// Checks only layer 0 of the controller and requires isActiveAndEnabled, so a state on another
    /// layer or on a disabled Animator counts as absent.
    /// </summary>
    static bool has_animation(Animator animator, string anim_state)
    {
        int hash = Animator.StringToHash(anim_state);
        return animator != null && animator.isActiveAndEnabled && animator.HasState(0, hash);
    }

    /// <summary>
    /// If the object is inactive in the hierarchy or lacks the state, the coroutine ends without
    /// yielding anything.
    /// </summary>
    public static IEnumerator MaybePlayAnimation(DORNEMEXAnimationSystem anim_system, Component c, string anim_state)
    {
        if (c.gameObject.activeInHierarchy)
        {
            Animator anim = c.GetComponent<Animator>();
            if (anim != null && has_animation(anim, anim_state))
            {
                yield return play_animation(anim_system, anim, anim_state);
            }
        }
    }

    /// <summary>
    /// Plays at most one state: anim_state when present, otherwise alt_anim_state; if neither
    /// exists nothing plays.
    /// </summary>
    public static IEnumerator MaybePlayAnimation(DORNEMEXAnimationSystem anim_system, Component c, string anim_state, string alt_anim_state)
    {
        if (c.gameObject.activeInHierarchy)
        {
            Animator anim = c.GetComponent<Animator>();
            if (anim != null)
            {
                if (has_animation(anim, anim_state))
                {
                    yield return play_animation(anim_system, anim, anim_state);
                }
                else if (has_animation(anim, alt_anim_state))
                {
                    yield return play_animation(anim_system, anim, alt_anim_state);
                }
            }

        }
    }

} // class AnimationHelper

} // namespace DORNEMEX.UI.MachUI
