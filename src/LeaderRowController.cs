/*
 * Shows one leaderboard row's place, driver name and laps-down text; the read-only properties
 * return whatever text the labels currently hold.
 */
using TMPro;
using UnityEngine;

public class LeaderRowController : MonoBehaviour
{
	public string place { get { return m_place.text; } }
	public string driverName { get { return m_name.text; } }
	public string lap { get { return m_lap.text; } }

	[SerializeField] TextMeshProUGUI m_place;
	[SerializeField] TextMeshProUGUI m_name;
	[SerializeField] TextMeshProUGUI m_lap;

	public void SetInformation(int place, string driverName, int laps_down, bool intends_to_pit, PhysType.YellowFlagCarActionSummary yf_action, bool is_focus, bool is_verified)
	{
		this.m_place.text = place.ToString();
		this.m_name.text = driverName;
		this.m_lap.text = SummaryRowController.MakeLapsDownString(laps_down);
	}

	/// <summary>
	/// Fills every label with dashes, which the properties then return as they are.
	/// </summary>
	public void ClearInformation()
	{
		this.m_place.text = "--";
		this.m_name.SetText("----------", false);
		this.m_lap.text = "--";
	}
}
