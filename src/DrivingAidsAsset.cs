/*
 * Holds one set of tuning numbers as a Unity asset made from the editor's DORNEMEX/Physics/Driving
 * Aids menu. It has no methods, so code that reads it takes the public fields as they were stored.
 */
using UnityEngine;

/// <summary>
/// A track's driving-aid strengths for one chassis.
/// </summary>
[CreateAssetMenu(fileName = "New Driving Aids.asset", menuName = "DORNEMEX/Physics/Driving Aids")]
public class DrivingAidsAsset : ScriptableObject
{
    public float antitorque_f;
    /// <summary>
    /// The only bool here; every other field is a float, which is zero in a newly created asset.
    /// </summary>
    public bool antitorque_only_on_rear_half_of_car;
    public float arcade_brake_help_f;
    public float arcade_grip;
    public float arcade_grip_min;
    public float arcade_off_sludge;
    public float arcade_sludge;
    public float arcade_total_yaw_force;
    public float intermediate_yaw_control;
    public float intermediate_yaw_control_min;
    public float iyc_peak_drift_angle;
    public float iyc_slide_factor_max;
    public float iyc_slide_factor_min;
    public float max_total_yaw_force_intercar;
    public float postcontact_stability_control_duration;
}
