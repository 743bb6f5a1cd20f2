/*
 * When enabled, shows the tire wear of one wheel on the focus car for this object's viewport. The
 * reading is taken once per enable and is not refreshed while the object stays active.
 */
using UnityEngine;
using TMPro;
using DORNEMEX;
using Overlay;

public class TireWearDisplay : MonoBehaviour, IVisualRequiringViewport
{
	[SerializeField]
	private TextMeshProUGUI m_text;
	[SerializeField]
	private PhysType.WheelType m_wheel_type;
	/// <summary>
	/// Stays 0 until the splitscreen cloner assigns the viewport index through the interface.
	/// </summary>
	private int m_viewport_idx;
	
	void IVisualRequiringViewport.SetViewportIndex(int viewport_idx)
	{
		m_viewport_idx = viewport_idx;
	}

	private static string get_tirewear_text(float wear)
	{
		// p0 multiplies by 100 and drops decimals, so 0.25 shows as 25 percent.
		return string.Format("{0:p0}", wear);
	}
	
	private void OnEnable()
	{
		var g = DORNEMEXGameMaster.GetGlobal();
		var car_id = g.GetFocusCar(m_viewport_idx);
		PhysType.LCarComponentStatus stat;
		PhysDLL.LMPhysicsGetCarComponentStatus(out stat, car_id);
		// The wheel enum value is used directly as the index into tire_status.
		var wheel_idx = ((int)m_wheel_type);
		m_text.text = get_tirewear_text(stat.tire_status[wheel_idx].wear);
	}
}
