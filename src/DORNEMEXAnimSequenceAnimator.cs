/*
 * Adapts a DORNEMEXAnimator into a sequence block. With blocks_until_done true, Animate waits for
 * the animator's coroutine to end. Otherwise it starts the coroutine and returns, so the sequence
 * moves on while it plays.
 */
using DORNEMEX.Utility.Coroutines;
using System.Collections;

class DORNEMEXAnimSequenceAnimator : IAnimatableSequenceBlock
{
    DORNEMEXAnimator m_anim;
    bool launch_as_a_coroutine;

    public DORNEMEXAnimSequenceAnimator(DORNEMEXAnimator anim, bool blocks_until_done = true)
    {
        m_anim = anim;
        launch_as_a_coroutine = blocks_until_done;
    }

    public void Init()
    {
    }

    public IEnumerator Animate()
    {
        if(launch_as_a_coroutine)
            yield return DORNEMEXCoroutine.StartCoroutine(m_anim.Animate());
        else
            DORNEMEXCoroutine.StartCoroutine(m_anim.Animate());
    }

    public void SkipToEnd()
    {
        m_anim.SkipToEnd();
    }
}
