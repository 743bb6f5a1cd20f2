/*
 * Decides whether the game runs under a platform trial license and drives the trial flow around
 * it: refreshing entitlements, counting and consuming trial races, and showing either a
 * remaining-races popup or an upsell screen. IsTrial is the gate the other paths check first, so
 * outside a trial the coroutines yield nothing and return. The upsell screen lives in an
 * additively loaded scene that is unloaded again when its loop ends.
 */
using System;
using System.Collections;
using UnityEngine.SceneManagement;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Popups.BasicPopup;
using DORNEMEX.Input;

namespace DORNEMEX
{
    public static class GameTrial
    {
        /// <summary>
        /// Only consulted when the platform reports no license; the Policy shown here reports a
        /// release build, so NONE resolves to TRIAL.
        /// </summary>
        private static EntitlementLicenseType get_lic_for_none()
        {
            if (Policy.IsReleaseBuild())
            {
                return EntitlementLicenseType.TRIAL;
            }
            else
            {
                // the None license type in a development build will make the project behave as if
                // we were using a full license
                return EntitlementLicenseType.FULL;
            }
        }
        
        private static MarketplaceProductPlatformId get_marketplace_product_id()
        {
            return new MarketplaceProductPlatformId()
            {
                ps4_id = "PS4_PRODUCT_ID_PLACEHOLDER",
                xb1_id = "XB1_PRODUCT_ID_PLACEHOLDER"
            };
        }

        private static IEnumerator do_upsell_screen()
        {
            yield return SceneManager.LoadSceneAsync("TrialUpSell", LoadSceneMode.Additive);
            IPlatformMarketplace market = PlatformProxy.platformUserFeatures.GetMarketplace();
            yield return market.SetMarketplaceIndicator(true);
            // Only player 0's controls are polled on the upsell screen.
            IPlayerControls ipc = InputSys.Global().GetPlayerControls(0);
            bool exit_screen = false;
            while (!exit_screen)
            {
                // Checked before input each frame, so a purchase completed from the product page
                // ends the loop without sending the player back to the title screen.
                if (!IsTrial())
                {
                    // Trial mode has now ended--exit the upsell.
                    exit_screen = true;
                }
                else if (ipc.ButtonHit(GameDigitalControlType.UI_ACCEPT))
                {
                    yield return market.ViewProductPage(get_marketplace_product_id());
                }
                else if (ipc.ButtonHit(GameDigitalControlType.UI_CANCEL))
                {
                    ApplicationState.ReturnToScreen(ApplicationState.ScreenState.TITLE);
                    exit_screen = true;
                }
                yield return null;
            }
            // Reached on both exits, so the marketplace indicator switched on above is switched
            // off again before the scene unloads.
            yield return market.SetMarketplaceIndicator(false);
            yield return SceneManager.UnloadSceneAsync("TrialUpSell");
        }

        private static IEnumerator display_race_count(int race_cnt)
        {
            string sub_msg;
            // Picks singular or plural wording: 1 gives "1 more race", 3 gives "3 more races".
            if (race_cnt == 1)
            {
                sub_msg = string.Format("You may participate in {0} more race in this trial.", race_cnt);
            }
            else
            {
                sub_msg = string.Format("You may participate in {0} more races in this trial.", race_cnt);
            }
            BasicPopupHandler basic = new BasicPopupHandler(HandlerAction.HA_ACCEPT, "Trial Version", sub_msg, true);
            yield return MachUIWindowManager.DoScreen(basic, null);
        }

        public static bool IsTrial()
        {
            IPlatformEntitlements ent = PlatformProxy.platformUserFeatures.GetEntitlements();
            if (!ent.PlatformUsesGameTrial())
            {
                return false;
            }
            EntitlementLicenseType license = ent.GetTitleLicenseType();
            // NONE is mapped through get_lic_for_none, so only an explicit or mapped TRIAL license
            // counts as a trial.
            if (license == EntitlementLicenseType.NONE)
            {
                license = get_lic_for_none();
            }
            return license == EntitlementLicenseType.TRIAL;
        }

        public static IEnumerator UpdateRaceCount()
        {
            return PlatformProxy.platformUserFeatures.GetEntitlements().UpdateEntitlements();
        }

        public static int GetRacesRemaining()
        {
            return PlatformProxy.platformUserFeatures.GetEntitlements().GetConsumableEntitlementsRemaining(EntitlementType.TRIAL_RACE);
        }

        /// <summary>
        /// Outside a trial this yields nothing, so callers can run it after every race without
        /// checking first.
        /// </summary>
        public static IEnumerator ConsumeRace()
        {
            if (IsTrial())
            {
                IPlatformEntitlements ent = PlatformProxy.platformUserFeatures.GetEntitlements();
                yield return ent.ConsumeEntitlement(EntitlementType.TRIAL_RACE);
            }
        }

        public static IEnumerator MaybeDisplayTrialInfo(bool display_races_remaining)
        {
            if (IsTrial())
            {
                // this just sends a message to xbox live to get game entitlements; we won't care about its
                // return value, as it has to be ignored while running in single-threaded main thread mode.
                // it will return false, guaranteed.
                yield return UpdateRaceCount();
                int races_left = GetRacesRemaining();
                // Only exactly zero enters the upsell; any other count shows the popup when
                // display_races_remaining is set.
                if (races_left == 0)
                {
                    // out of races--enter upsell mode!
                    yield return do_upsell_screen();
                }
                else if (display_races_remaining)
                {
                    // race count is low enough that we'll display the count each time we return to
                    // the front end.
                    yield return display_race_count(races_left);
                }
            }
        }
    }
}
