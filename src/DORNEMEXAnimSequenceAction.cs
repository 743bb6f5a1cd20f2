/*
 * Wraps a callback as a sequence block that runs it once: Animate invokes it at once, and
 * SkipToEnd invokes it only if Animate has not run since Init.
 */
using System;
using System.Collections;

class DORNEMEXAnimSequenceAction : IAnimatableSequenceBlock
{
    bool has_animated;
    event Action m_action;

    public void Init()
    {
        has_animated = false;
    }

    public DORNEMEXAnimSequenceAction(Action action)
    {
        m_action = action;
    }

    public IEnumerator Animate()
    {
        has_animated = true;
        m_action();
        yield break;
    }

    public void SkipToEnd()
    {
        if(!has_animated)
            m_action();
    }
}
