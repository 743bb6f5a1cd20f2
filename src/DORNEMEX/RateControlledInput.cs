/*
 * Moves a value toward the target passed to each UpdateVal call by at most a fixed step per call,
 * with separate step sizes for rising and falling, and keeps the result within 0 to 1.
 */
using UnityEngine;



namespace DORNEMEX {
public class RateControlledInput 
{
    public RateControlledInput(float inc_time,
                               float dec_time,
                               float rate_f)
    {
        m_val = 0.0f;
        m_inc_params = new UpdateParams(inc_time, rate_f);
        m_dec_params = new UpdateParams(dec_time, rate_f);
    }



    public void UpdateVal(float new_val)
    {
        float cur = m_val;
        UpdateParams p;
        float sign = 1.0f;
        if ( new_val > cur )
        {
            p = m_inc_params;
        }
        else
        {
            p = m_dec_params;
            sign = -1.0f;
        }
        float d = new_val - cur;
        float d_max = (p.rate * sign);
        // Magnitudes are compared so the same test serves both directions, and the sign sets which
        // way the capped step goes.
        if ( Mathf.Abs(d) > Mathf.Abs(d_max) ) 
        {
            d = d_max;
        }
        m_val = Mathf.Clamp01(cur + d);
    }



    public float GetVal()
    {
        return m_val;
    }



    private struct UpdateParams
    {
        public readonly float rate;
        public UpdateParams(float time, float rate_f)
        {
            // A zero time gives a step of rate_f, which is a full 0 to 1 jump when rate_f is 1.
            if ( Mathf.Approximately(time, 0.0f) ) 
            {
                rate = 1.0f;
            }
            else 
            {
                // With time 0.5, a fixedDeltaTime of 0.02 and rate_f 1, the step is 0.04, so going
                // from 0 to 1 takes 25 calls.
                rate = (1.0f / time) * Time.fixedDeltaTime;
            }
            rate *= rate_f;
        }
    }
    private UpdateParams m_inc_params;
    private UpdateParams m_dec_params;
    private float m_val;
}

}
