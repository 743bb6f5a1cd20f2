using UnityEngine;

/// <summary>
/// How a lite-physics car hangs out its tail in the corners of a track.
/// </summary>
[CreateAssetMenu(fileName = "New Lite Physics Hangout.asset", menuName = "DORNEMEX/Physics/Lite Physics Hangout")]
public class LitePhysicsHangoutAsset : ScriptableObject
{
    public bool lite_hangout_effect_enabled;
    public float hangout_base_angle;
    public float hangout_force_factor;
    public float hangout_gain;
    public float hangout_lookahead_t;
    public float hangout_max_grip;
    public float hangout_min_grip;
    public float hangout_min_speed_mph;
    public float lite_hangout_disable_t;
    public float lite_hangout_enable_t;
}
