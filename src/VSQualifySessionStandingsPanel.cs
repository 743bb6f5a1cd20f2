using UnityEngine;
using TMPro;

/// <summary>
/// Live five-row standings during a session. The window follows the focus car, and an extra row
/// shows it when it is placed beyond the advance cutoff.
/// </summary>
public class VSQualifySessionStandingsPanel : MonoBehaviour, IVisualRequiringViewport {
	private class Row {
		public TextMeshProUGUI pos;
		public TextMeshProUGUI driver;
		public TextMeshProUGUI adv;
		public TextMeshProUGUI time;
	}

	private class qual_result {
		public int car;
		public float time;
		public int place;
	}

	private Row[] m_rows;
	private Row m_outside_row;
	private GameObject m_outside_field;

	const string ROW_NAME = "Row";
	const string DEFAULT_STR = "---";

	private int m_viewport_idx;
	void IVisualRequiringViewport.SetViewportIndex(int viewport_idx) {
		m_viewport_idx = viewport_idx;
	}

	private Row[] make_rows() {
		// The rows are the children Row1..Row5. The child named plain "Row" is the outside row
		// built in Awake.
		var r = new Row[5];
		for (var i = 0; i < r.Length; i++) {
			r[i] = make_row(ROW_NAME + (i + 1));
		}
		return r;
	}

	private Row make_row(string row_name) {
		var r = new Row();
		var row = VSUtil.FindChildComponent<Transform>(gameObject, row_name);
		r.pos = VSUtil.FindChildComponent<TextMeshProUGUI>(row.gameObject, "PlaceText");
		r.driver = VSUtil.FindChildComponent<TextMeshProUGUI>(row.gameObject, "NameText");
		r.adv = VSUtil.FindChildComponent<TextMeshProUGUI>(row.gameObject, "AdvText");
		r.time = VSUtil.FindChildComponent<TextMeshProUGUI>(row.gameObject, "ValText");
		return r;
	}

	private void update_font_and_color(Row row, bool is_highlighted) {
		var fp = DORNEMEXFontProvider.Instance;
		var font = is_highlighted ? fp.tmpro_boldFont : fp.tmpro_regularFont;
		var color = is_highlighted ? fp.regularWhiteColor : fp.lightGreyColor;
		row.pos.font = font;
		row.driver.font = font;
		row.adv.font = font;
		row.time.font = font;
		row.pos.color = color;
		row.driver.color = color;
		row.adv.color = color;
		row.time.color = color;
	}

	private void Awake() {
		m_rows = make_rows();
		m_outside_row = make_row(ROW_NAME);
		m_outside_field = VSUtil.FindChildComponent<Transform>(gameObject, "OutsideField").gameObject;
	}

	private void OnEnable() {
		// Starts hidden. Update decides each frame whether it shows.
		m_outside_field.SetActive(false);
	}

	// This cannot be done in OnEnable, since the force-advance times
	// aren't set until the end of the round (to avoid revealing information
	// about sessions which haven't happened yet).

	private void Update() {
		PhysType.LPlaceList plist;
		PhysDLL.LMPhysicsGetPlaceList(out plist);

		var results = new qual_result[plist.cnt];
		for (var i = 0; i < results.Length; i++) {
			results[i] = new qual_result();
			results[i].car = plist.car_by_place[i];
			// car_by_place is ordered by place, so place is index + 1.
			results[i].place = i + 1;
			results[i].time = DORNEMEXProviderManager.GetGlobal().GetRecordProvider()
				.GetBestLapTimeByCar(plist.car_by_place[i]);
			if (results[i].time > 999.99f) {
				// when a time gets really high, floating point errors mean the comparison
				// to lap_required_to_advance of 999.99f fails. this is nuts.
				results[i].time = -1;
			}
		}

		PhysType.QualifyStatus qs;
		PhysDLL.QMGetQualifyStatus(out qs);

		// Always return focus row centered in viewport when 5 or more lap times are recorded.
		// When the focus car is in the list, always return to that views 3rd placement

		int focus_car = DORNEMEXGameMaster.GetGlobal().GetFocusCar(m_viewport_idx);
		// Returns -1 when the focus car is not in the list. scroll_to then clamps to 0, and the
		// outside row stays off because the cutoff is positive.
		var focus_idx = System.Array.FindIndex(plist.car_by_place, c => c == focus_car);

		// This centres the focus car. With 5 rows and focus_idx 7, scroll_to is 5, showing places
		// 6–10 with the focus car in the third row.
		var scroll_to = focus_idx - m_rows.Length / 2;
		// The window never scrolls past the last advancing place. With a cutoff of 10 and 5 rows,
		// the limit is 5, showing places 6–10. Without a cutoff, the limit is the last full
		// window.
		var max_scroll = qs.place_required_to_advance > 0
			? qs.place_required_to_advance - m_rows.Length
			: plist.cnt - m_rows.Length;
		scroll_to = DORNEMEXMath.iMin(scroll_to, max_scroll);
		// This is applied after iMin, so a short list or a cutoff under 5 gives a negative limit
		// that is raised to 0.
		scroll_to = DORNEMEXMath.iMax(scroll_to, 0);

		var cars = CarList.GetGlobal();
		for (var i = 0; i < m_rows.Length; i++) {
			var r = (scroll_to + i < results.Length) ? results[scroll_to + i] : null;
			var row = m_rows[i];
			if (r != null) {
				var is_player = DORNEMEXGameMaster.GetGlobal().IsPlayerCar(r.car);
				row.pos.text = $"{r.place}";
				// A time under 1 second counts as no lap yet, including the -1 set above, so the
				// name is hidden.
				row.driver.text = r.time >= 1f ? cars[r.car].driver_name : DEFAULT_STR;
				row.time.text = VSUtil.FormatLapTime(r.time);
				// "ADV." appears only before the last round, because nobody advances from the
				// final one, and only for cars within the place cutoff where one is set.
				var within_cutoff = qs.place_required_to_advance <= 0 || r.place <= qs.place_required_to_advance;
				row.adv.text = r.time >= 1f && within_cutoff && qs.current_round < qs.round_cnt - 1 ? "ADV." : DEFAULT_STR;
				update_font_and_color(row, is_player && r.time >= 1f);
			}
		}

		// The outside row shows only when there is a place cutoff, the focus car is placed at or
		// beyond it, and it has a positive time.
		var has_outside_row = qs.place_required_to_advance > 0
			&& focus_idx >= qs.place_required_to_advance
			&& results[focus_idx].time > 0f;
		if (has_outside_row) {
			var r = results[focus_idx];
			m_outside_row.pos.text = $"{r.place}";
			m_outside_row.driver.text = cars[r.car].driver_name;
			// This shows the focus car's gap behind the cutoff time, but only when both times are
			// real laps of at least 1 second.
			m_outside_row.time.text =
				r.time >= 1f && qs.time_required_to_advance >= 1f
					? VSUtil.FormatBehindTime(r.time - qs.time_required_to_advance, DEFAULT_STR)
					: DEFAULT_STR;
			update_font_and_color(m_outside_row, true);
			m_outside_field.SetActive(true);
		} else {
			m_outside_field.SetActive(false);
		}
	}
}
