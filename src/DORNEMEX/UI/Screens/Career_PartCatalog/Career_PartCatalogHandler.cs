/*
 * Runs the garage catalog for one car part department in the player's bay of the current league.
 * refresh_screen rebuilds everything from career progress: it merges the purchasable and owned
 * parts into one packet per purchasable part, sorts them, and pushes the list, wallet, installed
 * part and prompts to the screen. mach_update polls input once per frame and handles one action
 * per frame: install, buy behind capacity, funds and confirmation checks, sell behind a
 * confirmation, move the selection, or exit. Each state change calls refresh_screen, so the
 * catalog and prompts always come from fresh career data. m_changes_were_made tracks whether any
 * change happened and decides the exit action.
 */
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.Game;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Popups.BasicPopup;
using DORNEMEX.Types;
using DORNEMEX.Utility;
using DORNEMEX.AudioSystem;
using DORNEMEX.GameState;
using System;

namespace DORNEMEX.UI.Screens.Career_PartCatalog
{
    /// <summary>
    /// Bound to the Career_PartCatalog screen by its type name. Every selection query goes through
    /// its "GetSelectedPayload" request.
    /// </summary>
    public class Career_PartCatalogHandler : AMachScreenHandler<Career_PartCatalogReturn>
    {
        // ------------------------------ Member/Helper Functions -------------------------------

        protected override void mach_init()
        {
            // The catalog is filled before the tab name and manager discount are sent, and before
            // base.mach_init runs.
            refresh_screen();

            var career = get_career_progress();
            var league = LeagueManager.Instance.GetCurrentLeagueInfo().id;
            var playerBayIdx = career.GetPlayerBayIndex(league);
            m_screen.DoImmediateAction("InitializeTabs", career.GetDepartment(league, playerBayIdx, m_car_part_type).name);

            /*Calculate manager discount*/
            float managerDiscount = 0.0f;
            ICompanyManagerTeam managerTeam = career.GetCompanyManagerTeam();
            // A missing manager team or a missing facility manager both leave the discount at 0.
            ICompanyManager facilityManager = managerTeam is null ? null : managerTeam.GetManager(CompanyManagerType.FACILITY);

            if (facilityManager != null)
            {
                // The facility manager's parts cost factor is converted into a display percentage.
                // It is only shown on screen; the packet costs below come from the purchasable
                // part data.
                managerDiscount = CareerProgressUtil.ConvertManagerFactorToDisplayFloatPercent(facilityManager.GetPartsCostFactor());
            }

            m_screen.DoImmediateAction<float>("SetManagerDiscount", managerDiscount);

            base.mach_init();
        }

        void refresh_screen()
        {
            var career = get_career_progress();

            m_screen.DoImmediateAction<int>("SetWallet", career.GetCareerPlayerState().GetMoney());

            LeagueId league = LeagueManager.Instance.GetCurrentLeagueInfo().id;
            var playerBayIdx = career.GetPlayerBayIndex(league);

            // Kept in a field because it is re-read on every refresh. Only the parts in this array
            // become catalog entries, so an owned part that is not in it does not appear.
            m_purchasable_car_parts = career.GetCarPartsToPurchaseByType(league, playerBayIdx, m_car_part_type);

            InstallableCarPart[] installableParts = career.GetInstallableCarParts(league, playerBayIdx, m_car_part_type);

            CarPartDisplay installedPart = career.GetInstalledCarPart(league, playerBayIdx, m_car_part_type);
            m_screen.DoImmediateAction<CarPartDisplay>("SetInstalledPart", installedPart);
            m_installed_part = installedPart;

            List<CarPartCatalogPacket> collected_car_parts = new List<CarPartCatalogPacket>();
            for (int i = 0; i < m_purchasable_car_parts.Length; i++)
            {
                CarPartCatalogPacket catalogPacket = new CarPartCatalogPacket();
                var cpId = m_purchasable_car_parts[i].carPart.id; // Easier to read

                // Purchasable and installable parts are collapsed into the same packet
                bool bInstallable = Array.Exists(installableParts, p => p.carPart.id == cpId);
                if (bInstallable)
                {
                    // When the player already owns the part, the packet carries the owned instance
                    // from the installable list. The id is the same either way.
                    catalogPacket.carPart = Array.Find(installableParts, p => p.carPart.id == cpId).carPart;
                }
                else
                {
                    catalogPacket.carPart = m_purchasable_car_parts[i].carPart;
                }

                // Marks owned parts, which decides between the install and purchase paths in
                // mach_update and update_button_prompts.
                catalogPacket.is_installable = bInstallable;
                // At most the one part whose id matches the installed part is marked installed.
                catalogPacket.is_installed = cpId == m_installed_part.id;
                // Cost, discount and savings always come from the purchasable entry, even when the
                // part is owned.
                catalogPacket.cost = m_purchasable_car_parts[i].purchaseCost;
                catalogPacket.partDiscount = m_purchasable_car_parts[i].discountPercentage;
                catalogPacket.savingsAmount = m_purchasable_car_parts[i].savingsAmount;

                collected_car_parts.Add(catalogPacket);
            }

            // Sort the purchasble + installable parts by performance
            collected_car_parts.Sort(sort_by_performance_descending);

            // The comparison display is refreshed after the catalog is replaced, so it reflects
            // the newly filled catalog.
            m_screen.DoImmediateAction<List<CarPartCatalogPacket>>("InitializeCatalog", collected_car_parts);
            m_screen.DoImmediateAction("UpdateComparisonDisplay");

            update_button_prompts();
        }
        #region Sorting functions

