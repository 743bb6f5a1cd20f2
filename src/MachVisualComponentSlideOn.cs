/*
 * Shows or hides this object's UI with fixed Animator states named slide_on and slide_off, as a
 * coroutine driven by StartTransition. Awake builds both animator wrappers once, so they are never
 * null after it has run. The object is activated before sliding on and deactivated after sliding
 * off. A non-instant on transition can wait for other visuals to finish going off and can play
 * UISound.Present.
 */
using System.Collections;
using DORNEMEX.AudioSystem;
using UnityEngine;
using Overlay;

// Play's a laydown typical to a Mach overlay.
public class MachVisualComponentSlideOn : VisualComponent 
{
    // Serialize
    [SerializeField] bool m_dont_overlap;
    /// <summary>
    /// Applies only to non-instant on transitions.
    /// </summary>
    [SerializeField] bool m_play_sound;

    const string m_transition_on_state_name = "slide_on";
    const string m_transition_off_state_name = "slide_off";

    const string m_transition_on_splitscreen_state_name = "splitscreen_slide_on";
    const string m_transition_off_splitscreen_state_name = "splitscreen_slide_off";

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

        // Must happen before playing slide_on, since an inactive object's Animator does not run.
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

                    // This polls each frame until the visual manager reports that nothing is
                    // transitioning off, with no upper limit on the wait.
                    while (vm.IsAnythingTransitioningOff())
                        yield return null;
                }

                // Play Sound
                if (m_play_sound & is_transitioning_on)
                {
                    OverlayHelper.PlaySound(UISound.Present);
                }

                yield return m_anim_system.PlayTransition(animator, is_instant);
            }
        }

        // Reached after slide_off completes, or immediately for an off transition on an object
        // that had no wrapper.
        if (is_transitioning_on == false)
            gameObject.SetActive(false);
    }

    /// <summary>
    /// Wrappers are built once per component, unlike the per-enable rebuild in MachVisualComponent.
    /// </summary>
    private void Awake()
    {
        var animation = GetComponent<Animator>();
		
        // Both flags are fixed at true, so both wrappers are always created here.
        bool has_transition_on = true;
        bool has_transition_off = true;

        m_transition_on = has_transition_on ? new DORNEMEXAnimator(animation, m_transition_on_state_name, false) : null;
        m_transition_off = has_transition_off ? new DORNEMEXAnimator(animation, m_transition_off_state_name, false) : null;
    }
}
