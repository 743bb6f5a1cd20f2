/*
 * Moves the object back and forth along its starting forward direction and turns it 180° around
 * each end. Time advanced by SPEED_MULTIPLIER wraps over a cycle of half DISTANCE_WE_COVER, and
 * every frame rebuilds position and rotation from the starting pose.
 */
using UnityEngine;
using DORNEMEX.Utility;

public class BlimpFlying : MonoBehaviour
{
    [SerializeField]
    private float DISTANCE_WE_COVER = 800f;
    [SerializeField]
    private float SPEED_MULTIPLIER = 1f;
    private float TIME_IT_TAKES_TO_ROTATE = 10f;


    private Vector3 starting_pos;
    private Vector3 starting_rotation;
    private Vector3 starting_forward_vector;

    private float time_in_anim;

    void Start()
    {
        starting_pos = transform.position;
        starting_rotation = transform.eulerAngles;
        starting_forward_vector = transform.forward.normalized;

        time_in_anim = 0f;
    }

    void Update()
    {
        // Example with distance 800: the cycle is 400 and the turn point is 200. At time 100,
        // calcA is 400 and calcB is clamped to 800, so the min gives 400.
        float time_to_rotate = DISTANCE_WE_COVER * 0.5f;
        float time_to_half = time_to_rotate * 0.5f;

        Vector3 _pos = starting_pos;
        Vector3 _rot = starting_rotation;

        time_in_anim += (Time.deltaTime * SPEED_MULTIPLIER);
        if(time_in_anim > time_to_rotate)
        {
            time_in_anim -= time_to_rotate;
        }

        //handles position
        float calcA = interpolate(0f, DISTANCE_WE_COVER, 0f, time_to_half, time_in_anim);
        float calcB = interpolate(DISTANCE_WE_COVER, 0f, time_to_half, time_to_rotate, time_in_anim);
        _pos += starting_forward_vector * DORNEMEXMath.Min(calcA, calcB);
        transform.position = _pos;

        //handle rotation
        float move_forward = DORNEMEXMath.Mod(time_in_anim + time_to_rotate - (TIME_IT_TAKES_TO_ROTATE * 0.5f), time_to_rotate);
        float rotA = interpolate(0f, 180f, time_to_half - TIME_IT_TAKES_TO_ROTATE, time_to_half, move_forward);
        float rotB = interpolate(180f, 0f, time_to_rotate - TIME_IT_TAKES_TO_ROTATE, time_to_rotate, move_forward);

        _rot.y += DORNEMEXMath.Min(rotA, rotB);
        transform.eulerAngles = _rot;
    }

    /// <summary>
    /// Maps t over [start_t, end_t] to [min, max] with smoothstep easing, and holds the end values
    /// outside that range.
    /// </summary>
    float interpolate(float min, float max, float start_t, float end_t, float t)
    {
        t = (t - start_t) / (end_t - start_t); //get normal
        t = DORNEMEXMath.Bound(t, 0f, 1f); //bound to 0.0 - 1.0 (regardless to orientation min & max)
        t = Mathf.SmoothStep(0f, 1f, t); //re-curve
        t = (max - min) * t + min; //rebound to min & max
        return t;
    }
}
