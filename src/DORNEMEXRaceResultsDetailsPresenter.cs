/*
 * Builds a sorted list of race or final results and shows it a window of rows at a time, with a
 * scrollbar that follows the window. On each enable it computes the results and sets headings for
 * final results, heats or a plain race; for final results it also fills in the winner, the
 * player's position and the season standing. Up and Down input then moves the window through the
 * ListScroller and redraws the rows. m_is_final_results decides both which children Awake finds
 * and which data path make_results takes.
 */
using System;
using DORNEMEX;
using DORNEMEX.AudioSystem;
using DORNEMEX.GameState;
using DORNEMEX.ResultsDisplay;
using Overlay;
using TMPro;
using UnityEngine;

public class DORNEMEXRaceResultsDetailsPresenter : MonoBehaviour
{
	private VSResultsPagingHelper.Row[] m_rows;

	private VSListScrollBar m_scrollbar;

	private DORNEMEX.ResultsDisplay.ContestResult[] m_results;

	/// <summary>
	/// This is the number of visible rows. Awake creates exactly this many, and the scrollbar span
	/// is computed from it.
	/// </summary>
	[SerializeField]
	private int m_window_size = 10;

	private VSResultsPagingHelper.ListScroller m_list_scroller;

	private TextMeshProUGUI m_race_results_title;

	private TextMeshProUGUI m_points_header;

	private TextMeshProUGUI m_time_header;

	private TextMeshProUGUI m_winners_name;

	private GameObject m_your_position_group;

	private TextMeshProUGUI m_your_finish_pos_text;

	private TextMeshProUGUI m_race_summary_season_standing_text;

	private GameObject m_race_summary_season_standing_group;

	private GameObject m_root;

	/// <summary>
	/// This is set in the Inspector and read from Awake onward, so changing it at runtime leaves
	/// the final-only fields unset or stale.
	/// </summary>
	[SerializeField]
	private bool m_is_final_results;

	private DORNEMEX.ResultsDisplay.ContestResult[] make_results()
	{
		// With final results and heats active, there is one entry per racing car, indexed by car
		// number. The stage name comes from the car's last stage, and the zero-based final place
		// is shifted to one-based.
		if (m_is_final_results && PhysDLL.HMHeatsAreActive())
		{
			int racingCarCount = CarList.GetGlobal().GetRacingCarCount();
			DORNEMEX.ResultsDisplay.ContestResult[] array = new DORNEMEX.ResultsDisplay.ContestResult[racingCarCount];
			int[] points_earned_from_event = get_points_earned_from_event(racingCarCount);
			for (int i = 0; i < array.Length; i++)
			{
				int num = 0;
				// Searches from GetStageCount() down to 0 and keeps the first stage the car took
				// part in. For example, with a count of 2 and a car in stages 0 and 1, index 2
				// fails and index 1 matches. If no stage matches, stage 0 is used.
				for (int num2 = HeatHelper.GetStageCount(); num2 >= 0; num2--)
				{
					if (PhysDLL.HMIsCarParticipatingInStage(num2, i))
					{
						num = num2;
						break;
					}
				}
				array[i] = new DORNEMEX.ResultsDisplay.ContestResult(i, PhysDLL.HMGetFinalResultsPlaceByCar(i) + 1, HeatHelper.GetStageName(num), points_earned_from_event[i]);
			}
			// Sorts ascending by place, so index 0 holds first place.
			Array.Sort(array, (DORNEMEX.ResultsDisplay.ContestResult a, DORNEMEX.ResultsDisplay.ContestResult b) => a.place - b.place);
			return array;
		}
		// The points array is sized from the handler's result count before any heat adjustment. It
		// is indexed by car number, so each car number must be below that count.
		DORNEMEX.Game.RaceResultsHandler raceResultsHandler = DORNEMEXOptionsHub.GetGlobal().GetRaceResultsHandler();
		int i2 = raceResultsHandler.GetResultCount();
		int[] points_earned_from_event2 = get_points_earned_from_event(i2);
		// In a heat that is not the final, only the first active-racing-car-count results are read
		// from the handler.
		if (PhysDLL.HMHeatsAreActive())
		{
			i2 = OverlayHelper.GetActiveRacingCarCount();
		}
		DORNEMEX.ResultsDisplay.ContestResult[] array2 = new DORNEMEX.ResultsDisplay.ContestResult[i2];
		IStageResultHandler stageResultHandler = DORNEMEX.GameState.GSProxy.gameState.GetStageResultHandler();
		for (int j = 0; j < array2.Length; j++)
		{
			DORNEMEX.Game.RaceResultsHandler.RaceFinishResult result = raceResultsHandler.GetResult(j);
			array2[j] = new DORNEMEX.ResultsDisplay.ContestResult(result.car, result.pos + 1, result.race_time, result.laps_down, points_earned_from_event2[result.car]);
			// Without a stage result handler, wonAStage keeps its default.
			if (stageResultHandler != null)
			{
				array2[j].wonAStage = stageResultHandler.DidCarWinAnyStages(result.car);
			}
		}
		Array.Sort(array2, (DORNEMEX.ResultsDisplay.ContestResult a, DORNEMEX.ResultsDisplay.ContestResult b) => a.place - b.place);
		return array2;
	}

