/*
 * Screen fade that registers with the highlights controller in Start. RestartFade plays a
 * fade-out, runs the given action, then fades back in, and m_is_fading blocks overlapping fades.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VSReplayFader : MachVisualComponent
{
    private Animator m_animator;

    private DORNEMEXAnimator m_fade_out;

    private DORNEMEXAnimator m_fade_in;

    private bool m_is_fading = false;

    private const string ANIM_FADE_OUT = "FadeOut";

    private const string ANIM_FADE_IN = "FadeIn";

    void Start()
    {
        m_animator = GetComponent<Animator>();
        
        m_fade_out = new DORNEMEXAnimator(m_animator, ANIM_FADE_OUT);
        m_fade_in = new DORNEMEXAnimator(m_animator, ANIM_FADE_IN);
        
        DORNEMEXGameMaster.GetGlobal().GetReplayHighlightsController().SetReplayFader(this);
    }

    void Update()
    {
        
    }

    void OnDisable()
    {
        // Clears the flag so a sequence cut off by disabling does not block later fades.
        m_is_fading = false;
    }

    public void RestartFade(Action stuff_to_do)
    {
        // When the fader is inactive, the action runs at once with no fade.
        if (!isActiveAndEnabled)
        {
            stuff_to_do();
            return;
        }

        // While a fade runs, further calls are ignored and their action never runs.
        if (!m_is_fading)
        {
            DORNEMEXAnimSequence seq = new DORNEMEXAnimSequence(
                new List<IAnimatableSequenceBlock>() {
                    new DORNEMEXAnimSequenceAnimator(m_fade_out),
                    new DORNEMEXAnimSequenceAction(stuff_to_do),
                    new DORNEMEXAnimSequenceAnimator(m_fade_in),
                    new DORNEMEXAnimSequenceAction(delegate { m_is_fading = false; })
                }
            );

            m_is_fading = true;
            StartCoroutine(m_anim_system.PlayTransition(seq, false));
        }
    }
}
