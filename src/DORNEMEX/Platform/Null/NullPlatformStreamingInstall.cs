/*
 * Reports installation as always complete.
 */
using DORNEMEX.GameState;

namespace DORNEMEX.Platform.Null
{
	public class NullPlatformStreamingInstall : IPlatformStreamingInstall
	{
		bool IPlatformStreamingInstall.IsInstallComplete() { return true; }
	}
}
