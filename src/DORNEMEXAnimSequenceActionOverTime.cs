/*
 * Sequence block that calls a callback every frame for a set time with normalized progress, then
 * once with 1. Animate runs the timing loop through DORNEMEXCoroutine and waits for it, while
 * SkipToEnd calls with 1 and flags the loop to stop, after which the loop makes its own final call
 * with 1.
 */
using DORNEMEX.Utility.Coroutines;
using System;
using System.Collections;
using UnityEngine;

class DORNEMEXAnimSequenceActionOverTime : IAnimatableSequenceBlock
{
    float function_time;
    bool m_skip_to_end;
    event Action<float> m_action;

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

            // For example, 0.5 s into 2 s passes 0.25. The value stays below 1 here because the
            // loop test uses the same frame's Time.time.
            m_action(get_time_passed(start_time) / function_time);
            yield return null;
        }
        while(get_time_passed(start_time) < function_time);

        m_action(1.0f);
    }

    public DORNEMEXAnimSequenceActionOverTime(float seconds_to_call_function, Action<float> action)
    {
        function_time = seconds_to_call_function;
        m_action = action;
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
        m_action(1.0f);
        m_skip_to_end = true;
    }
}
