/*
 * Reports the marketplace as disabled under a fixed name. Its indicator, enter, leave and
 * product-page coroutines all complete immediately.
 */
using System.Collections;

namespace DORNEMEX.Platform.Null
{
	public class NullPlatformMarketplace : IPlatformMarketplace
	{
		bool IPlatformMarketplace.MarketplaceIsEnabled() { return false; }
		string IPlatformMarketplace.GetMarketplaceName() { return "NullMarketplace"; }
		IEnumerator IPlatformMarketplace.SetMarketplaceIndicator(bool active) { yield break; }
		IEnumerator IPlatformMarketplace.EnterMarketplace() { yield break; }
		IEnumerator IPlatformMarketplace.LeaveMarketplace() { yield break; }
		/// <summary>
		/// Returns an empty array rather than null, so callers can iterate it without a null check.
		/// </summary>
		MarketplaceProduct[] IPlatformMarketplace.GetProducts() { return new MarketplaceProduct[] { }; }
		IEnumerator IPlatformMarketplace.ViewProductPage(MarketplaceProductPlatformId plat_id) { yield break; }
	}
}
