/*
 * Opens or closes a panel by playing the configured Animator state and the matching UI sound. It
 * then waits until layer 0 returns to the "Empty" state, and on close hides the panel.
 */
using System.Collections;
using UnityEngine;

using DORNEMEX;
using DORNEMEX.AudioSystem;

public class VSPanelHelper : VisualComponent
{
    [SerializeField] string m_open_anim;
    [SerializeField] string m_close_anim;

    public override IEnumerator StartTransition(Overlay.Vis v, Overlay.TransitionType tt)
    {
        bool should_open = v == Overlay.Vis.On;
        bool instant = tt == Overlay.TransitionType.Instant;
        // Closing a panel that is already inactive does nothing.
        if (!gameObject.activeSelf && !should_open)
        {
            yield break;
        }

        var anim = GetComponent<Animator>();

        if (should_open)
        {
            gameObject.SetActive(true);
        }

        // Instant transitions still play the animation, at 100 times speed.
        anim.speed = instant ? 100 : 1;
        anim.Play(should_open ? m_open_anim : m_close_anim);
        if (should_open)
        {
            Overlay.OverlayHelper.PlaySound(UISound.InRaceUI);
        }
        else
        {
            Overlay.OverlayHelper.PlaySound(UISound.Unpresent);
        }
        AnimatorStateInfo anim_state;
        do
        {
            // The first check comes one frame after Play, and each later check one frame after the
            // last.
            yield return null;
            anim_state = anim.GetCurrentAnimatorStateInfo(0);
        }
        while (anim_state.shortNameHash != Animator.StringToHash("Empty"));

        if (!should_open)
        {
            gameObject.SetActive(false);
        }
    }
}
