/*
 * Mounts no DLC, reports no new DLC, and returns an empty path array rather than null.
 */
using System.Collections;

namespace DORNEMEX.Platform.Null
{
	public class NullPlatformDLCLoader : IPlatformDLCLoader
	{
		IEnumerator IPlatformDLCLoader.MountAllDLC() { yield break; }
		string[] IPlatformDLCLoader.GetAllDLCPaths() { return new string[0]; }
		bool IPlatformDLCLoader.IsNewDLCAvailable() { return false; }
	}
}
