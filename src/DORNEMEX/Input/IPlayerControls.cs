/*
 * Contract for one player's controls. Devices are associated with the player; button and state
 * queries are answered from them, and output such as force feedback, rumble and telemetry goes
 * back to them.
 */
namespace DORNEMEX.Input
{
    /// <summary>
    /// One player's game controls, merged from the devices associated with that player.
    /// </summary>
    public interface IPlayerControls
    {
        void AssociateDevice(IMGIInputDevice d);
        bool HasAssociatedDevice(IMGIInputDevice d);
        void ClearAssociatedDevices(bool ignore_persistence);
        bool HasWheel();
        bool ButtonDown(GameDigitalControlType c);
        bool ButtonHit(GameDigitalControlType c);
        bool ButtonHitIgnoringUIEnabled(GameDigitalControlType c);
        bool ButtonDownIgnoringUIEnabled(GameDigitalControlType c);
        IGameControllerState GetGameControllerState();
        IMGIInputDevice GetPrimaryDevice();
        bool HasPrimaryDevice();
        DeviceCaps GetAllDeviceCaps();
        void SetForceFeedback(float force);
        void SetRumble(float rumble1, float rumble2);
        void UpdateTelemetry(TelemetryData data);
        void NotifyEvent(PlayerControlsEvent e);
        void ClearButtonHits();
    }

    /// <summary>
    /// Values that NotifyEvent carries when the player's car enters or leaves the track.
    /// </summary>
    public enum PlayerControlsEvent
    {
        ENTER_TRACK,
        LEAVE_TRACK,
    }
}
