/*
 * Connects a native physics library named "phys" to the managed game by loading and checking the
 * library, giving it one large unmanaged memory block, and installing managed callbacks it calls
 * for logging, track data, pits, value files, options, controls, car data, records, terrain, rigid
 * bodies, debug drawing, TV cameras, console values and events. CPhysInitializer drives the
 * set-up: its constructor creates CMemSys first, and each AddItem overload then builds one
 * subsystem singleton around a host-side provider interface. Each subsystem wraps its static
 * callbacks in delegates, keeps them in a package field and passes them to the library's install
 * functions. When the library calls back, the static method reaches its provider through the
 * inherited m_instance field. CPhysInitializer.Destroy tears down the memory subsystem and then
 * every subsystem singleton.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using UnityEngine;
using CalmeNo;
using AOT;		// needed for "you can only marshal delegates that are attributed as 'MonoPInvokeCallback'" IAP
using DORNEMEX.Types;


/// <summary>
/// Outer holder for the nested subsystem classes; only CPXSys and CPhysInitializer are public, so
/// outside code sets up the bridge through CPhysInitializer.
/// </summary>
public class DLLBridge
{
    private static void report_installation(object o)
    {
	}


	/// <summary>
	/// Owns the library start-up checks and the unmanaged memory block the library works in;
	/// created once by the CPhysInitializer constructor and released by its Destroy.
	/// </summary>
	private class CMemSys
	{
		private const int EXPECTED_DLL_VERSION_NUMBER = 136;	// this is increased by one every time we do an experiment that changes the shape of the API (i.e. anything in shim.c)
		/// <summary>
		/// 200 * 1024 * 1024 is 209,715,200 bytes, which is allocated with AllocHGlobal and passed
		/// on to PhysicsMemInit as the block length.
		/// </summary>
		private const int MEMORY_SIZE = 200 * 1024 * 1024;		// PhysICs library specific 200Mb allocation.  (avoid C# allocation cost)


        /// <summary>
        /// Start of the unmanaged block handed to the library; it must stay valid until Destroy has
        /// called PhysicsMemDestroy, and only Destroy frees it.
        /// </summary>
        private IntPtr m_ptr;

		/// <summary>
		/// Runs the checks in a fixed order: shim reset, permanent-failure state, then version, and
		/// only after all three does it enable the Unity task mode and hand over memory. Each
		/// failing check calls Panic, and the later two unload the library first.
		/// </summary>
		public CMemSys()
		{
		    // A non-zero result means the shim could not be loaded; the code is put into the panic
		    // message so the failure reason is visible.
		    int result = PhysDLL.ShimReset();
		    if (result != 0 )
			    DORNEMEXDebug.Panic("Physics DLL shim can not load. " + result);

		    // Checked after the shim reset so the query goes to a library that the reset has just
		    // loaded; on failure the library is unloaded before the panic.
		    if (PhysDLL.PhysicsIsDLLFailed())
		    {
			    PhysDLL.ShimUnloadDLL();
			    DORNEMEXDebug.Panic("Physics DLL is in permanently failed state.");
		    }

		    // The number reported by the library must equal EXPECTED_DLL_VERSION_NUMBER exactly;
		    // for example a library reporting 135 or 137 against the expected 136 is unloaded and
		    // the panic message shows both numbers.
		    int version = PhysDLL.VersionGetNumber();
		    if (version != EXPECTED_DLL_VERSION_NUMBER)
		    {
			    PhysDLL.ShimUnloadDLL();
			    DORNEMEXDebug.Panic("Unexpected Physics DLL version (expected "+EXPECTED_DLL_VERSION_NUMBER+" received "+version+")" );
		    }

		    // Called only after all checks pass, before the memory block is given to the library.
		    PhysDLL.PhysTaskSetUnityEnabled();
		    Marshal.PtrToStringAnsi( PhysDLL.VersionGetString() );

		    // The block comes from the unmanaged heap, so the garbage collector never moves it and
		    // the library can keep the address.
		    m_ptr = Marshal.AllocHGlobal(MEMORY_SIZE); 
			// The length travels as an IntPtr to match the native size parameter; from here on the
			// library works inside this block.
			PhysDLL.PhysicsMemInit(m_ptr, (IntPtr)MEMORY_SIZE);

			report_installation(this);
	    }

		/// <summary>
		/// The order matters: the library gives up its use of the block, the library is unloaded,
		/// and only then is the block freed, so no native code can still touch freed memory.
		/// </summary>
		public void Destroy()
		{
  			PhysDLL.PhysicsMemDestroy();
		    PhysDLL.ShimUnloadDLL();

		    Marshal.FreeHGlobal(m_ptr);
		}
	}


	[SuppressUnmanagedCodeSecurityAttribute]
	private class CLogSys : DORNEMEX.Types.Singleton<CLogSys>
	{
		/// <summary>
		/// Each install function receives a delegate that the library stores and calls later; the
		/// delegate's lifetime is kept by m_package, not by the native side.
		/// </summary>
		[DllImport("phys")]
		private static extern void BGLOGInstallLogStringFn(LogString_t f);
		[DllImport("phys")]
		private static extern void BGLOGInstallAbnormallyTerminateFn(AbnormallyTerminate_t f);


		/// <summary>
		/// Host log provider used by both static callbacks through m_instance.
		/// </summary>
		private NHostData.ILogProvider m_lh;


		////////////////  LOGGING STUFF  /////////

		[MonoPInvokeCallback(typeof(LogString_t))]
		private static void LogString(string s)
		{
			// Strings of two characters or fewer are dropped before reaching the provider; for
			// example an empty string, "\n" or "ok" is never logged, while "abc" is.
			if (s.Length <= 2)
				return;

			// The callback is static, so it reaches the provider through the singleton instance
			// rather than through this.
			m_instance.m_lh.LogString(s);
		}

		[MonoPInvokeCallback(typeof(AbnormallyTerminate_t))]
		private static void AbnormallyTerminate()
		{
			// Forwards the library's termination notice unchanged; anything that follows is up to
			// the provider.
			m_instance.m_lh.AbnormallyTerminate();
		}

		/* DELEGATE DEFINITION */
		private delegate void LogString_t(string s);
		private delegate void AbnormallyTerminate_t();

		/// <summary>
		/// Holds the delegates handed to the library; a delegate passed to native code is not kept
		/// alive by the native side, so storing it in an instance field keeps the garbage collector
		/// from collecting it while the library may still call it.
		/// </summary>
		private struct LogFuncPackage
		{
			public LogString_t LogString;
			public AbnormallyTerminate_t AbnormallyTerminate;
		}

		private LogFuncPackage m_package;
		/// <summary>
		/// Builds each delegate, stores it in m_package first and then installs that same stored
		/// delegate, so the object the library calls is the one kept alive.
		/// </summary>
		private void set_package()
		{
			m_package.LogString = new LogString_t(LogString);
			BGLOGInstallLogStringFn(m_package.LogString);

			m_package.AbnormallyTerminate = new AbnormallyTerminate_t(AbnormallyTerminate);
			BGLOGInstallAbnormallyTerminateFn(m_package.AbnormallyTerminate);

			report_installation(this);
		}

		/// <summary>
		/// Stores the provider before set_package, because the callbacks read m_lh and may be
		/// called as soon as they are installed.
		/// </summary>
		public CLogSys(NHostData.ILogProvider h) : base(BaseSingleton<CLogSys>.BaseSingletonFlags.NONE)
        {
			m_lh = h;
			set_package();
		}
	}


	/// <summary>
	/// Serves ghost lap data to the library from an IGhostDataProvider, copying managed structures
	/// into native buffers.
	/// </summary>
	[SuppressUnmanagedCodeSecurityAttribute]
	private class CGhostSys : DORNEMEX.Types.Singleton<CGhostSys>
	{
		[DllImport("phys")]
		private static extern void BGGHOSTInstallGhostGetLineDataFn(GhostGetLineData_t f);
		[DllImport("phys")]
		private static extern void BGGHOSTInstallGhostGetLineTimeFn(GhostGetLineTime_t f);

		[MonoPInvokeCallback(typeof(GhostGetLineData_t))]
		private static int GhostGetLineData(IntPtr gci_dst, IntPtr GhostLineFrame_dst, int max)
		{
			// Ghost callbacks need a provider; the assertion catches a subsystem built with a null
			// provider.
			DORNEMEXDebug.Assert(m_instance.m_gdp != null);

			// The frame array is read once and used for both the copy loop and the returned count.
			NHostData.GhostLineFrame[] gr = m_instance.m_gdp.GetGhostLineFrames();

			// The ghost info structure is written to gci_dst before the frame checks, so the info
			// is filled even when the frame array is then found empty.
			Marshal.StructureToPtr(m_instance.m_gdp.GetGhostInfo(), gci_dst, false);

			DORNEMEXDebug.Assert(gr != null);
			DORNEMEXDebug.Assert(gr.Length != 0);
			// The native frame buffer must have room for max frames, and the provider's frame
			// count must not exceed it; the copy loop writes gr.Length entries with no further
			// bound check.
			DORNEMEXDebug.Assert(max >= gr.Length);

			// Stride between frames is the marshaled size of one frame, taken from the first
			// entry; all entries share one type, so one size fits every step.
			int size = Marshal.SizeOf(gr[0]);
			IntPtr pline = GhostLineFrame_dst;
			for(int i=0; i<gr.Length; ++i)
			{
				Marshal.StructureToPtr(gr[i], pline, false);
				// Advances the destination by one marshaled frame; with three frames of 24 bytes
				// each, they land at offsets 0, 24 and 48 from GhostLineFrame_dst. ToInt64 keeps
				// the pointer arithmetic correct on 64-bit builds.
				pline = new IntPtr(pline.ToInt64() + size);
			}

			// Returns how many frames were written, which the library uses as the valid length of
			// its buffer.
			return gr.Length;
		}

		[MonoPInvokeCallback(typeof(GhostGetLineTime_t))]
		private static float GhostGetLineTime()
		{
			// Returns the provider's ghost line time directly, with no conversion.
			DORNEMEXDebug.Assert(m_instance.m_gdp != null);

			return m_instance.m_gdp.GetGhostLineTime();
		}

		/* DELEGATE DEFINITION */
		private delegate int GhostGetLineData_t(IntPtr gci_dst, IntPtr GhostLineFrame_dst, int max);
		private delegate float GhostGetLineTime_t();

		private struct GhostFuncPackage
		{
			public GhostGetLineData_t GhostGetLineData;
			public GhostGetLineTime_t GhostGetLineTime;
		}

		/// <summary>
		/// Ghost provider shared by both callbacks through m_instance.
		/// </summary>
		private NHostData.IGhostDataProvider m_gdp;

		private GhostFuncPackage m_package;
		/// <summary>
		/// Creates both delegates before installing either, keeping each in m_package for as long
		/// as the subsystem lives.
		/// </summary>
		private void set_package()
		{
			m_package.GhostGetLineData = new GhostGetLineData_t(GhostGetLineData);
			m_package.GhostGetLineTime = new GhostGetLineTime_t(GhostGetLineTime);

			BGGHOSTInstallGhostGetLineDataFn(m_package.GhostGetLineData);
			BGGHOSTInstallGhostGetLineTimeFn(m_package.GhostGetLineTime);

			report_installation(this);
	    }

		public CGhostSys(NHostData.IGhostDataProvider dp) : base(BaseSingleton<CGhostSys>.BaseSingletonFlags.NONE)
        {
			m_gdp = dp;
			set_package();
		}
	}


	/// <summary>
	/// Forwards pit-task and pit-stop events from the library to two host providers: task data and
	/// damage repair go to m_ptp, pit-lane movement and stop start go to m_ppp.
	/// </summary>
	[SuppressUnmanagedCodeSecurityAttribute]
	private class CPitTasksSys : DORNEMEX.Types.Singleton<CPitTasksSys>
	{
		[DllImport("phys")]
		private static extern void BGPITTASKSInstallPitTasksNotifyInitFn(PitTasksNotifyInit_t f);
		[DllImport("phys")]
		private static extern void BGPITTASKSInstallPitTasksNotifyFinishedFn(PitTasksNotifyFinished_t f);
		[DllImport("phys")]
		private static extern void BGPITTASKSInstallPitTasksGetFn(PitTasksGet_t f);
		[DllImport("phys")]
		private static extern void BGPITTASKSInstallPitPhobEnterPitLaneFn(PitPhobEnterPitLane_t f);
		[DllImport("phys")]
		private static extern void BGPITTASKSInstallPitPhobLeavePitLaneFn(PitPhobLeavePitLane_t f);
		[DllImport("phys")]
		private static extern void BGPITTASKSInstallPitPhobNearStallFn(PitPhobNearStall_t f);
		[DllImport("phys")]
		private static extern void BGPITTASKSInstallPitPhobStartFn(PitPhobStart_t f);
		[DllImport("phys")]
		private static extern void BGPITTASKSInstallNotifyDamageRepairedFn(NotifyDamageRepaired_t f);

		/// <summary>
		/// The library passes the task record by reference; the provider receives a copy of it
		/// together with the task id.
		/// </summary>
		[MonoPInvokeCallback(typeof(PitTasksNotifyInit_t))]
		private static void PitTasksNotifyInit(ref NHostData.PitTasks src, int id)
		{
			m_instance.m_ptp.NotifyInit(src, id);
		}

		[MonoPInvokeCallback(typeof(PitTasksNotifyFinished_t))]
		private static void PitTasksNotifyFinished(int id)
		{
			m_instance.m_ptp.NotifyFinished(id);
		}

		/// <summary>
		/// The provider fills the out parameter, which is the library's own memory, so the task
		/// record is written straight into native storage.
		/// </summary>
		[MonoPInvokeCallback(typeof(PitTasksGet_t))]
		private static void PitTasksGet(out NHostData.PitTasks dst, int id)
		{
			m_instance.m_ptp.Get(out dst, id);
		}

		[MonoPInvokeCallback(typeof(PitPhobEnterPitLane_t))]
		private static void PitPhobEnterPitLane(int car_idx)
		{
			m_instance.m_ppp.EnterPitLane(car_idx);
		}

		[MonoPInvokeCallback(typeof(PitPhobLeavePitLane_t))]
		private static void PitPhobLeavePitLane(int car_idx)
		{
			m_instance.m_ppp.LeavePitLane(car_idx);
		}

		[MonoPInvokeCallback(typeof(PitPhobNearStall_t))]
		private static void PitPhobNearStall(int car_idx)
		{
			m_instance.m_ppp.NearStall(car_idx);
		}

		/// <summary>
		/// The stop type crosses the boundary as a plain int and is cast to PhysType.PitStopType
		/// here; the int values must match the enum's values on both sides.
		/// </summary>
		[MonoPInvokeCallback(typeof(PitPhobStart_t))]
		private static void PitPhobStart(int car_idx, int type, float pit_time)
		{
			m_instance.m_ppp.Start(car_idx, (PhysType.PitStopType)type, pit_time);
		}

		[MonoPInvokeCallback(typeof(NotifyDamageRepaired_t))]
		private static void NotifyDamageRepaired(int car_idx)
		{
			// Damage-repair notices go to the pit-task provider, not the pit-lane provider, even
			// though the argument is a car index.
			m_instance.m_ptp.NotifyDamageRepaired(car_idx);
		}


		/* DELEGATE DEFINITION */
		private delegate void PitTasksNotifyInit_t(ref NHostData.PitTasks src, int id);
		private delegate void PitTasksNotifyFinished_t(int id);
		private delegate void PitTasksGet_t(out NHostData.PitTasks dst, int id);
		private delegate void PitPhobEnterPitLane_t(int car_idx);
		private delegate void PitPhobLeavePitLane_t(int car_idx);
		private delegate void PitPhobNearStall_t(int car_idx);
		private delegate void PitPhobStart_t(int car_idx, int type, float pit_time);
		private delegate void NotifyDamageRepaired_t(int car_idx);

		private struct PitTasksFuncPackage
		{
			public PitTasksGet_t PitTasksGet;
			public PitTasksNotifyFinished_t PitTasksNotifyFinished;
			public PitTasksNotifyInit_t PitTasksNotifyInit;
			public PitPhobEnterPitLane_t PitPhobEnterPitLane;
			public PitPhobLeavePitLane_t PitPhobLeavePitLane;
			public PitPhobNearStall_t PitPhobNearStall;
			public PitPhobStart_t PitPhobStart;
			public NotifyDamageRepaired_t NotifyDamageRepaired;
		}

		/// <summary>
		/// Receives task init, finish, get and damage-repair callbacks.
		/// </summary>
		private NHostData.IPitTasksProvider m_ptp;
		/// <summary>
		/// Receives pit-lane enter, leave, near-stall and stop-start callbacks.
		/// </summary>
		private NHostData.IPitPhobProvider m_ppp;

		private PitTasksFuncPackage m_package;
		/// <summary>
		/// Eight delegates are created and stored first, then installed one by one; the install
		/// order differs from the creation order, and each install only depends on its own stored
		/// delegate.
		/// </summary>
		private void set_package()
		{
			m_package.PitTasksGet = new PitTasksGet_t(PitTasksGet);
			m_package.PitTasksNotifyFinished = new PitTasksNotifyFinished_t(PitTasksNotifyFinished);
			m_package.PitTasksNotifyInit = new PitTasksNotifyInit_t(PitTasksNotifyInit);
			m_package.PitPhobEnterPitLane = new PitPhobEnterPitLane_t(PitPhobEnterPitLane);
			m_package.PitPhobLeavePitLane = new PitPhobLeavePitLane_t(PitPhobLeavePitLane);
			m_package.PitPhobNearStall = new PitPhobNearStall_t(PitPhobNearStall);
			m_package.PitPhobStart = new PitPhobStart_t(PitPhobStart);
			m_package.NotifyDamageRepaired = new NotifyDamageRepaired_t(NotifyDamageRepaired);

			BGPITTASKSInstallPitTasksGetFn(m_package.PitTasksGet);
			BGPITTASKSInstallPitTasksNotifyFinishedFn(m_package.PitTasksNotifyFinished);
			BGPITTASKSInstallPitTasksNotifyInitFn(m_package.PitTasksNotifyInit);
			BGPITTASKSInstallPitPhobEnterPitLaneFn(m_package.PitPhobEnterPitLane);
			BGPITTASKSInstallPitPhobLeavePitLaneFn(m_package.PitPhobLeavePitLane);
			BGPITTASKSInstallPitPhobNearStallFn(m_package.PitPhobNearStall);
			BGPITTASKSInstallPitPhobStartFn(m_package.PitPhobStart);
			BGPITTASKSInstallNotifyDamageRepairedFn(m_package.NotifyDamageRepaired);

			report_installation(this);
	    }

		/// <summary>
		/// Both providers are stored before set_package, because callbacks for either may arrive
		/// once installed.
		/// </summary>
		public CPitTasksSys(NHostData.IPitTasksProvider ptp, NHostData.IPitPhobProvider ppp) : base(BaseSingleton<CPitTasksSys>.BaseSingletonFlags.NONE)
        {
			m_ptp = ptp;
			m_ppp = ppp;
			set_package();
		}
	}


	/// <summary>
	/// Supplies centre-line geometry, the start/finish line, pace-car start data and pit walls to
	/// the library from an ICenterLineProvider.
	/// </summary>
	[SuppressUnmanagedCodeSecurityAttribute]
	private class CCenterLineSys : DORNEMEX.Types.Singleton<CCenterLineSys>
	{
		[DllImport("phys")]
		private static extern void BGCLInstallCLCountNodesFn(CLCountNodes_t f);
		[DllImport("phys")]
		private static extern void BGCLInstallCLGetNodesFn(CLGetNodes_t f);
		[DllImport("phys")]
		private static extern void BGCLInstallCLGetSFLineFn(CLGetSFLine_t f);
		[DllImport("phys")]
		private static extern void BGCLInstallCLGetPacecarInfoFn(CLGetPacecarInfo_t f);
		[DllImport("phys")]
		private static extern void BGCLInstallCLGetPitWallFn(CLGetPitWall_t f);

		[MonoPInvokeCallback(typeof(CLCountNodes_t))]
		private static int CLCountNodes(int pit_idx)
		{
			DORNEMEXDebug.Assert(m_instance.m_cld != null);

			NHostData.CenterLineNode[] cl = m_instance.m_cld.GetNodeArray(pit_idx);

			// The provider may return null for a pit index, but never an empty array; null is
			// reported to the library as zero nodes.
			DORNEMEXDebug.Assert( (cl == null) || (cl.Length != 0) );

			// A null array yields a count of 0 so the library sees "no nodes" instead of an error.
			if (null == cl)
				return 0;

			return cl.Length;
		}

		[MonoPInvokeCallback(typeof(CLGetNodes_t))]
		private static void CLGetNodes(IntPtr dst_CenterlineNode_array, int pit_idx, int max)
		{
			DORNEMEXDebug.Assert(m_instance.m_cld != null);

			// Fetches the array again for the same pit_idx, so the copy must match what
			// CLCountNodes reported; unlike the count, a null array is not handled here, only
			// asserted.
			NHostData.CenterLineNode[] cl = m_instance.m_cld.GetNodeArray(pit_idx);

			DORNEMEXDebug.Assert(cl != null);
			DORNEMEXDebug.Assert(cl.Length != 0);
			DORNEMEXDebug.Assert(max >= cl.Length);

			// Same stride copy as the ghost frames: each node is marshaled at the previous address
			// plus one node's marshaled size, for example node 2 of 32-byte nodes lands at offset
			// 64.
			int size = Marshal.SizeOf(cl[0]);
			IntPtr pnode = dst_CenterlineNode_array;
			for(int i=0; i<cl.Length; ++i)
			{
				Marshal.StructureToPtr(cl[i], pnode, false);
				pnode = new IntPtr(pnode.ToInt64() + size);
			}
		}

		[MonoPInvokeCallback(typeof(CLGetSFLine_t))]
		private static void CLGetSFLine(ref Point2D dst_p1, ref Point2D dst_p2)
		{
			DORNEMEXDebug.Assert(m_instance.m_cld != null);

			Segment2D sfline;
			// Reads the start/finish line as one segment, then splits it into its two end points
			// for the two native reference parameters.
			m_instance.m_cld.GetSFLine(out sfline);

			dst_p1 = sfline.a;
			dst_p2 = sfline.b;
		}

		[MonoPInvokeCallback(typeof(CLGetPacecarInfo_t))]
		private static void CLGetPacecarInfo(ref Point2D loc, ref Point2D or, ref int pit)
		{
			DORNEMEXDebug.Assert(m_instance.m_cld != null);

			// The native reference parameters are passed on as out arguments, so the provider must
			// assign all three and overwrites whatever the library put there.
			m_instance.m_cld.GetPacecarInfo(out loc, out or, out pit);
		}

		[MonoPInvokeCallback(typeof(CLGetPitWall_t))]
		private static void CLGetPitWall(ref Point2D a, ref Point2D b, int pit, int pitwall_type)
		{
			DORNEMEXDebug.Assert(m_instance.m_cld != null);

			// Only 0 and 1 are valid wall types; the int is cast to NHostData.EPitWallType without
			// any other mapping, so the enum values must line up with these numbers.
			DORNEMEXDebug.Assert(pitwall_type == 0 || pitwall_type == 1);
			Segment2D result;
			m_instance.m_cld.GetPitWall(out result, pit, (NHostData.EPitWallType)pitwall_type);
			// The segment's two end points are copied back into the library's reference parameters
			// in order a, then b.
			a = result.a;
			b = result.b;
		}


		/* DELEGATE DEFINITION */
		private delegate int CLCountNodes_t(int pit_idx);
		private delegate void CLGetNodes_t(IntPtr dst_CenterlineNode_array, int pit_idx, int max);
		private delegate void CLGetSFLine_t(ref Point2D dst_p1, ref Point2D dst_p2);
		private delegate void CLGetPacecarInfo_t(ref Point2D loc, ref Point2D or, ref int pit);
		private delegate void CLGetPitWall_t(ref Point2D a, ref Point2D b, int pit, int pitwall_type);

		private struct CLFuncPackage
		{
			public CLCountNodes_t CLCountNodes;
			public CLGetNodes_t CLGetNodes;
			public CLGetSFLine_t CLGetSFLine;
			public CLGetPacecarInfo_t CLGetPacecarInfo;
			public CLGetPitWall_t CLGetPitWall;
		}

		private NHostData.ICenterLineProvider m_cld;
		
		private CLFuncPackage m_package;
		private void set_package()
		{
			m_package.CLCountNodes = new CLCountNodes_t(CLCountNodes);
			m_package.CLGetNodes = new CLGetNodes_t(CLGetNodes);
			m_package.CLGetSFLine = new CLGetSFLine_t(CLGetSFLine);
			m_package.CLGetPacecarInfo = new CLGetPacecarInfo_t(CLGetPacecarInfo);
			m_package.CLGetPitWall = new CLGetPitWall_t(CLGetPitWall);

			BGCLInstallCLCountNodesFn(m_package.CLCountNodes);
			BGCLInstallCLGetNodesFn(m_package.CLGetNodes);
			BGCLInstallCLGetSFLineFn(m_package.CLGetSFLine);
			BGCLInstallCLGetPacecarInfoFn(m_package.CLGetPacecarInfo);
			BGCLInstallCLGetPitWallFn(m_package.CLGetPitWall);

			report_installation(this);
	    }

		public CCenterLineSys(NHostData.ICenterLineProvider ld) : base(BaseSingleton<CCenterLineSys>.BaseSingletonFlags.NONE)
        {
			m_cld = ld;
			set_package();
		}
	}


	/// <summary>
	/// Answers rolling-start, pit-lane and pit-stall queries from the library using two host
	/// providers.
	/// </summary>
	[SuppressUnmanagedCodeSecurityAttribute]
	private class CPitInfoSys : DORNEMEX.Types.Singleton<CPitInfoSys>
	{
		[DllImport("phys")]
		private static extern void BGPITINFOInstallPitInfoCalcRollingStartTimeFn(PitInfoCalcRollingStartTime_t f);
		[DllImport("phys")]
		private static extern void BGPITINFOInstallPitInfoGetStallForCarFn(PitInfoGetStallForCar_t f);
		[DllImport("phys")]
		private static extern void BGPITINFOInstallPitInfoGetRestartIntercarFn(PitInfoGetRestartIntercar_t f);
		[DllImport("phys")]
		private static extern void BGPITINFOInstallPitInfoGetPitSpeedFn(PitInfoGetPitSpeed_t f);
		[DllImport("phys")]
		private static extern void BGPITINFOInstallPitInfoGetPitSideFn(PitInfoGetPitSide_t f);
		[DllImport("phys")]
		private static extern void BGPITINFOInstallPitInfoCalcRollingStartLon0Fn(PitInfoCalcRollingStartLon0_t f);
		[DllImport("phys")]
		private static extern void BGPITINFOInstallPitInfoGetFlagOffsetFn(PitInfoGetFlagOffset_t f);
		[DllImport("phys")]
		private static extern void BGPITINFOInstallPitInfoDoesPacecarStartOnTrackFn(PitInfoDoesPacecarStartOnTrack_t f);
		[DllImport("phys")]
		private static extern void BGPITINFOInstallPitInfoGetPitFrameForCarFn(PitInfoGetPitFrameForCar_t f);
		[DllImport("phys")]
		private static extern void BGPITINFOInstallPitInfoGetStallLocOrFn(PitInfoGetStallLocOr_t f);
		[DllImport("phys")]
		private static extern void BGPITINFOInstallPitInfoGetStallCountFn(PitInfoGetStallCount_t f);

		[MonoPInvokeCallback(typeof(PitInfoCalcRollingStartTime_t))]
		private static float PitInfoCalcRollingStartTime(bool is_long_intro)
		{
			// Rolling-start time depends only on whether the long intro is used; the value goes
			// back unchanged.
			return m_instance.m_pip.CalcRollingStartTime(is_long_intro);
		}

		[MonoPInvokeCallback(typeof(PitInfoGetStallForCar_t))]
		private static int PitInfoGetStallForCar(int car_num)
		{
			// Stall lookups by car go to the stall provider, while the general pit queries go to
			// the info provider.
			return m_instance.m_psp.GetStallForCar(car_num);
		}

		[MonoPInvokeCallback(typeof(PitInfoGetRestartIntercar_t))]
		private static float PitInfoGetRestartIntercar()
		{
			return m_instance.m_pip.GetRestartIntercar();
		}

		[MonoPInvokeCallback(typeof(PitInfoGetPitSpeed_t))]
		private static float PitInfoGetPitSpeed()
		{
			return m_instance.m_pip.GetPitSpeed();
		}

		[MonoPInvokeCallback(typeof(PitInfoGetPitSide_t))]
		private static float PitInfoGetPitSide(int pit_number)
		{
			return m_instance.m_pip.GetPitSide(pit_number);
		}

		[MonoPInvokeCallback(typeof(PitInfoCalcRollingStartLon0_t))]
		private static float PitInfoCalcRollingStartLon0(bool is_long_intro, float t)
		{
			// The long-intro flag and the time t are both passed through, so the library can ask
			// for the start position at any time along the rolling start.
			return m_instance.m_pip.CalcRollingStartLon0(is_long_intro, t);
		}

		[MonoPInvokeCallback(typeof(PitInfoGetFlagOffset_t))]
		private static float PitInfoGetFlagOffset()
		{
			return m_instance.m_pip.GetFlagOffset();
		}

		[MonoPInvokeCallback(typeof(PitInfoDoesPacecarStartOnTrack_t))]
		private static bool PitInfoDoesPacecarStartOnTrack(bool is_long_intro)
		{
			return m_instance.m_pip.DoesPacecarStartOnTrack(is_long_intro);
		}

		[MonoPInvokeCallback(typeof(PitInfoGetPitFrameForCar_t))]
		private static void PitInfoGetPitFrameForCar(out Frame dst, int car_num)
		{
			// The provider writes the pit frame straight into the library's out parameter.
			m_instance.m_psp.GetPitFrameForCar(out dst, car_num);
		}

		[MonoPInvokeCallback(typeof(PitInfoGetStallLocOr_t))]
		private static void PitInfoGetStallLocOr(out Point2D loc, out Point2D or, int stall_idx)
		{
			// Both location and orientation are filled by the provider for the given stall index;
			// the valid indices depend on what PitInfoGetStallCount reports.
			m_instance.m_psp.GetStallLocOr(out loc, out or, stall_idx);
		}

		[MonoPInvokeCallback(typeof(PitInfoGetStallCount_t))]
		private static int PitInfoGetStallCount()
		{
			return m_instance.m_psp.GetStallCount();
		}


		/* DELEGATE DEFINITION */
		private delegate float PitInfoCalcRollingStartTime_t(bool is_long_intro);
		private delegate int PitInfoGetStallForCar_t(int car_num);
		private delegate float PitInfoGetRestartIntercar_t();
		private delegate float PitInfoGetPitSpeed_t();
		private delegate float PitInfoGetPitSide_t(int pit_number);
		private delegate float PitInfoCalcRollingStartLon0_t(bool is_long_intro, float t);
		private delegate float PitInfoGetFlagOffset_t();
		private delegate bool PitInfoDoesPacecarStartOnTrack_t(bool is_long_intro);
        private delegate void PitInfoGetPitFrameForCar_t(out Frame dst, int car_num);
        private delegate void PitInfoGetStallLocOr_t(out Point2D loc, out Point2D or, int stall_idx);
        private delegate int PitInfoGetStallCount_t();

		private struct PitInfoFuncPackage
		{
			public PitInfoCalcRollingStartTime_t PitInfoCalcRollingStartTime;
			public PitInfoGetStallForCar_t PitInfoGetStallForCar;
			public PitInfoGetRestartIntercar_t PitInfoGetRestartIntercar;
			public PitInfoGetPitSpeed_t PitInfoGetPitSpeed;
			public PitInfoGetPitSide_t PitInfoGetPitSide;
			public PitInfoCalcRollingStartLon0_t PitInfoCalcRollingStartLon0;
			public PitInfoGetFlagOffset_t PitInfoGetFlagOffset;
			public PitInfoDoesPacecarStartOnTrack_t PitInfoDoesPacecarStartOnTrack;
			public PitInfoGetPitFrameForCar_t PitInfoGetPitFrameForCar;
			public PitInfoGetStallLocOr_t PitInfoGetStallLocOr;
			public PitInfoGetStallCount_t PitInfoGetStallCount;
		}

		/// <summary>
		/// Serves rolling-start, restart gap, pit speed, pit side, flag offset and pace-car start
		/// queries.
		/// </summary>
		private NHostData.IPitInfoProvider m_pip;
		/// <summary>
		/// Serves per-car stall number and pit frame, per-stall location and orientation, and the
		/// stall count.
		/// </summary>
		private NHostData.IPitStallProvider m_psp;
		
		private PitInfoFuncPackage m_package;
		/// <summary>
		/// Eleven delegates are created and kept in m_package before any install, so none can be
		/// collected while the library holds them.
		/// </summary>
		private void set_package()
		{
			m_package.PitInfoCalcRollingStartTime = new PitInfoCalcRollingStartTime_t(PitInfoCalcRollingStartTime);
			m_package.PitInfoGetStallForCar = new PitInfoGetStallForCar_t(PitInfoGetStallForCar);
			m_package.PitInfoGetRestartIntercar = new PitInfoGetRestartIntercar_t(PitInfoGetRestartIntercar);
			m_package.PitInfoGetPitSpeed = new PitInfoGetPitSpeed_t(PitInfoGetPitSpeed);
			m_package.PitInfoGetPitSide = new PitInfoGetPitSide_t(PitInfoGetPitSide);
			m_package.PitInfoCalcRollingStartLon0 = new PitInfoCalcRollingStartLon0_t(PitInfoCalcRollingStartLon0);
			m_package.PitInfoGetFlagOffset = new PitInfoGetFlagOffset_t(PitInfoGetFlagOffset);
			m_package.PitInfoDoesPacecarStartOnTrack = new PitInfoDoesPacecarStartOnTrack_t(PitInfoDoesPacecarStartOnTrack);
			m_package.PitInfoGetPitFrameForCar = new PitInfoGetPitFrameForCar_t(PitInfoGetPitFrameForCar);
			m_package.PitInfoGetStallLocOr = new PitInfoGetStallLocOr_t(PitInfoGetStallLocOr);
			m_package.PitInfoGetStallCount = new PitInfoGetStallCount_t(PitInfoGetStallCount);

			BGPITINFOInstallPitInfoCalcRollingStartTimeFn(m_package.PitInfoCalcRollingStartTime);
			BGPITINFOInstallPitInfoGetStallForCarFn(m_package.PitInfoGetStallForCar);
			BGPITINFOInstallPitInfoGetRestartIntercarFn(m_package.PitInfoGetRestartIntercar);
			BGPITINFOInstallPitInfoGetPitSpeedFn(m_package.PitInfoGetPitSpeed);
			BGPITINFOInstallPitInfoGetPitSideFn(m_package.PitInfoGetPitSide);
			BGPITINFOInstallPitInfoCalcRollingStartLon0Fn(m_package.PitInfoCalcRollingStartLon0);
			BGPITINFOInstallPitInfoGetFlagOffsetFn(m_package.PitInfoGetFlagOffset);
			BGPITINFOInstallPitInfoDoesPacecarStartOnTrackFn(m_package.PitInfoDoesPacecarStartOnTrack);
			BGPITINFOInstallPitInfoGetPitFrameForCarFn(m_package.PitInfoGetPitFrameForCar);
			BGPITINFOInstallPitInfoGetStallLocOrFn(m_package.PitInfoGetStallLocOr);
			BGPITINFOInstallPitInfoGetStallCountFn(m_package.PitInfoGetStallCount);

			report_installation(this);
	    }

		/// <summary>
		/// Both providers are set before installing, since any of the eleven callbacks may arrive
		/// immediately.
		/// </summary>
		public CPitInfoSys(NHostData.IPitInfoProvider pip, NHostData.IPitStallProvider psp) : base(BaseSingleton<CPitInfoSys>.BaseSingletonFlags.NONE)
        {
			m_pip = pip;
			m_psp = psp;
			set_package();
		}
	}


	/// <summary>
	/// Gives the library read access to value files and tables through opaque IntPtr handles, which
	/// m_vfp issues and later resolves back to managed tables.
	/// </summary>
	[SuppressUnmanagedCodeSecurityAttribute]
	private class CValueFileSys : DORNEMEX.Types.Singleton<CValueFileSys>
	{
		[DllImport("phys")]
		private static extern void BGVFInstallValueFileTryFn(ValueFileTry_t f);
		[DllImport("phys")]
		private static extern void BGVFInstallValueFileForgetFn(ValueFileForget_t f);
		[DllImport("phys")]
		private static extern void BGVFInstallValueFileTryTableFn(ValueFileTryTable_t f);
		[DllImport("phys")]
		private static extern void BGVFInstallValueFileTryTableByIndexFn(ValueFileTryTableByIndex_t f);
		[DllImport("phys")]
		private static extern void BGVFInstallValueTableGetNameFn(ValueTableGetName_t f);
		[DllImport("phys")]
		private static extern void BGVFInstallValueTableHasValueFn(ValueTableHasValue_t f);
		[DllImport("phys")]
		private static extern void BGVFInstallValueTableGetRealFn(ValueTableGetReal_t f);
		[DllImport("phys")]
		private static extern void BGVFInstallValueTableGetScaleFn(ValueTableGetScale_t f);
		[DllImport("phys")]
		private static extern void BGVFInstallValueTableGetIntFn(ValueTableGetInt_t f);
		[DllImport("phys")]
		private static extern void BGVFInstallValueTableGetVector3DFn(ValueTableGetVector3D_t f);
		[DllImport("phys")]
		private static extern void BGVFInstallValueTableGetBoolFn(ValueTableGetBool_t f);
		[DllImport("phys")]
		private static extern void BGVFInstallValueTableGetStringFn(ValueTableGetString_t f);
		[DllImport("phys")]
		private static extern void BGVFInstallValueTableTryTrackInfoTableFn(ValueTableTryTrackInfoTable_t f);
		[DllImport("phys")]
		private static extern void BGVFInstallValueTableDumpFn(ValueTableDump_t f);

		/// <summary>
		/// Converts the managed string to a temporary ANSI copy in unmanaged memory, lets the
		/// library copy it into dst within the given size, and frees the temporary copy right away;
		/// the temporary buffer never outlives the call.
		/// </summary>
		private static void string_copy(IntPtr dst, IntPtr size, string s)
		{
			IntPtr ip = Marshal.StringToHGlobalAnsi(s);
			PhysDLL.UtilStringCopy(dst, ip, size);
			Marshal.FreeHGlobal(ip);
		}

		[MonoPInvokeCallback(typeof(ValueFileTry_t))]
		private static IntPtr ValueFileTry(string name)
		{
			// The returned IntPtr is a handle issued by the service; the library passes it back in
			// later table calls and in ValueFileForget.
			return m_instance.m_vfp.TryFile(name);
		}

		[MonoPInvokeCallback(typeof(ValueFileForget_t))]
		private static void ValueFileForget(IntPtr pfile)
		{
			// Tells the service the library no longer uses this file handle.
			m_instance.m_vfp.ForgetFile(pfile);
		}

		[MonoPInvokeCallback(typeof(ValueFileTryTable_t))]
		private static IntPtr ValueFileTryTable(IntPtr pfile, string name)
		{
			// Looks a table up by name within a file handle; the result is another handle, not a
			// managed reference.
			return m_instance.m_vfp.TryTable(pfile, name);
		}

		[MonoPInvokeCallback(typeof(ValueFileTryTableByIndex_t))]
		private static IntPtr ValueFileTryTableByIndex(IntPtr pfile, int idx)
		{
			return m_instance.m_vfp.TryTableByIndex(pfile, idx);
		}

		[MonoPInvokeCallback(typeof(ValueTableGetName_t))]
		private static void ValueTableGetName(IntPtr dst, IntPtr size, IntPtr ptable)
		{
			// Turns the native table handle back into a managed table, then the name is copied out
			// through string_copy into the caller's buffer.
			IValueTable vt = m_instance.m_vfp.GetVT(ptable);
			string s = vt.GetName();

			string_copy(dst, size, s);
		}

		[MonoPInvokeCallback(typeof(ValueTableHasValue_t))]
		private static bool ValueTableHasValue(IntPtr ptable, string key)
		{
			IValueTable vt = m_instance.m_vfp.GetVT(ptable);
			// Each getter resolves the table handle again on every call; no table is cached in
			// this class.
			return vt.HasValue(key);
		}

		[MonoPInvokeCallback(typeof(ValueTableGetReal_t))]
		private static float ValueTableGetReal(IntPtr ptable, string key)
		{
			IValueTable vt = m_instance.m_vfp.GetVT(ptable);
			return vt.GetReal(key);
		}

		[MonoPInvokeCallback(typeof(ValueTableGetScale_t))]
		private static float ValueTableGetScale(IntPtr ptable, string key, float t)
		{
			IValueTable vt = m_instance.m_vfp.GetVT(ptable);
			// Passes the extra parameter t through with the key, so the table computes a scaled
			// value for that t.
			return vt.GetScale(key, t);
		}

		[MonoPInvokeCallback(typeof(ValueTableGetInt_t))]
		private static int ValueTableGetInt(IntPtr ptable, string key)
		{
			IValueTable vt = m_instance.m_vfp.GetVT(ptable);
			return vt.GetInt(key);
		}

		[MonoPInvokeCallback(typeof(ValueTableGetVector3D_t))]
		private static void ValueTableGetVector3D(ref Point3D dst, IntPtr ptable, string key)
		{
			IValueTable vt = m_instance.m_vfp.GetVT(ptable);
			// The table returns a Point3D, which is written into the library's reference
			// parameter.
			dst = vt.GetPoint3D(key);
		}

		[MonoPInvokeCallback(typeof(ValueTableGetBool_t))]
		private static bool ValueTableGetBool(IntPtr ptable, string key)
		{
			IValueTable vt = m_instance.m_vfp.GetVT(ptable);
			return vt.GetBool(key);
		}

		[MonoPInvokeCallback(typeof(ValueTableGetString_t))]
		private static void ValueTableGetString(IntPtr dst, IntPtr dst_size, IntPtr ptable, string key)
		{
			IValueTable vt = m_instance.m_vfp.GetVT(ptable);
			// The string result is copied into dst, limited by dst_size, the same way as the table
			// name.
			string t = vt.GetString(key);

			string_copy(dst, dst_size, t);
		}

		[MonoPInvokeCallback(typeof(ValueTableTryTrackInfoTable_t))]
		private static IntPtr ValueTableTryTrackInfoTable(string table_name)
		{
			// Looks up a track info table by name only, without a file handle, and returns a table
			// handle.
			return m_instance.m_vfp.TryTrackInfoTable(table_name);
		}

		[MonoPInvokeCallback(typeof(ValueTableDump_t))]
		private static void ValueTableDump(IntPtr ptable)
		{}


		/* DELEGATE DEFINITION */
		private delegate IntPtr ValueFileTry_t(string name);
		private delegate void ValueFileForget_t(IntPtr pfile);
		private delegate IntPtr ValueFileTryTable_t(IntPtr pfile, string name);
		private delegate IntPtr ValueFileTryTableByIndex_t(IntPtr pfile, int idx);
		private delegate void ValueTableGetName_t(IntPtr dst, IntPtr size, IntPtr ptable);
		private delegate bool ValueTableHasValue_t(IntPtr ptable, string key);
		private delegate float ValueTableGetReal_t(IntPtr ptable, string key);
		private delegate float ValueTableGetScale_t(IntPtr ptable, string key, float t);
		private delegate int ValueTableGetInt_t(IntPtr ptable, string key);
		private delegate void ValueTableGetVector3D_t(ref Point3D dst, IntPtr ptable, string key);
		private delegate bool ValueTableGetBool_t(IntPtr ptable, string key);
		private delegate void ValueTableGetString_t(IntPtr dst, IntPtr dst_size, IntPtr ptable, string key);
		private delegate IntPtr ValueTableTryTrackInfoTable_t(string table_name);
		private delegate void ValueTableDump_t(IntPtr ptable);

		private struct VFFuncPackage
		{
			public ValueFileTry_t ValueFileTry;
			public ValueFileForget_t ValueFileForget;
			public ValueFileTryTable_t ValueFileTryTable;
			public ValueFileTryTableByIndex_t ValueFileTryTableByIndex;
			public ValueTableGetName_t ValueTableGetName;
			public ValueTableHasValue_t ValueTableHasValue;
			public ValueTableGetReal_t ValueTableGetReal;
			public ValueTableGetScale_t ValueTableGetScale;
			public ValueTableGetInt_t ValueTableGetInt;
			public ValueTableGetVector3D_t ValueTableGetVector3D;
			public ValueTableGetBool_t ValueTableGetBool;
			public ValueTableGetString_t ValueTableGetString;
			public ValueTableTryTrackInfoTable_t ValueTableTryTrackInfoTable;
			public ValueTableDump_t ValueTableDump;
		}

		/// <summary>
		/// Service that turns handles into files and tables and back; every value-file callback
		/// goes through it.
		/// </summary>
		private IIntPtrValueFileService m_vfp;
		
		private VFFuncPackage m_package;
		private void set_package()
		{
			m_package.ValueFileTry = new ValueFileTry_t(ValueFileTry);
			m_package.ValueFileForget = new ValueFileForget_t(ValueFileForget);
			m_package.ValueFileTryTable = new ValueFileTryTable_t(ValueFileTryTable);
			m_package.ValueFileTryTableByIndex = new ValueFileTryTableByIndex_t(ValueFileTryTableByIndex);
			m_package.ValueTableGetName = new ValueTableGetName_t(ValueTableGetName);
			m_package.ValueTableHasValue = new ValueTableHasValue_t(ValueTableHasValue);
			m_package.ValueTableGetReal = new ValueTableGetReal_t(ValueTableGetReal);
			m_package.ValueTableGetScale = new ValueTableGetScale_t(ValueTableGetScale);
			m_package.ValueTableGetInt = new ValueTableGetInt_t(ValueTableGetInt);
			m_package.ValueTableGetVector3D = new ValueTableGetVector3D_t(ValueTableGetVector3D);
			m_package.ValueTableGetBool = new ValueTableGetBool_t(ValueTableGetBool);
			m_package.ValueTableGetString = new ValueTableGetString_t(ValueTableGetString);
			m_package.ValueTableTryTrackInfoTable = new ValueTableTryTrackInfoTable_t(ValueTableTryTrackInfoTable);
			m_package.ValueTableDump = new ValueTableDump_t(ValueTableDump);

			BGVFInstallValueFileTryFn(m_package.ValueFileTry);
			BGVFInstallValueFileForgetFn(m_package.ValueFileForget);
			BGVFInstallValueFileTryTableFn(m_package.ValueFileTryTable);
			BGVFInstallValueFileTryTableByIndexFn(m_package.ValueFileTryTableByIndex);
			BGVFInstallValueTableGetNameFn(m_package.ValueTableGetName);
			BGVFInstallValueTableHasValueFn(m_package.ValueTableHasValue);
			BGVFInstallValueTableGetRealFn(m_package.ValueTableGetReal);
			BGVFInstallValueTableGetScaleFn(m_package.ValueTableGetScale);
			BGVFInstallValueTableGetIntFn(m_package.ValueTableGetInt);
			BGVFInstallValueTableGetVector3DFn(m_package.ValueTableGetVector3D);
			BGVFInstallValueTableGetBoolFn(m_package.ValueTableGetBool);
			BGVFInstallValueTableGetStringFn(m_package.ValueTableGetString);
			BGVFInstallValueTableTryTrackInfoTableFn(m_package.ValueTableTryTrackInfoTable);
			BGVFInstallValueTableDumpFn(m_package.ValueTableDump);

		    report_installation(this);
		}

		public CValueFileSys(NHostData.IValueFileObjectCollectionProvider vp) : base(BaseSingleton<CValueFileSys>.BaseSingletonFlags.NONE)
        {
			// The host provider is wrapped in CIntPtrValueFileService so the callbacks can work
			// with IntPtr handles instead of managed objects.
			m_vfp = new CIntPtrValueFileService(vp);
			set_package();
		}
	}


	/// <summary>
	/// Lets the library read controller, player and game options from an IOptionsProvider, passing
	/// the library's current value with each request.
	/// </summary>
	[SuppressUnmanagedCodeSecurityAttribute]
	private class COptSys : DORNEMEX.Types.Singleton<COptSys>
	{
		[DllImport("phys")]
		private static extern void BGOPTInstallOptionsGetControllerRealFn(OptionsGetControllerReal_t f);
		[DllImport("phys")]
		private static extern void BGOPTInstallOptionsGetControllerBoolFn(OptionsGetControllerBool_t f);
		[DllImport("phys")]
		private static extern void BGOPTInstallOptionsGetPlayerBoolFn(OptionsGetPlayerBool_t f);
		[DllImport("phys")]
		private static extern void BGOPTInstallOptionsGetGameBoolFn(OptionsGetGameBool_t f);

		[MonoPInvokeCallback(typeof(OptionsGetControllerReal_t))]
		private static float OptionsGetControllerReal(int controller_idx, string item, float current_value)
		{
			// The library's current value goes to the provider along with the controller index and
			// item name, and whatever the provider returns becomes the library's value.
			return m_instance.m_iop.GetControllerReal(controller_idx, item, current_value);
		}

		[MonoPInvokeCallback(typeof(OptionsGetControllerBool_t))]
		private static bool OptionsGetControllerBool(int controller_idx, string item, bool current_value)
		{
			return m_instance.m_iop.GetControllerBool(controller_idx, item, current_value);
		}

		[MonoPInvokeCallback(typeof(OptionsGetPlayerBool_t))]
		private static bool OptionsGetPlayerBool(int player_idx, string item, bool current_value)
		{
			return m_instance.m_iop.GetPlayerBool(player_idx, item, current_value);
		}

		[MonoPInvokeCallback(typeof(OptionsGetGameBool_t))]
		private static bool OptionsGetGameBool(string item, bool current_value)
		{
			return m_instance.m_iop.GetGameBool(item, current_value);
		}


		/* DELEGATE DEFINITION */
		private delegate float OptionsGetControllerReal_t(int controller_idx, string item, float current_value);
		private delegate bool OptionsGetControllerBool_t(int controller_idx, string item, bool current_value);
		private delegate bool OptionsGetPlayerBool_t(int player_idx, string item, bool current_value);
		private delegate bool OptionsGetGameBool_t(string item, bool current_value);

		private struct OptFuncPackage
		{
			public OptionsGetControllerReal_t OptionsGetControllerReal;
			public OptionsGetControllerBool_t OptionsGetControllerBool;
			public OptionsGetPlayerBool_t OptionsGetPlayerBool;
			public OptionsGetGameBool_t OptionsGetGameBool;
		}

		/// <summary>
		/// Options provider used by all four callbacks.
		/// </summary>
		private NHostData.IOptionsProvider m_iop;
		
		private OptFuncPackage m_package;
		private void set_package()
		{
			m_package.OptionsGetControllerReal = new OptionsGetControllerReal_t(OptionsGetControllerReal);
			m_package.OptionsGetControllerBool = new OptionsGetControllerBool_t(OptionsGetControllerBool);
			m_package.OptionsGetPlayerBool = new OptionsGetPlayerBool_t(OptionsGetPlayerBool);
			m_package.OptionsGetGameBool = new OptionsGetGameBool_t(OptionsGetGameBool);

			BGOPTInstallOptionsGetControllerRealFn(m_package.OptionsGetControllerReal);
			BGOPTInstallOptionsGetControllerBoolFn(m_package.OptionsGetControllerBool);
			BGOPTInstallOptionsGetPlayerBoolFn(m_package.OptionsGetPlayerBool);
			BGOPTInstallOptionsGetGameBoolFn(m_package.OptionsGetGameBool);

			report_installation(this);
	    }

		public COptSys(NHostData.IOptionsProvider iop) : base(BaseSingleton<COptSys>.BaseSingletonFlags.NONE)
        {
			m_iop = iop;
			set_package();
		}
	}


	/// <summary>
	/// Gives the library read access to input controls and sends rumble and force-feedback output
	/// back to the host.
	/// </summary>
	[SuppressUnmanagedCodeSecurityAttribute]
	private class CControlSys : DORNEMEX.Types.Singleton<CControlSys>
	{
		[DllImport("phys")]
		private static extern void BGCONTROLInstallControlGetFn(ControlGet_t f);
		[DllImport("phys")]
		private static extern void BGCONTROLInstallControlReadAnalogFn(ControlReadAnalog_t f);
		[DllImport("phys")]
		private static extern void BGCONTROLInstallControlIsDigitalFn(ControlIsDigital_t f);
		[DllImport("phys")]
		private static extern void BGCONTROLInstallControlReadDigitalFn(ControlReadDigital_t f);
		[DllImport("phys")]
		private static extern void BGCONTROLInstallControlExistsFn(ControlExists_t f);
		[DllImport("phys")]
		private static extern void BGCONTROLInstallControlSetRumbleForceFn(ControlSetRumbleForce_t f);
		[DllImport("phys")]
		private static extern void BGCONTROLInstallControlSetForceFeedbackFn(ControlSetForceFeedback_t f);
		[DllImport("phys")]
		private static extern void BGCONTROLInstallControlClearForcesFn(ControlClearForces_t f);

		/// <summary>
		/// Controls reach the library as IntPtr values that carry an encoded type and index rather
		/// than a memory address.
		/// </summary>
		private delegate IntPtr ControlGet_t(int control_type, int controller_idx);
		private delegate float ControlReadAnalog_t(IntPtr ctrl);
		private delegate bool ControlIsDigital_t(IntPtr ctrl);
		private delegate bool ControlReadDigital_t(IntPtr ctrl);
		private delegate bool ControlExists_t(IntPtr ctrl);
		private delegate void ControlSetRumbleForce_t(int controller_idx, float berm, float impact, float skid, float offroad, float draft_gauge, float car_speed);
		private delegate void ControlSetForceFeedback_t(int controller_idx, float force, float rumble, float car_speed);
		private delegate void ControlClearForces_t(int controller_idx);

		// encode type and index in to an int, so we can receive an IntPtr
		private static IntPtr make_intptr(int control_type, int controller_idx)
		{
		    // Adding 1 to the index keeps every valid handle non-zero, so IntPtr.Zero can mean "no
		    // control"; for example type 2, index 0 gives 2 * 256 + 1 = 513, and type 0, index 0
		    // gives 1. The encoding round-trips while controller_idx stays within 0 to 254 and
		    // control_type within 0 to 255.
		    return new IntPtr((control_type << 8) + (controller_idx + 1));
		}

		// extract type from IntPtr, which is the 8-15th bits
		private static NHostData.ControlType get_control_type(IntPtr ip)
		{
		    // Decoding 513 gives (513 >> 8) & 0xff = 2, the type that was encoded.
		    return (NHostData.ControlType)((ip.ToInt32()>>8) & 0xff);
		}

		// extract index from IntPtr, which is the 0-7th bits
		private static int get_controller_idx(IntPtr ip)
		{
		    // Subtracting 1 undoes the offset from make_intptr; for 513 this gives (512) & 0xff =
		    // 0, the index that was encoded.
		    return (ip.ToInt32() - 1) & 0xff;
		}

		// nullable
		private NHostData.IControl get_control_by_intptr(IntPtr p)
		{
		    // The zero handle from ControlGet means there was no control, and it maps back to null
		    // without asking the provider.
		    if (p == IntPtr.Zero)
				return null;
			return m_icp.GetControl(get_control_type(p), get_controller_idx(p));
		}

		// nullable
		[MonoPInvokeCallback(typeof(ControlGet_t))]
		private static IntPtr ControlGet(int control_type, int controller_idx)
		{
		    // The provider is asked once to check that the control exists; only then is an encoded
		    // handle returned, otherwise the library receives IntPtr.Zero.
		    if (null == m_instance.m_icp.GetControl((NHostData.ControlType)control_type, controller_idx))
				return IntPtr.Zero;
			return make_intptr(control_type, controller_idx);
		}

		[MonoPInvokeCallback(typeof(ControlReadAnalog_t))]
		private static float ControlReadAnalog(IntPtr ctrl)
		{
			NHostData.IControl c = m_instance.get_control_by_intptr(ctrl);

		    // A missing control reads as 0, so the library sees a neutral analog value instead of
		    // an error.
		    if (null == c)
				return 0;

		    return c.ReadAnalog();
		}

		[MonoPInvokeCallback(typeof(ControlIsDigital_t))]
		private static bool ControlIsDigital(IntPtr ctrl)
		{
			NHostData.IControl c = m_instance.get_control_by_intptr(ctrl);

		    // A missing control is reported as digital, so the library uses the digital path,
		    // where ControlReadDigital returns false for it.
		    if (null == c)
				return true;

		    return c.IsDigital();
		}

		[MonoPInvokeCallback(typeof(ControlReadDigital_t))]
		private static bool ControlReadDigital(IntPtr ctrl)
		{
			NHostData.IControl c = m_instance.get_control_by_intptr(ctrl);

		    // A missing control reads as not pressed.
		    if (null == c)
				return false;

		    return c.ReadDigital();
		}

		[MonoPInvokeCallback(typeof(ControlExists_t))]
		private static bool ControlExists(IntPtr ctrl)
		{
			NHostData.IControl c = m_instance.get_control_by_intptr(ctrl);

		    // A control counts as existing only when the provider returns one and it reports
		    // itself present.
		    return (null != c) && c.IsPresent();
		}

		[MonoPInvokeCallback(typeof(ControlSetRumbleForce_t))]
		private static void ControlSetRumbleForce(int controller_idx, float berm, float impact, float skid, float offroad, float draft_gauge, float car_speed)
		{
			// Rumble values go to the rumble controller only if it has already been created;
			// otherwise they are dropped, and this check keeps the callback from creating the
			// controller.
			if (MonoLazySingleton<DORNEMEXRumbleController>.IsInstantiated)
				MonoLazySingleton<DORNEMEXRumbleController>.Instance.SetRumble(controller_idx, berm, impact, skid, offroad, draft_gauge, car_speed);
		}

		[MonoPInvokeCallback(typeof(ControlSetForceFeedback_t))]
		private static void ControlSetForceFeedback(int controller_idx, float force, float rumble, float car_speed)
		{
			// Same rule for force feedback: output is passed on only when the controller singleton
			// already exists.
			if (MonoLazySingleton<DORNEMEXForceFeedbackController>.IsInstantiated)
				MonoLazySingleton<DORNEMEXForceFeedbackController>.Instance.SetForceFeedback(controller_idx, force, rumble, car_speed);
		}

		[MonoPInvokeCallback(typeof(ControlClearForces_t))]
		private static void ControlClearForces(int controller_idx)
		{
			// Clearing forces is also skipped when the force-feedback controller does not exist
			// yet.
			if (MonoLazySingleton<DORNEMEXForceFeedbackController>.IsInstantiated)
				MonoLazySingleton<DORNEMEXForceFeedbackController>.Instance.ClearForceFeedback(controller_idx);
		}


		private struct ControlFuncPackage
		{
			public ControlGet_t ControlGet;
			public ControlReadAnalog_t ControlReadAnalog;
			public ControlIsDigital_t ControlIsDigital;
			public ControlReadDigital_t ControlReadDigital;
			public ControlExists_t ControlExists;
			public ControlSetRumbleForce_t ControlSetRumbleForce;
			public ControlSetForceFeedback_t ControlSetForceFeedback;
			public ControlClearForces_t ControlClearForces;
		};

		/// <summary>
		/// Control provider that the handle decode uses to find controls by type and index.
		/// </summary>
		private NHostData.IControlProvider m_icp;

		private ControlFuncPackage m_package;
		/// <summary>
		/// Eight delegates are created, kept in m_package and installed, keeping every one
		/// reachable for as long as the subsystem lives.
		/// </summary>
		private void set_package()
		{
			m_package.ControlGet = new ControlGet_t(ControlGet);
			m_package.ControlReadAnalog = new ControlReadAnalog_t(ControlReadAnalog);
			m_package.ControlIsDigital = new ControlIsDigital_t(ControlIsDigital);
			m_package.ControlReadDigital = new ControlReadDigital_t(ControlReadDigital);
			m_package.ControlExists = new ControlExists_t(ControlExists);
			m_package.ControlSetRumbleForce = new ControlSetRumbleForce_t(ControlSetRumbleForce);
			m_package.ControlSetForceFeedback = new ControlSetForceFeedback_t(ControlSetForceFeedback);
			m_package.ControlClearForces = new ControlClearForces_t(ControlClearForces);

			BGCONTROLInstallControlGetFn(m_package.ControlGet);
			BGCONTROLInstallControlReadAnalogFn(m_package.ControlReadAnalog);
			BGCONTROLInstallControlIsDigitalFn(m_package.ControlIsDigital);
			BGCONTROLInstallControlReadDigitalFn(m_package.ControlReadDigital);
			BGCONTROLInstallControlExistsFn(m_package.ControlExists);
			BGCONTROLInstallControlSetRumbleForceFn(m_package.ControlSetRumbleForce);
			BGCONTROLInstallControlSetForceFeedbackFn(m_package.ControlSetForceFeedback);
			BGCONTROLInstallControlClearForcesFn(m_package.ControlClearForces);

			report_installation(this);
	    }

		public CControlSys(NHostData.IControlProvider icp) : base(BaseSingleton<CControlSys>.BaseSingletonFlags.NONE)
        {
			m_icp = icp;
			set_package();
		}
	}

	/// <summary>
	/// Lets the library fetch garage setups and upgrades by car number from an ICarDataProvider,
	/// with results written straight into native out parameters.
	/// </summary>
	[SuppressUnmanagedCodeSecurityAttribute]
	private class CCarDataSys : DORNEMEX.Types.Singleton<CCarDataSys>
	{
		[DllImport("phys")]
		private static extern void BGCARDATAInstallWorldGetSetupByCarNumberFn(WorldGetSetupByCarNumber_t f);
		[DllImport("phys")]
		private static extern void BGCARDATAInstallWorldGetUpgradesByCarNumberFn(WorldGetUpgradesByCarNumber_t f);

		[MonoPInvokeCallback(typeof(WorldGetSetupByCarNumber_t))]
		private static void WorldGetSetupByCarNumber(out NHostData.GarageSetup setup, int car_number)
		{
			// The provider fills the setup structure in the library's own memory.
			m_instance.m_icd.GetSetupByCarNumber(out setup, car_number);
		}

		[MonoPInvokeCallback(typeof(WorldGetUpgradesByCarNumber_t))]
		private static void WorldGetUpgradesByCarNumber(out NHostData.CarUpgrades up, int car_number)
		{
			m_instance.m_icd.GetUpgradesByCarNumber(out up, car_number);
		}


		/* DELEGATE DEFINITION */
		private delegate void WorldGetSetupByCarNumber_t(out NHostData.GarageSetup setup, int car_number);
		private delegate void WorldGetUpgradesByCarNumber_t(out NHostData.CarUpgrades up, int car_number);

		private struct CarDataFuncPackage
		{
			public WorldGetSetupByCarNumber_t WorldGetSetupByCarNumber;
			public WorldGetUpgradesByCarNumber_t WorldGetUpgradesByCarNumber;
		}

		private NHostData.ICarDataProvider m_icd;

		private CarDataFuncPackage m_package;
		private void set_package()
		{
			m_package.WorldGetSetupByCarNumber = new WorldGetSetupByCarNumber_t(WorldGetSetupByCarNumber);
			m_package.WorldGetUpgradesByCarNumber = new WorldGetUpgradesByCarNumber_t(WorldGetUpgradesByCarNumber);

			BGCARDATAInstallWorldGetSetupByCarNumberFn(m_package.WorldGetSetupByCarNumber);
			BGCARDATAInstallWorldGetUpgradesByCarNumberFn(m_package.WorldGetUpgradesByCarNumber);

			report_installation(this);
	    }

		public CCarDataSys(NHostData.ICarDataProvider icd) : base(BaseSingleton<CCarDataSys>.BaseSingletonFlags.NONE)
        {
			m_icd = icd;
			set_package();
		}
	}


	/// <summary>
	/// Sends lap, race-over and damage-report events from the library to an IRecordProvider and
	/// returns record lap times to it.
	/// </summary>
	[SuppressUnmanagedCodeSecurityAttribute]
	private class CRecordSys : DORNEMEX.Types.Singleton<CRecordSys>
	{
		[DllImport("phys")]
		private static extern void BGRECORDInstallRecordResetFn(RecordReset_t f);
		[DllImport("phys")]
		private static extern void BGRECORDInstallRecordNewLapFn(RecordNewLap_t f);
		[DllImport("phys")]
		private static extern void BGRECORDInstallRecordRaceOverFn(RecordRaceOver_t f);
		[DllImport("phys")]
		private static extern void BGRECORDInstallRecordSetDamageReportFn(RecordSetDamageReport_t f);
		[DllImport("phys")]
		private static extern void BGRECORDInstallRecordGetBestLapTimeFn(RecordGetRecordLapTime_t f);

		[MonoPInvokeCallback(typeof(RecordReset_t))]
		private static void RecordReset()
		{
			m_instance.m_rp.Reset();
		}

		[MonoPInvokeCallback(typeof(RecordNewLap_t))]
		private static void RecordNewLap(int car, int lap, float time, int pos)
		{
			// Lap events carry car, lap number, lap time and position, and they pass to the
			// provider unchanged.
			m_instance.m_rp.NewLap(car, lap, time, pos);
		}

		[MonoPInvokeCallback(typeof(RecordRaceOver_t))]
		private static void RecordRaceOver(int car, int laps_down, int laps_led, float racetime, int current_place)
		{
			m_instance.m_rp.RaceOver(car, laps_down, laps_led, racetime, current_place);
		}

		[MonoPInvokeCallback(typeof(RecordSetDamageReport_t))]
		private static void RecordSetDamageReport(ref NHostData.DamageReport src_DamageReport, int player_id)
		{
			// The damage report stays a reference to the library's structure all the way to the
			// provider, so it is not copied at this layer.
			m_instance.m_rp.SetDamageReport(ref src_DamageReport, player_id);
		}

		[MonoPInvokeCallback(typeof(RecordGetRecordLapTime_t))]
		private static float RecordGetRecordLapTime(int player_idx)
		{
			// Returns the provider's record lap time for the given index to the library.
			return m_instance.m_rp.GetRecordLapTime(player_idx);
		}


		/* DELEGATE DEFINITION */
		private delegate void RecordReset_t();
		private delegate void RecordNewLap_t(int car, int lap, float time, int pos);
		private delegate void RecordRaceOver_t(int car, int laps_down, int laps_led, float racetime, int current_place);
		private delegate void RecordSetDamageReport_t(ref NHostData.DamageReport src_DamageReport, int player_id);
		private delegate float RecordGetRecordLapTime_t(int car);

		private struct RecordFuncPackage
		{
			public RecordReset_t RecordReset;
			public RecordNewLap_t RecordNewLap;
			public RecordRaceOver_t RecordRaceOver;
			public RecordSetDamageReport_t RecordSetDamageReport;
			public RecordGetRecordLapTime_t RecordGetRecordLapTime;
		}

		private NHostData.IRecordProvider m_rp;

		private RecordFuncPackage m_package;
		private void set_package()
		{
			m_package.RecordReset = new RecordReset_t(RecordReset);
			m_package.RecordNewLap = new RecordNewLap_t(RecordNewLap);
			m_package.RecordRaceOver = new RecordRaceOver_t(RecordRaceOver);
			m_package.RecordSetDamageReport = new RecordSetDamageReport_t(RecordSetDamageReport);
			m_package.RecordGetRecordLapTime = new RecordGetRecordLapTime_t(RecordGetRecordLapTime);

			BGRECORDInstallRecordResetFn(m_package.RecordReset);
			BGRECORDInstallRecordNewLapFn(m_package.RecordNewLap);
			BGRECORDInstallRecordRaceOverFn(m_package.RecordRaceOver);
			BGRECORDInstallRecordSetDamageReportFn(m_package.RecordSetDamageReport);
			// The record lap time delegate is installed through the install function named for the
			// best lap time.
			BGRECORDInstallRecordGetBestLapTimeFn(m_package.RecordGetRecordLapTime);

			report_installation(this);
	    }

		public CRecordSys(NHostData.IRecordProvider rp) : base(BaseSingleton<CRecordSys>.BaseSingletonFlags.NONE)
        {
			m_rp = rp;
			set_package();
		}
	}


	/// <summary>
	/// Answers terrain height queries from the library using an ITerrainProvider.
	/// </summary>
	[SuppressUnmanagedCodeSecurityAttribute]
	private class CTerrainSys : DORNEMEX.Types.Singleton<CTerrainSys>
	{
		[DllImport("phys")]
		private static extern void BGTERRAINInstallTerrainQueryFn(TerrainQuery_t f);
		[DllImport("phys")]
		private static extern void BGTERRAINInstallTerrainInvalidateCookieFn(TerrainInvalidateCookie_t f);
		[DllImport("phys")]
		private static extern void BGTERRAINInstallTerrainGetSphereIntersectionFn(TerrainGetSphereIntersection_t f);

		[MonoPInvokeCallback(typeof(TerrainQuery_t))]
		private static bool TerrainQuery(out NHostData.TerrainHeightResult result, ref NHostData.TerrainHeightQuery q)
		{
			// The query arrives by reference but is passed to the provider by value; the provider
			// fills the result directly and its return value tells the library whether the query
			// succeeded.
			return m_instance.m_tp.PerformQuery(out result, q);
		}

		[MonoPInvokeCallback(typeof(TerrainInvalidateCookie_t))]
		private static void TerrainInvalidateCookie(out int cookie)
		{
			// Always writes -1 into the library's cookie.
			cookie = -1;
		}

		[MonoPInvokeCallback(typeof(TerrainGetSphereIntersection_t))]
		private static bool TerrainGetSphereIntersection(out NHostData.TerrainSphereResult result, ref NHostData.TerrainSphereQuery q)
		{
			result = default(NHostData.TerrainSphereResult);
			return false;
		}


		/* DELEGATE DEFINITION */
		private delegate bool TerrainQuery_t(out NHostData.TerrainHeightResult result, ref NHostData.TerrainHeightQuery q);
		private delegate void TerrainInvalidateCookie_t(out int cookie);
		private delegate bool TerrainGetSphereIntersection_t(out NHostData.TerrainSphereResult result, ref NHostData.TerrainSphereQuery q);

		private struct TerrainFuncPackage
		{
			public TerrainInvalidateCookie_t TerrainInvalidateCookie;
			public TerrainQuery_t TerrainQuery;
			public TerrainGetSphereIntersection_t TerrainGetSphereIntersection;
		}

		/// <summary>
		/// Terrain provider used for height queries.
		/// </summary>
		private NHostData.ITerrainProvider m_tp;

		private TerrainFuncPackage m_package;
		private void set_package()
		{
			m_package.TerrainInvalidateCookie = new TerrainInvalidateCookie_t(TerrainInvalidateCookie);
			m_package.TerrainQuery = new TerrainQuery_t(TerrainQuery);
			m_package.TerrainGetSphereIntersection = new TerrainGetSphereIntersection_t(TerrainGetSphereIntersection);

			BGTERRAINInstallTerrainInvalidateCookieFn(m_package.TerrainInvalidateCookie);
			BGTERRAINInstallTerrainQueryFn(m_package.TerrainQuery);
			BGTERRAINInstallTerrainGetSphereIntersectionFn(m_package.TerrainGetSphereIntersection);

			report_installation(this);
	    }

		public CTerrainSys(NHostData.ITerrainProvider tp) : base(BaseSingleton<CTerrainSys>.BaseSingletonFlags.NONE)
        {
			m_tp = tp;
			set_package();
		}
	}


	/// <summary>
	/// Connects the library to the host's rigid-body engine in both directions: the library creates
	/// and drives bodies through small integer handles, and the host reports contacts, triggers and
	/// body updates back through the NHostData.IPhysXClient methods.
	/// </summary>
	[SuppressUnmanagedCodeSecurityAttribute]
	public class CPXSys : DORNEMEX.Types.Singleton<CPXSys>, NHostData.IPhysXClient
	{
		[DllImport("phys")]
		private static extern void BGPXInstallCreateCarFn(CreateCar_t f);
		[DllImport("phys")]
		private static extern void BGPXInstallCreateGhostCarFn(CreateGhostCar_t f);
		[DllImport("phys")]
		private static extern void BGPXInstallSetFrameFn(SetFrame_t f);
		[DllImport("phys")]
		private static extern void BGPXInstallSetModelOffsetFn(SetModelOffset_t f);
		[DllImport("phys")]
		private static extern void BGPXInstallSetVelocityFn(SetVelocity_t f);
		[DllImport("phys")]
		private static extern void BGPXInstallSetAVFn(SetAV_t f);
		[DllImport("phys")]
		private static extern void BGPXInstallSetMassFn(SetMass_t f);
		[DllImport("phys")]
		private static extern void BGPXInstallSetCollisionEnabledFn(SetCollisionEnabled_t f);
		[DllImport("phys")]
		private static extern void BGPXInstallApplyForceFn(ApplyForce_t f);
		[DllImport("phys")]
		private static extern void BGPXInstallApplyImpulseFn(ApplyImpulse_t f);
		[DllImport("phys")]
		private static extern void BGPXInstallApplyTorqueFn(ApplyTorque_t f);
		[DllImport("phys")]
		private static extern void BGPXInstallStartNextTickFn(StartNextTick_t f);
		[DllImport("phys")]
		private static extern void BGPXInstallWaitFn(Wait_t f);
		[DllImport("phys")]
		private static extern void BGPXInstallDoPhysicsCollisionCallbacksFn(DoPhysicsCollisionCallbacks_t f);
		[DllImport("phys")]
		private static extern void BGPXInstallUpdatePXObjectStateFn(UpdatePXObjectState_t f);

		/// <summary>
		/// Searches round-robin from the last handle given out for the next empty slot, wrapping to
		/// 0 at the end of the table; with an empty 64-slot table and m_cur_h at 0, successive
		/// calls return 1, 2, 3 and so on, and slot 0 is reached only after 63.
		/// </summary>
		private int get_next_free_handle()
		{
			int count = 0;
			for(;;)
			{
				// Advancing before the test means the last handle given out is never handed out
				// again straight away.
				++m_cur_h;
				if (m_cur_h >= m_obj.Length)
					m_cur_h = 0;
				if (null == m_obj[m_cur_h])
					return m_cur_h;
				// The scan stops once all 64 slots have been visited and none was empty.
				DORNEMEXDebug.Assert(count < m_obj.Length);
				if (count >= m_obj.Length)
				{
					DORNEMEXDebug.Panic("No free physics object handle.");
					return -1;
				}
				++count;
			}
		}

		[MonoPInvokeCallback(typeof(CreateCar_t))]
		private static int CreateCar(ref PhysType.LFrame f, float mass, ref Point3D inertia_tensor, ref Point3D model_offset, IntPtr user)
		{
			// Handles are indices into m_obj, so the integer given to the library is all it needs
			// to address the body in later calls.
			int n = m_instance.get_next_free_handle();

			// The body is stored at its handle before the handle is returned, so any setter the
			// library calls next finds it.
			m_instance.m_obj[n] = m_instance.m_p.CreateCar(f, mass, inertia_tensor, model_offset, user);

			// The library keeps this handle and passes it back as obj_h in every setter and force
			// callback.
			return n;
		}

		[MonoPInvokeCallback(typeof(CreateGhostCar_t))]
		private static void CreateGhostCar(ref PhysType.LFrame f, ref Point3D model_offset)
		{
			// Ghost cars get no handle and are not stored in m_obj, so the library cannot address
			// them later through the per-object callbacks.
			m_instance.m_p.CreateGhostCar(f, model_offset);
		}

		[MonoPInvokeCallback(typeof(SetFrame_t))]
		private static void SetFrame(int obj_h, ref PhysType.LFrame f)
		{
			// Each per-object callback assumes obj_h came from CreateCar; the assertion catches a
			// handle whose slot is empty.
			DORNEMEXDebug.Assert(m_instance.m_obj[obj_h] != null);

			m_instance.m_obj[obj_h].SetFrame(f);

		}

		[MonoPInvokeCallback(typeof(SetModelOffset_t))]
		private static void SetModelOffset(int obj_h, ref Point3D model_offset)
		{
			DORNEMEXDebug.Assert(m_instance.m_obj[obj_h] != null);

			m_instance.m_obj[obj_h].SetModelOffset(model_offset);
		}

		[MonoPInvokeCallback(typeof(SetVelocity_t))]
		private static void SetVelocity(int obj_h, ref Point3D v)
		{
			DORNEMEXDebug.Assert(m_instance.m_obj[obj_h] != null);

			m_instance.m_obj[obj_h].SetVelocity(v);
		}

		[MonoPInvokeCallback(typeof(SetAV_t))]
		private static void SetAV(int obj_h, ref Point3D av)
		{
			DORNEMEXDebug.Assert(m_instance.m_obj[obj_h] != null);

			m_instance.m_obj[obj_h].SetAV(av);
		}

		[MonoPInvokeCallback(typeof(SetMass_t))]
		private static void SetMass(int obj_h, float mass)
		{
			DORNEMEXDebug.Assert(m_instance.m_obj[obj_h] != null);

			m_instance.m_obj[obj_h].SetMass(mass);
		}

		[MonoPInvokeCallback(typeof(SetCollisionEnabled_t))]
		private static void SetCollisionEnabled(int obj_h, uint mask)
		{
			DORNEMEXDebug.Assert(m_instance.m_obj[obj_h] != null);

			// The collision mask is passed through as an unsigned bit mask without change.
			m_instance.m_obj[obj_h].SetCollisionEnabled(mask);
		}

		[MonoPInvokeCallback(typeof(ApplyForce_t))]
		private static void ApplyForce(int obj_h, ref Point3D force, ref Point3D world_pos)
		{
			DORNEMEXDebug.Assert(m_instance.m_obj[obj_h] != null);

			// Force and application point both arrive by reference and are passed to the body by
			// value.
			m_instance.m_obj[obj_h].ApplyForce(force, world_pos);
		}

		[MonoPInvokeCallback(typeof(ApplyImpulse_t))]
		private static void ApplyImpulse(int obj_h, ref Point3D impulse, ref Point3D world_pos)
		{
			DORNEMEXDebug.Assert(m_instance.m_obj[obj_h] != null);

			m_instance.m_obj[obj_h].ApplyImpulse(impulse, world_pos);
		}

		[MonoPInvokeCallback(typeof(ApplyTorque_t))]
		private static void ApplyTorque(int obj_h, ref Point3D torque)
		{
			DORNEMEXDebug.Assert(m_instance.m_obj[obj_h] != null);

			m_instance.m_obj[obj_h].ApplyTorque(torque);
		}

		/// <summary>
		/// Host-to-library direction: the host reports a contact, and the values are passed by
		/// reference because the native function takes pointers.
		/// </summary>
		void NHostData.IPhysXClient.NotifyContact(IntPtr user, Point3D impulse, Point3D position, PhysType.SurfaceType surftype, IntPtr other_user)
		{
			PhysDLL.PhysPXNotifyContact(user, ref impulse, ref position, surftype, other_user);
		}

		void NHostData.IPhysXClient.NotifyTrigger(IntPtr user, PhysType.SurfaceType surftype)
		{
			// The trigger notice forwards the user pointer and surface type to the library.
			PhysDLL.PhysPXNotifyTrigger(user, surftype);
		}

		void NHostData.IPhysXClient.UpdatePXObject(IntPtr user, PhysType.LFrame f, Point3D v, Point3D av)
		{
			// Sends a body's new frame, velocity and angular velocity back to the library,
			// identified by its user pointer.
			PhysDLL.PhysPXUpdatePXObject(user, ref f, ref v, ref av);
		}


		/* DELEGATE DEFINITION */
		private delegate int CreateCar_t(ref PhysType.LFrame f, float mass, ref Point3D inertia_tensor, ref Point3D model_offset, IntPtr user);
		private delegate void CreateGhostCar_t(ref PhysType.LFrame f, ref Point3D model_offset);
		private delegate void SetFrame_t(int obj_h, ref PhysType.LFrame f);
		private delegate void SetModelOffset_t(int obj_h, ref Point3D model_offset);
		private delegate void SetVelocity_t(int obj_h, ref Point3D v);
		private delegate void SetAV_t(int obj_h, ref Point3D av);
		private delegate void SetMass_t(int obj_h, float mass);
		private delegate void SetCollisionEnabled_t(int obj_h, uint mask);
		private delegate void ApplyForce_t(int obj_h, ref Point3D force, ref Point3D world_pos);
		private delegate void ApplyImpulse_t(int obj_h, ref Point3D impulse, ref Point3D world_pos);
		private delegate void ApplyTorque_t(int obj_h, ref Point3D torque);
		private delegate void StartNextTick_t();
		private delegate void Wait_t();
		private delegate void DoPhysicsCollisionCallbacks_t();
		private delegate void UpdatePXObjectState_t();

		private struct PXFuncPackage
		{
			public CreateCar_t CreateCar;
			public CreateGhostCar_t CreateGhostCar;
			public SetFrame_t SetFrame;
			public SetModelOffset_t SetModelOffset;
			public SetVelocity_t SetVelocity;
			public SetAV_t SetAV;
			public SetMass_t SetMass;
			public SetCollisionEnabled_t SetCollisionEnabled;
			public ApplyForce_t ApplyForce;
			public ApplyImpulse_t ApplyImpulse;
			public ApplyTorque_t ApplyTorque;
			public StartNextTick_t StartNextTick;		// these are SetAsync operations that we are no longer doing
			public Wait_t Wait;
			public DoPhysicsCollisionCallbacks_t DoPhysicsCollisionCallbacks;
			public UpdatePXObjectState_t UpdatePXObjectState;
		}

		/// <summary>
		/// Host rigid-body engine that creates bodies and takes this object as its client.
		/// </summary>
		private NHostData.IPhysXProvider m_p;
		/// <summary>
		/// Handle table of 64 slots; an empty slot is free, and the index of a filled slot is the
		/// handle the library uses.
		/// </summary>
		private NHostData.IPhysXObject[] m_obj;
		/// <summary>
		/// Last handle given out; get_next_free_handle starts its search at the slot after it.
		/// </summary>
		private int m_cur_h;

		private PXFuncPackage m_package;
		/// <summary>
		/// Eleven delegates are installed; the four tick and callback entries are set to null and
		/// never installed.
		/// </summary>
		private void set_package()
		{
			m_package.CreateCar = new CreateCar_t(CreateCar);
			m_package.CreateGhostCar = new CreateGhostCar_t(CreateGhostCar);
			m_package.SetFrame = new SetFrame_t(SetFrame);
			m_package.SetModelOffset = new SetModelOffset_t(SetModelOffset);
			m_package.SetVelocity = new SetVelocity_t(SetVelocity);
			m_package.SetAV = new SetAV_t(SetAV);
			m_package.SetMass = new SetMass_t(SetMass);
			m_package.SetCollisionEnabled = new SetCollisionEnabled_t(SetCollisionEnabled);
			m_package.ApplyForce = new ApplyForce_t(ApplyForce);
			m_package.ApplyImpulse = new ApplyImpulse_t(ApplyImpulse);
			m_package.ApplyTorque = new ApplyTorque_t(ApplyTorque);
			m_package.StartNextTick = null;
			m_package.Wait = null;
			m_package.DoPhysicsCollisionCallbacks = null;
			m_package.UpdatePXObjectState = null;

			// subsystem installation
			BGPXInstallCreateCarFn(m_package.CreateCar);
			// Installs each stored delegate so the library can create and drive bodies.
			BGPXInstallCreateGhostCarFn(m_package.CreateGhostCar);
			BGPXInstallSetFrameFn(m_package.SetFrame);
			BGPXInstallSetModelOffsetFn(m_package.SetModelOffset);
			BGPXInstallSetVelocityFn(m_package.SetVelocity);
			BGPXInstallSetAVFn(m_package.SetAV);
			BGPXInstallSetMassFn(m_package.SetMass);
			BGPXInstallSetCollisionEnabledFn(m_package.SetCollisionEnabled);
			BGPXInstallApplyForceFn(m_package.ApplyForce);
			BGPXInstallApplyImpulseFn(m_package.ApplyImpulse);
			BGPXInstallApplyTorqueFn(m_package.ApplyTorque);

			report_installation(this);
	    }

		/// <summary>
		/// The table is allocated before the provider can call back, this object is registered as
		/// the provider's client, and only then are the callbacks installed.
		/// </summary>
		public CPXSys(NHostData.IPhysXProvider p) : base(BaseSingleton<CPXSys>.BaseSingletonFlags.NONE)
        {
			m_obj = new NHostData.IPhysXObject[64];
			m_p = p;
			// From this call on the provider can report contacts, triggers and updates back
			// through this object.
			p.SetClient(this);
			set_package();
		}
	}


	/// <summary>
	/// Forwards the library's debug drawing, triangles, spheres and clearing, to an
	/// IDiagnosticGFXProvider.
	/// </summary>
	[SuppressUnmanagedCodeSecurityAttribute]
	private class CGFXSys : DORNEMEX.Types.Singleton<CGFXSys>
	{
		[DllImport("phys")]
		private static extern void BGGFXInstallAddTriangleFn(AddTriangle_t f);
		[DllImport("phys")]
		private static extern void BGGFXInstallAddSphereFn(AddSphere_t f);
		[DllImport("phys")]
		private static extern void BGGFXInstallClearFn(Clear_t f);

		[MonoPInvokeCallback(typeof(AddTriangle_t))]
		private static void AddTriangle(int argb_color, ref Point3D a, ref Point3D b, ref Point3D c)
		{
			// The colour is passed on as a single int in ARGB order, together with the three
			// corners.
			m_instance.m_p.AddTriangle(argb_color, a, b, c);
		}

		[MonoPInvokeCallback(typeof(AddSphere_t))]
		private static void AddSphere(int argb_color, ref Point3D center, float rad)
		{
			m_instance.m_p.AddSphere(argb_color, center, rad);
		}

		[MonoPInvokeCallback(typeof(Clear_t))]
		private static void Clear()
		{
			m_instance.m_p.Clear();
		}


		/* DELEGATE DEFINITION */
		private delegate void AddTriangle_t(int argb_color, ref Point3D a, ref Point3D b, ref Point3D c);
		private delegate void AddSphere_t(int argb_color, ref Point3D center, float rad);
		private delegate void Clear_t();

		private struct GFXFuncPackage
		{
			public AddTriangle_t AddTriangle;
			public AddSphere_t AddSphere;
			public Clear_t Clear;
		}

		private NHostData.IDiagnosticGFXProvider m_p;

		private GFXFuncPackage m_package;
		private void set_package()
		{
			m_package.AddTriangle = new AddTriangle_t(AddTriangle);
			m_package.AddSphere = new AddSphere_t(AddSphere);
			m_package.Clear = new Clear_t(Clear);

			BGGFXInstallAddTriangleFn(m_package.AddTriangle);
			BGGFXInstallAddSphereFn(m_package.AddSphere);
			BGGFXInstallClearFn(m_package.Clear);

			report_installation(this);
	    }

		public CGFXSys(NHostData.IDiagnosticGFXProvider p) : base(BaseSingleton<CGFXSys>.BaseSingletonFlags.NONE)
        {
			m_p = p;
			set_package();
		}
	}


	/// <summary>
	/// Answers TV camera queries from the library by index, using an ITVCamProvider.
	/// </summary>
	[SuppressUnmanagedCodeSecurityAttribute]
	private class CTVCamSys : DORNEMEX.Types.Singleton<CTVCamSys>
	{
		[DllImport("phys")]
		private static extern void BGTVCAMInstallGetOriginFn(GetOrigin_t f);
		[DllImport("phys")]
		private static extern void BGTVCAMInstallGetDataFn(GetData_t f);

		[MonoPInvokeCallback(typeof(GetOrigin_t))]
		private static bool GetOrigin(out NHostData.TVCamOriginData dst, int idx)
		{
			// The provider fills the origin data in the library's memory and its boolean result
			// tells the library whether data exists for that index.
			return m_instance.m_tp.GetOrigin(out dst, idx);
		}

		[MonoPInvokeCallback(typeof(GetData_t))]
		private static bool GetData(out NHostData.TVCamData dst, int idx)
		{
			return m_instance.m_tp.GetData(out dst, idx);
		}


		/* DELEGATE DEFINITION */
		private delegate bool GetOrigin_t(out NHostData.TVCamOriginData dst, int idx);
		private delegate bool GetData_t(out NHostData.TVCamData dst, int idx);

		private struct TVCAMPackage
		{
			public GetOrigin_t GetOrigin;
			public GetData_t GetData;
		}

		private NHostData.ITVCamProvider m_tp;

		private TVCAMPackage m_package;
		private void set_package()
		{
			m_package.GetOrigin = new GetOrigin_t(GetOrigin);
			m_package.GetData = new GetData_t(GetData);

			BGTVCAMInstallGetOriginFn(m_package.GetOrigin);
			BGTVCAMInstallGetDataFn(m_package.GetData);

			report_installation(this);
	    }

		public CTVCamSys(NHostData.ITVCamProvider p) : base(BaseSingleton<CTVCamSys>.BaseSingletonFlags.NONE)
        {
			m_tp = p;
			set_package();
		}
	}


	/// <summary>
	/// Lets the library register its console values with the host, giving the host the address of
	/// each value.
	/// </summary>
	[SuppressUnmanagedCodeSecurityAttribute]
	private class CConsoleSys : DORNEMEX.Types.Singleton<CConsoleSys>
	{
		[DllImport("phys")]
		private static extern void BGCONSOLEInstallConsoleRegisterFn(ConsoleRegister_t f);

		[MonoPInvokeCallback(typeof(ConsoleRegister_t))]
		private static void ConsoleRegister(string keyspace, string name, IntPtr pval, NHostData.ConsoleValueType vt)
		{
			// pval points at the value in the library's memory and vt says how to read it, so the
			// provider can read or change it through that address.
			m_instance.m_p.Register(keyspace, name, pval, vt);
		}

		/* DELEGATE DEFINITION */
		private delegate void ConsoleRegister_t(string keyspace, string name, IntPtr pval, NHostData.ConsoleValueType vt);

		private struct Package
		{
			public ConsoleRegister_t ConsoleRegister;
		}

		private NHostData.IConsoleProvider m_p;

		private Package m_package;
		private void set_package()
		{
			m_package.ConsoleRegister = new ConsoleRegister_t(ConsoleRegister);

			BGCONSOLEInstallConsoleRegisterFn(m_package.ConsoleRegister);

			report_installation(this);
		}

		public CConsoleSys(NHostData.IConsoleProvider p) : base(BaseSingleton<CConsoleSys>.BaseSingletonFlags.NONE)
        {
			m_p = p;
			set_package();
		}
	}

	/// <summary>
	/// Forwards global and per-viewport events from the library to an IEventProvider.
	/// </summary>
	[SuppressUnmanagedCodeSecurityAttribute]
	private class CEventSys : DORNEMEX.Types.Singleton<CEventSys>
	{
		[DllImport("phys")]
		private static extern void BGEVENTInstallEventSendFn(NotifyGlobalEvent_t f);
		[DllImport("phys")]
		private static extern void BGEVENTInstallEventSendViewportFn(NotifyViewportEvent_t f);

		[MonoPInvokeCallback(typeof(NotifyGlobalEvent_t))]
		private static void NotifyGlobalEvent(NHostData.GlobalEvent e)
		{
			m_instance.m_ep.NotifyGlobalEvent(e);
		}

		[MonoPInvokeCallback(typeof(NotifyViewportEvent_t))]
		private static void NotifyViewportEvent(int vp, NHostData.ViewportEvent e)
		{
			// The viewport index is passed on with the event, so the provider can route it to the
			// right view.
			m_instance.m_ep.NotifyViewportEvent(vp, e);
		}

		/* DELEGATE DEFINITION */
		private delegate void NotifyGlobalEvent_t(NHostData.GlobalEvent e);
		private delegate void NotifyViewportEvent_t(int vp, NHostData.ViewportEvent e);

		private struct EventPackage
		{
			public NotifyGlobalEvent_t NotifyGlobalEvent;
			public NotifyViewportEvent_t NotifyViewportEvent;
		}

		private NHostData.IEventProvider m_ep;

		private EventPackage m_package;
		private void set_package()
		{
			m_package.NotifyGlobalEvent = new NotifyGlobalEvent_t(NotifyGlobalEvent);
			m_package.NotifyViewportEvent = new NotifyViewportEvent_t(NotifyViewportEvent);

			BGEVENTInstallEventSendFn(m_package.NotifyGlobalEvent);
			BGEVENTInstallEventSendViewportFn(m_package.NotifyViewportEvent);

			report_installation(this);
	    }

		public CEventSys(NHostData.IEventProvider p) : base(BaseSingleton<CEventSys>.BaseSingletonFlags.NONE)
        {
			m_ep = p;
			set_package();
		}
	}
	/// <summary>
	/// Entry point for setting up the bridge: constructing it loads and checks the library, each
	/// AddItem call attaches one provider, and Destroy tears everything down.
	/// </summary>
	public class CPhysInitializer
	{
		/// <summary>
		/// Holds a reference to every subsystem created, which keeps each one and its delegate
		/// package reachable while the library holds its callbacks.
		/// </summary>
		private List<object> m_subsystem;
		private CMemSys m_mem_subsys;

		/// <summary>
		/// CMemSys is created in the constructor, so the library's reset, state check, version
		/// check and memory set-up come before any AddItem can install callbacks.
		/// </summary>
		public CPhysInitializer()
		{
			m_subsystem = new List<object>();

			m_mem_subsys = new CMemSys();
			m_subsystem.Add(m_mem_subsys);
		}

		/// <summary>
		/// Destroys the memory subsystem first, which frees the library's memory and unloads it,
		/// then calls Destroy on each subsystem singleton in turn.
		/// </summary>
		public void Destroy()
		{
		    m_mem_subsys.Destroy();
		    CPitTasksSys.Instance.Destroy();
		    CPitInfoSys.Instance.Destroy();
		    CLogSys.Instance.Destroy();
		    CGhostSys.Instance.Destroy();
		    CCenterLineSys.Instance.Destroy();
		    CValueFileSys.Instance.Destroy();
		    COptSys.Instance.Destroy();
		    CControlSys.Instance.Destroy();
		    CCarDataSys.Instance.Destroy();
		    CRecordSys.Instance.Destroy();
		    CTerrainSys.Instance.Destroy();
		    CPXSys.Instance.Destroy();
		    CGFXSys.Instance.Destroy();
		    CTVCamSys.Instance.Destroy();
		    CEventSys.Instance.Destroy();
		    CConsoleSys.Instance.Destroy();
		}

		/// <summary>
		/// Each overload is chosen by the provider's interface type and creates the matching
		/// subsystem, which installs its callbacks at once.
		/// </summary>
		public void AddItem(NHostData.ILogProvider i)
		{
			m_subsystem.Add(new CLogSys(i));
		}

		public void AddItem(NHostData.IValueFileObjectCollectionProvider i)
		{
			m_subsystem.Add(new CValueFileSys(i));
		}

		public void AddItem(NHostData.ICenterLineProvider i)
		{
			m_subsystem.Add(new CCenterLineSys(i));
		}

		public void AddItem(NHostData.IGhostDataProvider i)
		{
			m_subsystem.Add(new CGhostSys(i));
		}

		/// <summary>
		/// Pit tasks need two providers, so this overload has its own name; one provider takes task
		/// data, the other pit-lane events.
		/// </summary>
		public void AddPitTasksItem(NHostData.IPitTasksProvider a, NHostData.IPitPhobProvider b)
		{
			m_subsystem.Add(new CPitTasksSys(a, b));
		}

		/// <summary>
		/// Pit info also takes two providers, one for general pit data and one for stall data.
		/// </summary>
		public void AddPitInfoItem(NHostData.IPitInfoProvider a, NHostData.IPitStallProvider b)
		{
			m_subsystem.Add(new CPitInfoSys(a, b));
		}

		public void AddItem(NHostData.IOptionsProvider i)
		{
			m_subsystem.Add(new COptSys(i));
		}

		public void AddItem(NHostData.IControlProvider i)
		{
			m_subsystem.Add(new CControlSys(i));
		}

		public void AddItem(NHostData.ICarDataProvider i)
		{
			m_subsystem.Add(new CCarDataSys(i));
		}

		public void AddItem(NHostData.IRecordProvider i)
		{
			m_subsystem.Add(new CRecordSys(i));
		}

		public void AddItem(NHostData.IDiagnosticGFXProvider i)
		{
			m_subsystem.Add(new CGFXSys(i));
		}

		public void AddItem(NHostData.ITerrainProvider i)
		{
			m_subsystem.Add(new CTerrainSys(i));
		}

		public void AddItem(NHostData.ITVCamProvider i)
		{
			m_subsystem.Add(new CTVCamSys(i));
		}

		/// <summary>
		/// Creates the public rigid-body subsystem, which registers itself as the provider's client
		/// during construction.
		/// </summary>
		public void AddItem(NHostData.IPhysXProvider i)
		{
			m_subsystem.Add(new CPXSys(i));
		}

		public void AddItem(NHostData.IEventProvider i)
		{
			m_subsystem.Add(new CEventSys(i));
		}

		public void AddItem(NHostData.IConsoleProvider i)
		{
			m_subsystem.Add(new CConsoleSys(i));
		}
	}

} // end of DLLBridge class
