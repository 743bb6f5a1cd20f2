/*
 * Enumerates the input controls that can be looked up per controller, with CT_MAX placed last.
 */
namespace NHostData
{
    public enum ControlType
    {
        __CT_SEL_UP,
        __CT_SEL_DOWN,
        __CT_SEL_LEFT,
        __CT_SEL_RIGHT,
        CT_STEER_LEFT,
        CT_STEER_RIGHT,
        __CT_STEER2_LEFT,
        __CT_STEER2_RIGHT,
        CT_THROTTLE,
        CT_BRAKING,
        __CT_DIG_THROTTLE,
        __CT_DIG_BRAKING,
        __CT_THROTTLE2,
        __CT_BRAKING2,
        __CT_VIEW,
        __CT_RACE_INFO,
        __CT_CAR_INFO,
        CT_MIRROR_CONTROL,
        CT_E_BRAKE,
        __CT_REVERSE,
        CT_CLUTCH,
        CT_UPSHIFT,
        CT_DOWNSHIFT,
        CT_HELP,
        __CT_AIRLIFT,
        __CT_HORN,
        CT_LOOK_LEFT,
        CT_LOOK_RIGHT,
        CT_LOOK_BACK,
        CT_FREE_GEAR_1,
        CT_FREE_GEAR_2,
        CT_FREE_GEAR_3,
        CT_FREE_GEAR_4,
        CT_FREE_GEAR_5,
        CT_FREE_GEAR_6,
        CT_FREE_REVERSE,
        CT_PITCH,
        /// <summary>
        /// CT_MAX sits after the 37 controls, so its value is 37; inserting a control anywhere
        /// before it shifts every later value, CT_MAX included.
        /// </summary>
        CT_MAX
    }
}
