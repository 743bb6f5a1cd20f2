/*
 * Shows its first child once the focus car of its viewport has carried the player-stranded flag
 * for more than 8 seconds in a row.
 */
using UnityEngine;

public class VSStrandedPlayer : MonoBehaviour, IVisualRequiringViewport
{
    private float m_wait;
    private int m_viewport_idx;

    void IVisualRequiringViewport.SetViewportIndex(int viewport_idx)
    {
        m_viewport_idx = viewport_idx;
    }

    private void set_active(bool b)
    {
        transform.GetChild(0).gameObject.SetActive(b);
    }

	void Start () {
        // Starts hidden.
        set_active(false);
	}
	
	void Update () {
        var stats = DORNEMEXGameMaster.GetGlobal().GetFocusCarStats(m_viewport_idx);
        if ((stats.driver_status & PhysType.DriverStatus.DRIVERSTATUS_PLAYER_STRANDED) != 0)
        {
            // Time builds up only while the flag is set; any frame without it resets the count to
            // zero.
            m_wait += Time.deltaTime;
        }
        else
        {
            m_wait = 0;
        }

        bool b = m_wait > 8.0f;

        set_active(b);
	}
}
