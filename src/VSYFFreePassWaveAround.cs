using UnityEngine;
using PhysType;
using Overlay;

/// <summary>
/// Shows the wave-around or free-pass object that matches the focus summary. The objects are
/// touched only when the summary changes.
/// </summary>
public class VSYFFreePassWaveAround: MonoBehaviour
{
	[SerializeField] private GameObject m_wavearound = null;
	[SerializeField] private GameObject m_freepass = null;

	private YellowFlagCarActionSummary m_focus_state = YellowFlagCarActionSummary.Invalid;

	private void update_state()
	{
		YellowFlagCarActionSummary new_summary = YellowFlagCarActionSummary.Pitted;
		YFLeaderboard leaderboard;
		PhysDLL.YFGetLeaderboard(out leaderboard);
		// An Invalid summary keeps the default, so that an enable always sets both objects.
		for (int i = 0; i < leaderboard.cnt; ++i)
		{
			if (DORNEMEXGameMaster.GetGlobal().IsFocusCar(leaderboard.e[i].car) && leaderboard.e[i].action_summary != YellowFlagCarActionSummary.Invalid)
			{
				new_summary = leaderboard.e[i].action_summary;
				break;
			}
		}
		if (m_focus_state == new_summary)
			return; // nothing to do here
		m_focus_state = new_summary;
		// could make this more code-driven at the cost of more tightly coupling the
		// inspector data to our enum value; a matter of taste really
		m_wavearound.SetActive(m_focus_state == YellowFlagCarActionSummary.WaveAround);
		m_freepass.SetActive(m_focus_state == YellowFlagCarActionSummary.FreePass);
	}
	

	/// <summary>
	/// Resetting to Invalid makes the next update_state differ, so both objects are set on every
	/// enable.
	/// </summary>
	private void OnEnable()
	{
		// force refreshing on any elements shown at the start
		m_focus_state = YellowFlagCarActionSummary.Invalid;
		update_state();
	}

	private void Update()
	{
		update_state();
	}
}
