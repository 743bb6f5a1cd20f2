using System.Runtime.InteropServices;

namespace DORNEMEX.Platform.PS4.Wheel
{
	/// <summary>
	/// State of a Logitech wheel as its library reports it. Nothing here reads its values.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct logiWheelData
	{
	}

	/// <summary>
	/// A force feedback effect handed to the Logitech wheel library.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct logiForceEffect
	{
	}

	/// <summary>
	/// Pad state filled by the wheel libraries that present the wheel as a pad.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct ScePadData
	{
	}
}
