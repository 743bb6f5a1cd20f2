namespace DORNEMEX
{
    /// <summary>
    /// The platform store; the methods that return IEnumerator run as coroutines.
    /// </summary>
    public interface IPlatformMarketplace
    {
        // Returns true if the marketplace is enabled to be visited.
        bool MarketplaceIsEnabled();

        // Returns the name of the platform marketplace. Not sure if anyone
        // cares, but PC is technically the only platform that doesn't have
        // a nice system-provided name for this.
        string GetMarketplaceName();

        // Requests that the platform show its storefront indicator in
        // the top-right corner. 'active' affects whether the indicator
        // is filled in (meaning the player can execute the store command)
        // or if it's faded out.
        System.Collections.IEnumerator SetMarketplaceIndicator(bool active);

        // Enter the platform marketplace.
        System.Collections.IEnumerator EnterMarketplace();

        // Exit the platform marketplace.
        System.Collections.IEnumerator LeaveMarketplace();

        // See the description of MarketplaceProduct for more information.
        MarketplaceProduct[] GetProducts();

        // View a specific marketplace product page. This execution will
        // block until the store is exited.
        System.Collections.IEnumerator ViewProductPage(MarketplaceProductPlatformId plat_id);
    };
}
