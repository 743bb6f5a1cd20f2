/*
 * Runs the post-race speed rating panel. Activate hides and resets it, and the next Update starts
 * a coroutine that sizes the rating box, plays TransitionOn, counts the number up one step per
 * frame with a sound, then pulses it. Every frame, Update copies the flag fields into
 * DORNEMEXSpeedRatingView and may start a background replay after a delay. Once the continue
 * prompt flag is set, Update waits before raising the flag that ShouldAdvanceToCountup returns.
 * The Notify methods only set those flags and play sounds.
 */
using System.Collections;
using DORNEMEX.GameState;
using UnityEngine;
using Overlay;
using TMPro;

// -------------------------------------------------------------------------------

public class DORNEMEXSpeedRatingPresenter : MonoBehaviour
{
    [SerializeField]
    private string m_speed_rating_title_text;
    [SerializeField]
    private string m_challenge_rating_title_text;
    [SerializeField]
    private CanvasGroup m_root_canvas_group;

    private DORNEMEXSpeedRatingView m_view;
    private Animator m_animator;

    private float m_time_passed;
    private float m_replay_time_passed;
    private bool m_is_speed_rating_new_group_active = false;
    private bool m_show_continue_prompt = false;
    private bool m_is_speed_rating_text_active = false;
    private bool m_should_activate;
    private bool m_should_advance_to_finish = false;
    private bool m_should_advance_to_results = false;

    private const string PROFILE_INFO_BAR_NAME = "RaceDay_ProfileInfoBar";
    private const float MULTIPLAYER_ADVANCE_TO_COUNTUP_DELAY = 2.0f;
    private const float MULTIPLAYER_ADVANCE_TO_RESULTS_DELAY = 2.0f;

    const float REPLAY_START_UP_DELAY = 5.0f;

    private const int COUNT_BY_2S_THRESHOLD = 15;
    private const int COUNT_BY_5S_THRESHOLD = 35;
    private const int COUNT_BY_10S_THRESHOLD = 85;
    private const int COUNT_BY_20S_THRESHOLD = 185;
    private const int COUNT_BY_1S = 1;
    private const int COUNT_BY_2S = 2;
    private const int COUNT_BY_5S = 5;
    private const int COUNT_BY_10S = 10;
    private const int COUNT_BY_20S = 20;

