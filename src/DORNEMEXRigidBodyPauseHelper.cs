using UnityEngine;
using DORNEMEX.Types;
using DORNEMEX.TrackSupport;

/**
	\brief Makes the rigidbody kinematic during replay playback.  While switching, collision
	detection is set to 'discrete'; continuous collision detection is turned back on
	afterwards when the body is not kinematic and the physics provider allows it.
	\see https://docs.unity3d.com/ScriptReference/Rigidbody-isKinematic.html
	\see https://docs.unity3d.com/ScriptReference/Rigidbody-collisionDetectionMode.html
*/
class DORNEMEXRigidBodyPauseHelper : MonoBehaviour
{
	Rigidbody m_rb;
    void do_late_start()
    {
		DORNEMEXReplayController.GetGlobal().StatusListener+=notify_replay_status;
	}
	void notify_replay_status(DORNEMEXReplayController.Mode mode)
	{
		bool should_be_kinematic=(mode==DORNEMEXReplayController.Mode.Playback);
		// Drop to discrete before changing isKinematic so the body is never kinematic while in
		// continuous mode; continuous comes back below only for a non-kinematic body.
		m_rb.collisionDetectionMode=CollisionDetectionMode.Discrete;
		m_rb.isKinematic=should_be_kinematic;
		// Every mode other than Playback leaves the body non-kinematic.
		if(DORNEMEXPhysXProvider.ShouldEnableContinuousCollisionDetection()&&!m_rb.isKinematic)
		{
			m_rb.collisionDetectionMode=CollisionDetectionMode.Continuous;
		}
	}
	void Awake()
	{
		m_rb=GetComponent<Rigidbody>();
		//The replay controller is hooked up in LateStart.
		MonoLazySingleton<DORNEMEXRaceMessageRelayer>.Instance.e_OnLateStart+=do_late_start;
	}
}
