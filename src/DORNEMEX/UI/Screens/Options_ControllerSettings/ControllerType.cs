/*
 * Distinguishes wheel controllers from gamepads in the controller settings.
 */
namespace DORNEMEX.UI.Screens.Options_ControllerSettings
{
    public enum ControllerType
    {
        WHEEL,
        GAMEPAD
    }
}