    private IEnumerator CountUpSpeedRating()
    {
        m_is_speed_rating_text_active = true;
        int speed_rating = get_speed_rating();
        // Counts from 0 up to the rating inclusive, one value per frame, so a rating of 80 takes
        // 81 frames and plays 81 count sounds.
        for (int i = 0; i <= speed_rating; ++i)
        {
            m_view.SetSpeedRatingText(i.ToString());
            OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Count);
            yield return null;
        }
    }
    
    private IEnumerator display_speed_rating()
    {
        // The box width is fixed from the final value's digit count before counting starts, so it
        // does not change while the shown number grows from one digit to three.
        m_view.SetSpeedRatingWidth(get_speed_rating().ToString());
        yield return new WaitForSeconds(0.5f);
        m_animator.Play("TransitionOn");
        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(CountUpSpeedRating());
        m_animator.SetTrigger(DORNEMEXSpeedRatingView.ANIM_TRIG_PULSE_RATING);
        OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.PresentBig);
    }

    private int get_speed_rating()
    {
        return DORNEMEXOptionsHub.GetGlobal().GetTrackRatingController().GetRecentSpeedRating();
    }

    private static bool show_new_high_rating_message()
    {
        DORNEMEXTrackRatingController controller = DORNEMEXOptionsHub.GetGlobal().GetTrackRatingController();
        return controller.IsNewBaseRating() || controller.IsClamped();
    }

    static int get_num_laps_completed()
    {
        // In a scenario the count is the lap count minus the starting lap, never below 1: 10 laps
        // from lap 8 gives 2, and 5 laps from lap 5 gives 1. With no players it is 0; otherwise it
        // is the laps_completed of player car 0's race result.
        if (DORNEMEXOptionsHub.GetGlobal().GetScenario() != null)
        {
            DORNEMEXScenario scenario = DORNEMEXOptionsHub.GetGlobal().GetScenario();
            return DORNEMEXMath.iMax(1, scenario.GetLapCount() - scenario.m_cfg.default_start_lap);
        }

        if (DORNEMEXGameMaster.GetGlobal().GetPlayerCount() == 0)
        {
            return 0;
        }

        ParticipantId player_participant_id = CarList.GetGlobal().GetPlayerCar(0).passport.participant_id;
        return DORNEMEXOptionsHub.GetGlobal().GetRaceResultsHandler().GetResultByParticipantId(player_participant_id).laps_completed;
    }

    private static int get_increment(int laps)
    {
        // Picks the step for a lap count: 185 or more counts by 20s, 85 by 10s, 35 by 5s, 15 by
        // 2s, and anything lower by 1s; 100 laps gives 10.
        int increment = COUNT_BY_1S;
        if (laps >= COUNT_BY_20S_THRESHOLD)
        {
            increment = COUNT_BY_20S;
        }
        else if (laps >= COUNT_BY_10S_THRESHOLD)
        {
            increment = COUNT_BY_10S;
        }
        else if (laps >= COUNT_BY_5S_THRESHOLD)
        {
            increment = COUNT_BY_5S;
        }
        else if (laps >= COUNT_BY_2S_THRESHOLD)
        {
            increment = COUNT_BY_2S;
        }

        return increment;
    }

    private void update_autostart_replay()
    {
        // A negative timer means the replay attempt for this activation has already happened;
        // Update resets the timer to 0 on each activation.
        if (m_replay_time_passed < 0.0f)
        {
            return;
        }

        m_replay_time_passed += Time.deltaTime;
        if (m_replay_time_passed < REPLAY_START_UP_DELAY)
        {
            return;
        }

        // While the burnout option is on, the timer is never set to -1, so this check repeats
        // every frame instead of starting a replay.
        if (IsBurnoutModeOptionEnabled())
        {
            return;
        }

        TryStartReplay();

        m_replay_time_passed = -1.0f;
    }

    public static bool IsBurnoutModeEnabled()
    {
        return false;
    }

    public static bool IsBurnoutModeOptionEnabled()
    {
        // IsBurnoutModeEnabled returns false, so this method returns false here; the later checks
        // require single-player, no challenge flow, exactly one player, and a player car as the
        // car GetCarByPlace returns for index 0.
        if (!IsBurnoutModeEnabled())
        {
            return false;
        }

        if (Overlay.OverlayHelper.IsMultiplayer())
        {
            return false;
        }

        if (Overlay.OverlayHelper.ShouldUseChallengeFlow())
        {
            return false;
        }

        DORNEMEXGameMaster game_master = DORNEMEXGameMaster.GetGlobal();
        if (game_master.GetPlayerCount() != 1)
        {
            return false;
        }

        int viewport_index = 0;
        int car_index = DORNEMEXProviderManager.GetGlobal().GetRecordProvider().GetCarByPlace(viewport_index);

        return game_master.IsPlayerCar(car_index);
    }

    public static void TryStartReplay()
    {
        // Does nothing in multiplayer or while playback is already running; otherwise starts the
        // replay camera effects before switching to background playback.
        if (OverlayHelper.IsMultiplayer())
        {
            return;
        }

        DORNEMEXReplayController replay_controller = DORNEMEXReplayController.GetGlobal();
        if (replay_controller.IsPlaybackMode())
        {
            return;
        }

        DORNEMEX.ReplayCameraEffects.GetGlobal().Startup();
        replay_controller.StartPlaybackMode(DORNEMEXReplayController.PlaybackMode.Background);
    }

    private void Awake()
    {
        m_view = GetComponent<DORNEMEXSpeedRatingView>();
        m_animator = GetComponent<Animator>();

        // The challenge title is used whenever the game state has a scenario manager.
        string title_text = GSProxy.gameState.GetScenarioManager() != null ? m_challenge_rating_title_text : m_speed_rating_title_text;
        m_view.SetSpeedRatingTitleText(title_text);
    }

    public void Activate()
    {
        m_should_activate = true;

        m_root_canvas_group.alpha = 0.0f;
        m_is_speed_rating_new_group_active = false;
        m_show_continue_prompt = false;
        m_is_speed_rating_text_active = false;

        bool is_official = LeagueManager.Instance.GetCurrentLeagueInfo().isOfficialLeague;
        // Activate can run before Awake has set m_view, so Awake is called here to fetch the
        // components and set the title.
        if (m_view == null)
        {
            Awake();
        }

        m_view.SetOfficialNASCARRace(is_official);

        m_view.SetSpeedRatingText("");
        m_view.SetSpeedRatingTextEnabled(false);
        m_view.SetNewRecordEnabled(false);
        m_view.SetAsteriskActive(false);
    }

    private void Update()
    {
        if (m_should_activate)
        {
            // The sequence starts on this frame rather than inside Activate; resetting both timers
            // to 0 re-arms the replay autostart and the continue prompt delay.
            m_should_activate = false;

            StartCoroutine(display_speed_rating());
            m_is_speed_rating_new_group_active = false;
            m_show_continue_prompt = false;
            m_is_speed_rating_text_active = false;
            m_should_advance_to_finish = false;
            m_should_advance_to_results = false;
            m_time_passed = 0.0f;
            m_replay_time_passed = 0.0f;
        }

        // Rating text stays hidden until CountUpSpeedRating sets the flag. Once the new-high group
        // is active, a clamped rating shows the asterisk and hides the new record text, and an
        // unclamped one does the opposite.
        m_view.SetSpeedRatingTextEnabled(m_is_speed_rating_text_active);
        if (m_is_speed_rating_new_group_active)
        {
            DORNEMEXTrackRatingController controller = DORNEMEXOptionsHub.GetGlobal().GetTrackRatingController();
            m_view.SetAsteriskActive(controller.IsClamped());
            m_view.SetNewRecordEnabled(!controller.IsClamped());
        }

        update_autostart_replay();

        // After the continue prompt is shown, frame time accumulates until 2 seconds have passed;
        // the advance flag then stays set and the timer stops.
        if (m_show_continue_prompt && !m_should_advance_to_finish)
        {
            m_time_passed += Time.deltaTime;
            if (m_time_passed >= MULTIPLAYER_ADVANCE_TO_COUNTUP_DELAY)
            {
                m_time_passed = 0.0f;
                m_should_advance_to_finish = true;
            }
        }
    }

    private void NotifyPresentBig()
    {
        OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Tadah);
    }

    private void NotifyNewSpeedRatingHigh()
    {
        m_is_speed_rating_new_group_active = true;
        OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Present);
    }

    private void NotifyDisplaySpeedRatingContinuePrompt()
    {
        m_show_continue_prompt = true;
    }

    public bool ShouldShowContinuePrompt()
    {
        return m_show_continue_prompt;
    }
    
    public bool ShouldAdvanceToCountup()
    {
        return m_should_advance_to_finish;
    }

    public bool ShouldAdvanceToResults()
    {
        return m_should_advance_to_results;
    }
}
