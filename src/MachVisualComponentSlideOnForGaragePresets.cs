/*
 * Shows a slide_on/slide_off highlight while the garage setup selected for one player is in a
 * serialized list of setup indices. Update calls update_state every frame; it asks the garage
 * setup manager for that player's selected index and plays an animation only when the result
 * changes, tracking what is shown in m_is_active. StartTransition only activates the object for
 * Vis.On; for Vis.Off it plays slide_off if the highlight was shown and then deactivates the
 * object. OnEnable clears m_is_active, so a fresh enable replays slide_on if the setup already
 * matches.
 */
using System.Collections;
using DORNEMEX.AudioSystem;
using UnityEngine;
using Overlay;

// Play's a laydown typical to a Mach overlay.
public class MachVisualComponentSlideOnForGaragePresets : VisualComponent 
{
    /// <summary>
    /// The player whose selection is checked; it stays 0 until SetSelectedPlayer is called.
    /// </summary>
    int player_idx;
    /// <summary>
    /// True while the slide_on state is the one last played.
    /// </summary>
    bool m_is_active;

    // Serialize
    [SerializeField] int[] setup_idxs_that_select;

    /// <summary>
    /// Takes effect on the next update_state, which comes within one frame while the object is
    /// enabled.
    /// </summary>
    public void SetSelectedPlayer(int idx)
    {
        player_idx = idx;
    }

    const string m_transition_on_state_name = "slide_on";
    const string m_transition_off_state_name = "slide_off";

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

        if (is_transitioning_on)
            gameObject.SetActive(true);
    
        {
            bool is_instant = (tt == TransitionType.Instant);

            // Only the off direction animates here. Turning on just activates the object, and
            // OnEnable and Update decide whether to slide on.
            if (v == Vis.Off)
            {
                if (m_is_active && m_transition_off != null)
                    yield return m_anim_system.PlayTransition(m_transition_off, is_instant);
            }
        }

        if (is_transitioning_on == false)
            gameObject.SetActive(false);
    }

    /// <summary>
    /// For example, with setup_idxs_that_select = {1, 3} and the player's selected setup at 3, the
    /// loop matches at i = 1 and returns true. An empty list always returns false.
    /// </summary>
    bool should_enable()
    {
        var provider = DORNEMEXProviderManager.GetGlobal().GetGarageSetupManager();

        int idx = provider.GetSelectedSetupIdx(player_idx);

        for (int i = 0; i < setup_idxs_that_select.Length; ++i)
        {
            if (setup_idxs_that_select[i] == idx)
                return true;
        }

        return false;
    }

    /// <summary>
    /// PlayDecoration is used in both directions, and m_is_active follows anim_on even when the
    /// wrapper is null.
    /// </summary>
    void transition_anim(bool anim_on)
    {
        var anim = anim_on ? m_transition_on : m_transition_off;

        if (anim != null)
        {
            // This bypasses the "smooth" blend state so it looks completely instant.
            // It's also more performant apparently because it skips a lot.
            m_anim_system.PlayDecoration(anim);
        }

        m_is_active = anim_on;
    }

    /// <summary>
    /// Acts only on a change: a match while inactive plays slide_on, no match while active plays
    /// slide_off, and an unchanged state does nothing. Calling this every frame therefore never
    /// restarts an animation.
    /// </summary>
    void update_state()
    {
        bool enable = should_enable();

        // On-Off or Off-On
        if (enable && m_is_active == false)
            transition_anim(true);
        else if (enable == false && m_is_active)
            transition_anim(false);
    }

    /// <summary>
    /// Unity runs Awake before the first OnEnable, so the wrappers exist by the time OnEnable calls
    /// update_state.
    /// </summary>
    private void Awake()
    {
        var animation = GetComponent<Animator>();
		
        bool has_transition_on = true;
        bool has_transition_off = true;

        m_transition_on = has_transition_on ? new DORNEMEXAnimator(animation, m_transition_on_state_name, false) : null;
        m_transition_off = has_transition_off ? new DORNEMEXAnimator(animation, m_transition_off_state_name, false) : null;
    }

    /// <summary>
    /// Clearing the flag first means a matching setup always triggers slide_on on enable, whatever
    /// state the previous activation left behind.
    /// </summary>
    void OnEnable()
    {
        m_is_active = false;
        update_state();
    }

    /// <summary>
    /// Polls every frame, since nothing in this class is notified when the selected setup changes.
    /// </summary>
    void Update()
    {
        update_state();
    }
}
