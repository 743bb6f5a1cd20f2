/*
 * Runs the store flow as a coroutine: a loading screen waits while the marketplace is entered,
 * then the store screen opens, or a popup says no content is available when the marketplace lists
 * no products. The marketplace is left afterwards in both cases.
 */
using UnityEngine;
using System.Collections;
using DORNEMEX;
using DORNEMEX.UI;

using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Popups.BasicPopup;
using DORNEMEX.UI.Screens.Common_Store;
using DORNEMEX.UI.Screens.Common_LoadingAssets;


public class StoreRunner
{
    public static IEnumerator RunStore()
    {
        Common_LoadingAssetsHandler handler = new Common_LoadingAssetsHandler(PlatformProxy.platformUserFeatures.GetMarketplace().EnterMarketplace());
        yield return MachUIWindowManager.DoScreen(handler);

        if (PlatformProxy.platformUserFeatures.GetMarketplace().GetProducts().Length != 0)
        {
            Common_StoreHandler local_handler = new Common_StoreHandler();
            yield return MachUIWindowManager.DoScreen(local_handler);
        }
        else
        {
            BasicPopupHandler popup_handler = new BasicPopupHandler(HandlerAction.HA_ACCEPT, "Store", "No content available.");
            yield return MachUIWindowManager.DoScreen(popup_handler);
        }

        yield return PlatformProxy.platformUserFeatures.GetMarketplace().LeaveMarketplace();
    }
}
