/*
 * Fills one row of a race summary table with place, driver name, laps down and position change, or
 * resets it to dash placeholders. The place, driverName and lap properties read back whatever text
 * is currently shown.
 */
using UnityEngine;
using TMPro;
using PhysType;

public class SummaryRowController : MonoBehaviour
{
	// for now these are exposed to the editor so we can drop this on prefabs
	[SerializeField] TextMeshProUGUI m_place;
	[SerializeField] TextMeshProUGUI m_name;
	[SerializeField] TextMeshProUGUI m_lap;
	[SerializeField] TextMeshProUGUI m_position_change;

	public string place { get { return m_place.text; } }
	public string driverName { get { return m_name.text; } }
	public string lap { get { return m_lap.text; } }

	/// <summary>
	/// Zero laps down reads "Lead"; otherwise the count is shown negated, so 2 becomes "-2".
	/// </summary>
	public static string MakeLapsDownString(int laps_down)
	{
		if (laps_down == 0)
		{
			return "Lead";
		}

		return (-laps_down).ToString();
	}
	
	/// <summary>
	/// Any value other than the four listed gives an empty string.
	/// </summary>
	private static string make_action_text(YellowFlagCarActionSummary a)
	{
		switch (a)
		{
			case YellowFlagCarActionSummary.Pitted:
				return "Pitted";
			case YellowFlagCarActionSummary.DidNotPit:
				return "---";
			case YellowFlagCarActionSummary.FreePass:
				return "Free Pass";
			case YellowFlagCarActionSummary.WaveAround:
				return "Wave Around";
			default:
				return "";
		}
	}
	
	/// <summary>
	/// The sign is flipped before formatting, and "+#;-#" adds an explicit plus sign, so -2 shows
	/// as "+2" and 3 shows as "-3".
	/// </summary>
	private static string make_poschange_text(int pos_change)
	{
		if (pos_change == 0)
		{
			return "--";
		}

		pos_change = -pos_change;
		return pos_change.ToString("+#;-#");
	}

	public void SetInformation(int place, string driverName, int laps_down, YellowFlagCarActionSummary yf_action, int positionChange, bool is_focus, bool is_verified)
	{
		m_place.text = place.ToString() + ".";
		m_name.SetText(driverName, is_verified);
		m_lap.text = MakeLapsDownString(laps_down);
		m_position_change.text = make_poschange_text(positionChange);
	}

	/// <summary>
	/// Shows dash placeholders in every field and clears the second SetText argument.
	/// </summary>
	public void ClearInformation()
	{
		m_place.text = "--";
		m_name.SetText("----------", false);
		m_lap.text = "--";
		m_position_change.text = "---";
	}
}
