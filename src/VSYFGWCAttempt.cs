using UnityEngine;
using PhysType;
using Overlay;

/// <summary>
/// Once the race flag is NONE, shows the attempt group if the restart is a GWC attempt, then stops
/// checking.
/// </summary>
public class VSYFGWCAttempt: MonoBehaviour
{
	[SerializeField] private GameObject m_attempt_group = null;

	// this early bailout is a bit crude but might be ok for a low-edit win
	// let's try to avoid dedicated initialization code since there's no
	// centralized way to call into sime updates from ms functions
	private bool m_initialized = false;

	private void update_state()
	{
		if (m_initialized)
			return;

		DORNEMEXGameMaster gm = DORNEMEXGameMaster.GetGlobal();
		if (gm.GetRaceFlag() == RaceFlag.RF_NONE)
		{
			// ok, time to do this now
			LDeityMessage m = gm.GetDeityMessage();
			m_attempt_group.SetActive(m.is_restart_gwc);
			m_initialized = true;
		}
	}
	
	// ok, this is a bit hackneyed, but put in here for safety just in case things deactivate and then reactivate
	// an init function most likely isn't needed here
	private void OnEnable()
	{
		// Hidden and re-armed on each enable, so every activation reads the restart message again.
		m_attempt_group.SetActive(false);
		m_initialized = false;
		update_state();
	}

	private void Update()
	{update_state();}
}
