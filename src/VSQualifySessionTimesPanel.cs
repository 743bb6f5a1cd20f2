/*
 * Keeps a live qualifying timing panel for one viewport's focus car. Every frame it writes the
 * last lap, best lap, cutoff time and place, toggles the status and cutoff rows, and picks an
 * advancement status from the session's qualify status.
 */
using UnityEngine;
using TMPro;

public class VSQualifySessionTimesPanel : MonoBehaviour, IVisualRequiringViewport {
	private TextMeshProUGUI m_current_time;
	private TextMeshProUGUI m_best_time;
	private TextMeshProUGUI m_cutoff_time;
	private TextMeshProUGUI m_place;
	private TextMeshProUGUI m_status;

	private GameObject m_status_row;
	private GameObject m_cutoff_row;

	private int m_viewport_idx;
	void IVisualRequiringViewport.SetViewportIndex(int viewport_idx) {
		m_viewport_idx = viewport_idx;
	}

	private static bool round_requires_cutoff_time(ref PhysType.QualifyStatus qs) {
		return qs.is_time_limited && qs.place_required_to_advance > 0;
	}

	private void Awake() {
		m_current_time = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "CurrentTime");
		m_best_time = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "BestTime");
		m_cutoff_time = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "CutoffTime");
		m_place = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "Place");
		m_status = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "Status");

		m_status_row = VSUtil.FindChildComponent<Transform>(gameObject, "StatusRow").gameObject;
		m_cutoff_row = VSUtil.FindChildComponent<Transform>(gameObject, "CutoffRow").gameObject;
	}

	private void Update() {
		PhysType.QualifyStatus qs;
		PhysDLL.QMGetQualifyStatus(out qs);
		var gm = DORNEMEXGameMaster.GetGlobal();
		var cs = gm.GetFocusCarStats(m_viewport_idx);

		m_current_time.text = VSUtil.FormatLapTime(cs.last_laptime);
		m_best_time.text = VSUtil.FormatLapTime(cs.fastest_lap);
		m_cutoff_time.text = VSUtil.FormatLapTime(qs.time_required_to_advance);
		m_place.text = VSUtil.FormatOrdinal(cs.place);

		// A fastest lap under 1 second counts as no lap yet, so the status row stays hidden until
		// the focus car sets a time.
		var row_on_track = cs.fastest_lap >= 1f;
		m_status_row.SetActive(row_on_track);
		// The cutoff row shows only in time-limited rounds that also have a place cutoff.
		m_cutoff_row.SetActive(round_requires_cutoff_time(ref qs));

		// Status is "---" when no cutoff time is set (under 1s) or in the final round, where
		// current_round equals round_cnt - 1. Otherwise the place decides: 4th against a cutoff of
		// 6 reads "Advanced".
		if (qs.time_required_to_advance < 1f || qs.current_round == qs.round_cnt - 1) {
			m_status.text = "---";
		} else if (cs.place <= qs.place_required_to_advance) {
			m_status.text = "Advanced";
		} else {
			m_status.text = "Outside Cutoff";
		}
	}
}
