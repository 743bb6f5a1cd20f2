/*
 * Accepts a disconnect handler without storing it, so this class never calls it, and uninstalling
 * likewise does nothing.
 */
namespace DORNEMEX.Platform.Null
{
    // Null network connection manager (doesn't do anything)
    public class NullNetworkConnectionManager : IPlatformNetworkConnectionManager
    {
        void IPlatformNetworkConnectionManager.InstallDisconnectHandler(PlatformNetworkConnectionDisconnectHandler handler) { }
        void IPlatformNetworkConnectionManager.UninstallDisconnectHandler() { }
	}
}
