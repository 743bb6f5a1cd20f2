/*
 * Declares the native bindings to the PS4_Fanatec wheel library. Device calls take a dev_id and
 * pass the native int or DeviceCaps results through unchanged. A bool overload of SetAutocenter
 * converts its flag to the 1 or 0 that the native entry point takes.
 */
using System.Runtime.InteropServices;
using System.Security;
using DORNEMEX.Input;
using UnityEngine;

namespace DORNEMEX.Platform.PS4.Wheel
{
	[SuppressUnmanagedCodeSecurity]
	public static class DORNEMEXFanatecDLL
	{
		[DllImport("PS4_Fanatec", EntryPoint = "Begin")]
		public static extern void Begin();

		[DllImport("PS4_Fanatec", EntryPoint = "End")]
		public static extern void End();

		[DllImport("PS4_Fanatec", EntryPoint = "GetPortCount")]
		public static extern int GetPortCount();

		[DllImport("PS4_Fanatec", EntryPoint = "DestroyWheel")]
		public static extern int DestroyWheel(int dev_id);

		/// <summary>
		/// The native side fills pData by reference. The int result is returned to the caller as
		/// is.
		/// </summary>
		[DllImport("PS4_Fanatec", EntryPoint = "GetState")]
		public static extern int GetState(int dev_id, ref ScePadData pData);

		[DllImport("PS4_Fanatec", EntryPoint = "Update")]
		public static extern void Update();

		[DllImport("PS4_Fanatec", EntryPoint = "SetForce")]
		public static extern void SetForce(int dev_id, float magnitude);

		[DllImport("PS4_Fanatec", EntryPoint = "SetRumble")]
		public static extern void SetRumble(int dev_id, float f1, float f2);

		[DllImport("PS4_Fanatec", EntryPoint = "UpdateTelemetry")]
		public static extern void UpdateTelemetry(int dev_id, ref TelemetryData td);

		[DllImport("PS4_Fanatec", EntryPoint = "GetCaps")]
		public static extern DeviceCaps GetCaps(int dev_id);

		[DllImport("PS4_Fanatec", EntryPoint = "Reinit")]
		public static extern void Reinit(int dev_id);

		[DllImport("PS4_Fanatec", EntryPoint = "GetWheelAngle")]
		public static extern int GetWheelAngle(int dev_id);

		[DllImport("PS4_Fanatec", EntryPoint = "SetAutocenter")]
		public static extern void SetAutocenter(int dev_id, int on);

		/// <summary>
		/// Overload resolution picks this method for a bool argument and the extern for an int
		/// argument, so callers can pass either.
		/// </summary>
		public static void SetAutocenter(int dev_id, bool on)
		{
			SetAutocenter(dev_id, on ? 1 : 0);
		}
    }
}
