/*
 * Drives the pre-race countdown overlay as a per-frame state machine keyed to the game master's
 * approximate time to green flag. The states advance in order: waiting, showing a get-ready panel
 * from 2.6 s out, hiding it at 0.2 s, then sliding in a flag at zero and sliding it out after a
 * fixed display time. OnEnable picks the starting state from the current time, so enabling
 * mid-countdown skips the stages already passed. Outside race mode it starts in Done. Other
 * overlays can poll IsTimeToShowAllOverlays.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DORNEMEX.Types;
using DORNEMEX;
using DORNEMEX.UI;

public class VS321Go : MonoBehaviour
{
    // states.
    private Animator m_animator;
    /// <summary>
    /// Optional child image named Masker whose fill tracks get-ready progress; Update checks it for
    /// null before use.
    /// </summary>
    private Image m_masker;

    enum State
    {
        WaitingForReady = 0,
        DisplayingReady,
        WaitingForGo,
        DisplayingGo,
        Done,
        Invalid
    }
    /// <summary>
    /// Done and Invalid have no case in Update, so the component idles in them until it is enabled
    /// again.
    /// </summary>
    State m_state;
    /// <summary>
    /// Seconds left to show the go flag; counted down only in DisplayingGo.
    /// </summary>
    float m_go_time_remaining;

    // timer defauls
    const float DISPLAY_GET_READY_MARK = 2.6f;     // don't show "get ready" until this many seconds until green flag.
    const float HIDE_GET_READY_MARK = 0.2f;  // stay up until 0.2 seconds to green flag.
    const float DISPLAY_GO_TIME = 2.0f;  // fly away.
    /// <summary>
    /// Shorter flag display, used when OverlayHelper reports split screen.
    /// </summary>
    const float DISPLAY_GO_TIME_SS = 0.45f;  // fly away faster.

    // animation event names.
    const string ANIM_TRIG_FADE_IN_GET_READY = "FadeInGetReady";
    const string ANIM_TRIG_FADE_OUT_GET_READY = "FadeOutGetReady";
    const string ANIM_TRIG_DISPLAY_GET_READY = "DisplayGetReady";
    const string ANIM_TRIG_SLIDE_IN_FLAG = "SlideInFlag";
    const string ANIM_TRIG_SLIDE_OUT_FLAG = "SlideOutFlag";
    const string ANIM_TRIG_HIDE_ALL = "HideAll";

    // on disable.
    void OnDisable()
    {
        m_state = State.Invalid;
        m_go_time_remaining = -1.0f;
    }

    // main function for this real time component.
    void Update()
    {
        switch(m_state)
        {
            case State.WaitingForReady:
            {
                if(get_time_to_green() <= DISPLAY_GET_READY_MARK)
                {
                    m_animator.SetTrigger(ANIM_TRIG_FADE_IN_GET_READY);
                    m_state = State.DisplayingReady;
                }
                break;
            }
            case State.DisplayingReady:
            {
                if (m_masker != null)
                {
                    // The fill runs from 0 to 1 across the get-ready window: at 1.4 s to green it
                    // is 1 - (1.2 / 2.4) = 0.5, and it reaches 1 at 0.2 s.
                    m_masker.fillAmount = 1.0f - ((get_time_to_green() - HIDE_GET_READY_MARK) / (DISPLAY_GET_READY_MARK - HIDE_GET_READY_MARK));
                }

                if (get_time_to_green() <= HIDE_GET_READY_MARK)
                {
                    m_animator.SetTrigger(ANIM_TRIG_FADE_OUT_GET_READY);
                    m_state = State.WaitingForGo;
                }
                break;
            }
            case State.WaitingForGo:
            {
                if (get_time_to_green() <= 0.0f)
                {
                    m_go_time_remaining = Overlay.OverlayHelper.IsSplitscreen() == true  ? DISPLAY_GO_TIME_SS : DISPLAY_GO_TIME;
                    m_state = State.DisplayingGo;
                    m_animator.SetTrigger(ANIM_TRIG_SLIDE_IN_FLAG);
                }
                break;
            }
            case State.DisplayingGo:
            {
                m_go_time_remaining -= Time.deltaTime;
                if(m_go_time_remaining < 0.0f)
                {
                    m_animator.SetTrigger(ANIM_TRIG_SLIDE_OUT_FLAG);
                    m_state = State.Done;
                }
                break;
            }
        }
    }

    /// <summary>
    /// True once the flag has appeared, and also in non-race modes, where OnEnable starts in Done.
    /// </summary>
    public bool IsTimeToShowAllOverlays()
    {
        if (m_state == State.Done || m_state == State.DisplayingGo)
        {
            return true;
        }
        return false;
    }

    static float get_time_to_green()
    {
        return DORNEMEXGameMaster.GetGlobal().GetApproxTimeToGreen();
    }

    void Awake()
    {
        m_animator = GetComponent<Animator>();
        m_masker = VSUtil.FindChildComponent<Image>(gameObject, "Masker");
    }

    void OnEnable()
    {
        // These thresholds mirror Update's transitions; jumping straight into a later stage
        // triggers HideAll or DisplayGetReady instead of the fade and slide animations.
        if (PhysDLL.GetRaceMode() == PhysType.RaceMode.RM_RACE)
        {
            float time_to_green = get_time_to_green();
            if (time_to_green > DISPLAY_GET_READY_MARK)
            {
                m_state = State.WaitingForReady;
                m_animator.SetTrigger(ANIM_TRIG_HIDE_ALL);
            }
            else if (time_to_green > HIDE_GET_READY_MARK)
            {
                m_state = State.DisplayingReady;
                m_animator.SetTrigger(ANIM_TRIG_DISPLAY_GET_READY);
            }
            else if(time_to_green > 0.0f)
            {
                m_state = State.WaitingForGo;
                m_animator.SetTrigger(ANIM_TRIG_HIDE_ALL);
            }
            else
            {
                // m_go_time_remaining is not set here, so it is still 0 or -1, and the next Update
                // moves straight to Done with SlideOutFlag.
                m_state = State.DisplayingGo;
                m_animator.SetTrigger(ANIM_TRIG_HIDE_ALL);
            }
        }
        else
        {
            m_state = State.Done;
        }
    }
}
