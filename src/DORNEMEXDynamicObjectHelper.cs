/*
 * Returns an object to the local position and rotation it had at Start whenever a new race mode
 * begins, and also zeroes its rigidbody's linear and angular velocity if it has one.
 */
using UnityEngine;

public class DORNEMEXDynamicObjectHelper : MonoBehaviour {

    Vector3     m_orig_pos;
    Quaternion  m_orig_rot;

    Rigidbody   m_rb;

    void NotifyNewRaceMode(PhysType.RaceMode rm)
    {
        transform.localPosition = m_orig_pos;
        transform.localRotation = m_orig_rot;

        // Clearing velocity stops the restored object from carrying on with its old motion.
        if (m_rb) {
            m_rb.velocity        = Vector3.zero;
            m_rb.angularVelocity = Vector3.zero;
        }
    }

    void Start()
    {
        m_orig_pos = transform.localPosition;
        m_orig_rot = transform.localRotation;

        m_rb = GetComponent<Rigidbody> ();
        DORNEMEXProviderManager.GetGlobal().GetGameMaster()
            .RestartNewRaceModeEvent += NotifyNewRaceMode;
    }

    void OnDestroy() {
        // Unsubscribes only while the provider manager still exists.
        if (DORNEMEXProviderManager.GetGlobal() != null){
            DORNEMEXProviderManager.GetGlobal().GetGameMaster()
                .RestartNewRaceModeEvent -= NotifyNewRaceMode;
        }
    }

}