	/// <summary>
	/// Returns one value per car index from 0 to results_count - 1. For final results with season
	/// standings, it matches each car's persona to a season entry and takes that participant's
	/// championship points for the current event. In every other case it fills the array with -1.
	/// </summary>
	private int[] get_points_earned_from_event(int results_count)
	{
		ISeasonStandingState seasonStandingState = DORNEMEXGameMaster.GetGlobal().GetSeasonStandingState();
		int[] array = new int[results_count];
		if (m_is_final_results && seasonStandingState.HasSeasonStandings())
		{
			SeasonStandingsHelper.DriverStandingsInfo[] array2 = SeasonStandingsHelper.MakeSeasonStandings();
			ISPParticipantStandingsInfo[] standingsInfoForCurrentEvent = seasonStandingState.GetStandingsInfoForCurrentEvent();
			CarList global = CarList.GetGlobal();
			for (int i = 0; i < array.Length; i++)
			{
				PersonaId personaId = global[i].persona.assetId;
				SeasonStandingsHelper.DriverStandingsInfo driverStandingsInfo = Array.Find(array2, (SeasonStandingsHelper.DriverStandingsInfo s) => s.personaId == personaId);
				array[i] = Array.Find(standingsInfoForCurrentEvent, (ISPParticipantStandingsInfo s) => s.participantId == driverStandingsInfo.participantId).championshipPoints;
			}
		}
		else
		{
			for (int j = 0; j < array.Length; j++)
			{
				array[j] = -1;
			}
		}
		return array;
	}

	/// <summary>
	/// Row i shows window entry i. Rows past the end of the window are cleared with UpdateNull. The
	/// scrollbar runs from top/count to (top + window)/count; for example, 25 results, top 10 and
	/// window 10 give 0.4 to 0.8.
	/// </summary>
	private void update_rows(DORNEMEX.ResultsDisplay.ContestResult[] r)
	{
		CarList global = CarList.GetGlobal();
		for (int i = 0; i < m_rows.Length; i++)
		{
			DORNEMEX.ResultsDisplay.ContestResult r2 = ((i < r.Length) ? r[i] : null);
			VSResultsPagingHelper.Row row = m_rows[i];
			if (r2 == null)
			{
				row.UpdateNull();
				continue;
			}
			bool is_player = DORNEMEXGameMaster.GetGlobal().IsPlayerCar(r2.car);
			row.Update(r2, global[r2.car], is_player, "DNF", "---");
		}
		m_scrollbar.setSliderPos((float)m_list_scroller.GetTopIdx() / (float)m_results.Length, (float)(m_list_scroller.GetTopIdx() + m_window_size) / (float)m_results.Length);
	}

	/// <summary>
	/// Children are found by name. The winner, position and season-standing children are looked up
	/// only for final results, so those fields stay null otherwise.
	/// </summary>
	private void Awake()
	{
		m_rows = VSResultsPagingHelper.GetRows(base.gameObject, m_window_size);
		m_scrollbar = VSUtil.FindChildComponent<VSListScrollBar>(base.gameObject, "ScrollBar");
		m_root = VSUtil.FindChildComponent<Transform>(base.gameObject, "Root").gameObject;
		m_race_results_title = VSUtil.FindChildComponent<TextMeshProUGUI>(base.gameObject, "RaceResultsTitle");
		m_points_header = VSUtil.FindChildComponent<TextMeshProUGUI>(base.gameObject, "PointsHeader");
		m_time_header = VSUtil.FindChildComponent<TextMeshProUGUI>(base.gameObject, "TimeHeader");
		if (m_is_final_results)
		{
			m_winners_name = VSUtil.FindChildComponent<TextMeshProUGUI>(base.gameObject, "WinnerName");
			m_your_position_group = VSUtil.FindChildComponent<RectTransform>(base.gameObject, "DriverGroup").gameObject;
			m_your_finish_pos_text = VSUtil.FindChildComponent<TextMeshProUGUI>(base.gameObject, "YourPlaceText");
			m_race_summary_season_standing_text = VSUtil.FindChildComponent<TextMeshProUGUI>(base.gameObject, "SeasonsPlaceText");
			m_race_summary_season_standing_group = VSUtil.FindChildComponent<RectTransform>(base.gameObject, "ChaseGroup").gameObject;
		}
	}

