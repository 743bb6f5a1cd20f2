/*
 * Replay overlay that shows the focused car's lap, lap total and ordinal place, refreshed every
 * frame from the global game master. The first child is the visible root: it is hidden while a
 * highlight replay plays and whenever the component is disabled, and is shown again with a
 * TransitionOn animation otherwise. Awake must run before OnEnable, because OnEnable may play the
 * transition that Awake builds.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ReplayStats : MachVisualComponent
{
    private GameObject m_root;
    private TextMeshProUGUI m_lap;
    private TextMeshProUGUI m_pos;
    private TextMeshProUGUI m_lap_total;
    private TextMeshProUGUI m_tick;
    private TextMeshProUGUI m_clip_type;
    private TextMeshProUGUI m_interest;

    /// <summary>
    /// Wraps the Animator's TransitionOn animation; playback goes through the base class's
    /// m_anim_system.
    /// </summary>
    DORNEMEXAnimator m_trans_on;

    Animator animator;

    protected override void OnEnable()
    {
        m_lap = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "LapText");
        m_pos = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "PosText");
        m_lap_total = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "LapTotal");

        m_root = transform.GetChild(0).gameObject;
        m_root.SetActive(true);

        // Outside highlight replays the intro is restarted at once on enable; during highlights,
        // transition_check hides the root on the next Update.
        if (!is_highlight_replay())
        {
            transition_now();
        }

        base.OnEnable();
    }

    void Awake()
    {
        animator = GetComponent<Animator>();
        m_trans_on = new DORNEMEXAnimator(animator, "TransitionOn", false);
    }

    void OnDisable()
    {
        m_root.SetActive(false);
    }

    void Update()
    {
        transition_check();

        DORNEMEXGameMaster game = DORNEMEXGameMaster.GetGlobal();
        PhysType.LCarStats player_stats = game.GetFocusCarStats(0);
        int get_total_laps = game.GetNumLaps();            
        
        // set this value.
        int lap_to_set = DORNEMEXMath.iMin(get_total_laps, player_stats.cur_lap);
        // The lap shown is capped at the race length and floored at 1: with 3 laps, cur_lap 4
        // shows 3 and cur_lap 0 shows 1.
        if (lap_to_set <= 0)
        {
            lap_to_set = 1;
        }

        m_lap.text = string.Format("{0}", lap_to_set );
        m_lap_total.text = string.Format("/ {0}", get_total_laps);            
        m_pos.text = string.Format("{0}", DORNEMEX.Utility.StringUtil.MakeOrdinalString( player_stats.place ));
  
    }

    void transition_check()
    {
        var is_highlight = is_highlight_replay();
        if (is_highlight)
        {
            if (m_root.activeSelf)
            {
                m_root.SetActive(false);
            }
        }
        else
        {
            if (!m_root.activeSelf)
            {
                m_root.SetActive(true);
                // The intro is replayed only if no earlier run of it is still in progress.
                if (m_trans_on.IsDone())
                {
                    play_transition();
                }
            }
        }
    }

    /// <summary>
    /// Any running intro is skipped to its end before the intro is played again from the start.
    /// </summary>
    private void transition_now()
    {
        if (!m_trans_on.IsDone())
        {
            m_trans_on.SkipToEnd();
        }

        play_transition();
    }

    private bool is_highlight_replay()
    {
        return DORNEMEXGameMaster.GetGlobal().GetReplayHighlightsController().ReplayIsHighlight();
    }

    private void play_transition()
    {
        StartCoroutine(m_anim_system.PlayTransition(m_trans_on, true));
    }
}
