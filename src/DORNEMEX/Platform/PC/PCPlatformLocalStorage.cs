/*
 * Maps each storage type to a storage-root locator. Temp and persistent storage are separate named
 * subfolders of the system temp directory. User storage is a folder named after the product's
 * short name under the user profile. An unknown type gets null.
 */
using System;
using System.IO;

namespace DORNEMEX.Platform.PC {
	public class PCPlatformLocalStorage : IPlatformLocalStorage {
		class PCPlatformLocalStorageLocator : BaseLocalStorageLocator {
			/// <summary>
			/// The root is Path.GetTempPath() joined with subdir, for example the temp directory
			/// plus "mgitemp".
			/// </summary>
			public PCPlatformLocalStorageLocator(string subdir) : base(Path.Combine(Path.GetTempPath(), subdir)) {
			}

			protected override string make_root_path() {
				return null;
			}
		} // class PCPlatformLocalStorageLocator

		class PCPlatformUserStorageLocator : BaseLocalStorageLocator {
			protected override string make_root_path() {
				// USERPROFILE is a Windows variable; if it is unset, Path.Combine throws
				// ArgumentNullException.
				string userhome = Environment.GetEnvironmentVariable("USERPROFILE");
				string bizname = Util.GetShortProductName();
				return Path.Combine(userhome, bizname);
			}
		} // class PCPlatformUserStorageLocator

		LocalStorageLocator IPlatformLocalStorage.GetLocator(LocalStorageType type) {
			switch (type) {
				case LocalStorageType.TEMP:
					return new PCPlatformLocalStorageLocator("mgitemp");

				case LocalStorageType.PERSISTENT:
					return new PCPlatformLocalStorageLocator("mgipersistent");

				case LocalStorageType.USER:
					return new PCPlatformUserStorageLocator();
			}
			return null;
		}

	} // class PCPlatformLocalStorage

} // namespace DORNEMEX.Platform.PC
