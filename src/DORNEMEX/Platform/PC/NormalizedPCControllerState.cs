/*
 * Holds one PC controller's input in a shared form of eight float axes and 256 bools. The state
 * can be filled from a DirectInput-style DORNEMEXJoyState or from an XInput gamepad. Either setter
 * marks the controller as in use, and Clear resets the flag and zeroes every value.
 */
using System;
using DORNEMEX.Platform.PC;

namespace DORNEMEX.Platform.PC
{
    public class NormalizedPCControllerState
    {
        bool m_in_use;

        const int POV_COUNT = 4;
        const int AXIS_COUNT = 8;
        /// <summary>
        /// 256 matches the eight 32-bit button words that DORNEMEXJoyState.GetButtons unpacks.
        /// </summary>
        const int BUTTON_COUNT = 256;

        public float[] axes;
        public bool[] buttons;

        void init()
        {
            axes = new float[AXIS_COUNT];
            buttons = new bool[BUTTON_COUNT];
        }

        /// <summary>
        /// Maps the full signed 16-bit stick range, -32768..32767, onto 0..1.
        /// </summary>
        float convert_xinput_stick_axis(short value)
        {
            return DORNEMEXMath.Map(System.Int16.MinValue, System.Int16.MaxValue, 0.0f, 1.0f, value);
        }

        float convert_xinput_trigger_axis(short value)
        {
            // Trigger values are mapped from 0..255 onto 0..1.
            return DORNEMEXMath.Map(0f, 255f, 0.0f, 1.0f, value);
        }

        public NormalizedPCControllerState()
        {
            init();
        }

        public void Clear()
        {
            m_in_use = false;
            for (int i = 0; i < axes.Length; ++i)
            {
                axes[i] = 0f;
            }

            for (int i = 0; i < buttons.Length; ++i)
            {
                buttons[i] = false;
            }
        }
        
        public void SetFromDORNEMEXJoyState(DORNEMEXJoyState j)
        {
            m_in_use = true;
            j.GetAxes(axes);
            j.GetButtons(buttons);
        }

        public void SetFromXInputGamepad(XInputImport.XInputGamepad gp)
        {
            m_in_use = true;
            // The XInput source fills axes 0 to 5: the four stick axes, then the left and right
            // triggers. Axes 6 and 7 keep whatever they held before.
            axes[0] = convert_xinput_stick_axis(gp.sThumbLX);
            axes[1] = convert_xinput_stick_axis(gp.sThumbLY);
            axes[2] = convert_xinput_stick_axis(gp.sThumbRX);
            axes[3] = convert_xinput_stick_axis(gp.sThumbRY);

            axes[4] = convert_xinput_trigger_axis(gp.bLeftTrigger);
            axes[5] = convert_xinput_trigger_axis(gp.bRightTrigger);

            // The cast to int[] needs the ButtonMask enum to have int as its underlying type.
            // buttons[i] follows the order of the enum's values as returned by GetValues, not
            // their bit positions.
            int[] vals = (int[])Enum.GetValues(typeof(XInputImport.ButtonMask));
            for (int i = 0; i < vals.Length; ++i)
            {
                buttons[i] = gp.IsButtonPressed((XInputImport.ButtonMask)vals[i]);
            }
        }

        public bool IsControllerInUse()
        {
            return m_in_use;
        }
    }
}
