using System.Runtime.InteropServices;

namespace DORNEMEX.Platform.PC
{
    /// <summary>
    /// The native 128-bit GUID layout that the DirectInput import fills in.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct GUID
    {
        public int Data1;
        public short Data2;
        public short Data3;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Data4;
    }
}