        // Orders parts from lowest to highest performance,
        // with parts of the same performance ordered by name in reverse
        int sort_by_performance_descending(CarPartCatalogPacket a, CarPartCatalogPacket b)
        {
            // The arguments are swapped on purpose. For example, with a=5 and b=3,
            // sort_by_performance(b, a) gives (3-5)*-1 = 2, so a sorts after b and performance
            // ascends.
            if (a.carPart.performanceSkillMax != b.carPart.performanceSkillMax)
                return sort_by_performance(b, a);
            else
                return sort_by_name(a, b);
        }

        // Sorts the parts in descending order
        int sort_by_performance(CarPartCatalogPacket a, CarPartCatalogPacket b)
        {
            // Called directly as (a, b), it returns b minus a, which orders higher performance
            // first.
            return (a.carPart.performanceSkillMax - b.carPart.performanceSkillMax) * -1;
        }

        int sort_by_name(CarPartCatalogPacket a, CarPartCatalogPacket b)
        {
            // Comparing b to a reverses the order. For example, "Beta".CompareTo("Alpha") is
            // positive, so "Alpha" sorts after "Beta".
            return b.carPart.name.CompareTo(a.carPart.name);
        }

        #endregion

        /// <summary>
        /// The league is read once, when the loop starts. The bay index is looked up again in each
        /// branch.
        /// </summary>
        protected override IEnumerator mach_update()
        {
            ICareerProgress cp = get_career_progress();
            LeagueId league = LeagueManager.GetCurrentLeagueId();

            bool should_exit = false;
            while (!should_exit)
            {
                // Only the sell branch sets this. After a sell dialog, the loop checks input again
                // without waiting an extra frame.
                bool did_yield = false;

                // The else-if chain handles at most one input per frame, in the order: accept,
                // sell, cancel, up, down, left, right, right bumper, left bumper.
                if (m_input_state.ACCEPT_BTN)
                {
                    var playerBayIdx = cp.GetPlayerBayIndex(league);
                    CarPartCatalogPacket cpcp = m_screen.GetValue<CarPartCatalogPacket>("GetSelectedPayload");
                    // Owned parts go to the install path, and all others go to the purchase path.
                    if (cpcp.is_installable)
                    {
                        CarPartDisplay installed_car_part =
                            cp.GetInstalledCarPart(league, playerBayIdx, m_car_part_type);

                        // Only play the changing parts animation if we're actually changing parts (not selecting the same part)
                        if (installed_car_part.id != cpcp.carPart.id)
                        {
                            DORNEMEXAudio.PlayUISound(UISound.Action);
                            // Do the part change animation
                            yield return m_screen.DoAction("OnInteract");

                            // The animation plays first. Then the old part is uninstalled before
                            // the new one is installed, and the catalog is rebuilt so the
                            // is_installed flags move.
                            cp.UninstallCarPart(league, playerBayIdx, installed_car_part.id);
                            cp.InstallCarPart(
                                league, playerBayIdx, cpcp.carPart.partType, cpcp.carPart.id);
                            m_changes_were_made = true;

                            refresh_screen();
                        }
                        else
                        {
                            // Choosing the part that is already installed only plays the error
                            // sound.
                            DORNEMEXAudio.PlayUISound(UISound.Bonk);
                        }
                    }
                    else // Not Installable
                    {
                        // Capacity is checked before money. A full inventory shows its popup even
                        // when the player could afford the part.
                        if (!can_buy_parts())
                        {
                            yield return m_screen.DoAction("AnimateOff");
                            var dept = cp.GetDepartment(league, playerBayIdx, m_car_part_type);
                            var text = String.Format("Your {0} inventory is full. You must sell some before you can purchase a new one", dept.name);

                            var popupHandler = new BasicPopupHandler(HandlerAction.HA_ERROR, "Too Many Parts", text, "Okay");
                            yield return MachUIWindowManager.DoScreen(popupHandler);
                            yield return m_screen.DoAction("AnimateOn");

                            // continue skips the end-of-loop yield, so the next input check runs
                            // right after the screen animates back on.
                            continue;
                        }

                        // Zero-cost parts fail this check (see can_afford_selected_part), so they
                        // play the error sound.
                        if (can_afford_selected_part())
                        {
                            yield return m_screen.DoAction("AnimateOff");

                            var text = String.Format(
                                "Are you sure you want to purchase <style=\"Accent\">{0}</style> for {1}?",
                                cpcp.carPart.name,
                                StringUtil.MakeCashString(cpcp.cost));

                            var popupHandler2 = new BasicPopupHandler(
                                HandlerAction.HA_ACCEPT,
                                "Ready to Purchase?",
                                text, "Purchase and Equip", "Purchase", "Cancel");
                            yield return MachUIWindowManager.DoScreen(popupHandler2);

                            // Any result other than cancel counts as a purchase, and the money
                            // check has already passed.
                            if (!popupHandler2.GetReturnValue().Canceled()) // They want to purchase
                            {
                                cp.PurchaseCarPart(league, playerBayIdx, cpcp.carPart.id);

                                // Option 0 is the first button, "Purchase and Equip". Picking
                                // "Purchase" only adds the part to the inventory.
                                if (popupHandler2.retval.option == 0) // Purchase and Equip
                                {
                                    cp.InstallCarPart(league, playerBayIdx,
                                        m_car_part_type, cpcp.carPart.id);
                                    yield return m_screen.DoAction("OnInteract");
                                }

                                DORNEMEXAudio.PlayUISound(UISound.Purchase);
                                DORNEMEXAudio.PlayUISound(UISound.Present);
                                m_changes_were_made = true;
                                refresh_screen();
                            }

                            // The screen animates back on whether the player bought the part or
                            // cancelled.
                            yield return m_screen.DoAction("AnimateOn");
                        }
                        else
                        {
                            DORNEMEXAudio.PlayUISound(UISound.Bonk);
                        }
                    }
                }
                else if (m_input_state.ALT2_BTN)
                {
                    CarPartCatalogPacket cpcp = m_screen.GetValue<CarPartCatalogPacket>("GetSelectedPayload");
                    // Only owned parts can be sold. Selling a purchase-only entry does nothing,
                    // with no sound.
                    if (cpcp.is_installable)
                    {
                        var playerBayIdx = cp.GetPlayerBayIndex(league);

                        // Don't allow the part to be sold if it's the installed one
                        CarPartDisplay installedCarPart = cp.GetInstalledCarPart(league, playerBayIdx, m_car_part_type);
                        // The installed part cannot be sold; trying plays the error sound.
                        if (installedCarPart.id != cpcp.carPart.id)
                        {
                            yield return m_screen.DoAction("AnimateOff");

                            // Calculate sell price
                            int soldPrice = cp.CalculatePartSellPrice(league, playerBayIdx, cpcp.carPart.id);
                            string messageStr = String.Format(
                                "Are you sure you want to sell <style=\"Accent\">{0}</style> for {1}?",
                                cpcp.carPart.name, StringUtil.MakeCashString(soldPrice));

                            ICareerPlayerState playerState = cp.GetCareerPlayerState();
                            int originalMoney = playerState.GetMoney();
                            // The new total shown in the dialog comes from CalculateMoneySum on
                            // the sell price and the current money, so it uses the same sum the
                            // player state uses.
                            messageStr += String.Format("\n\nYour new total after the sale will be {0}",
                                StringUtil.MakeCashString(playerState.CalculateMoneySum(soldPrice, originalMoney)));

                            // Create a confirmation box to make sure that they're sure
                            var popupConfirm = new BasicPopupHandler(
                                HandlerAction.HA_OPTION,
                                "Sell Part?",
                                messageStr,
                                "Sell Part", "Cancel", true);
                            yield return MachUIWindowManager.DoScreen(popupConfirm);

                            // On decline, nothing changes except the animation back on.
                            if (popupConfirm.GetReturnValue().Accepted())
                            {
                                cp.SellCarPart(league, playerBayIdx, cpcp.carPart.id);
                                DORNEMEXAudio.PlayUISound(UISound.Purchase);
                                DORNEMEXAudio.PlayUISound(UISound.Unpresent);
                                m_changes_were_made = true;
                                refresh_screen();
                            }

                            yield return m_screen.DoAction("AnimateOn");
                            did_yield = true;
                        }
                        else
                        {
                            DORNEMEXAudio.PlayUISound(UISound.Bonk);
                        }
                    }
                }
                else if (m_input_state.CANCEL_BTN)
                {
                    // HA_EXIT tells the caller that a part was installed, bought or sold during
                    // this visit. HA_BACK means nothing changed.
                    SetReturnValue(new Career_PartCatalogReturn(
                            m_changes_were_made ? HandlerAction.HA_EXIT : HandlerAction.HA_BACK));
                    should_exit = true;
                }
                else if (m_input_state.UP)
                {
                    // Every selection move refreshes both the comparison panel and the prompts,
                    // because install, purchase and sell availability depend on the selected
                    // packet.
                    m_screen.DoImmediateAction("SelectUp");
                    m_screen.DoImmediateAction("UpdateComparisonDisplay");
                    update_button_prompts();
                }
                else if (m_input_state.DOWN)
                {
                    m_screen.DoImmediateAction("SelectDown");
                    m_screen.DoImmediateAction("UpdateComparisonDisplay");
                    update_button_prompts();
                }
                else if (m_input_state.LEFT)
                {
                    m_screen.DoImmediateAction("SelectLeft");
                    m_screen.DoImmediateAction("UpdateComparisonDisplay");
                    update_button_prompts();
                }
                else if (m_input_state.RIGHT)
                {
                    m_screen.DoImmediateAction("SelectRight");
                    m_screen.DoImmediateAction("UpdateComparisonDisplay");
                    update_button_prompts();
                }
                else if (m_input_state.RIGHT_BUMPER)
                {
                    CarPartCatalogPacket cpcp = m_screen.GetValue<CarPartCatalogPacket>("GetSelectedPayload");
                    var maxRank = TeamDataLibrary.GetPartRankMax(league);
                    // Jumps three selection steps right, but only while the selected part's rank
                    // is below the league's maximum part rank. At the maximum, the input is
                    // ignored.
                    if (cpcp.carPart.rank < maxRank)
                    {
                        m_screen.DoImmediateAction("SelectRight");
                        m_screen.DoImmediateAction("SelectRight");
                        m_screen.DoImmediateAction("SelectRight");
                        m_screen.DoImmediateAction("UpdateComparisonDisplay");
                        update_button_prompts();
                    }
                }
                else if (m_input_state.LEFT_BUMPER)
                {
                    CarPartCatalogPacket cpcp = m_screen.GetValue<CarPartCatalogPacket>("GetSelectedPayload");
                    // The mirror of the right bumper: it jumps three steps left only while the
                    // rank is above 1.
                    if (cpcp.carPart.rank > 1)
                    {
                        m_screen.DoImmediateAction("SelectLeft");
                        m_screen.DoImmediateAction("SelectLeft");
                        m_screen.DoImmediateAction("SelectLeft");
                        m_screen.DoImmediateAction("UpdateComparisonDisplay");
                        update_button_prompts();
                    }
                }

                // Waits one frame per iteration unless a sell dialog already spent frames this
                // iteration.
                if (!did_yield)
                    yield return null;
            }
        }

