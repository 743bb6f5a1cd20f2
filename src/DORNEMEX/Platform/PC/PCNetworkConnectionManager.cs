/*
 * Holds one process-wide disconnect handler. Installing replaces any earlier one, uninstalling
 * clears it, and FakeDisconnect invokes it only when one is set.
 */
namespace DORNEMEX.Platform.PC {
	public class PCNetworkConnectionManager : IPlatformNetworkConnectionManager {
		private static PlatformNetworkConnectionDisconnectHandler s_h;

		public static void FakeDisconnect() {
			if (s_h != null) {
				s_h();
			}
		}

		void IPlatformNetworkConnectionManager.InstallDisconnectHandler(
			PlatformNetworkConnectionDisconnectHandler h
		) {
			s_h = h;
		}

		void IPlatformNetworkConnectionManager.UninstallDisconnectHandler() {
			s_h = null;
		}
	}
}
