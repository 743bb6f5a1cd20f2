/*
 * Plays Animator states to show or hide this object's UI, as a coroutine driven by
 * StartTransition. OnEnable builds one animator wrapper for each non-empty serialized state name.
 * StartTransition picks the on or off wrapper, activates the object before an on transition and
 * deactivates it after an off transition. An instant transition skips both the overlap wait and
 * the sound.
 */
using System.Collections;
using DORNEMEX.AudioSystem;
using UnityEngine;
using Overlay;

// Play's a laydown typical to a Mach overlay.
public class MachVisualComponent : VisualComponent 
{
    // Serialize
    [SerializeField] string m_transition_on_state_name;
    /// <summary>
    /// An empty name leaves the matching wrapper null, and that direction then only toggles the
    /// object's active state.
    /// </summary>
    [SerializeField] string m_transition_off_state_name;
    /// <summary>
    /// When set, a non-instant on transition waits frame by frame until the visual manager reports
    /// that nothing is transitioning off.
    /// </summary>
    [SerializeField] bool m_dont_overlap;
    [SerializeField] bool m_play_sound;

    // Members
    protected DORNEMEXAnimationSystem m_anim_system = new DORNEMEXAnimationSystem();
    DORNEMEXAnimator m_transition_on;
    DORNEMEXAnimator m_transition_off;

    public override IEnumerator StartTransition(Vis v, TransitionType tt)
    {
        bool is_transitioning_on = (v == Vis.On);

        // Don't bother transitioning off an object that's not on.
        if (gameObject.activeSelf == false && is_transitioning_on == false)
            yield break; // Bail

        // Activation has to come first so the Animator on this object can run the on state. It
        // also triggers OnEnable, which rebuilds the wrappers picked just below.
        if (is_transitioning_on)
            gameObject.SetActive(true);

        bool is_instant = (tt == TransitionType.Instant);
        var animator = is_transitioning_on ? m_transition_on : m_transition_off;

        if (animator != null)
        {
            if (is_instant)
            {
                yield return m_anim_system.PlayTransitionInstantly(animator);
            }
            else
            {
                if (is_transitioning_on && m_dont_overlap)
                {
                    var vm = Framework.Global().GetVisualManager();

                    // This polls once per frame with no timeout, so the wait lasts as long as any
                    // other visual is still going off.
                    while (vm.IsAnythingTransitioningOff())
                        yield return null;
                }

                // Play Sound
                if (m_play_sound & is_transitioning_on)
                {
                    OverlayHelper.PlaySound(UISound.InRaceUI);
                }

                yield return m_anim_system.PlayTransition(animator, is_instant);
            }
        }

        // Runs after the off animation finishes, or straight away when there is no off wrapper.
        if (is_transitioning_on == false)
            gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs on every enable, so the wrappers are rebuilt from the current state names each time the
    /// object becomes active.
    /// </summary>
    protected virtual void OnEnable()
    {
        var animation = GetComponent<Animator>();
					
        bool has_transition_on = ("" != m_transition_on_state_name);
        bool has_transition_off = ("" != m_transition_off_state_name);

        m_transition_on = has_transition_on ? new DORNEMEXAnimator(animation, m_transition_on_state_name, false) : null;
        m_transition_off = has_transition_off ? new DORNEMEXAnimator(animation, m_transition_off_state_name, false) : null;
    }
}