        /// <summary>
        /// Accept and cancel results are set inside mach_update; this method always builds an
        /// HA_EXIT return.
        /// </summary>
        public override Career_PartCatalogReturn GetExitValue() // Runs after mach_update or cancel
        {
            return new Career_PartCatalogReturn(HandlerAction.HA_EXIT);
        }

        protected override string get_tab_name()
        {
            return "Garage";
        }

        bool can_buy_parts()
        {
            ICareerProgress cp = get_career_progress();
            var league = LeagueManager.GetCurrentLeagueId();
            var playerBayIdx = cp.GetPlayerBayIndex(league);
            var num_parts_installed = cp.GetCarPartsByType(league, playerBayIdx, m_car_part_type).Length;
            // Counts the parts of this department that the player owns, not only the installed
            // one. For example, with a maximum of 5 and 5 owned parts, this returns false.
            return (num_parts_installed < cp.GetMaxPartCount());
        }

        bool can_afford_selected_part()
        {
            int money = get_career_progress().GetCareerPlayerState().GetMoney();
            CarPartCatalogPacket cpcp = m_screen.GetValue<CarPartCatalogPacket>("GetSelectedPayload");

            // Requires a strictly positive cost. A cost of 0 returns false even with money, and a
            // cost equal to the wallet returns true.
            return money >= cpcp.cost && cpcp.cost > 0;
        }

