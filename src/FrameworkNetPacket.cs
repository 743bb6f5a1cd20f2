using System;
using System.Runtime.InteropServices;
using UnityEngine;
using AOT;

//==========================================================
// A packet from the client to the server
//==========================================================
[StructLayout(LayoutKind.Sequential)]
public class FrameworkNetPacket
{
	/// <summary>
	/// Sequential layout with a fixed 1400-byte inline array lets this marshal to native code as a
	/// flat block. len is the number of bytes of data in use.
	/// </summary>
	public Int32	len;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1400)]
	public Byte[]	data;


    // game requests this packet go out to the server
    public FrameworkNetPacket()
    {
        len = 0;
        data = new Byte[1400];
    }
};
