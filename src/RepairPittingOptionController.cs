/*
 * Each time it is enabled, titles the repair pit option with the focus car's estimated repair time
 * and resets the option to its default value.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class RepairPittingOptionController : MonoBehaviour, IVisualRequiringViewport
{
    [SerializeField] private BasicPittingOptionController m_opt;

    private int m_viewport_idx;

    void IVisualRequiringViewport.SetViewportIndex(int viewport_idx) {
        m_viewport_idx = viewport_idx;
    }

    private void Awake() { }

    void OnEnable()
    {
        var game_master = DORNEMEXGameMaster.GetGlobal();

        PhysType.YFCarStatus car_status;
        PhysDLL.YFGetCarStatus(out car_status, game_master.GetFocusCar(m_viewport_idx));

        float estimated_repair_time = car_status.estimated_repair_time;
        String title_string;
        // Example: 75.4 s gives 1 minute and round(15.4) = 15 seconds, shown as "+1:15", while
        // 42.6 s gives "+43 Sec".
        int minutes = (int)estimated_repair_time / 60;
        int seconds = Mathf.RoundToInt(estimated_repair_time % 60);

        if (minutes > 0) {
            title_string = $"{"Repair"}:  +{minutes}:{seconds:00}";
        } else {
            title_string = $"{"Repair"}:  +{seconds} Sec";
        }

        m_opt.SetTitle(title_string);
        m_opt.SetDefaultValue();
    }
}
