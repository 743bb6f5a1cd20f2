/*
 * Accesses value files through IntPtr handles. Files and tables are opened by name or index, one
 * handle or all handles are released, and a handle is wrapped as an IValueTable.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using WebAPI;
using PhysType;
using Object = UnityEngine.Object;
using UnityEngine.Video;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public interface IIntPtrValueFileService
{
	IntPtr TryFile(string name);

	void ForgetFile(IntPtr p);

	void AbandonAllHandles();

	IntPtr TryTable(IntPtr vf, string name);

	IntPtr TryTableByIndex(IntPtr vf, int idx);

	IntPtr TryTrackInfoTable(string name);

	IValueTable GetVT(IntPtr p);
}
