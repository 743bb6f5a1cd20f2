/*
 * Tracks two kinds of running IAnimatable. Transitions are awaited by a caller and can be skipped.
 * Decorations run in the background until they are done or stopped. A transition stays in
 * m_transitions for as long as play_transition runs, together with its skip flag and earliest skip
 * time. Decorations are started through DORNEMEXCoroutine and stay in m_decorations until
 * AnimationUpdate drops finished ones or StopDecoration skips and removes them.
 */
using DORNEMEX.AudioSystem;
using DORNEMEX.Utility.Coroutines;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DORNEMEXAnimationSystem
{
    List<IAnimatable> m_decorations = new List<IAnimatable>();

    /// <summary>
    /// Earliest skip time is the start plus the delay. For example, a start at Time.time 10 with a
    /// 0.5 s delay allows skipping only once Time.time passes 10.5.
    /// </summary>
    public class TransitionClass
    {
        public IAnimatable m_animation;
        public bool        m_skippable;
        public float       m_time_we_can_skip;
        float              m_time_started;

        public TransitionClass(IAnimatable anim, bool skippable, float seconds_before_skip)
        {
            m_animation = anim;
            m_skippable = skippable;
            m_time_started = Time.time;
            m_time_we_can_skip = m_time_started + seconds_before_skip;
        }
    }
    List<TransitionClass> m_transitions = new List<TransitionClass>();
    /// <summary>
    /// The entry exists only while the animation runs. If KillAllAnimations already removed it,
    /// Remove finds nothing and changes nothing.
    /// </summary>
    IEnumerator play_transition(IAnimatable anim, bool allows_skipping, float seconds_before_skip)
    {
        var new_anim = new TransitionClass(anim, allows_skipping, seconds_before_skip);
        m_transitions.Add(new_anim);

        yield return anim.Animate();

        m_transitions.Remove(new_anim);
    }
    int get_transition_idx(IAnimatable anim)
    {
        for(int i = m_transitions.Count - 1; i >= 0; i--)
            if(m_transitions[i].m_animation == anim)
                return i;

        return -1;
    }
    void remove_transition_idx(int idx)
    {
        m_transitions.RemoveAt(idx);
    }
    void play_decoration(IAnimatable anim)
    {
        // if already in list - stop it and then restart it
        if(m_decorations.Contains(anim))
            StopDecoration(anim);

        m_decorations.Add(anim);
        DORNEMEXCoroutine.StartCoroutine(anim.Animate());
    }

    bool is_decoration_playing(IAnimatable anim)
    {
        return m_decorations.Contains(anim);
    }
    int get_decoration_idx(IAnimatable anim)
    {
        for(int i = m_decorations.Count - 1; i >= 0; i--)
            if(m_decorations[i] == anim)
                return i;

        return -1;
    }
    void remove_decoration_idx(int idx)
    {
        m_decorations.RemoveAt(idx);
    }
    /// <summary>
    /// Skips every transition that is skippable and past its delay, newest first, and returns
    /// whether any was skipped. The test is strict, so even a zero delay needs Time.time to move
    /// past the start.
    /// </summary>
    bool press_skip_button()
    {
        bool ret_val = false;
        for(int i = m_transitions.Count - 1; i >= 0; i--)
        {
            if(m_transitions[i].m_skippable && Time.time > m_transitions[i].m_time_we_can_skip)
            {
                m_transitions[i].m_animation.SkipToEnd();
                ret_val = true;
            }
        }
        return ret_val;
    }

    public IEnumerator PlayTransition(IAnimatable anim, bool allows_skipping = true)
    {
        yield return play_transition(anim, allows_skipping, 0);
    }
    public IEnumerator PlayTransitionWithSkipDelay(IAnimatable anim, float seconds_before_skip)
    {
        yield return play_transition(anim, true, seconds_before_skip);
    }

    /// <summary>
    /// Waits one frame before skipping so that Time.time is past the zero-delay start time. The
    /// skip applies to every eligible transition, not only this one.
    /// </summary>
    public IEnumerator PlayTransitionInstantly(IAnimatable anim)
    {
        DORNEMEXCoroutine.StartCoroutine(play_transition(anim, true, 0));

        yield return null;
        yield return press_skip_button();
    }
    public void PlayDecoration(IAnimatable anim)
    {
        play_decoration(anim);
    }
    public bool IsDecorationPlaying(IAnimatable anim)
    {
        return is_decoration_playing(anim);
    }
    /// <summary>
    /// Unknown animations are ignored. Known ones are skipped to their end before being removed.
    /// </summary>
    public void StopDecoration(IAnimatable anim)
    {
        var idx = get_decoration_idx(anim);
        if(idx >= 0)
		{
            anim.SkipToEnd();
            remove_decoration_idx(idx);
        }
    }
    public void StopAllDecorations()
    {
        for(int i = m_decorations.Count - 1; i >= 0; i--)
        {
            StopDecoration(m_decorations[i]);
        }
    }
    /// <summary>
    /// Skips and unregisters every transition, whatever its skippable flag or delay. The loop goes
    /// backward because entries are removed as it runs.
    /// </summary>
    public void KillAllAnimations()
    {
        StopAllDecorations();
        for(int i = m_transitions.Count - 1; i >= 0; i--)
        {
            var anim = m_transitions[i].m_animation;
            var idx = get_transition_idx(anim);
            if(idx >= 0)
            {
                anim.SkipToEnd();
                remove_transition_idx(idx);
            }
		}
    }
    /// <summary>
    /// Must be called regularly to drop finished decorations. A looping DORNEMEXAnimator never
    /// reports done, so it stays until stopped.
    /// </summary>
    public void AnimationUpdate()
    {
        for(int i = m_decorations.Count - 1; i >= 0; i--)
        {
            if(m_decorations[i].IsDone())
            {
                remove_decoration_idx(i);
            }
        }
    }
    public bool PressSkipButton()
    {
        return press_skip_button();
    }

    /// <summary>
    /// The skip runs before the new transition is registered, so this call never skips the new one.
    /// </summary>
    public bool PressSkipButtonAndPlayTransition(IAnimatable anim, bool is_skippable)
    {
        var ret_val = press_skip_button();
        DORNEMEXCoroutine.StartCoroutine(play_transition(anim, is_skippable, 0));

        return ret_val;
    }
}
