/*
 * Shows estimated and actual pit-stop times and a status label for one viewport's focus car,
 * polling the physics pit-stop status each frame. OnEnable resets the times and marks the car as
 * still entering the pit. Until the first active status arrives, both times show "---". During a
 * stop the times are copied each frame, and after it ends the last values stay on screen.
 */
using UnityEngine;
using TMPro;

public class VSPitTimeDisplay : MonoBehaviour, IVisualRequiringViewport
{
    TextMeshProUGUI m_estimated_pit_time;
    TextMeshProUGUI m_actual_pit_time;
    TextMeshProUGUI m_actual_pit_time_label;

    float m_total_pit_time;
    float m_elapsed_time;
    /// <summary>
    /// This is true from enable until the first pit status other than Inactive.
    /// </summary>
    bool m_is_entering_pit;

    const string DEFAULT_STR = "---";

    // Sets this panel's idx to view.
    //
    int m_viewport_idx;
    void IVisualRequiringViewport.SetViewportIndex(int viewport_idx)
    {
        this.m_viewport_idx = viewport_idx;
    }

    void Awake()
    {
        m_estimated_pit_time = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "Estimated");
        m_actual_pit_time = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "Actual");
        m_actual_pit_time_label = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "RowActualLabel");
    }

    string format_pit_label(string label)
    {
        return string.Format("{0}:", label);
    }

    string get_pit_status_text(PhysType.LCarPitStopStatus ps)
    {
        switch(ps.status)
        {
            case PhysType.PitStopStatus.PitTasks:
                {
                    return format_pit_label("Pitting");
                }
            case PhysType.PitStopStatus.DamageRepair:
                return format_pit_label("Repairing Damage");
            case PhysType.PitStopStatus.Penalty:
                return format_pit_label("Assessing Penalty");
            case PhysType.PitStopStatus.Inactive:
                return format_pit_label("Actual");
            default:
                break;
        }

        // Statuses not listed above give an empty label.
        return "";
    }

    bool get_is_entering_pit(PhysType.LCarPitStopStatus ps)
    {
        // Both conditions must hold: the stop has not started yet, and the car's status is
        // currently Inactive.
        return m_is_entering_pit && ps.status == PhysType.PitStopStatus.Inactive;
    }

    void OnEnable()
    {
        m_elapsed_time = 0.0f;
        m_total_pit_time = 0.0f;
        m_is_entering_pit = true;
    }

    void Update()
    {
        PhysType.LCarPitStopStatus ps;
        PhysDLL.LMPhysicsGetPitStopStatus(out ps, DORNEMEXGameMaster.GetGlobal().GetFocusCar(m_viewport_idx));

        if (m_is_entering_pit && ps.status != PhysType.PitStopStatus.Inactive)
        {
            m_is_entering_pit = false;
        }

        // Times are only copied during an active stop, so an Inactive status after a stop keeps
        // the last readings.
        if (ps.status != PhysType.PitStopStatus.Inactive)
        {
            m_total_pit_time = ps.total_pit_time;
            m_elapsed_time = ps.elapsed_time;
        }

        m_estimated_pit_time.text = get_is_entering_pit(ps) ? DEFAULT_STR : VSUtil.FormatPitTime(m_total_pit_time, DEFAULT_STR);
        m_actual_pit_time.text = get_is_entering_pit(ps) ? DEFAULT_STR : VSUtil.FormatPitTime(m_elapsed_time, DEFAULT_STR);
        // Once the stop is over, the label reads "Actual:".
        m_actual_pit_time_label.text = get_pit_status_text(ps);
    }
}
