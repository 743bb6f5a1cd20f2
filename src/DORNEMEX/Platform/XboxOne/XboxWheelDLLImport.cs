using UnityEngine;
using System;
using System.Runtime.InteropServices;
using System.Security;

//this is where DLLImport tells the platform-provider about the imported Dll it is expecting to find.
namespace DORNEMEX.Platform.XboxOne
{
	/// <summary>
	/// Native entry points of the XboxOneWheel library. SuppressUnmanagedCodeSecurity skips the
	/// security stack walk on each call. Delegates given to the Install functions are held only by
	/// native code, so the caller must keep a reference for as long as they stay installed, or the
	/// garbage collector may free them. Controller ids are 64-bit to match unsigned long long.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	public static class XboxWheelDLLImport
	{
		//typedef void (*WheelConnectedFn_t)(unsigned long long controllerId);
		public delegate void WheelConnectedFn_t( UInt64 controllerId );

		//typedef void (*WheelDisconnectedFn_t)(unsigned long long controllerId);
		public delegate void WheelDisconnectedFn_t( UInt64 controllerId );

		//-- for all the functionalities of the native binary/library that we want to call in platform plugins,
		//-- we want to provide corresponding signitures here
		//DLLEXPORT void InstallWheelConnectedFn( WheelConnectedFn_t f );
		[DllImport("XboxOneWheel", EntryPoint="InstallWheelConnectedFn" ) ]
			public static extern void InstallWheelConnectedFn( WheelConnectedFn_t f );

		//DLLEXPORT void InstallWheelDisconnectedFn( WheelDisconnectedFn_t f );
		[DllImport("XboxOneWheel", EntryPoint="InstallWheelDisconnectedFn" ) ]
			public static extern void InstallWheelDisconnectedFn( WheelDisconnectedFn_t f );

		//DLLEXPORT void Initialize();
		[DllImport("XboxOneWheel", EntryPoint="Initialize") ]
			public static extern void Initialize();
		
		//DLLEXPORT int GetNumWheelsConnected();
		[DllImport("XboxOneWheel", EntryPoint="GetNumWheelsConnected") ]
		public static extern int GetNumWheelsConnected();

		//DLLEXPORT unsigned long long GetWheelId(int idx);
		[DllImport("XboxOneWheel", EntryPoint="GetWheelId") ]
		public static extern UInt64 GetWheelId( int idx );

		//DLLEXPORT bool GetWheelState(unsigned long long id, XboxWheelState& state);
		[DllImport("XboxOneWheel", EntryPoint="GetWheelState") ]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool GetWheelState( UInt64 id, ref XboxWheelState state );

		//DLLEXPORT int GetSteeringRange(unsigned long long id);
		[DllImport("XboxOneWheel", EntryPoint="GetSteeringRange") ]
		public static extern int GetSteeringRange( UInt64 id );

		//DLLEXPORT bool SetWheelConstantForce(unsigned long long id, float force);
		[DllImport("XboxOneWheel", EntryPoint="SetWheelConstantForce") ]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool SetWheelConstantForce( UInt64 id, float force );

		//DLLEXPORT unsigned int GetWheelXboxUserId(unsigned long long id);
		[DllImport("XboxOneWheel", EntryPoint="GetWheelXboxUserId") ]
		public static extern UInt32 GetWheelXboxUserId ( UInt64 id );

		//DLLEXPORT unsigned int GetWheelVidPid(unsigned long long id);
		[DllImport("XboxOneWheel", EntryPoint="GetWheelVidPid") ]
		public static extern UInt32 GetWheelVidPid ( UInt64 id );

		//DLLEXPORT unsigned int SetWheelPowerLevel(unsigned long long id, float p);
		[DllImport("XboxOneWheel", EntryPoint="SetWheelPowerLevel") ]
		public static extern UInt32 SetWheelPowerLevel ( UInt64 id, float p ); 

		  //DLLEXPORT void ReinitWheel(unsigned long long id);
		[DllImport("XboxOneWheel", EntryPoint="ReinitWheel") ]
		public static extern void ReinitWheel( UInt64 id );

		  //DLLEXPORT void ReinitWheels();
		[DllImport("XboxOneWheel", EntryPoint="ReinitWheels") ]
		public static extern void ReinitWheels();

		//DLLEXPORT void SetAutocenter(unsigned long long id, int on);
		[DllImport("XboxOneWheel", EntryPoint="SetAutocenter") ]
		public static extern void SetAutocenter( UInt64 id, int on );

		/// <summary>
		/// Convenience overload: the native side takes an int, so true is passed as 1 and false as
		/// 0.
		/// </summary>
		public static void SetAutocenter( UInt64 id, bool on )
		{
			SetAutocenter( id, on ? 1 : 0 );
		}
	}
}
