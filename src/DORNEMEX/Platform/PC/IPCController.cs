using DORNEMEX.Input;

namespace DORNEMEX.Platform.PC
{
    /// <summary>
    /// One physical PC device (DirectInput or XInput) as the virtual controllers see it.
    /// </summary>
    public interface IPCController
    {
        void Update();
        string GetName();
        string GetId();
        string GetProductId();
        bool IsConnected();
        void GetState(ref NormalizedPCControllerState state);
        string GetButtonName(int idx);
        DeviceCaps GetCaps();
        void SetRumble(float r1, float r2);
        void SetForceFeedback(float f);
        void UpdateTelemetry(TelemetryData d);
        IMGIKeyboard GetKeyboard();
    }
}
