/// <summary>
/// Compile-time constants: a deceleration factor, then minimum and maximum bounds for throttle and
/// brake increase and decrease times, and for throttle and brake speeds. In each pair the minimum
/// is below the maximum.
/// </summary>
public static class DORNEMEXOptionsConsts
{
    public const float DECELERATE_F = 0.25f;
      
    public const float THROTTLE_INC_MIN_TIME = 0.3f;
    public const float THROTTLE_INC_MAX_TIME = 0.6f;

    public const float THROTTLE_DEC_MIN_TIME = 0.075f;
    public const float THROTTLE_DEC_MAX_TIME = 0.15f;

    public const float THROTTLE_MIN_SPEED = 20f;
    public const float THROTTLE_MAX_SPEED = 150f;

    public const float BRAKE_INC_MIN_TIME = 0.3f;
    public const float BRAKE_INC_MAX_TIME = 0.4f;

    public const float BRAKE_DEC_MIN_TIME = 0.3f;
    public const float BRAKE_DEC_MAX_TIME = 0.4f;

    public const float BRAKE_MIN_SPEED = 0f;
    public const float BRAKE_MAX_SPEED = 40f;
}
