/*
 * Grants a full title license with no trial and reports zero consumable entitlements. Its update
 * and consume coroutines finish immediately without changing anything.
 */
using System.Collections;

namespace DORNEMEX.Platform.Null
{
	public class NullPlatformEntitlements : IPlatformEntitlements
	{
		IEnumerator IPlatformEntitlements.UpdateEntitlements() { yield break; }
		int IPlatformEntitlements.GetConsumableEntitlementsRemaining(EntitlementType ent) { return 0; }
		IEnumerator IPlatformEntitlements.ConsumeEntitlement(EntitlementType ent) { yield break; }
		EntitlementLicenseType IPlatformEntitlements.GetTitleLicenseType() { return EntitlementLicenseType.FULL; }
		bool IPlatformEntitlements.PlatformUsesGameTrial() { return false; }
	}
}
