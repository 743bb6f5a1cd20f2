/*
 * Drives the replay-highlights overlay: a title bar with lap and title text, plus an in-between
 * fader splash and a cover-up splash, each with its own clip counter. The highlights controller
 * calls TransitionClip or PlayTransOn to run an animated sequence. That sequence plays an off or
 * reset step, runs caller work while the overlay covers the cut, refreshes the title bar, then
 * plays the on animation. SkipToAnimComplete shows the cover-up and skips the running sequence.
 * OnEnable has to run before lap text is built, because it sets m_gm.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;


public class VSReplay : MachVisualComponent
{
    /// <summary>
    /// Per-transition settings from the caller; its flags pick the splash sprite, whether the fader
    /// shows, which animations run and whether the title bar stays visible.
    /// </summary>
    public struct HighlightOverlayParams
    {
        public string title;

        public int lap;
        
        public bool usePrimary;

        public Sprite primaryHeadShot;

        public int primaryCar;

        public bool useSecondary;

        public Sprite secondaryHeadShot;

        public int secondaryCar;
        
        public float delay;

        public bool shouldFade;

        public bool isRestart;

        public bool shouldTransitionOff;
        
        public bool shouldTransitionOn;
        
        /// <summary>
        /// clipCount sets how many counter images are shown; currentClipIdx is the highest
        /// zero-based index drawn filled.
        /// </summary>
        public int clipCount;
        
        public int currentClipIdx;

        public bool showCoverUp;

        /// <summary>
        /// When true, every method that sets the title bar forces it hidden, overriding
        /// shouldTransitionOn and shouldTransitionOff.
        /// </summary>
        public bool hideHighlightLapDisplay;
    }
    
    private TextMeshProUGUI m_in_between_lap_text;

    private TextMeshProUGUI m_in_between_mode_text;
    
    private TextMeshProUGUI m_cover_up_lap_text;

    private TextMeshProUGUI m_lap_text;

    private TextMeshProUGUI m_title_text;
    
    private TextMeshProUGUI m_mode_text;
    
    private GameObject m_fader;

    private GameObject m_cover_up;
    
    private GameObject m_title_bar;
    
    private Image m_fader_splash;

    private Image m_cover_up_splash;

    private Image[] m_clip_counter;

    private Image[] m_cover_up_clip_counter;

    private DORNEMEXAnimator m_trans_on;

    private DORNEMEXAnimator m_trans_off;

    private DORNEMEXAnimator m_reset;

    DORNEMEXGameMaster m_gm;

    /// <summary>
    /// Set while a transition sequence runs; TransitionClip and PlayTransOn calls made meanwhile
    /// are ignored until the final sequence action or OnDisable clears it.
    /// </summary>
    private bool m_is_playing = false;

    /// <summary>
    /// Becomes true once the mid-sequence action has run, so SkipToAnimComplete knows whether the
    /// splash can show the new clip's lap and counter.
    /// </summary>
    private bool m_has_done_work = false;

    /// <summary>
    /// One-shot flag that the next OnEnable reads and clears to skip its StartHighlights call.
    /// </summary>
    private bool m_please_do_not_restart_on_next_enable = false;

    const string IN_BETWEEN_LAP_TEXT_NAME = "InBetweenLapText";

    const string IN_BETWEEN_MODE_TEXT_NAME = "InBetweenReplayLength";

    const string LAP_TEXT_NAME = "LapText";

    const string TITLE_TEXT_NAME = "TitleText";

    const string TRANS_ON_NAME = "TransOn";

    const string TRANS_OFF_NAME = "TransOff";

    const string RESET_NAME = "ResetOverlays";

    const string FADER_NAME = "InBetween";

    const string COVER_UP_NAME = "InBetweenCoverUp";

    const string TITLE_BAR_NAME = "RaceHighlight";

    const string CLIP_COUNTER_NAME = "ClipCounter";

    const string MODE_TEXT = "ModeText";

    const string LAP_SPLASH_STR = "LAP ";

    const string LAP_0_STR = "RACE START";

    /// <summary>
    /// Policy gate checked at the start of most methods; when it is false the overlay does nothing,
    /// and OnEnable deactivates its own object.
    /// </summary>
    private static bool script_is_enabled()
    {
        return Overlay.OverlayPolicy.AllowSwitchingToHighlightReplay();
    }

    private void update_display(HighlightOverlayParams p)
    {
        if (!script_is_enabled())
            return;

        string lapText = create_lap_text(p.lap);
        m_lap_text.text = lapText;

        m_title_text.text = p.title;
        
        // Here the title bar shows only when shouldTransitionOn is set, unless
        // hideHighlightLapDisplay hides it.
        if (p.hideHighlightLapDisplay)
        {
            m_title_bar.SetActive(false);
        }
        else
        {
            m_title_bar.SetActive(p.shouldTransitionOn);
        }
    }

    private void update_splash(HighlightOverlayParams p, string lap_text, int current_clip_idx, int clip_count)
    {
        if (!script_is_enabled())
            return;

        // The cover-up counter uses the explicit index and count. SkipToAnimComplete passes 0 and
        // 0 before the work has run, which hides every cover-up counter image. The fader counter
        // below always uses the values in p.
        update_clip_counter(m_cover_up_clip_counter, current_clip_idx, clip_count);

        m_cover_up_lap_text.text = lap_text;

        // Restart transitions use the restart splash and show the mode name; other transitions use
        // the next-clip splash with the mode text hidden.
        m_cover_up_splash.sprite = p.isRestart ? MachStyleSupplier.replayRestartSplash : MachStyleSupplier.replayNextClipSplash;

        m_cover_up_lap_text.color = MachStyleSupplier.titleColor;

        m_in_between_mode_text.text = DORNEMEXGameMaster.GetGlobal().GetReplayHighlightsController().GetFriendlyModeName();
        m_in_between_mode_text.gameObject.SetActive(p.isRestart);

        update_clip_counter(m_clip_counter, p.currentClipIdx, p.clipCount);

        m_in_between_lap_text.text = lap_text;

        m_fader_splash.sprite = p.isRestart ? MachStyleSupplier.replayRestartSplash : MachStyleSupplier.replayNextClipSplash;

        m_in_between_lap_text.color = MachStyleSupplier.titleColor;
        
        if (p.hideHighlightLapDisplay)
        {
            m_title_bar.SetActive(false);
        }
        else
        {
            // Unlike update_display, here the title bar follows shouldTransitionOff.
            m_title_bar.SetActive(p.shouldTransitionOff);
        }
    }

    private void update_clip_counter(Image[] clip_counter, int current_clip_idx, int clip_count)
    {
        if (!script_is_enabled())
            return;

        // Example: 5 images, clip_count 3, current_clip_idx 1 gives images 0 and 1 filled, image 2
        // empty, and images 3 and 4 hidden.
        for (int i = 0; i < clip_counter.Length; ++i)
        {
            clip_counter[i].gameObject.SetActive(i < clip_count);

            clip_counter[i].sprite = (i <= current_clip_idx) ? MachStyleSupplier.replayClipCountFilled : MachStyleSupplier.replayClipCountEmpty;
        }
    }

    /// <summary>
    /// Lap 3 gives "LAP 3". Lap 0 or below gives "RACE START", unless GetFocusCarStats(0) reports a
    /// current lap above 0, which is then shown instead.
    /// </summary>
    private string create_lap_text(int lap)
    {
        string lapText = lap > 0 ? LAP_SPLASH_STR + lap.ToString() : LAP_0_STR;

        if (lap <= 0)
        {
            int curLap = m_gm.GetFocusCarStats(0).cur_lap;
            if (curLap > 0)
            {
                lapText = LAP_SPLASH_STR + curLap.ToString();
            }
        }

        return lapText;
    }

    /// <summary>
    /// Finds child objects by name. The fader and cover-up splash images sit on children named like
    /// their parents, and each clip counter is the set of Images under its ClipCounter child.
    /// Registering with the highlights controller comes last, so the controller can reach this
    /// overlay.
    /// </summary>
    void Awake()
    {
        m_fader = VSUtil.FindChildComponent<Transform>(gameObject, FADER_NAME).gameObject;
        m_in_between_lap_text = VSUtil.FindChildComponent<TextMeshProUGUI>(m_fader, IN_BETWEEN_LAP_TEXT_NAME);
        m_in_between_mode_text = VSUtil.FindChildComponent<TextMeshProUGUI>(m_fader, IN_BETWEEN_MODE_TEXT_NAME);
        m_fader_splash = VSUtil.FindChildComponent<Image>(m_fader, FADER_NAME);

        Transform clipCounter = VSUtil.FindChildComponent<Transform>(m_fader, CLIP_COUNTER_NAME);
        m_clip_counter = clipCounter.GetComponentsInChildren<Image>();

        m_cover_up = VSUtil.FindChildComponent<Transform>(gameObject, COVER_UP_NAME).gameObject;
        m_cover_up_lap_text = VSUtil.FindChildComponent<TextMeshProUGUI>(m_cover_up, IN_BETWEEN_LAP_TEXT_NAME);
        m_cover_up_splash = VSUtil.FindChildComponent<Image>(m_cover_up, COVER_UP_NAME);

        Transform coverUpClipCounter = VSUtil.FindChildComponent<Transform>(m_cover_up, CLIP_COUNTER_NAME);
        m_cover_up_clip_counter = coverUpClipCounter.GetComponentsInChildren<Image>();

        m_lap_text = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, LAP_TEXT_NAME);
        m_title_text = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, TITLE_TEXT_NAME);
        m_mode_text = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, MODE_TEXT);
        m_title_bar = VSUtil.FindChildComponent<Transform>(gameObject, TITLE_BAR_NAME).gameObject;
        
        // All three transitions drive states of the single Animator on this object.
        Animator animator = GetComponent<Animator>();
        m_trans_on = new DORNEMEXAnimator(animator, TRANS_ON_NAME);
        m_trans_off = new DORNEMEXAnimator(animator, TRANS_OFF_NAME);
        m_reset = new DORNEMEXAnimator(animator, RESET_NAME);
        
        DORNEMEXGameMaster.GetGlobal().GetReplayHighlightsController().SetReplayHighlightsOverlays(this);
    }

    /* Happens between clips */
    public void TransitionClip(HighlightOverlayParams p, Action work_during_overlay, bool should_transition_off, bool should_wait_before_start)
    {
        if (!script_is_enabled())
            return;

        // Calls made while the object is inactive or a sequence is running are dropped, not
        // queued.
        if (gameObject.activeSelf && !m_is_playing)
        {
            m_is_playing = true;
            
            update_splash(p, create_lap_text(p.lap), p.currentClipIdx, p.clipCount);
            
            // During the transition the fader shows only when shouldFade is set, and the cover-up
            // starts hidden; the final sequence action turns the fader back on.
            m_fader.SetActive(p.shouldFade);
            m_cover_up.SetActive(false);

            if (p.hideHighlightLapDisplay)
            {
                m_title_bar.SetActive(false);
            }
            else
            {
                m_title_bar.SetActive(p.shouldTransitionOff);
            }

            // Cleared before the sequence starts, so a skip before the midpoint action gets the
            // blank splash.
            m_has_done_work = false;
            var parts = new List<IAnimatableSequenceBlock>();

            // The sequence opens with the off animation when leaving. Otherwise it opens with the
            // reset animator plus a zero wait when shouldTransitionOn is set, or with just a zero
            // wait.
            if (should_transition_off)
            {
                parts.Add(new DORNEMEXAnimSequenceAnimator(m_trans_off));
            }
            else
            {
                if (p.shouldTransitionOn)
                {
                    parts.Add(new DORNEMEXAnimSequenceAnimator(m_reset, false));
                    parts.Add(new DORNEMEXAnimSequenceWait(0.0f));
                }
                else
                {
                    parts.Add(new DORNEMEXAnimSequenceWait(0.0f));
                }
            }
            
            // Midpoint action: refreshes the title bar, runs the caller's work (which may be null)
            // while the overlay covers the view, then marks the work done.
            parts.Add(new DORNEMEXAnimSequenceAction(delegate { 
                update_display(p);

                if (work_during_overlay != null)
                {
                    work_during_overlay();
                }

                m_has_done_work = true;
            }));
            
            // With a fade, a half-second hold keeps the splash up before the on animation.
            if (p.shouldFade)
            {
                parts.Add(new DORNEMEXAnimSequenceWait(0.5f));
            }
            
            parts.Add(new DORNEMEXAnimSequenceAnimator(m_trans_on));
            // The final action ends the playing state, which lets the next transition start.
            parts.Add(new DORNEMEXAnimSequenceAction(delegate { 
                m_is_playing = false;
                m_fader.SetActive(true);
            }));
            // Runs as a coroutine, so StopAllCoroutines in OnDisable cuts the sequence off.
            StartCoroutine(m_anim_system.PlayTransition(new DORNEMEXAnimSequence(parts)));
        }
    }

    public void UpdateDisplay(HighlightOverlayParams p)
    {
        if (!script_is_enabled())
            return;

        update_display(p);
    }

    /* Happens before first clip or after last clip */
    public void PlayTransOn(HighlightOverlayParams p)
    {
        if (!script_is_enabled())
            return;

        // Runs a transition with no caller work and no off animation, so the sequence starts from
        // the reset or zero-wait branch.
        if (gameObject.activeSelf && !m_is_playing)
        {
            TransitionClip(p, null, false, false);
        }
    }

    public bool IsPlaying()
    {
        return m_is_playing;
    }

    public void SkipToAnimComplete(HighlightOverlayParams p)
    {
        if (!script_is_enabled())
            return;

        // Acts only mid-sequence. It shows the cover-up, filled with the new clip's lap and
        // counter once the work is done, or with empty lap text and a hidden counter before that.
        // Then it asks the animation system to skip.
        if (m_is_playing)
        {
            m_cover_up.SetActive(true);

            if (m_has_done_work)
            {
                update_splash(p, create_lap_text(p.lap), p.currentClipIdx, p.clipCount);
            }
            else
            {
                update_splash(p, "", 0, 0);
            }

            m_anim_system.PressSkipButton();
        }
    }

    /// <summary>
    /// Hides both splashes and leaves the title bar and any running sequence alone.
    /// </summary>
    public void DisableHighlightsOverlays()
    {
        if (!script_is_enabled())
            return;

        m_cover_up.SetActive(false);
        m_fader.SetActive(false);
    }

    public void PleaseDoNotRestartHighlightsOnNextEnable()
    {
        if (!script_is_enabled())
            return;

        m_please_do_not_restart_on_next_enable = true;
    }

    protected override void OnEnable()
    {
        // With the policy off, the object deactivates itself.
        if (!script_is_enabled())
        {
            gameObject.SetActive(false);
            return;
        }

        m_gm = DORNEMEXGameMaster.GetGlobal();
        
        // Starting highlights is skipped once after PleaseDoNotRestartHighlightsOnNextEnable; the
        // flag is cleared either way.
        if (!m_please_do_not_restart_on_next_enable)
        {
            DORNEMEXGameMaster.GetGlobal().GetReplayHighlightsController().StartHighlights();
        }
        
        m_please_do_not_restart_on_next_enable = false;

        base.OnEnable();
    }

    void OnDisable()
    {
        if (!script_is_enabled())
            return;

        // Stops the running sequence and clears m_is_playing, so the first transition after
        // re-enabling is not blocked.
        StopAllCoroutines();
        m_is_playing = false;
    }

    void Update()
    {
        if (!script_is_enabled())
            return;

        // The mode name is re-read every frame.
        m_mode_text.text = DORNEMEXGameMaster.GetGlobal().GetReplayHighlightsController().GetFriendlyModeName();
    }
}
