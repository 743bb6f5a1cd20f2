using UnityEngine;

using PhysType;

public class CautionPitStatusBoxController : ACautionController, IVisualRequiringViewport {
    [SerializeField] private GameObject m_going_green;
    [SerializeField] private GameObject m_open;
    [SerializeField] private GameObject m_closed;

    DORNEMEXGameMaster m_gm;
    /// <summary>
    /// Stays 0 until SetViewportIndex is called.
    /// </summary>
    int m_viewport_idx;

    void IVisualRequiringViewport.SetViewportIndex(int viewport_idx) {
        m_viewport_idx = viewport_idx;
    }

    void OnEnable() {
        // NOTE: Need to grab it on enable for
        // 1. viewers that wants all data even when they are inactive.
        // 2. preload_race_caution issuing behavior that require IsSafetyVehicleOnTrack state
        m_gm = DORNEMEXGameMaster.GetGlobal();
    }

    private void Update() {
        // Under green only the going-green object shows; otherwise exactly one of open or closed
        // shows, from the focus car of this box's viewport.
        if (m_gm.GetRaceFlag() == RaceFlag.RF_GREEN) {
            // Green flag
            m_going_green.SetActive(true);
            m_open.SetActive(false);
            m_closed.SetActive(false);
        } else {
            var car_stats = m_gm.GetFocusCarStats(m_viewport_idx);
            m_going_green.SetActive(false);
            m_open.SetActive(car_stats.is_pit_open);
            m_closed.SetActive(!car_stats.is_pit_open);
        }
    }
}
