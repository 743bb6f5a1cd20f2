/*
 * Declares the native bindings for a force-feedback input library and a struct that holds one
 * device's raw joystick state. The native GetDeviceState call fills a DORNEMEXJoyState by
 * reference. The struct then unpacks its eight int axes into floats through DORNEMEXMath.Map, and
 * its eight 32-bit button words into 256 bools. Device calls are addressed by an index.
 * GetDeviceName reads a native UTF-16 string pointer into a managed string. Init hands a managed
 * log callback to the native side.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using AOT;
using DORNEMEX.Input;

namespace DORNEMEX.Platform.PC
{
    [Serializable]
    public struct DORNEMEXJoyState
    {
        /// <summary>
        /// The field order and the int types must match the native layout, because the struct is
        /// passed by reference to GetDeviceState; C# structs default to sequential layout.
        /// </summary>
        public int axis0;
        public int axis1;
        public int axis2;
        public int axis3;
        public int axis4;
        public int axis5;
        public int axis6;
        public int axis7;
        /// <summary>
        /// Each button word packs 32 buttons. Bit i of buttonsN is button N * 32 + i, so buttons1
        /// bit 5 is button 37.
        /// </summary>
        public int buttons0;
        public int buttons1;
        public int buttons2;
        public int buttons3;
        public int buttons4;
        public int buttons5;
        public int buttons6;
        public int buttons7;

        /// <summary>
        /// Writes 32 bools, least significant bit first, starting at dest_idx. It advances
        /// dest_idx, so the next call continues where this one stopped; dst needs room for dest_idx
        /// + 32 entries.
        /// </summary>
        void get_dword_buttons(bool[] dst, int val, ref int dest_idx)
        {
            int bit_count = 32;
            for (int i = 0; i < bit_count; ++i)
            {
                dst[dest_idx] = ((val & (1 << i)) != 0);
                dest_idx++;
            }
        }

        /// <summary>
        /// dst must hold at least 256 entries (8 words × 32). For example, buttons1 = 0x5 sets
        /// dst[32] and dst[34] to true and leaves dst[33] false.
        /// </summary>
        public void GetButtons(bool[] dst)
        {
            int dest_idx = 0;

            get_dword_buttons(dst, buttons0, ref dest_idx);
            get_dword_buttons(dst, buttons1, ref dest_idx);
            get_dword_buttons(dst, buttons2, ref dest_idx);
            get_dword_buttons(dst, buttons3, ref dest_idx);
            get_dword_buttons(dst, buttons4, ref dest_idx);
            get_dword_buttons(dst, buttons5, ref dest_idx);
            get_dword_buttons(dst, buttons6, ref dest_idx);
            get_dword_buttons(dst, buttons7, ref dest_idx);
        }

        public bool button_is_down(int b)
        {
            // Without this guard, b = -1 would give b / 32 = 0 and b % 32 = -1, so buttons0 would
            // be read with a negative shift count.
            if (b < 0) return false;
            int buttons_in_dword = 32;
            int bit_idx = (b % buttons_in_dword);
            int val = 0;
            // For b = 37 this picks word 1 and bit 5. Indices of 256 and above reach the default
            // case, leave val at 0 and report not pressed.
            switch (b / buttons_in_dword)
            {
                case 0:
                    val = buttons0;
                    break;

                case 1:
                    val = buttons1;
                    break;

                case 2:
                    val = buttons2;
                    break;

                case 3:
                    val = buttons3;
                    break;

                case 4:
                    val = buttons4;
                    break;

                case 5:
                    val = buttons5;
                    break;

                case 6:
                    val = buttons6;
                    break;

                case 7:
                    val = buttons7;
                    break;

                default:
                    break;
            }

            return ((val & (1 << bit_idx)) != 0);
        }

        /// <summary>
        /// Maps the raw value from the source range 0..65536 onto 0..1 and stores it at dest_idx,
        /// then advances the index shared across calls.
        /// </summary>
        void get_axis(float[] dst, int val, ref int dest_idx)
        {
            dst[dest_idx] = DORNEMEXMath.Map(0.0f, 65536f, 0f, 1f, (float)val);

            dest_idx++;
        }

        /// <summary>
        /// axes must hold at least 8 entries, one for each axis field, in field order.
        /// </summary>
        public void GetAxes(float[] axes)
        {
            int dest_idx = 0;

            get_axis(axes, axis0, ref dest_idx);
            get_axis(axes, axis1, ref dest_idx);
            get_axis(axes, axis2, ref dest_idx);
            get_axis(axes, axis3, ref dest_idx);
            get_axis(axes, axis4, ref dest_idx);
            get_axis(axes, axis5, ref dest_idx);
            get_axis(axes, axis6, ref dest_idx);
            get_axis(axes, axis7, ref dest_idx);
        }
    }

    [SuppressUnmanagedCodeSecurity]
    public static class DirectInputFFImport
    {
        /// <summary>
        /// Returns a pointer to a native UTF-16 string. GetDeviceName converts it to a managed
        /// string.
        /// </summary>
        [DllImport("DirectInputFF", EntryPoint = "GetDeviceNamePtr")]
        private static extern IntPtr GetDeviceNamePtr(int idx);

        /// <summary>
        /// The LPWStr marshalling means the native side passes each log message as a wide-character
        /// string pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct LogData
        {
            [MarshalAs(UnmanagedType.LPWStr)] public string msg;
        }

        delegate void LogString_t(LogData d);

        [DllImport("DirectInputFF", EntryPoint = "InstallLogStringFn")]
        private static extern void InstallLogStringFn(LogString_t fn);

        [DllImport("DirectInputFF", EntryPoint = "Initialize")]
        public static extern bool Initialize();

        [DllImport("DirectInputFF", EntryPoint = "Destroy")]
        public static extern void Destroy();

        [DllImport("DirectInputFF", EntryPoint = "FindDevices")]
        public static extern bool FindDevices();

        [DllImport("DirectInputFF", EntryPoint = "GetNumDevices")]
        public static extern int GetNumDevices();

        [DllImport("DirectInputFF", EntryPoint = "GetDeviceGUID")]
        public static extern void GetDeviceGUID(int idx, ref GUID guid);

        [DllImport("DirectInputFF", EntryPoint = "GetProductGUID")]
        public static extern void GetProductGUID(int idx, ref GUID guid);

        [DllImport("DirectInputFF", EntryPoint = "AcquireDevice")]
        public static extern bool AcquireDevice(int idx);

        [DllImport("DirectInputFF", EntryPoint = "ReleaseDevice")]
        public static extern void ReleaseDevice(int idx);

        [DllImport("DirectInputFF", EntryPoint = "GetDeviceState")]
        public static extern bool GetDeviceState(int idx, ref DORNEMEXJoyState state);

        [DllImport("DirectInputFF", EntryPoint = "SetForce")]
        public static extern void SetForce(int idx, float f);

        [DllImport("DirectInputFF", EntryPoint = "SetRumble")]
        public static extern void SetRumble(int idx, float f1, float f2);

        [DllImport("DirectInputFF", EntryPoint = "GetDeviceType")]
        public static extern DirectInputControllerType GetDeviceType(int idx);

        [DllImport("DirectInputFF", EntryPoint = "UpdateTelemetry")]
        public static extern void UpdateTelemetry(int idx, ref TelemetryData d);

        [DllImport("DirectInputFF", EntryPoint = "GetCaps")]
        public static extern DeviceCaps GetCaps(int idx);

        /// <summary>
        /// The MonoPInvokeCallback attribute lets this static method be called back from native
        /// code under ahead-of-time compilation.
        /// </summary>
        [MonoPInvokeCallback(typeof(LogString_t))]
        static void log_string(LogData d)
        {
        }

        public static void Init()
        {
            // The method group is converted to a LogString_t delegate, which the native library
            // keeps as its logging function.
            InstallLogStringFn(log_string);
        }

        public static string GetDeviceName(int idx)
        {
            // PtrToStringUni reads UTF-16 up to the terminating null and returns null for a zero
            // pointer.
            return Marshal.PtrToStringUni(GetDeviceNamePtr(idx));
        }
    }
}
