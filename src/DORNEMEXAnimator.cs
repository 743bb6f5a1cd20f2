/*
 * Plays one named state on a Unity Animator's base layer as an IAnimatable. Animate starts the
 * state at time 0 and yields frames until the base layer's current state reaches normalized time
 * 1, the animator is gone, or SkipToEnd is called. A looping instance waits only for the skip.
 * SkipToEnd jumps the state to its end and forces an update so the final pose applies at once.
 */
using UnityEngine;

public class DORNEMEXAnimator : IAnimatable
{
    const int BASE_LAYER = 0;
    Animator m_animator;
    int m_anim_hash;
    bool m_loop;
    bool m_skip_to_end_called = false;
    bool m_has_started = false;

	/// <summary>
	/// A missing animator counts as done. An object inactive in the hierarchy, or one not yet
	/// started, does not.
	/// </summary>
	static bool animator_is_done(Animator our_animator, bool has_started, int anim_hash)
	{
		// hack to avoid nulls
		return (our_animator == null) || (our_animator.gameObject.activeInHierarchy && has_started && our_animator.GetCurrentAnimatorStateInfo(BASE_LAYER).normalizedTime >= 1.0f);
	}

    public DORNEMEXAnimator(Animator animator, string state_name, bool loop = false)
    {
        m_animator = animator;
        m_anim_hash = Animator.StringToHash(state_name);
        m_loop = loop;

        m_skip_to_end_called = false;
    }
    public System.Collections.IEnumerator Animate()
    {
        m_skip_to_end_called = false;

        m_animator.Play(m_anim_hash, BASE_LAYER, 0.0f);
        // have to wait for the playing to start - otherwise if this animator is the first thing
        // waited on, it might exit "Animate" before the animation is even played
        bool is_done = false;
        do
        {
            yield return null;
            m_has_started = true;

			if (m_skip_to_end_called)
			{
				break;
			}
            is_done = animator_is_done(m_animator, m_has_started, m_anim_hash);
        }
        while (m_loop || (!is_done));
	}

    public bool IsDone()
    {
        // A looping instance reports done only after SkipToEnd.
        return m_loop ? m_skip_to_end_called : animator_is_done(m_animator, m_has_started, m_anim_hash);
    }

    public void SkipToEnd()
    {
        m_skip_to_end_called = true;
        m_has_started = true;
        if(m_animator.isActiveAndEnabled)
        {
            m_animator.Play(m_anim_hash, BASE_LAYER, 1.0f);
            m_animator.Update(0.0f);
        }
    }
}
