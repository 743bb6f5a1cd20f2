/*
 * Declares the native bindings to the PS4_ThrustMaster wheel library, with calls keyed by dev_id.
 * It also adds a bool overload of DORNEMEX_SetAutocenter that converts its flag to 1 or 0 for the
 * int entry point.
 */
using System.Runtime.InteropServices;
using System.Security;
using DORNEMEX.Input;

namespace DORNEMEX.Platform.PS4.Wheel
{
    [SuppressUnmanagedCodeSecurity]
    public static class DORNEMEX_PS4_ThrustMasterDLL
    {
        [DllImport("PS4_ThrustMaster", EntryPoint = "Initialize")]
        public static extern void Initialize();

        [DllImport("PS4_ThrustMaster", EntryPoint = "DORNEMEX_TMFFBModuleExit")]
        public static extern void DORNEMEX_TMFFBModuleExit();

        [DllImport("PS4_ThrustMaster", EntryPoint = "DORNEMEX_TMFFBIsDeviceReady")]
        public static extern bool DORNEMEX_TMFFBIsDeviceReady(int dev_id);

        /// <summary>
        /// Fills pData by reference and returns the native int result unchanged.
        /// </summary>
        [DllImport("PS4_ThrustMaster", EntryPoint = "DORNEMEX_TMFFBSCEPadReadState")]
        public static extern int DORNEMEX_TMFFBSCEPadReadState(int dev_id, ref ScePadData pData);

        [DllImport("PS4_ThrustMaster", EntryPoint = "DORNEMEX_TMFFBGetCaps")]
        public static extern uint DORNEMEX_TMFFBGetCaps(int dev_id);

        /// <summary>
        /// Each force component is a signed byte, so it is limited to -128..127.
        /// </summary>
        [DllImport("PS4_ThrustMaster", EntryPoint = "DORNEMEX_TMFFBGSetForce")]
        public static extern void DORNEMEX_TMFFBGSetForce(int dev_id, sbyte xforce, sbyte yforce);

        /// <summary>
        /// The angle comes back as a float, but DORNEMEX_TMFFBGSetWheelAngle takes an int.
        /// </summary>
        [DllImport("PS4_ThrustMaster", EntryPoint = "DORNEMEX_TMFFBGGetWheelAngle")]
        public static extern float DORNEMEX_TMFFBGGetWheelAngle(int dev_id);

        [DllImport("PS4_ThrustMaster", EntryPoint = "DORNEMEX_TMFFBGSetWheelAngle")]
        public static extern void DORNEMEX_TMFFBGSetWheelAngle(int dev_id, int angle);

        [DllImport("PS4_ThrustMaster", EntryPoint = "DORNEMEX_SetAutocenter")]
        public static extern void DORNEMEX_SetAutocenter(int dev_id, int on);

		/// <summary>
		/// A bool argument resolves to this overload and an int argument to the extern, so both
		/// forms reach the same native call.
		/// </summary>
		public static void DORNEMEX_SetAutocenter(int dev_id, bool on)
		{
			DORNEMEX_SetAutocenter(dev_id, on ? 1 : 0);
		}
    }
}
