/*
 * When enabled, shows this viewport's focus car's qualifying place and lap time. In splitscreen or
 * multiplayer it uses a time-only centered layout; otherwise it shows place plus time, and each
 * layout has its own animator state.
 */
using UnityEngine;
using TMPro;

public class VSQualifyTime : MonoBehaviour, IVisualRequiringViewport {
	private TextMeshProUGUI m_pos_text;
	private TextMeshProUGUI m_qualify_centered_time;
	private TextMeshProUGUI m_time_text;
	private Animator m_qualify_animator;

	private int m_viewport_idx;
	void IVisualRequiringViewport.SetViewportIndex(int viewport_idx) {
		m_viewport_idx = viewport_idx;
	}

	private void Awake() {
		m_pos_text = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "PosText");
		m_qualify_centered_time = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "TimeTextCentered");
		m_time_text = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "TimeText");
		m_qualify_animator = VSUtil.FindChildComponent<Animator>(gameObject, "ExpandingLayoutGroup");
	}

	private void OnEnable() {
		var car_num = DORNEMEXGameMaster.GetGlobal().GetFocusCar(m_viewport_idx);
		PhysType.DetailedQualifyResult result;
		PhysDLL.QMGetQualifyResult(out result, car_num);

		var is_split = Overlay.OverlayHelper.IsSplitscreen();
		var is_multi = Overlay.OverlayHelper.IsMultiplayer();
		if (is_split || is_multi) {
			// Fields that the chosen layout doesn't use are cleared, so text set during an earlier
			// enable doesn't stay on screen.
			m_pos_text.text = "";
			m_qualify_centered_time.text = VSUtil.FormatLapTime(result.lap_time);
			m_time_text.text = "";
			m_qualify_animator.Play("TimeBased");
		} else {
			m_pos_text.text = VSUtil.FormatOrdinal(result.place);
			m_qualify_centered_time.text = "";
			m_time_text.text = VSUtil.FormatLapTime(result.lap_time);
			m_qualify_animator.Play("QualifyFinish");
		}
	}
}