	/// <summary>
	/// Results are rebuilt on every enable, so a re-enabled screen reflects the current race state.
	/// </summary>
	private void OnEnable()
	{
		m_root.SetActive(true);
		m_results = make_results();
		CarList global = CarList.GetGlobal();
		if (m_is_final_results)
		{
			m_time_header.text = "Last Race";
			m_race_results_title.text = "Final Results";
			// The points header is blank when there are no season standings, which is the case
			// where get_points_earned_from_event gives -1.
			m_points_header.text = ((!DORNEMEXGameMaster.GetGlobal().GetSeasonStandingState().HasSeasonStandings()) ? "" : "+ PTS");
		}
		else if (PhysDLL.HMHeatsAreActive())
		{
			m_time_header.text = "Time";
			int num = PhysDLL.HMGetCurrentStageIdx();
			m_race_results_title.text = HeatHelper.GetStageName(num) + " Results";
		}
		else
		{
			m_time_header.text = "Time";
			m_race_results_title.text = "Race Results";
		}
		if (m_is_final_results)
		{
			if (m_winners_name != null)
			{
				// This reads the first sorted result, so at least one result is needed here.
				m_winners_name.text = global[m_results[0].car].driver_name;
			}
			if (PhysDLL.HMHeatsAreActive())
			{
				// Uses the first player car. pos is zero-based, since the ordinal below adds 1, so
				// the group shows only when that car did not finish first; for example, pos 2
				// passes FormatOrdinal(3).
				int num2 = 0;
				ParticipantId participant_id = CarList.GetGlobal().GetPlayerCar(num2).passport.participant_id;
				int num3 = DORNEMEXOptionsHub.GetGlobal().GetRaceResultsHandler().GetResultByParticipantId(participant_id).pos;
				if (num3 > 0)
				{
					m_your_position_group.SetActive(true);
					m_your_finish_pos_text.text = VSUtil.FormatOrdinal(num3 + 1);
				}
				else
				{
					m_your_position_group.SetActive(false);
				}
			}
			else
			{
				m_your_position_group.SetActive(false);
			}
			ISeasonStandingState seasonStandingState = DORNEMEXGameMaster.GetGlobal().GetSeasonStandingState();
			m_race_summary_season_standing_group.SetActive(seasonStandingState.HasSeasonStandings());
			if (seasonStandingState.HasSeasonStandings())
			{
				m_race_summary_season_standing_text.text = VSUtil.FormatOrdinal(SeasonStandingsHelper.GetPlayerPos() + 1);
			}
		}
		// The scroller is built from the full results, the window size and the leadmost player
		// car, and its top index picks the first window shown.
		m_list_scroller = new VSResultsPagingHelper.ListScroller(m_results, m_window_size, VSUtil.GetLeadmostPlayerCar(m_results));
		update_rows(VSResultsPagingHelper.GetResultWindowByTopIdx(m_results, m_window_size, m_list_scroller.GetTopIdx()));
		// The announcer speaks only for per-race results outside a track project.
		if (!m_is_final_results && !OverlayHelper.IsTrackProject())
		{
			DORNEMEXAudio.spotterPlayer.AnnouncerTalkAboutRaceResults();
		}
	}

	/// <summary>
	/// Records the top index before scrolling and compares it afterwards. A change plays Scroll01
	/// and no change plays ScrollBlocked, and rows are redrawn in both cases. Any other message is
	/// ignored.
	/// </summary>
	public void ButtonPress(OverlayMessage b)
	{
		switch (b.msg)
		{
		case Message.Up:
		case Message.AnalogUp:
		{
			int topIdx = m_list_scroller.GetTopIdx();
			m_list_scroller.ScrollUp();
			update_rows(VSResultsPagingHelper.GetResultWindowByTopIdx(m_results, m_window_size, m_list_scroller.GetTopIdx()));
			OverlayHelper.PlaySound((topIdx != m_list_scroller.GetTopIdx()) ? UISound.Scroll01 : UISound.ScrollBlocked);
			break;
		}
		case Message.Down:
		case Message.AnalogDown:
		{
			int topIdx2 = m_list_scroller.GetTopIdx();
			m_list_scroller.ScrollDown();
			update_rows(VSResultsPagingHelper.GetResultWindowByTopIdx(m_results, m_window_size, m_list_scroller.GetTopIdx()));
			OverlayHelper.PlaySound((topIdx2 != m_list_scroller.GetTopIdx()) ? UISound.Scroll01 : UISound.ScrollBlocked);
			break;
		}
		}
	}
}
