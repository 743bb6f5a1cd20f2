using System.Runtime.InteropServices;

namespace DORNEMEX.Platform.XboxOne
{
	/// <summary>
	/// State of a wheel as the XboxOneWheel library reports it. Nothing here reads its values.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct XboxWheelState
	{
	}
}
