/*
 * Refreshes the lap readout every frame from the viewport's focus car: the last lap time, the laps
 * remaining, and a label whose plural suffix follows that count. The three text children are found
 * by name once, in Awake, and cached.
 */
using TMPro;
using DORNEMEX;
using DORNEMEX.GameState;
using DORNEMEX.Utility;
using Overlay;
using UnityEngine;

public class VSRaceLapPanel : MonoBehaviour, IVisualRequiringViewport
{

    private TextMeshProUGUI m_laps_to_go;
    private TextMeshProUGUI m_laps_to_go_label;
    private TextMeshProUGUI m_last_time;
    /// <summary>
    /// Chooses the focus car; it stays 0 until SetViewportIndex is called.
    /// </summary>
    private int m_viewport_idx = 0;

    void IVisualRequiringViewport.SetViewportIndex(int viewport_idx)
    {
        m_viewport_idx = viewport_idx;
    }

    private void Awake()
    {
        m_last_time = VSUtil.FindChildComponent<TextMeshProUGUI>(this.gameObject, "LastLap");
        m_laps_to_go = VSUtil.FindChildComponent<TextMeshProUGUI>(this.gameObject, "LapsToGo");
        m_laps_to_go_label = VSUtil.FindChildComponent<TextMeshProUGUI>(this.gameObject, "LapsToGoLabel");
    }

    private void Update()
    {
        DORNEMEXGameMaster global = DORNEMEXGameMaster.GetGlobal();
        PhysType.LCarStats car_stats = global.GetFocusCarStats(m_viewport_idx);
        m_last_time.text = VSUtil.FormatLapTime(car_stats.last_laptime);
        int v = VSLapPanelHelper.GetLapsToGo(global, car_stats);
        m_laps_to_go.text = v.ToString();
        m_laps_to_go_label.text = "Lap" + StringUtil.PluralSuffix(v) + " To Go";
    }
}
