using UnityEngine;

/// <summary>
/// Grip, power and fuel of cars run with lite physics; a per-chassis asset adds its height and
/// multiplies the track's factors.
/// </summary>
[CreateAssetMenu(fileName = "New Lite Physics.asset", menuName = "DORNEMEX/Physics/Lite Physics")]
public class LitePhysicsAsset : ScriptableObject
{
    public float magic_grip_height;
    public float sim_lite_fuel_factor;
    public float sim_lite_grip;
    public float sim_lite_lateral_grip;
    public float sim_lite_longitudinal_grip;
    public float sim_lite_power_factor;
}
