using UnityEngine;
using DORNEMEX.Types;
using DORNEMEX.TrackSupport;

/// <summary>
/// Record a rigidbody's starting position and reset on restart
/// </summary>
public class DORNEMEXRigidBodyResetHelper:MonoBehaviour
{
	Vector3 m_orig_pos;
	Quaternion m_orig_rot;
	void record_current_position()
	{
		m_orig_pos=transform.position;
		m_orig_rot=transform.rotation;
	}
	void notify_new_race_mode(PhysType.RaceMode rm)
	{
		// The race mode is ignored; every restart returns to the pose captured in Awake.
		transform.position=m_orig_pos;
		transform.rotation=m_orig_rot;
	}
	void do_late_start()
	{
		DORNEMEXGameMaster.GetGlobal().RestartNewRaceModeEvent+=notify_new_race_mode;
	}
	void Awake()
	{
		// Captured in Awake, before the body has been simulated.
		record_current_position();
		//The restart event is hooked up in LateStart.
		MonoLazySingleton<DORNEMEXRaceMessageRelayer>.Instance.e_OnLateStart+=do_late_start;
	}
}
