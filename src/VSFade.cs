/*
 * Implements the overlay fade transition by stepping an alpha on a handle that is allocated once,
 * on first use, from a serialized VSActualFade. Alpha 1 is the On, covered state, the value
 * ForceBlack sets. StartTransition is a coroutine that either sets the target alpha at once or
 * moves from the fader's current alpha toward it, one frame at a time.
 */
using UnityEngine;
using Overlay;

public class VSFade : VisualComponent
{
    [SerializeField]
    VSActualFade                        m_actual_fader;
    VSActualFade.VSFadeHandle           m_fh;

    bool                                m_pause;
    float                               m_fade_duration;

    float m_min_audio_level;

    const float MIN_PLAUSIBLE_FADE_DURATION = 0.01f;

    void init_fade_handle()
    {
        if( m_fh == null ) m_fh = m_actual_fader.AllocHandle();
    }

    public static float FadeDuration()
    {
        return 0.5f;
    }


    public override System.Collections.IEnumerator StartTransition( Vis v, TransitionType tt )
    {
        init_fade_handle();
        // A duration that was never set is zero, so it falls back to 0.5 seconds.
        if( m_fade_duration < MIN_PLAUSIBLE_FADE_DURATION ) m_fade_duration = FadeDuration();
        var target_on = v == Vis.On;
        var instant = tt == TransitionType.Instant;
        var target_alpha = target_on ? 1.0f : 0.0f;

        m_fh.SetMinAudioLevel(m_min_audio_level);

        if ( instant )
        {
            m_fh.Set( target_alpha );
            yield break;
        }

        m_fh.Set( m_actual_fader.GetAlpha() );
        while (true)
        {
            var alpha = DORNEMEXMath.Bound( m_fh.Get(), 0f, 1f );
            if ( m_pause )
            {
                // MomentaryPause costs one extra frame; the step then continues from the alpha
                // read before the pause.
                m_pause = false;
                yield return null;
            }
            // Duration is the time for a full 0-to-1 sweep: 0.5 s gives 2 units per second, about
            // 0.033 per frame at 60 fps, so roughly 30 frames.
            var seconds_per_unit = m_fade_duration;
            var units_per_second = 1f / seconds_per_unit;
            var shift_amount = Time.deltaTime * units_per_second;
            if ( target_alpha > alpha )
            {
                alpha += shift_amount;
            }
            else if ( target_alpha < alpha )
            {
                alpha -= shift_amount;
            }
            // Stops once a limit is reached, clamping any overshoot and waiting one more frame
            // after the final Set.
            if (alpha <= 0f || alpha >= 1f)
            {
                alpha = DORNEMEXMath.Bound( alpha, 0f, 1f );
                m_fh.Set(alpha);
                yield return null;
                yield break;
            }
            m_fh.Set( alpha );
            yield return null;
        }
    }

    public void SetFadeDuration ( float t )
    {
        m_fade_duration = DORNEMEXMath.Max( MIN_PLAUSIBLE_FADE_DURATION, t );
    }

    public void SetMinAudioLevel( float f ) { m_min_audio_level = f; }

    public void MomentaryPause()
    {
        m_pause = true;
    }

    public void ForceBlack()
    {
        init_fade_handle();
        m_fh.Set(1.0f);
    }
}
