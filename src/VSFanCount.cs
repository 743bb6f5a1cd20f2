/*
 * Runs the fan-count results panel as a frame-driven state machine. It waits m_enter_delay and
 * triggers the slide in, waits for the animator to return to Idle plus m_post_slide_delay, then
 * steps the shown count toward the total. After that it waits m_exit_delay and slides out, then
 * after Idle again and m_continue_display_delay it raises the flag that callers poll through
 * ShouldShowContinuePrompt. The boolean flags mark finished phases, and m_time_passed is a single
 * timer reset at each phase change. PleaseSkipAnimations ends every wait on the next frame, jumps
 * the count to the total and silences the present and unpresent sounds.
 */
using UnityEngine;
using TMPro;

public class VSFanCount : MonoBehaviour
{
    TextMeshProUGUI         m_fan_count_text;
    Animator                m_animator;

    bool m_should_show_continue_prompt;

    [SerializeField]
    float                   m_enter_delay;
    [SerializeField]
    float                   m_post_slide_delay;
    [SerializeField]
    float                   m_exit_delay;
    [SerializeField]
    float                   m_continue_display_delay;

    //  The number of ticks that occur throughout the count
    [SerializeField]
    int                     m_fan_count_ticks;

    //  State Flags
    float                               m_time_passed;
    bool                                m_slide_started;
    bool                                m_count_started;
    bool                                m_slide_out_started;
    bool                                m_should_quickly_finish_animation;
    int                                 m_init_fan_count;
    int                                 m_current_fan_count;
    int                                 m_total_fan_count;
    /// <summary>
    /// Amount added per frame during the count. OnEnable sets it to the increment divided by
    /// m_fan_count_ticks using integer division, so an increment of 1000 over 20 ticks gives 50 per
    /// frame.
    /// </summary>
    int m_fan_increment;

    //  Animation Keys
    const string                        ANIM_PRE_SLIDE_IN_TRIG          = "PreSlideIn";
    const string                        ANIM_SLIDE_IN_TRIG              = "SlideIn";
    const string                        ANIM_SLIDE_OUT_TRIG             = "SlideOut";
    const string                        ANIM_SKIP_BOOL                  = "PleaseSkipAnimations";
    const string                        ANIM_PRE_SLIDE_IN_STATE         = "PreFanCountSlideIn";
    const string                        ANIM_SLIDE_IN_STATE             = "FanCountSlideIn";
    const string                        ANIM_IDLE_STATE                 = "Idle";

    /// <summary>
    /// Resets the phase flags, the skip request and the timer, but not the counts, so Activate
    /// restarts the phases without reading the fan total again.
    /// </summary>
    void init_vals()
    {
        m_should_quickly_finish_animation = false;
        m_should_show_continue_prompt = false;
        m_slide_started = false;
        m_count_started = false;
        m_slide_out_started = false;
        m_time_passed = 0f;
    }

    void update_fan_count_text( int fan_count )
    {
        // N0 adds group separators and no decimals, so 12345 becomes 12,345 under an English
        // culture.
        m_fan_count_text.text = string.Format( "{0:N0}", fan_count );
    }

    public void PleaseSkipAnimations()
    {
        m_should_quickly_finish_animation = true;
    }

    public bool ShouldShowContinuePrompt()
    {
        return m_should_show_continue_prompt;
    }

    public void Activate()
    {
        init_vals();
    }

    void Awake()
    {
        m_fan_count_text = VSUtil.FindChildComponent< TextMeshProUGUI >( gameObject, "FanCountText" );
        m_animator = GetComponent< Animator >();
    }

    void OnEnable()
    {
        init_vals();
        var fan_tracker = DORNEMEX.GameState.GSProxy.gameState.GetFans();
        m_init_fan_count = fan_tracker.GetFanCount();
        m_current_fan_count = m_init_fan_count;
        int fan_increment = 0;
        // The animator gets the skip flag before the pre-slide-in trigger fires.
        m_animator.SetBool( ANIM_SKIP_BOOL, m_should_quickly_finish_animation );
        m_animator.SetTrigger( ANIM_PRE_SLIDE_IN_TRIG );
        m_total_fan_count = m_init_fan_count + fan_increment;
        m_fan_increment = fan_increment / m_fan_count_ticks;
        update_fan_count_text( m_current_fan_count );
    }

    void Update()
    {
        if( !m_slide_started )
        {
            m_time_passed += Time.deltaTime;
            if( m_should_quickly_finish_animation || m_time_passed >= m_enter_delay )
            {
                m_time_passed = 0f;
                m_animator.SetBool( ANIM_SKIP_BOOL, m_should_quickly_finish_animation );
                m_animator.SetTrigger( ANIM_SLIDE_IN_TRIG );
                m_slide_started = true;
                if( !m_should_quickly_finish_animation )
                {
                    Overlay.OverlayHelper.PlaySound( DORNEMEX.AudioSystem.UISound.Present );
                }
            }
        }

        else if( m_animator.GetCurrentAnimatorStateInfo( 0 ).IsName( ANIM_IDLE_STATE ) && !m_count_started )
        {
            // Time only accrues once the slide-in has settled back into the Idle state; until then
            // no branch does anything.
            m_time_passed += Time.deltaTime;
            if( m_should_quickly_finish_animation || m_time_passed >= m_post_slide_delay )
            {
                m_time_passed = 0f;
                m_count_started = true;
            }
        }

        else if( m_count_started && !m_slide_out_started )
        {
            if( m_current_fan_count < m_total_fan_count )
            {
                // Each frame adds one step and clamps to the total, so the last step can be
                // partial; a skip request jumps straight to the total.
                m_current_fan_count += m_fan_increment;
                if( m_current_fan_count > m_total_fan_count ) m_current_fan_count = m_total_fan_count;
                if( m_should_quickly_finish_animation ) m_current_fan_count = m_total_fan_count;
                update_fan_count_text( m_current_fan_count );
            }
            else
            {
                m_time_passed += Time.deltaTime;
                if( m_should_quickly_finish_animation || m_time_passed >= m_exit_delay )
                {
                    m_time_passed = 0f;
                    m_animator.SetBool( ANIM_SKIP_BOOL, m_should_quickly_finish_animation );
                    m_animator.SetTrigger( ANIM_SLIDE_OUT_TRIG );
                    m_slide_out_started = true;
                    if( !m_should_quickly_finish_animation )
                    {
                        Overlay.OverlayHelper.PlaySound( DORNEMEX.AudioSystem.UISound.Unpresent );
                    }
                }
            }
        }
        else if( m_slide_out_started && !m_should_show_continue_prompt )
        {
            // The continue prompt also waits for the slide-out to settle into Idle.
            if( m_animator.GetCurrentAnimatorStateInfo( 0 ).IsName( ANIM_IDLE_STATE ) )
            {
                m_time_passed += Time.deltaTime;
                if( m_should_quickly_finish_animation || m_time_passed >= m_continue_display_delay )
                {
                    m_time_passed = 0f;
                    m_should_show_continue_prompt = true;
                }
            }
        }
    }
}
