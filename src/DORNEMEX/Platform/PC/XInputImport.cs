using UnityEngine;
#if UNITY_EDITOR || UNITY_STANDALONE_WIN
using System;
using System.Runtime.InteropServices;
using System.Security;
using AOT;
namespace DORNEMEX.Platform.PC
{
	[SuppressUnmanagedCodeSecurity]
	public static class XInputImport
	{
		[DllImport("DORNEMEX_XInput")]
		static extern void Initialize(LogString_t log_fn);
		
		[DllImport("DORNEMEX_XInput")]
		public static extern int GetState(int dwUserIndex, ref XInputState pState);
		
		[DllImport("DORNEMEX_XInput")]
		public static extern int SetState(int dwUserIndex, ref XInputVibration pVibration);
		
		[MonoPInvokeCallback(typeof(LogString_t))]
		static void log_string(LogData d) {
		}

		public static void Init() {
			Initialize(log_string);
		}

		// Structs
      [Serializable]
		public struct XInputGamepad 
		{
			public short wButtons;
			public byte bLeftTrigger;
			public byte bRightTrigger;
			public short sThumbLX;
			public short sThumbLY;
			public short sThumbRX;
			public short sThumbRY;
			public bool IsButtonPressed( ButtonMask b ) {
				return ( wButtons & ( (int) b ) ) != 0;
			}
		}
		[Serializable]
		public struct XInputState
		{
			public int dwPacketNumber;
			public XInputGamepad Gamepad;
		}

		[Serializable]
		public struct XInputVibration 
		{
			public ushort wLeftMotorSpeed;
            public ushort wRightMotorSpeed;
        }

		// Matching the Win32 values
		[ System.FlagsAttribute ]
	    public enum ButtonMask : int {
	        DPAD_UP = (1 << 0),
	        DPAD_DOWN = (1 << 1),
	        DPAD_LEFT = (1 << 2),
	        DPAD_RIGHT = (1 << 3),
	        START = (1 << 4),
	        BACK = (1 << 5),
	        LEFT_THUMB = (1 << 6),
	        RIGHT_THUMB = (1 << 7),
	        LEFT_SHOULDER = (1 << 8),
	        RIGHT_SHOULDER = (1 << 9),
	        A = (1 << 12),
	        B = (1 << 13),
	        X = (1 << 14),
	        Y = (1 << 15),
		};
		
		// delegate
		private delegate void LogString_t(LogData d);

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct LogData
		{	
			[MarshalAs(UnmanagedType.LPStr)]
			public string msg;
		};

	} // class XInputImport
} // namespace DORNEMEX.Platform.PC
#endif // UNITY_EDITOR || UNITY_STANDALONE_WIN
