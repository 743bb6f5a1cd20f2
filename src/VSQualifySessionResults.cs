/*
 * Shows the results of one qualifying session as a scrollable list with advancement text for each
 * car. OnEnable reads the qualify status to title the screen and builds place-sorted results whose
 * advancedText and DNF marking come from that status. It then positions the scroller from
 * VSUtil.GetLeadmostPlayerCar, and ButtonPress moves that scroller and redraws the window over the
 * same m_results.
 */
using UnityEngine;
using static DORNEMEX.GameState.Settings;
using DORNEMEX.ResultsDisplay;
using TMPro;

public class VSQualifySessionResults : MonoBehaviour {
	private VSResultsPagingHelper.Row[] m_row;
	private TextMeshProUGUI m_results_title;
	private ContestResult[] m_results;
	private VSResultsPagingHelper.ListScroller m_list_scroller;

	[SerializeField] private int m_window_size = 10;

	private ContestResult[] make_results() {
		PhysType.QualifyStatus qs;
		PhysDLL.QMGetQualifyStatus(out qs);

		var cars = CarList.GetGlobal();

		var r = new ContestResult[cars.GetRacingCarCount()];
		for (var i = 0; i < r.Length; i++) {
			PhysType.DetailedQualifyResult dqr;
			PhysDLL.QMGetQualifyResult(out dqr, i);

			var is_player = cars[i].IsPlayerCar();
			// With no place cutoff (place_required_to_advance of 0 or less), no positive place
			// advances and cutoff_style stays false, so the text falls through to "---".
			var advanced = dqr.place <= qs.place_required_to_advance;
			var cutoff_style = !advanced && qs.place_required_to_advance > 0;
			// && binds tighter than ||, so a result is DNF when it is invalid, or when a player
			// car's result comes from a round other than the current one.
			var dnf = !dqr.is_valid ||
				dqr.round != qs.current_round
				&& is_player;
			var res = new ContestResult {
				car = i,
				place = dqr.place,
				time = dqr.lap_time,
				lapsDown = dnf ? -1000 : 0,
			};

			if (advanced) {
				// current_round is zero-based, so in round 0 an advancing car reads "Adv. Session
				// 2".
				res.advancedText = $"Adv. Session {qs.current_round + 2}";
			} else if (cutoff_style) {
				// Below a set cutoff the car shows its own place instead, e.g. "Qualified 5th".
				res.advancedText = $"Qualified {VSUtil.FormatOrdinal(dqr.place)}";
			} else {
				res.advancedText = "---";
			}

			r[i] = res;
		}

		System.Array.Sort(r, (a, b) => a.place - b.place);

		return r;
	}

	private void update_results(ContestResult[] r) {
		PhysType.QualifyStatus qs;
		PhysDLL.QMGetQualifyStatus(out qs);

		var dnf_lbl = $"DNF";
		var cars = CarList.GetGlobal();

		for (var i = 0; i < m_row.Length; i++) {
			var result = i < r.Length ? r[i] : null;
			var row = m_row[i];
			if (result == null) {
				row.UpdateNull();
			} else {
				var is_player_car = DORNEMEXGameMaster.GetGlobal().IsFocusCar(result.car);
				row.Update(result, cars[result.car], is_player_car, dnf_lbl, "---");
			}
		}
	}

	private void Awake() {
		m_row = VSResultsPagingHelper.GetRows(gameObject, m_window_size);
		m_results_title = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "QualifyResultsTitle");
	}

	private void OnEnable() {
		PhysType.QualifyStatus qs;
		PhysDLL.QMGetQualifyStatus(out qs);

		// With round_cnt 3, only current_round 2 is the final session; round 0 gives "Session 1
		// Results".
		var is_final_session = qs.round_cnt == qs.current_round + 1;
		m_results_title.text = is_final_session ? "Qualify Results" : $"Session {qs.current_round + 1} Results";

		m_results = make_results();
		var cutoff = qs.place_required_to_advance > 0 ? qs.place_required_to_advance : m_results.Length;
		cutoff = DORNEMEXMath.iMin(m_results.Length, cutoff);

		m_list_scroller = new VSResultsPagingHelper.ListScroller(
			m_results, m_window_size, VSUtil.GetLeadmostPlayerCar(m_results));
		update_results(VSResultsPagingHelper.GetResultWindowByTopIdx(
			m_results, m_window_size, m_list_scroller.GetTopIdx()));
	}

	public void ButtonPress(Overlay.OverlayMessage b) {
		switch (b.msg) {
		case Overlay.Message.Up:
		case Overlay.Message.AnalogUp:
			// Scrolling here only redraws the window; no sound plays and there is no scrollbar to
			// move.
			m_list_scroller.ScrollUp();
			update_results(VSResultsPagingHelper.GetResultWindowByTopIdx(
				m_results, m_window_size, m_list_scroller.GetTopIdx()));
			break;
		case Overlay.Message.Down:
		case Overlay.Message.AnalogDown:
			m_list_scroller.ScrollDown();
			update_results(VSResultsPagingHelper.GetResultWindowByTopIdx(
				m_results, m_window_size, m_list_scroller.GetTopIdx()));
			break;
		}
	}
}
