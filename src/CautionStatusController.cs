/*
 * Shows the focus car's caution status for one viewport: laps remaining, laps of fuel left,
 * estimated repair time and the wear of each of the four tires. The text is filled on enable and
 * again every frame from a fresh physics status query.
 */
using DORNEMEX.GameState;
using System.Runtime.Serialization.Formatters;
using TMPro;
using UnityEngine;

public class CautionStatusController : ACautionController, IVisualRequiringViewport
{
    [SerializeField] private TextMeshProUGUI m_laps_remaining;
    [SerializeField] private TextMeshProUGUI m_fuel_remaining;
    [SerializeField] private TextMeshProUGUI m_repair_time_seconds;
    [SerializeField] private TextMeshProUGUI m_left_front;
    [SerializeField] private TextMeshProUGUI m_right_front;
    [SerializeField] private TextMeshProUGUI m_left_rear;
    [SerializeField] private TextMeshProUGUI m_right_rear;

    private int m_viewport_idx;

    void IVisualRequiringViewport.SetViewportIndex(int viewport_idx)
    {
        m_viewport_idx = viewport_idx;
    }

    /// <summary>
    /// Scales a fraction to a whole percentage, e.g. 0.42 gives 42 and formats as "42%".
    /// </summary>
    private static string make_tire_wear_string(float f)
    {
        return (f * 100f).ToString("n0") + "%";
    }

    private void update_text()
    {
        PhysType.YFCarStatus status;
        // The car shown is whichever car the game master reports as focus for this viewport index,
        // so SetViewportIndex should be called before enabling.
        PhysDLL.YFGetCarStatus(out status, DORNEMEXGameMaster.GetGlobal().GetFocusCar(m_viewport_idx));
        m_laps_remaining.text = status.laps_remaining.ToString();
        m_fuel_remaining.text = status.fuel_laps_remaining.ToString();
        m_repair_time_seconds.text = status.estimated_repair_time.ToString("n0");

        m_left_front.text = make_tire_wear_string(status.tire_wear[(int)PhysType.eTireIndex.LF]);
        m_right_front.text = make_tire_wear_string(status.tire_wear[(int)PhysType.eTireIndex.RF]);
        m_left_rear.text = make_tire_wear_string(status.tire_wear[(int)PhysType.eTireIndex.LR]);
        m_right_rear.text = make_tire_wear_string(status.tire_wear[(int)PhysType.eTireIndex.RR]);
    }
    private void OnEnable()
    {
        update_text();
    }

    private void Update()
    {
        update_text();
    }
}
