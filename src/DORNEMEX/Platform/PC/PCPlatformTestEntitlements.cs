/*
 * Fakes entitlements with a per-instance counter. Every type shares one count that starts at two,
 * consuming lowers it, and UpdateEntitlements fetches nothing.
 */
using System.Collections;
using UnityEngine;

namespace DORNEMEX.Platform.PC {

	public class PCPlatformTestEntitlements : IPlatformEntitlements {
		const int INITIAL_ENT_COUNT = 2;
		int m_ent_count;

		public PCPlatformTestEntitlements() {
			m_ent_count = INITIAL_ENT_COUNT;
		}

		IEnumerator IPlatformEntitlements.UpdateEntitlements() {
			yield break;
		}

		int IPlatformEntitlements.GetConsumableEntitlementsRemaining(EntitlementType ent) {
			return m_ent_count;
		}

		IEnumerator IPlatformEntitlements.ConsumeEntitlement(EntitlementType ent) {
			// Clamped at zero: consuming at 0 stays 0, and two consumes take 2 down to 0.
			m_ent_count = Mathf.Max(m_ent_count - 1, 0);
			yield break;
		}

		EntitlementLicenseType IPlatformEntitlements.GetTitleLicenseType() {
			return EntitlementLicenseType.FULL;
		}

		bool IPlatformEntitlements.PlatformUsesGameTrial() {
			return true;
		}

	} // class PCPlatformTestEntitlements

} // namespace DORNEMEX.Platform.PC
