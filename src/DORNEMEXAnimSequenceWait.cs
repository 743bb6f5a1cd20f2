/*
 * Sequence block that pauses for a set number of seconds of Time.time. Animate runs the wait loop
 * through DORNEMEXCoroutine and yields until it ends. SkipToEnd sets a flag the loop checks each
 * frame, so the wait stops on the next frame. Init clears the flag so the block can be reused.
 */
using DORNEMEX.Utility.Coroutines;
using System.Collections;
using UnityEngine;

class DORNEMEXAnimSequenceWait : IAnimatableSequenceBlock
{
    float wait_time;
    bool m_skip_to_end;

    float get_time_passed(float start_time)
    {
        return Time.time - start_time;
    }

    IEnumerator wait_for_seconds()
    {
        float start_time = Time.time;
        do
        {
            if(m_skip_to_end)
                break;

            yield return null;
        }
        while(get_time_passed(start_time) < wait_time);
    }

    public DORNEMEXAnimSequenceWait(float seconds_to_wait)
    {
        wait_time = seconds_to_wait;
    }

    public void Init()
    {
        m_skip_to_end = false;
    }

    public IEnumerator Animate()
    {
        yield return DORNEMEXCoroutine.StartCoroutine(wait_for_seconds());
    }

    public void SkipToEnd()
    {
        m_skip_to_end = true;
    }
}
