/*
 * Maps each ControlType the physics asks for to an IControl. Steering, pedals and pitch become
 * analog controls, buttons become digital ones, and anything else becomes an absent control. Each
 * control keeps only the controller index and the game control type. It looks up InputSys's player
 * controls on every read, not when it is created. Analog and digital controls each answer the
 * other kind of read by converting their own value.
 */
using DORNEMEX;
using DORNEMEX.Input;
using NHostData;

/// <summary>
/// Gives the physics the player's driving controls: each ControlType read from the game
/// control it stands for on that player's controls. Controls the game does not map are absent.
/// </summary>
public class CMGIInputControlProvider : IControlProvider
{
    /// <summary>
    /// Reads an axis value. Asked for a digital read, it counts as pressed only above 0.5, so
    /// exactly 0.5 reads as released.
    /// </summary>
    private class AnalogControl : IControl
    {
        private readonly int m_player;
        private readonly GameAnalogControlType m_c;

        public AnalogControl(int player, GameAnalogControlType c)
        {
            m_player = player;
            m_c = c;
        }

        bool IControl.IsDigital() { return false; }
        bool IControl.IsPresent() { return true; }
        float IControl.ReadAnalog() { return InputSys.Global().GetPlayerControls(m_player).GetGameControllerState().GetAnalog(m_c); }
        bool IControl.ReadDigital() { return ((IControl)this).ReadAnalog() > 0.5f; }
    }

    /// <summary>
    /// Reads a button through ButtonDown. As an analog value it gives 1 when the button is down and
    /// 0 when it is up.
    /// </summary>
    private class DigitalControl : IControl
    {
        private readonly int m_player;
        private readonly GameDigitalControlType m_c;

        public DigitalControl(int player, GameDigitalControlType c)
        {
            m_player = player;
            m_c = c;
        }

        bool IControl.IsDigital() { return true; }
        bool IControl.IsPresent() { return true; }
        bool IControl.ReadDigital() { return InputSys.Global().GetPlayerControls(m_player).ButtonDown(m_c); }
        float IControl.ReadAnalog() { return ((IControl)this).ReadDigital() ? 1.0f : 0.0f; }
    }

    /// <summary>
    /// Stands in for a control the game does not map: IsPresent is false, and every read gives
    /// false or 0.
    /// </summary>
    private class AbsentControl : IControl
    {
        bool IControl.IsDigital() { return true; }
        bool IControl.IsPresent() { return false; }
        bool IControl.ReadDigital() { return false; }
        float IControl.ReadAnalog() { return 0.0f; }
    }

    /// <summary>
    /// controller_idx is passed on unchanged as the player index for InputSys, and a new control
    /// object is made on every call.
    /// </summary>
    IControl IControlProvider.GetControl(ControlType control_type, int controller_idx)
    {
        switch (control_type) {
        // Left and right steering are separate analog controls, one for each direction.
        case ControlType.CT_STEER_LEFT: return new AnalogControl(controller_idx, GameAnalogControlType.STEER_LEFT);
        case ControlType.CT_STEER_RIGHT: return new AnalogControl(controller_idx, GameAnalogControlType.STEER_RIGHT);
        case ControlType.CT_THROTTLE: return new AnalogControl(controller_idx, GameAnalogControlType.THROTTLE);
        case ControlType.CT_BRAKING: return new AnalogControl(controller_idx, GameAnalogControlType.BRAKE);
        case ControlType.CT_CLUTCH: return new AnalogControl(controller_idx, GameAnalogControlType.CLUTCH);
        case ControlType.CT_PITCH: return new AnalogControl(controller_idx, GameAnalogControlType.PITCH_FWD_BACK);
        // Mirror, emergency brake, shifting, help, look and free gear controls are read as
        // buttons.
        case ControlType.CT_MIRROR_CONTROL: return new DigitalControl(controller_idx, GameDigitalControlType.TOGGLE_MIRROR);
        case ControlType.CT_E_BRAKE: return new DigitalControl(controller_idx, GameDigitalControlType.EMERGENCY_BRAKE);
        case ControlType.CT_UPSHIFT: return new DigitalControl(controller_idx, GameDigitalControlType.SHIFT_UP);
        case ControlType.CT_DOWNSHIFT: return new DigitalControl(controller_idx, GameDigitalControlType.SHIFT_DOWN);
        case ControlType.CT_HELP: return new DigitalControl(controller_idx, GameDigitalControlType.HELP);
        case ControlType.CT_LOOK_LEFT: return new DigitalControl(controller_idx, GameDigitalControlType.LOOK_LEFT);
        case ControlType.CT_LOOK_RIGHT: return new DigitalControl(controller_idx, GameDigitalControlType.LOOK_RIGHT);
        case ControlType.CT_LOOK_BACK: return new DigitalControl(controller_idx, GameDigitalControlType.LOOK_BACK);
        case ControlType.CT_FREE_GEAR_1: return new DigitalControl(controller_idx, GameDigitalControlType.FREE_SHIFT_1);
        case ControlType.CT_FREE_GEAR_2: return new DigitalControl(controller_idx, GameDigitalControlType.FREE_SHIFT_2);
        case ControlType.CT_FREE_GEAR_3: return new DigitalControl(controller_idx, GameDigitalControlType.FREE_SHIFT_3);
        case ControlType.CT_FREE_GEAR_4: return new DigitalControl(controller_idx, GameDigitalControlType.FREE_SHIFT_4);
        case ControlType.CT_FREE_GEAR_5: return new DigitalControl(controller_idx, GameDigitalControlType.FREE_SHIFT_5);
        case ControlType.CT_FREE_GEAR_6: return new DigitalControl(controller_idx, GameDigitalControlType.FREE_SHIFT_6);
        case ControlType.CT_FREE_REVERSE: return new DigitalControl(controller_idx, GameDigitalControlType.FREE_SHIFT_R);
        // Any ControlType not listed falls back to an absent control instead of failing.
        default: return new AbsentControl();
        }
    }
}
