/*
 * Drives the practice or qualifying goal panel for one viewport's focus car. Each frame it formats
 * the time remaining, the fastest lap and the running lap clock, and compares the car's best lap
 * with the goal time from the game master. Awake subscribes to two events. A new-lap event from
 * the record provider opens a three-second window that shows the just-finished lap and plays a
 * good or bad sound. A restart-race-mode event clears the goal and re-arms the lap-start chirp.
 * OnEnable resets the latches, loads the goal, picks the medal sprite and titles, and reads the
 * viewport index that decides which car is followed.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class VSPracticeGoalPanel : MonoBehaviour, IVisualRequiringViewport
{
	DORNEMEXGameMaster m_gm;
	GameObject m_fastest_lap_panel;
	GameObject m_laps_left_panel;

	[SerializeField] Image m_medal_graphic;
	[SerializeField] Sprite m_practice_medal;
	[SerializeField] Sprite m_qualify_medal;

	TextMeshProUGUI m_time_remaining;
	TextMeshProUGUI m_title;
	TextMeshProUGUI m_goal_header;

	TextMeshProUGUI m_time_to_beat;
	TextMeshProUGUI m_cur_lap_time;
	TextMeshProUGUI m_cur_lap_not_started;
	TextMeshProUGUI m_fastest_lap_time;
	TextMeshProUGUI m_laps_left;
	TextMeshProUGUI m_end_practice_text;

	public Animator m_checkmark_animator;
	public Animator m_warning_animator;

	/// <summary>
	/// Negative means no goal is loaded, and notify_new_lap ignores laps while it stays below zero.
	/// OnEnable sets it and cb_new_race_mode resets it to -1.
	/// </summary>
	float m_goal_time = -1;
	/// <summary>
	/// Latches once the goal is met, so the goal check, the game-master notification and the
	/// checkmark animation in Update happen once per enable.
	/// </summary>
	bool m_has_beaten_challenge = false;
	bool m_is_qualify_session_over;
	bool m_has_started_stage_qualify;
	/// <summary>
	/// Seconds left to show the previous lap time instead of the running clock. notify_new_lap sets
	/// it to warning_seconds() and Update counts it down by frame time.
	/// </summary>
	float m_show_prev_time_countdown_t = 0;
	/// <summary>
	/// True when the car already met the goal at enable time, so the checkmark plays the AlreadyWon
	/// clip instead of Win.
	/// </summary>
	bool m_beaten_already = false;

	const string CHECKMARK_OFF_ANIM = "Off";
	const string CHECKMARK_WIN_ANIM = "Win";
	const string CHECKMARK_ALREADY_WON_ANIM = "AlreadyWon";

	const string WARNING_OFF_ANIM = "Off";
	const string WARNING_PULSE_ANIM = "Pulse";
	const string WARNING_ON_ANIM = "On";
	const string WARNING_LAP_COMPLETE_ANIM = "LapComplete";

	bool SHOULD_SHOW_LAPS_REMAINING = false;

	int m_viewport_idx;
	/// <summary>
	/// Arms a one-shot chirp for when the running lap clock first goes positive. Awake sets it
	/// true, cb_new_race_mode sets it per mode, and Update clears it after playing.
	/// </summary>
	bool m_play_lap_start_sound_in_practice = false;

	void IVisualRequiringViewport.SetViewportIndex( int viewport_idx )
	{
		m_viewport_idx = viewport_idx;
	}

	/// <summary>
	/// Length of both the pulse window before the goal and the previous-lap display after a lap.
	/// </summary>
	float warning_seconds()
	{
		return 3.0f;
	}

	void cb_new_race_mode( PhysType.RaceMode rm )
	{
		// Clears the goal so lap events are ignored until OnEnable loads a new one.
		m_goal_time = -1;
		m_play_lap_start_sound_in_practice = ( rm == PhysType.RaceMode.RM_PRACTICE
											 || rm == PhysType.RaceMode.VRM_RESTARTING_INTERACTIVE_PRACTICE_MODE
											 || rm == PhysType.RaceMode.VRM_PLAYER_ENTERING_ACTIVE_EVENT );
	}

	bool has_focus_car_beaten_the_challenge()
	{
		int focus_car = DORNEMEXGameMaster.GetGlobal().GetFocusCar(m_viewport_idx);
		// The comparison is inclusive: with a goal of 60.0, best laps of 59.8 and 60.0 both pass.
		// While the goal is -1, a positive best lap never passes.
		return DORNEMEXProviderManager.GetGlobal().GetRecordProvider().GetBestLapTimeByCar( focus_car ) <= goal_time();
	}

	void notify_new_lap( int car, int lap, float time, int pos )
	{
		// Only laps of the car this viewport follows matter.
		if ( car != DORNEMEXGameMaster.GetGlobal().GetFocusCar( m_viewport_idx ) )
		{
			return;
		}
		if ( m_goal_time < 0 )
		{
			return;
		}

		// Opens the window in which Update shows this lap's time instead of the new lap's running
		// clock.
		m_show_prev_time_countdown_t = warning_seconds();
		m_warning_animator.Play( WARNING_LAP_COMPLETE_ANIM, 0, 0.0f );
		// Good only when the time is positive and strictly under the goal. With a goal of 60.0,
		// 59.9 is good, while 60.0 and 0 are bad.
		Overlay.OverlayHelper.PlaySound( time > 0 && time < goal_time() ? DORNEMEX.AudioSystem.UISound.GoodLap : DORNEMEX.AudioSystem.UISound.BadLap );
	}

	float goal_time()
	{
		return m_goal_time;
	}

	void Awake()
	{
		m_time_remaining = VSUtil.FindChildComponent<TextMeshProUGUI>( gameObject, "TimeRemainingText" );
		m_title = VSUtil.FindChildComponent<TextMeshProUGUI>( gameObject, "TitleText" );
		m_fastest_lap_panel = VSUtil.FindChildComponent<Transform>( gameObject, "FastestLapRow" ).gameObject;
		m_laps_left_panel = VSUtil.FindChildComponent<Transform>( gameObject, "LapsLeftRow" ).gameObject;
		m_end_practice_text = VSUtil.FindChildComponent<TextMeshProUGUI>( gameObject, "EndPractice" );
		m_goal_header = VSUtil.FindChildComponent<TextMeshProUGUI>( gameObject, "GoalHeader" );
		m_time_to_beat = VSUtil.FindChildComponent<TextMeshProUGUI>( gameObject, "TimeToBeat" );
		m_cur_lap_time = VSUtil.FindChildComponent<TextMeshProUGUI>( gameObject, "CurLap" );
		m_cur_lap_not_started = VSUtil.FindChildComponent<TextMeshProUGUI>( gameObject, "LapNotStartedYet" );
		m_fastest_lap_time = VSUtil.FindChildComponent<TextMeshProUGUI>( gameObject, "FastestLap" );
		m_laps_left = VSUtil.FindChildComponent<TextMeshProUGUI>( gameObject, "LapsLeftLabel" );

		m_checkmark_animator.Play( CHECKMARK_OFF_ANIM );
		m_warning_animator.Play( WARNING_OFF_ANIM );
		m_has_beaten_challenge = false;
		m_show_prev_time_countdown_t = 0;
		m_play_lap_start_sound_in_practice = true;

		// These subscriptions last for the object's whole life and are removed in OnDestroy, not
		// on disable, so lap events still arrive while the panel is hidden.
		DORNEMEXProviderManager.GetGlobal().GetRecordProvider().NewLapEvent += notify_new_lap;
		DORNEMEXGameMaster.GetGlobal().RestartNewRaceModeEvent += cb_new_race_mode;
	}

	void OnDestroy()
	{
		// Each unsubscription runs only when its global is still present.
		if ( DORNEMEXProviderManager.GetGlobal() != null )
			DORNEMEXProviderManager.GetGlobal().GetRecordProvider().NewLapEvent -= notify_new_lap;
		if ( DORNEMEXGameMaster.TryGlobal() != null )
			DORNEMEXGameMaster.TryGlobal().RestartNewRaceModeEvent -= cb_new_race_mode;
	}

	void OnEnable()
	{
		m_gm = DORNEMEXGameMaster.GetGlobal();
		m_checkmark_animator.Play( CHECKMARK_OFF_ANIM );
		m_warning_animator.Play( WARNING_OFF_ANIM );
		m_has_beaten_challenge = false;
		m_fastest_lap_panel.SetActive( true );
		m_laps_left_panel.SetActive( false );
		// Reset per enable; these latch in Update.
		m_is_qualify_session_over = false;
		m_has_started_stage_qualify = false;
		m_time_remaining.gameObject.SetActive( true );
				
		// In qualifying, the fastest-lap row shows only for time-limited sessions. The medal
		// sprite is swapped only when both the Image and the sprite are assigned.
		if (PhysDLL.GetRaceMode() == PhysType.RaceMode.RM_QUALIFY)
		{
			bool is_contest_time_limited = m_gm.IsContestTimeLimited();
			m_fastest_lap_panel.SetActive( is_contest_time_limited );
			if ( ( m_medal_graphic != null ) && (m_qualify_medal != null) )
			{
				m_medal_graphic.sprite = m_qualify_medal;
			}
		}
		else
		{
			if ( ( m_medal_graphic != null ) && ( m_practice_medal != null ) )
			{
				m_medal_graphic.sprite = m_practice_medal;
			}
		}

		m_beaten_already = false;
		var stats = DORNEMEXGameMaster.GetGlobal().GetFocusCarStats(m_viewport_idx);
		m_goal_time = DORNEMEXGameMaster.GetGlobal().GetPracticeQualifyGoalTime();
		// Evaluated with the freshly loaded goal, so a car that already met it is marked before
		// Update's first check.
		if ( has_focus_car_beaten_the_challenge() )
		{
			m_beaten_already = true;
		}

		update_title_text();
	}

	void update_title_text()
	{
		PhysType.RaceMode rm = PhysDLL.GetRaceMode();
		// The header defaults to Goal and changes only for lap-limited qualifying without career
		// progress.
		m_goal_header.text = "Goal";
		if ( rm == PhysType.RaceMode.RM_PRACTICE )
		{
			m_title.text = "Practice";
			m_end_practice_text.text = "End Practice";
		}
		else if ( rm == PhysType.RaceMode.RM_QUALIFY )
		{
			m_end_practice_text.text = "End Qualify";
			if ( m_gm.IsContestTimeLimited() )
			{
				PhysType.QualifyStatus qual_status;
				PhysDLL.QMGetQualifyStatus(out qual_status);
				// current_round is zero-based, so round 0 shows as Session 1.
				int round_num = qual_status.current_round+1;
				m_title.text = string.Format( "Session {0}", round_num );
			}
			else
			{
				var status = DORNEMEXGameMaster.GetGlobal().GetCareerStatus();
				bool has_career_progress = status.HasCareerProgress();
				m_goal_header.text = has_career_progress ? "Goal" : "Pole";
				m_title.text = "Qualify";
				// Lap-limited qualifying has no clock, so the time-remaining text is hidden.
				// OnEnable re-shows it before calling this.
				m_time_remaining.gameObject.SetActive( false );
			}
		}
		else
		{
			// No other race mode is expected while this panel is enabled.
			DORNEMEXDebug.Assert( false );
		}
	}

	bool should_show_prev_lap_time(PhysType.LCarStats cs)
	{
		return (m_show_prev_time_countdown_t > 0 && cs.last_laptime > 0);
	}

	void Update()
	{
		// The countdown may end slightly below zero; only its sign is used.
		if (m_show_prev_time_countdown_t > 0)
		{
			m_show_prev_time_countdown_t -= Time.deltaTime;
		}
		PhysType.RaceMode rm = PhysDLL.GetRaceMode();
		PhysType.LCarStats cs = DORNEMEXGameMaster.GetGlobal().GetFocusCarStats(m_viewport_idx);
		m_time_remaining.text = VSUtil.FormatTimeLimit( m_gm.GetTimeRemaining() );
		m_fastest_lap_time.text = VSUtil.FormatLapTime( cs.fastest_lap );

		// Laps to go applies only to lap-limited qualifying. When SHOULD_SHOW_LAPS_REMAINING is
		// set, the row is revealed once the lap clock starts.
		if ( rm == PhysType.RaceMode.RM_QUALIFY
			 && !m_gm.IsContestTimeLimited() )
		{
			if (SHOULD_SHOW_LAPS_REMAINING && !m_has_started_stage_qualify && cs.elapsed_lap_time > 0)
			{
				m_has_started_stage_qualify = true;
				m_laps_left_panel.SetActive(true);
			}

		    int laps_to_go = VSLapPanelHelper.GetLapsToGo( m_gm, cs );
		    m_laps_left.text = VSLapPanelHelper.GetLapsToGoText( laps_to_go );
		}

		// Priority order: the just-finished lap during the window, then the not-started clock
		// while elapsed time is zero or below, otherwise the running clock.
		if ( should_show_prev_lap_time(cs) )
		{
			m_cur_lap_not_started.gameObject.SetActive( false );
			m_cur_lap_time.gameObject.SetActive( true );
			m_cur_lap_time.text = VSUtil.FormatElapsedLapTime( cs.last_laptime );
		}
		else if ( cs.elapsed_lap_time <= 0 )
		{
			m_cur_lap_not_started.gameObject.SetActive( true );
			m_cur_lap_time.gameObject.SetActive( false );
			m_cur_lap_not_started.text = VSUtil.FormatElapsedLapTime( cs.elapsed_lap_time );
		}
		else
		{
			// Plays the chirp once when the lap clock first starts in practice, then stays
			// disarmed until a race-mode restart re-arms it.
			if ( m_play_lap_start_sound_in_practice )
			{
				if ( rm == PhysType.RaceMode.RM_PRACTICE || rm == PhysType.RaceMode.VRM_RESTARTING_INTERACTIVE_PRACTICE_MODE )
				{
					Overlay.OverlayHelper.PlaySound( DORNEMEX.AudioSystem.UISound.Chirp );
					m_play_lap_start_sound_in_practice = false;
				}
			}
			m_cur_lap_not_started.gameObject.SetActive( false );
			m_cur_lap_time.gameObject.SetActive( true );
			m_cur_lap_time.text = VSUtil.FormatElapsedLapTime( cs.elapsed_lap_time );
		}

		// Once the goal is beaten, nothing in this block runs again until the next enable, so the
		// time-to-beat, checkmark and warning keep their last state.
		if ( !m_has_beaten_challenge )
		{
			m_time_to_beat.text = VSUtil.FormatLapTime( goal_time() );

			if ( has_focus_car_beaten_the_challenge() )
			{
				m_has_beaten_challenge = true;
				if ( rm == PhysType.RaceMode.RM_PRACTICE )
				{
					// The game master is told once per enable, for the current mode only.
					DORNEMEXGameMaster.GetGlobal().BeatPracticeGoal();
				}
				else if ( rm == PhysType.RaceMode.RM_QUALIFY )
				{
					DORNEMEXGameMaster.GetGlobal().BeatQualifyGoal();
				}
				m_checkmark_animator.Play( m_beaten_already ? CHECKMARK_ALREADY_WON_ANIM : CHECKMARK_WIN_ANIM );
				m_cur_lap_time.text = VSUtil.FormatElapsedLapTime( cs.fastest_lap );

				// Leaves the LapComplete clip running while the previous-lap window is still open.
				if (m_show_prev_time_countdown_t <= 0)
				{
					m_warning_animator.Play(WARNING_OFF_ANIM);
				}
			}
			else if ( cs.fastest_lap <= 0 && cs.elapsed_lap_time <= 0 )
			{
				m_warning_animator.Play( WARNING_OFF_ANIM );
			}
			else
			{
				// With a goal of 60.0, warning_t is 57.0. An elapsed time of 58.5 pulses, 61 shows
				// the steady On state, and 40 turns the warning off once the previous-lap window
				// has closed. Exactly 60.0 pulses, because the first test is inclusive.
				float warning_t = goal_time() - warning_seconds();
				if ( cs.elapsed_lap_time >= warning_t && cs.elapsed_lap_time <= goal_time() )
				{
					m_warning_animator.Play( WARNING_PULSE_ANIM );
				}
				else if ( cs.elapsed_lap_time >= goal_time() )
				{
					m_warning_animator.Play( WARNING_ON_ANIM );
				}
				else if (m_show_prev_time_countdown_t <= 0)
				{
					m_warning_animator.Play(WARNING_OFF_ANIM);
				}
			}
		}

		// In lap-limited qualifying, once the record provider reports the focus car finished, the
		// fastest-lap row is hidden and this check stops.
		if ( rm == PhysType.RaceMode.RM_QUALIFY
			 && !m_gm.IsContestTimeLimited()
			 && !m_is_qualify_session_over )
		{
			int focus_car = DORNEMEXGameMaster.GetGlobal().GetFocusCar(m_viewport_idx);
			bool is_session_over = DORNEMEXProviderManager.GetGlobal().GetRecordProvider().IsCarFinished(focus_car);
			if ( is_session_over )
			{
				m_is_qualify_session_over = true;
				m_fastest_lap_panel.SetActive( false );
			}
		}

	}
}
