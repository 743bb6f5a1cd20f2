/*
 * Shows the final qualifying order as a scrollable, fixed-height list, along with a pole or goal
 * time and a goal icon. OnEnable pulls every racing car's qualify result from the physics DLL and
 * sorts them by place into m_results. It then builds a scroller positioned from
 * VSUtil.GetLeadmostPlayerCar and fills the rows with the window at the scroller's top index.
 * ButtonPress reuses m_results and the scroller, so it relies on OnEnable having run, and Awake
 * must first have cached the rows and child components that both paths write to.
 */
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.AudioSystem;
using DORNEMEX.GameState;
using static DORNEMEX.GameState.Settings;
using DORNEMEX.ResultsDisplay;

using TMPro;

public class VSQualifyResults : MonoBehaviour {
	private VSResultsPagingHelper.Row[] m_rows;
	private VSListScrollBar m_scrollbar;
	private ContestResult[] m_results;
	private VSResultsPagingHelper.ListScroller m_list_scroller;
	private TextMeshProUGUI m_pole_title_text;
	private TextMeshProUGUI m_pole_time_text;

	private Image m_checkmark;
	private Image m_emptycircle;

	/// <summary>
	/// Number of visible rows; it is also the page size given to the scroller and the span used for
	/// the scrollbar thumb.
	/// </summary>
	[SerializeField] private int m_window_size = 10;

	/// <summary>
	/// Car index i is stored in each result so rows can look the car up later; the sort is
	/// ascending by place, so places 3, 1, 2 become 1, 2, 3.
	/// </summary>
	private ContestResult[] make_results() {
		var r = new ContestResult[CarList.GetGlobal().GetRacingCarCount()];
		for (var i = 0; i < r.Length; i++) {
			PhysType.DetailedQualifyResult dqr;
			PhysDLL.QMGetQualifyResult(out dqr, i);
			r[i] = new ContestResult(i, dqr.place, dqr.lap_time, 0);
		}
		System.Array.Sort(r, (a, b) => a.place - b.place);
		return r;
	}

	private void update_results(ContestResult[] r) {
		var cars = CarList.GetGlobal();
		for (var i = 0; i < m_rows.Length; i++) {
			// Rows past the end of the window's results are blanked with UpdateNull, so a short
			// final page shows empty rows.
			var result = i < r.Length ? r[i] : null;
			var row = m_rows[i];
			if (result == null) {
				row.UpdateNull();
			} else {
				var is_player_car = DORNEMEXGameMaster.GetGlobal().IsFocusCar(result.car);
				row.Update(result, cars[result.car], is_player_car, "DNF", "---");
			}
		}
		// The thumb spans the visible fraction of the whole list: with 30 results and top index 10
		// it runs from 0.333 to 0.667.
		m_scrollbar.setSliderPos(
			(float)m_list_scroller.GetTopIdx() / (float)m_results.Length,
			(float)(m_list_scroller.GetTopIdx() + m_window_size) / (float)m_results.Length);
	}

	private void Awake() {
		m_rows = VSResultsPagingHelper.GetRows(gameObject, m_window_size);
		m_scrollbar = VSUtil.FindChildComponent<VSListScrollBar>(gameObject, "ScrollBar");

		m_pole_title_text = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "PoleTitle");
		m_pole_time_text = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "PoleTime");

		m_checkmark = VSUtil.FindChildComponent<Image>(gameObject, "Checkmark");
		m_emptycircle = VSUtil.FindChildComponent<Image>(gameObject, "EmptyCircle");
	}

	private void OnEnable() {
		m_results = make_results();
		var best_car = VSUtil.GetLeadmostPlayerCar(m_results);

		PhysType.DetailedQualifyResult best_dqr;
		PhysDLL.QMGetQualifyResult(out best_dqr, best_car);

		var policy = GSProxy.gameState.GetGameStatePolicy().pqrSetting;

		var is_splitscreen = Overlay.OverlayHelper.IsSplitscreen();
		var is_qualify = policy == PQRSetting.PRACTICE_QUALIFY || policy == PQRSetting.QUALIFY;
		m_list_scroller = new VSResultsPagingHelper.ListScroller(
			m_results, m_window_size, VSUtil.GetLeadmostPlayerCar(m_results));
		update_results(VSResultsPagingHelper.GetResultWindowByTopIdx(
			m_results, m_window_size, m_list_scroller.GetTopIdx()));

		bool has_career_progress = DORNEMEXGameMaster.GetGlobal().GetCareerStatus().HasCareerProgress();
		var goal_time = DORNEMEXGameMaster.GetGlobal().GetPracticeQualifyGoalTime();
		// Only the label depends on career progress; the time shown beneath it is the goal time
		// either way.
		m_pole_title_text.text = has_career_progress ? "Goal" : "Pole";
		m_pole_time_text.text = VSUtil.FormatLapTime(goal_time);
		// A lap time of zero or less counts as no time, so a car that set no lap never meets the
		// goal.
		var is_under_goal_time = best_dqr.lap_time > 0f && best_dqr.lap_time <= goal_time;
		if (!is_under_goal_time && (is_qualify || is_splitscreen)) {
			// Don't display empty circle or checkmark in these cases.
			m_checkmark.gameObject.SetActive(false);
			m_emptycircle.gameObject.SetActive(false);
		} else {
			// Reached when the goal is met, or in practice-only sessions outside splitscreen: a
			// met goal shows the checkmark, otherwise the empty circle.
			m_checkmark.gameObject.SetActive(is_under_goal_time);
			m_emptycircle.gameObject.SetActive(!is_under_goal_time);
		}

		if (!Overlay.OverlayHelper.IsTrackProject()) {
			DORNEMEXAudio.spotterPlayer.AnnouncerTalkAboutQualifyResults();
		}
	}

	public void ButtonPress(Overlay.OverlayMessage b) {
		switch (b.msg) {
		case Overlay.Message.Up:
		case Overlay.Message.AnalogUp: {
			// The top index is compared before and after scrolling to pick the sound: a list that
			// moved plays MENU_SWITCH, and one already at its limit plays MENU_BAD_FAIL.
			var old_top_idx = m_list_scroller.GetTopIdx();
			m_list_scroller.ScrollUp();
			update_results(VSResultsPagingHelper.GetResultWindowByTopIdx(
				m_results, m_window_size, m_list_scroller.GetTopIdx()));
			Overlay.OverlayHelper.PlaySound(old_top_idx != m_list_scroller.GetTopIdx()
				? UISound.MENU_SWITCH
				: UISound.MENU_BAD_FAIL);
			break;
		}
		case Overlay.Message.Down:
		case Overlay.Message.AnalogDown: {
			var old_top_idx = m_list_scroller.GetTopIdx();
			m_list_scroller.ScrollDown();
			update_results(VSResultsPagingHelper.GetResultWindowByTopIdx(
				m_results, m_window_size, m_list_scroller.GetTopIdx()));
			Overlay.OverlayHelper.PlaySound(old_top_idx != m_list_scroller.GetTopIdx()
				? UISound.MENU_SWITCH
				: UISound.MENU_BAD_FAIL);
			break;
		}
		}
	}
}
