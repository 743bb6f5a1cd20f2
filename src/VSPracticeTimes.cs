/*
 * Builds the post-session lap-time list. StorePracticeTimes snapshots the player car's lap times
 * with their best-lap rank, the goal time and whether the goal was met. OverlayInit later binds
 * ten fixed rows and the goal and career-bonus widgets to that snapshot. The list shows a window
 * of rows starting at m_top_idx, which ButtonPress moves through scroll_up and scroll_down; each
 * move redraws through update_list and repositions the scrollbar. ClearPracticeTimes drops the
 * snapshot, so OverlayInit returns false until new times are stored.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DORNEMEX.GameState;

public class VSPracticeTimes : MonoBehaviour
{
	[SerializeField] GameObject m_scroll_list_button;

    /// <summary>
    /// Created by make_rows on the first OverlayInit and reused afterwards.
    /// </summary>
    Row[] m_rows;

    VSListScrollBar m_scrollbar;
	float m_goal_time;
	TextMeshProUGUI m_goal_time_text;
	GameObject m_goal_checkmark;
	GameObject m_goal_dash;
	GameObject m_career_bonus_panel;
	TextMeshProUGUI m_career_bonus_label;
	GameObject m_career_bonus_unlocked;
	GameObject m_career_bonus_locked;
	TextMeshProUGUI m_career_bonus_text;

    /// <summary>
    /// Player slot whose car StorePracticeTimes reads.
    /// </summary>
    const int PLAYER_IDX = 0;
	/// <summary>
	/// Snapshot from StorePracticeTimes; null after ClearPracticeTimes.
	/// </summary>
	public CRecordProvider.LapTimeInfo[]	m_best_times;
	bool m_has_beaten_challenge;
    bool m_needs_to_scroll = false;

	Row[] make_rows()
	{
		// One row per child named PracticeTime1 through PracticeTime10.
		const int NO_ROWS = 10;
		Row[] rows = new Row[NO_ROWS];

		for ( int r = 0; r < rows.Length; r++ )
		{
			rows[r] = new Row();

            LayoutElement le = VSUtil.FindChildComponent<LayoutElement>( gameObject, "PracticeTime"+(r+1) );
			rows[r].lap = VSUtil.FindChildComponent<TextMeshProUGUI>( le.gameObject, "Lap" );
			rows[r].time_val = VSUtil.FindChildComponent<TextMeshProUGUI>( le.gameObject, "TimeText" );
			rows[r].rank_val = VSUtil.FindChildComponent<TextMeshProUGUI>( le.gameObject, "Rank" );
			rows[r].checkmark = VSUtil.FindChildComponent<Transform>(le.gameObject, "Checkbox").gameObject;

			// Placeholder lap number that update_list overwrites.
			rows[r].lap.text = ((r+1)).ToString();
		}

		return rows;
	}

	static CRecordProvider.LapTimeInfo[] get_fake_lap_times()
	{
		var lap_times = new CRecordProvider.LapTimeInfo[11];
		for ( int i = 0; i < lap_times.Length; i++ )
		{
			lap_times[i].time = 10 + i;
			lap_times[i].lap_num = i + 10;
			lap_times[i].best_laptime_rank = 100 - i * 3;
		}
		return lap_times;
	}

	static CRecordProvider.LapTimeInfo[] get_lap_times( CRecordProvider rp, int car )
	{
		// When the flag is true, the list is filled with eleven synthetic entries instead of the
		// record provider's data.
		bool fake = DORNEMEX.Util.AlwaysFalse();
		return fake ? get_fake_lap_times() : rp.GetLapTimesWithBestLaptimeRank( car );
	}

	public void StorePracticeTimes()
	{
		DORNEMEXGameMaster gm = DORNEMEXGameMaster.GetGlobal();
		CRecordProvider rp = DORNEMEXProviderManager.GetGlobal().GetRecordProvider();
		int car = gm.GetPlayerCar( PLAYER_IDX );

		m_best_times = get_lap_times( rp, car );

		m_goal_time = gm.GetPracticeQualifyGoalTime();
		// Inclusive: a best lap equal to the goal counts as met.
		m_has_beaten_challenge = rp.GetBestLapTimeByCar(car) <= m_goal_time;
	}

	public void ClearPracticeTimes()
	{
		m_best_times = null;
	}



	int get_total_valid_laps()
	{
		// Counts every stored entry, so m_best_times must be non-null.
		return m_best_times.Length;
	}

	int m_top_idx;
	/// <summary>
	/// Row sr shows entry top_idx + sr, and rows past the end are blanked with their checkmark
	/// hidden. With 12 laps and top_idx 2, the rows show entries 2 through 11.
	/// </summary>
	public void update_list( int top_idx )
	{
		CRecordProvider.LapTimeInfo[] best_times = m_best_times;

		for ( int sr = 0; sr < m_rows.Length; sr++ )
		{
			int r = top_idx + sr;
			string time_val = "";
			string lap_val = "";
			string rank_val = "";
			bool has_goal = false;
			if ( r < best_times.Length )
			{
				time_val = VSUtil.FormatLapTime(best_times[r].time);
				lap_val = best_times[r].lap_num.ToString();
				// Rank is zero-based in the data, so a rank of 0 shows as the first ordinal.
				rank_val = VSUtil.FormatOrdinal(best_times[r].best_laptime_rank + 1);
				has_goal = best_times[r].time <= m_goal_time;
			}
			m_rows[sr].time_val.text = time_val;
			m_rows[sr].rank_val.text = rank_val;
			m_rows[sr].lap.text = lap_val;
			m_rows[sr].checkmark.SetActive(has_goal);
		}

		// The thumb spans the visible share of one more than the lap count. With 12 laps at top 2,
		// tot is 13 and no_rows is 10, so the thumb runs from 2/13 to 12/13.
		float tot = get_total_valid_laps() + 1;
		float no_rows = Mathf.Min( m_rows.Length, tot );
		m_scrollbar.setSliderPos( m_top_idx / tot, (m_top_idx + no_rows) / tot );
	}

	public bool OverlayInit()
	{
		m_top_idx = 0;

		if ( m_rows == null )
		{
			m_rows = make_rows();
		}

		// Returns false when there are no laps, after the rows are built but before any widget
		// lookups.
		if ( m_best_times == null || m_best_times.Length == 0 )
		{
			return false;
		}

        // Scrolling is enabled only when there are more laps than rows.
        m_needs_to_scroll = get_total_valid_laps() > m_rows.Length;
        m_scroll_list_button.SetActive(m_needs_to_scroll);

		for ( int i = 0; i < m_rows.Length; i++ )
		{
			// Hides the lap labels of rows beyond the lap count.
			m_rows[i].lap.gameObject.SetActive( i < get_total_valid_laps() );
		}

		// The goal is re-read here, while the checkmark state still comes from StorePracticeTimes.
		m_goal_time = DORNEMEXGameMaster.GetGlobal().GetPracticeQualifyGoalTime();
		m_goal_time_text = VSUtil.FindChildComponent<TextMeshProUGUI>( gameObject, "GoalTime" );
		m_goal_checkmark = VSUtil.FindChildComponent<Transform>( gameObject, "GoalCheckmark" ).gameObject;
		m_goal_dash = VSUtil.FindChildComponent<Transform>( gameObject, "GoalDash" ).gameObject;
		m_career_bonus_panel = VSUtil.FindChildComponent<Transform>( gameObject, "CareerBonusPanel" ).gameObject;
		m_career_bonus_unlocked = VSUtil.FindChildComponent<Transform>( gameObject, "CareerBonusUnlocked" ).gameObject;
		m_career_bonus_locked = VSUtil.FindChildComponent<Transform>( gameObject, "CareerBonusLocked" ).gameObject;
		m_career_bonus_text = VSUtil.FindChildComponent<TextMeshProUGUI>( gameObject, "CareerBonusText" );
		m_scrollbar = VSUtil.FindChildComponent<VSListScrollBar>( gameObject, "ScrollBar" );

		m_goal_checkmark.SetActive( m_has_beaten_challenge );
		m_goal_dash.SetActive( ! m_has_beaten_challenge );

		bool has_career_progress = DORNEMEXGameMaster.GetGlobal().GetCareerStatus().HasCareerProgress();
		m_career_bonus_panel.SetActive( has_career_progress );
		ICareerStatus cs = DORNEMEXGameMaster.GetGlobal().GetCareerStatus();
		if ( cs.HasCareerProgress() )
		{
			// The bonus shows as unlocked when the award money is positive; the payout text is set
			// either way.
			bool unlocked = cs.GetPracticeAwardMoney() > 0;
			m_career_bonus_unlocked.SetActive( unlocked );
			m_career_bonus_locked.SetActive( !unlocked );
			m_career_bonus_text.text = DORNEMEX.Utility.StringUtil.MakeCashString( cs.CalcPracticePayout() );
		}

		m_goal_time_text.text = VSUtil.FormatLapTime( m_goal_time );

		update_list( m_top_idx );

        // The announcer comment plays on every successful init, except in the track project.
        if (!Overlay.OverlayHelper.IsTrackProject())
		{
			DORNEMEX.AudioSystem.DORNEMEXAudio.spotterPlayer.AnnouncerTalkAboutPracticeResults();
		}

		return true;
	}

	public void scroll_up()
	{
		if ( m_top_idx > 0 )
		{
			m_top_idx--;
			update_list( m_top_idx );
			Overlay.OverlayHelper.PlaySound( DORNEMEX.AudioSystem.UISound.Select );
		}
		else
		{
			Overlay.OverlayHelper.PlaySound( DORNEMEX.AudioSystem.UISound.Bonk );
		}
	}

	public void scroll_down()
	{
		// The lower limit keeps the last row on the last lap: 12 laps and 10 rows allow m_top_idx
		// up to 2.
		if ( m_top_idx < get_total_valid_laps() - m_rows.Length )
		{
			m_top_idx++;
			update_list( m_top_idx );
			Overlay.OverlayHelper.PlaySound( DORNEMEX.AudioSystem.UISound.Select );
		}
		else
		{
			Overlay.OverlayHelper.PlaySound( DORNEMEX.AudioSystem.UISound.Bonk );
		}
	}

	public void TurnOffScrollButton()
	{
		m_scroll_list_button.SetActive(false);
	}

    public void ButtonPress(Overlay.OverlayMessage b)
    {
        // Input is ignored entirely when all laps fit.
        if (!m_needs_to_scroll)
        {
            return;
        }

        switch ( b.msg )
        {
        case Overlay.Message.Up:
        case Overlay.Message.AnalogUp:
            scroll_up();
            break;
        case Overlay.Message.Down:
        case Overlay.Message.AnalogDown:
			scroll_down();
            break;
        case Overlay.Message.Left:
        case Overlay.Message.Right:
            break;
        default:
            break;
		}
	}

	class Row
	{
		public TextMeshProUGUI lap;
		public TextMeshProUGUI time_val;
		public TextMeshProUGUI rank_val;
		public GameObject checkmark;
	}
}