        /// <summary>
        /// Reads the current selection from the screen, so it must run after any selection change
        /// or refresh.
        /// </summary>
        void update_button_prompts()
        {
            CarPartCatalogPacket selected = m_screen.GetValue<CarPartCatalogPacket>("GetSelectedPayload");
            // For an owned part, installing and selling are allowed only when it is not the
            // installed one.
            if (selected.is_installable)
            {
                m_screen.DoImmediateAction("SetAcceptButton", "Install Part");
                m_screen.DoImmediateAction("AllowAcceptButton", !selected.is_installed);
                m_screen.DoImmediateAction("ShowSellPartButton", !selected.is_installed);
            }
            else
            {
                // The purchase prompt depends only on money. A full inventory is reported later,
                // when accept is pressed.
                m_screen.DoImmediateAction("SetAcceptButton", "Purchase Part");
                m_screen.DoImmediateAction("AllowAcceptButton", can_afford_selected_part());
                m_screen.DoImmediateAction("ShowSellPartButton", false);
            }
        }

        ICareerProgress get_career_progress()
        {
            return GSProxy.gameState.GetCareerProgress();
        }

        // ------------------------------ Instance Variables -------------------------------

        public Career_PartCatalogHandler(TeamDepartmentType car_part_type, HandlerAction action_to_enter) :
            base(typeof(Career_PartCatalog).ToString(), action_to_enter)
        {
            // The department type chooses which parts every career query in this handler reads and
            // changes.
            m_car_part_type = car_part_type;
        }

        /// <summary>
        /// Fixed for the lifetime of this handler.
        /// </summary>
        TeamDepartmentType m_car_part_type;
        /// <summary>
        /// Replaced on every refresh_screen.
        /// </summary>
        PurchasableCarPart[] m_purchasable_car_parts;
        /// <summary>
        /// The installed part from the most recent refresh, used to set is_installed.
        /// </summary>
        CarPartDisplay m_installed_part;
        /// <summary>
        /// Starts false, is set by any install, purchase or sale, and is never reset.
        /// </summary>
        bool m_changes_were_made;
    }
}
