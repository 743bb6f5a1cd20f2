/*
 * Declares the native bindings to the logiWheel library, whose calls return int results that are
 * passed straight back. Its init entry point is private and is reached only through Initialize,
 * which passes a fixed version value.
 */
using System.Runtime.InteropServices;
using System.Security;
using DORNEMEX.Input;

namespace DORNEMEX.Platform.PS4.Wheel
{
	[SuppressUnmanagedCodeSecurity]
	public static class DORNEMEXLogiWheelDLL
	{
		[DllImport("logiWheel")]
		private static extern int logiWheelInit(int version);
		[DllImport("logiWheel")]
		public static extern int logiWheelEnableMultiturn(bool enable);

		[DllImport("logiWheel")]
		public static extern int logiWheelEnableDefaultSpring(bool enable);

		[DllImport("logiWheel")]
		public static extern int logiWheelSetWheelRange(int range, bool enableSoftWalls);

		[DllImport("logiWheel")]
		public static extern int logiWheelDeInit();

		[DllImport("logiWheel")]
		public static extern int logiWheelReadState(ref logiWheelData data);

		/// <summary>
		/// effectid is passed by reference so the native side can write to it. The same int id is
		/// then passed to logiWheelUpdateForceEffect and logiWheelStartForceEffect.
		/// </summary>
		[DllImport("logiWheel")]
		public static extern int logiWheelDownloadForceEffect(ref int effectid, ref logiForceEffect forceEffect);

		[DllImport("logiWheel")]
		public static extern int logiWheelUpdateForceEffect(int effectid, ref logiForceEffect forceEffect);

		[DllImport("logiWheel")]
		public static extern int logiWheelStartForceEffect(int effectid);

		[DllImport("logiWheel")]
		public static extern int logiWheelStopAllForceEffects();

		[DllImport("logiWheel")]
		public static extern int logiWheelDestroyAllForceEffects();

		/// <summary>
		/// The LED state is passed as a single byte.
		/// </summary>
		[DllImport("logiWheel")]
		public static extern int logiWheelSetRpmLeds(byte leds);

        public static void Initialize()
        {
            const int LogitechVersion = 0x10010;

            // The int returned by the native init is not passed back to callers of Initialize.
            logiWheelInit(LogitechVersion);
        }
	}
}
