/*
 * Shows the garage tab: a vertical menu of car-part slots, a performance ring, an overall
 * durability line, a manager repair discount label, and button prompts for buying, repairing one
 * part or repairing all parts. The Career_Garage screen only renders; in mach_init it registers
 * named messages, and Career_GarageHandler drives it by sending those same names with packets
 * built from the career progress, so the strings must match on both sides. The handler's
 * refresh_screen rebuilds every packet from game state and sends them in this order: parts,
 * performance, discount, then side panel. Its mach_update coroutine polls input each frame, opens
 * the part catalog or repair popups, refreshes after any change and sets the flag that
 * changes_were_made reports.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.AudioSystem;
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.UI.ElementControllers;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Career_TabRoot;
using DORNEMEX.UI.Screens.Career_PartCatalog;
using DORNEMEX.UI.Screens.Popups.BasicPopup;
using DORNEMEX.Utility;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using TMPro;

namespace DORNEMEX.UI.Screens.Career_Garage
{
    /// <summary>
    /// Screen side of the garage; every method is reached through the message names registered in
    /// mach_init, not by direct calls from the handler.
    /// </summary>
    public class Career_Garage : AMachScreen
    {
        /// <summary>
        /// Holds one entry per car-part slot; selection, payload lookup and the interact animation
        /// are all delegated to it.
        /// </summary>
        [SerializeField] CarPartVerticalMenuController m_vertical_menu;
        [SerializeField] Transform m_button_attach_point;

        /// <summary>
        /// Instantiated once per slot on the first InitializeCarParts message and parented under
        /// m_button_attach_point.
        /// </summary>
        [SerializeField] CarPartCard m_button_prefab;

        [SerializeField] CarPerformanceFillRing m_car_perf_fill_ring;

        [SerializeField] TextMeshProUGUI m_part_type_title;
        [SerializeField] TextMeshProUGUI m_overall_durability;

        // Manager Labels
        [SerializeField] TextMeshProUGUI m_manager_discount;

        [SerializeField] ButtonPrompt m_accept_button;
        [SerializeField] ButtonPrompt m_alt1_button;
        [SerializeField] ButtonPrompt m_alt2_button;

        const string ANIM_TRANSITION_ON = "TransitionOn";
        const string ANIM_TRANSITION_OFF = "TransitionOff";

        const bool IS_SKIPPABLE = false;
        const bool IS_LOOPING = false;

        /// <summary>
        /// Set by the first InitializeCarParts call; after that, cards are never created again and
        /// later calls only update existing entries, so the slot count is fixed by the first call.
        /// </summary>
        bool m_already_initialized = false;

        protected override void mach_init()
        {
            // Immediate actions run synchronously when sent; OnInteract is registered as a
            // coroutine action so the handler can wait for its animation.
            m_msg_handler_registry.RegisterImmediateAction<CarPartScreenParams>("InitializeCarParts", initialize_car_parts);
            m_msg_handler_registry.RegisterImmediateAction<CarPerformanceDisplayPacket>("UpdateTotalPerformance", update_total_performance);
            m_msg_handler_registry.RegisterImmediateAction<float>("SetManagerDiscount", set_manager_discount);
            // A request rather than an action: the handler reads the selected CarPartPacket back
            // through GetValue with this name.
            m_msg_handler_registry.RegisterRequest<CarPartPacket>("GetSelectedPayload", get_selected_payload);
            m_msg_handler_registry.RegisterImmediateAction<PartRepairScreenParams>("UpdateSidePanel", update_side_panel);
            m_msg_handler_registry.RegisterImmediateAction("SelectDown", select_down);
            m_msg_handler_registry.RegisterImmediateAction("SelectUp", select_up);
            m_msg_handler_registry.RegisterAction( "OnInteract", on_interact );
            // Lets the handler overwrite the repair-all prompt text on its own; update_side_panel
            // also sets that text.
            m_msg_handler_registry.RegisterImmediateAction<string>("SetAlt2ButtonText", set_alt2_button_text);
        }

        void set_alt2_button_text(string text)
        {
            m_alt2_button.SetButtonPromptText(text);
        }

        void select_up()
        {
            m_vertical_menu.SelectUp();
        }

        void select_down()
        {
            m_vertical_menu.SelectDown();
        }

        private CarPartPacket get_selected_payload()
        {
            return m_vertical_menu.GetSelectedPayload<CarPartPacket>();
        }

        /// <summary>
        /// A positive cost shows the amount in the prompt and enables the button; a zero or
        /// negative cost drops the amount and grays the button out. For example, a selected cost of
        /// 250 gives "Repair {name} (cash string of 250)" in full colour, while 0 gives "Repair
        /// {name}" in grayscale.
        /// </summary>
        private void update_side_panel(PartRepairScreenParams prsp)
        {
            m_part_type_title.text = prsp.partTypeName;
            m_accept_button.SetButtonPromptText(string.Format("Buy, Sell, and Install {0}", prsp.partTypeName));
            if (prsp.selectedPartRepairCost > 0)
            {
                m_alt1_button.SetButtonPromptText(string.Format("Repair {0} ({1})", prsp.partTypeName,
                    StringUtil.MakeCashString(prsp.selectedPartRepairCost)));
                m_alt1_button.SetGrayscale(false);
            }
            else
            {
                m_alt1_button.SetButtonPromptText(string.Format("Repair {0}", prsp.partTypeName));
                m_alt1_button.SetGrayscale(true);
            }

            // The repair-all prompt follows the same rule, using the total over all installed
            // parts.
            if (prsp.allPartsRepairCost > 0)
            {
                m_alt2_button.SetButtonPromptText(string.Format("Repair All Parts ({0})", StringUtil.MakeCashString(prsp.allPartsRepairCost)));
                m_alt2_button.SetGrayscale(false);
            }
            else
            {
                m_alt2_button.SetButtonPromptText("Repair All Parts");
                m_alt2_button.SetGrayscale(true);
            }
        }

        private void update_total_performance(CarPerformanceDisplayPacket cdp)
        {
            
            // The ring receives the packet's maxPossible, maxInstalled and totalInstalled fields,
            // with 0 as its last argument.
            m_car_perf_fill_ring.Initialize(cdp.maxPossible, cdp.maxInstalled, cdp.totalInstalled, 0);
        }

        /// <summary>
        /// The ratio is computed in float so integer division does not truncate it; for example, 70
        /// current against 100 max gives 0.7 for MakePercentageString.
        /// </summary>
        void update_overall_durability(int current_total, int max_durability)
        {
            m_overall_durability.text = string.Format("{0} Overall Durability",
                StringUtil.MakePercentageString(current_total / (float)max_durability) );
        }

        void set_manager_discount(float discount)
        {
            // The label is hidden when the discount is approximately zero, but its text is still
            // written, so it is ready if a later call shows it.
            m_manager_discount.gameObject.SetActive(!Mathf.Approximately(discount, 0f));
            m_manager_discount.text = string.Format("Manager Repair Discount: {0}", StringUtil.MakePercentageString(discount));
        }

        /// <summary>
        /// Builds one data element per packet in list order, picks which slot starts selected, and
        /// sums durability over the occupied slots only. Expects a non-empty list on the first
        /// call, because the starting entry is read by index.
        /// </summary>
        void initialize_car_parts(CarPartScreenParams screen_params)
        {
            var visual_elements = new List<CarPartCard>();
            var data_elements = new List<CarPartDataElement>();
            
            // Stays 0 when there is no selected packet or none matches, so the menu then opens on
            // the first slot.
            int startindex = 0;
            int durability_total = 0;
            int durability_max = 0;

            for (int x = 0; x < screen_params.carPartPackets.Count; x++)
            {
                var data_packet = screen_params.carPartPackets[x];

                CarPartDataElement part_data;
                // Occupied slot: the element gets the part and its repair cost, and its three
                // flags are set to true.
                if (screen_params.carPartPackets[x].carPart != null)
                {
                    part_data = new CarPartDataElement(
                        data_packet.carPart, data_packet.repairCost, true, true, true);

                    // Matching is done by department type rather than by reference, because the
                    // handler builds new packet objects on every refresh and the previous
                    // selection would never be the same object.
                    if (screen_params.selectedPacket != null && data_packet.department.departmentType ==
                        screen_params.selectedPacket.department.departmentType)
                    {
                        startindex = x;
                    } //if( data_packet.department

                    // Empty slots add nothing here. For example, parts at 30/50 and 40/50 plus one
                    // empty slot give a total of 70 and a max of 100.
                    durability_total += data_packet.carPart.durability;
                    durability_max += data_packet.carPart.durabilityMax;
                } //if( screen_params.carPartPackets
                else
                {
                    // Empty slot: the placeholder's partType is the list index cast to
                    // TeamDepartmentType, the same mapping the handler uses to look up an empty
                    // slot's department, so index x stands for department value x. The cost is 0,
                    // and only the last flag is true.
                    part_data = new CarPartDataElement( 
                        new CarPartDisplay { partType = (TeamDepartmentType)x},
                        0 , false, false, true );
                }

                // The payload is the original packet, so GetSelectedPayload hands the handler back
                // the full CarPartPacket with its repairCost and department.
                part_data.SetPayload(data_packet);
                data_elements.Add(part_data);
            }

            if (!m_already_initialized)
            {
                // One card per data element, created only on this first pass.
                for (int x = 0; x < data_elements.Count; x++)
                {
                    visual_elements.Add(make_visual_element());
                }
                
                var starting_option = data_elements[ startindex ].GetId();
                // The animation system is passed along so the menu can animate its own cards.
                m_vertical_menu.Initialize( data_elements, visual_elements, starting_option, m_anim_system );
                m_already_initialized = true;
            }
            else
            {
                // Later calls push the fresh data into the existing entries by each element's id
                // instead of rebuilding the menu.
                update_controller_data(data_elements);
            }

            // Recomputed on every call, on both the first-build path and the update path.
            update_overall_durability(durability_total, durability_max);
        }

        CarPartCard make_visual_element()
        {
            var elem = Instantiate(m_button_prefab);
            // Resetting local position and scale after reparenting places each card at the attach
            // point's origin at unit scale.
            elem.transform.SetParent( m_button_attach_point );
            elem.transform.localPosition = Vector3.zero;
            elem.transform.localScale = Vector3.one;

            return elem;
        }

        void update_controller_data( List<CarPartDataElement> data_elements )
        {
            for (int x = 0; x < data_elements.Count; x++)
            {
                m_vertical_menu.UpdateDataElement( data_elements[ x ].GetId(), data_elements[ x ] );
            }
        }

        /// <summary>
        /// Runs the menu's interact animation; the handler waits on it before opening the part
        /// catalog.
        /// </summary>
        private IEnumerator on_interact()
        {
            yield return m_vertical_menu.Interact();
        }

        private ICareerProgress get_career_progress()
        {
            return GSProxy.gameState.GetCareerProgress();
        }
    }

    /// <summary>
    /// One car-part slot: carPart is null for an empty slot, in which case repairCost is 0.
    /// department is looked up even for empty slots.
    /// </summary>
    public class CarPartPacket
    {
        public CarPartDisplay carPart;
        public int repairCost;
        public DepartmentDisplay department;
    }

    /// <summary>
    /// selectedPacket is null on the first build, which makes the menu start on slot 0.
    /// </summary>
    public class CarPartScreenParams
    {
        public List<CarPartPacket> carPartPackets;
        public CarPartPacket selectedPacket;

        public CarPartScreenParams(List<CarPartPacket> car_part_packets, CarPartPacket start_packet)
        {
            carPartPackets = car_part_packets;
            selectedPacket = start_packet;
        }
    }

    /// <summary>
    /// Text and costs for the side panel; a cost of zero or less grays out the matching repair
    /// prompt.
    /// </summary>
    public class PartRepairScreenParams
    {
        public string partTypeName;
        public int selectedPartRepairCost;
        public int allPartsRepairCost;

        public PartRepairScreenParams(string part_type_name,int selected_part_repair_cost, int all_parts_repair_cost)
        {
            partTypeName = part_type_name;
            selectedPartRepairCost = selected_part_repair_cost;
            allPartsRepairCost = all_parts_repair_cost;
        }
    }

    /// <summary>
    /// Logic side of the garage tab; it reads career progress for the current league and the
    /// player's bay index, and talks to the screen only through message names.
    /// </summary>
    public class Career_GarageHandler : AMachScreenHandler<Career_TabRootReturn>
    {
        /// <summary>
        /// Set after a purchase, install or repair; changes_were_made returns it and cancel_changes
        /// clears it.
        /// </summary>
        bool m_update_career_bar;
        /// <summary>
        /// True only while the part catalog runs, so subscreen_popup_is_up reports it for that
        /// span.
        /// </summary>
        bool m_is_subscreen_popup_active;
        /// <summary>
        /// Set after the first refresh_screen, so that first refresh skips reading a selection from
        /// a menu that has not been built yet.
        /// </summary>
        bool m_screen_initialized;

        protected override void mach_init()
        {
            // Runs before base.mach_init and before the initialized flag is set, so the first
            // InitializeCarParts builds the menu from scratch at slot 0.
            refresh_screen();
            m_screen_initialized = true;
            base.mach_init();
        }

        /// <summary>
        /// Rebuilds everything whenever the screen becomes active again, so changes made in child
        /// screens show up.
        /// </summary>
        protected override void child_screen_activated()
        {
            refresh_screen();
        }

        /// <summary>
        /// Builds a fresh packet per installed-part slot from game state, then sends parts,
        /// performance, discount and side-panel updates in that order. The side panel must come
        /// last because it reads the selection that InitializeCarParts just rebuilt.
        /// </summary>
        private void refresh_screen()
        {
            var career_progress = get_career_progress();
            var leagueId = DORNEMEX.Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id;
            int bay_idx = career_progress.GetPlayerBayIndex(leagueId);
            var installed_parts = career_progress.GetInstalledCarParts(leagueId, bay_idx);
            var tmp = new List<CarPartPacket>();
            // Slot index x doubles as the department value for empty slots, matching the cast the
            // screen makes for its placeholders.
            for( int x = 0; x < installed_parts.Length; x++ )
            {
                var cdp = installed_parts[ x ];

                var cpp = new CarPartPacket();
                cpp.carPart = cdp;
                // Empty slots cost nothing; occupied slots ask career progress for the cost by the
                // part's id.
                cpp.repairCost = cdp != null ? career_progress.CalcRepairCost(leagueId, bay_idx, cdp.id) : 0;
                var ttdt = cdp != null ? cdp.partType : (TeamDepartmentType)x;
                cpp.department = career_progress.GetDepartment(leagueId, bay_idx, ttdt);
                tmp.Add(cpp);
            }

            CarPartPacket selected_part = null;
            // On later refreshes the current selection is read before rebuilding, so the cursor
            // stays on the same department.
            if (m_screen_initialized)
            {
                selected_part = m_screen.GetValue<CarPartPacket>("GetSelectedPayload");
            }

            m_screen.DoImmediateAction(
                "InitializeCarParts", new CarPartScreenParams(tmp, selected_part));

            // Performance figures for the player's bay in the current league.
            CarPerformanceDisplayPacket cdp2 = new CarPerformanceDisplayPacket(
                                career_progress.GetTotalInstalledPerformance(leagueId, bay_idx),
                                career_progress.GetMaxInstalledPerformance(leagueId, bay_idx),
                                career_progress.GetMaxPossiblePerformance(leagueId, bay_idx),
                                career_progress.GetMaxInstalledPerformance(leagueId, bay_idx));

            m_screen.DoImmediateAction(
                "UpdateTotalPerformance",
                cdp2);

            // Stays 0 when there is no manager team or no facility manager, which hides the
            // discount label on the screen.
            var discount = 0f;
            var unit_type = CompanyManagerType.FACILITY; //Faciliities unit
            var cmr = career_progress.GetCompanyManagerTeam();
            var manager = (cmr == null) ? null : cmr.GetManager(unit_type);

            if (manager != null)
            {
                // The manager's repair cost factor is converted into the float percent that the
                // screen displays.
                var factor = manager.GetRepairCostFactor();
                discount = CareerProgressUtil.ConvertManagerFactorToDisplayFloatPercent(factor);
            }

            m_screen.DoImmediateAction("SetManagerDiscount", discount);
            update_side_panel();
        }

        /// <summary>
        /// Recomputed from game state on every call rather than from the screen's packets; empty
        /// slots add 0. For example, costs of 120, an empty slot and 80 give 200.
        /// </summary>
        private int calculate_total_repair_cost()
        {
            var career_progress = get_career_progress();
            var leagueId = DORNEMEX.Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id;
            int bay_idx = career_progress.GetPlayerBayIndex(leagueId);
            var installed_parts = career_progress.GetInstalledCarParts(leagueId, bay_idx);
            int total_repair_cost = 0;

            for (int x = 0; x < installed_parts.Length; x++)
            {
                var cdp = installed_parts[x];
                total_repair_cost += cdp != null ? career_progress.CalcRepairCost(leagueId, bay_idx, cdp.id) : 0;
            }

            return total_repair_cost;
        }

        /// <summary>
        /// The department name serves as the part-type name in the title and in every prompt.
        /// </summary>
        private void update_side_panel()
        {
            // Reads the packet for the currently highlighted slot from the screen.
            var cpp = m_screen.GetValue<CarPartPacket>("GetSelectedPayload");
            var total_repair_cost = calculate_total_repair_cost();

            var prsp = new PartRepairScreenParams(cpp.department.name, cpp.repairCost, total_repair_cost);
            m_screen.DoImmediateAction("UpdateSidePanel", prsp);
        }

        /// <summary>
        /// Returns true only while the part catalog opened by accept is running.
        /// </summary>
        protected override bool subscreen_popup_is_up()
        {
            return m_is_subscreen_popup_active;
        }

        /// <summary>
        /// Runs for the lifetime of the tab; each pass handles at most one action, and accept takes
        /// priority over everything else.
        /// </summary>
        protected override IEnumerator mach_update()
        {
            var cp = get_career_progress();

            bool should_exit = false;

            while (!should_exit)
            {
                bool did_yield = false;

                // Accept opens the part catalog for the highlighted slot after the interact
                // animation has finished.
                if (m_input_state.ACCEPT_BTN)
                {
                    DORNEMEXAudio.PlayUISound(UISound.Action);
                    yield return m_screen.DoAction("OnInteract");

                    var cpp = m_screen.GetValue<CarPartPacket>("GetSelectedPayload");
                    
                    // The catalog is filtered to the selected slot's part type.
                    var pch = new Career_PartCatalogHandler(cpp.carPart.partType, HandlerAction.HA_OPTION);
                    m_is_subscreen_popup_active = true;
                    yield return MachUIWindowManager.DoScreen(pch);
                    m_is_subscreen_popup_active = false;

                    // Only an HA_ACCEPT_NO_ANIM exit from the catalog counts as a change; any
                    // other exit leaves the garage as it was.
                    if (pch.GetReturnValue().actionToExit == HandlerAction.HA_ACCEPT_NO_ANIM)
                    {
                        m_update_career_bar = true;
                        refresh_screen();
                        // Pauses one second after the refresh, then runs the star-awarding check.
                        yield return new WaitForSeconds(1.0f);

                        yield return CareerProgressUtil.CheckForStarAwarding();
                    }
                }
                else if (!m_input_state.CANCEL_BTN)
                {
                    // While cancel is down, none of these branches run. Otherwise only one of
                    // ALT1, ALT2, UP or DOWN is handled per frame, in that order of priority.
                    if (m_input_state.ALT1_BTN)
                    {
                        var cpp = m_screen.GetValue<CarPartPacket>("GetSelectedPayload");

                        

                        // A zero cost plays the bonk sound; a positive cost at or below the
                        // player's money asks for confirmation. For example, a cost of 500 with
                        // exactly 500 money is allowed.
                        if (cpp.repairCost > 0)
                        {
                            if (cpp.repairCost <= cp.GetCareerPlayerState().GetMoney())
                            {
                                var repair_title = "Repair?";

                                var popup_repair_confimation
                                    = new BasicPopupHandler(
                                        HandlerAction.HA_OPTION,
                                        repair_title,
                                        string.Format("Are you sure you want to spend <style=\"Accent\">{0}</style> to fully repair {1}?",
                                            StringUtil.MakeCashString(cpp.repairCost), cpp.carPart.name),
                                        "Repair",
                                        "Cancel",
                                        true);

                                yield return MachUIWindowManager.DoScreen(popup_repair_confimation);

                                // Nothing changes unless the popup returns accepted.
                                if (popup_repair_confimation.retval.Accepted())
                                {
                                    var leagueId = DORNEMEX.Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id;
                                    int bay_idx = cp.GetPlayerBayIndex(leagueId);
                                    // The repair targets the slot by part type, while the cost
                                    // shown was calculated by part id.
                                    cp.RepairCarPart(leagueId, bay_idx, cpp.carPart.partType);
                                    m_update_career_bar = true;
                                    // The half-second wait comes before the purchase sound and the
                                    // refresh.
                                    yield return new WaitForSeconds(0.5f);
                                    DORNEMEXAudio.PlayUISound(UISound.Purchase);
                                    refresh_screen();
                                }
                            }
                            else
                            {
                                var popup_repair_confimation
                                    = new BasicPopupHandler(
                                        HandlerAction.HA_OPTION,
                                        "Not Enough Money",
                                        "You do not have enough money to repair this part.",
                                        "Accept",
                                        "",
                                        true);

                                yield return MachUIWindowManager.DoScreen(popup_repair_confimation);
                            }
                        }
                        else
                        {
                            DORNEMEXAudio.PlayUISound(UISound.Bonk);
                        }
                    }
                    else if (m_input_state.ALT2_BTN)
                    {
                        // The repair-all total is checked against the player's money as a whole,
                        // not part by part.
                        var total_repair_cost = calculate_total_repair_cost();
                        if (total_repair_cost > 0)
                        {
                            var leagueId = DORNEMEX.Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id;
                            int bay_idx = cp.GetPlayerBayIndex(leagueId);
                            // Fetched before the popup; the repair loop below walks this array.
                            var installed_parts = cp.GetInstalledCarParts(leagueId, bay_idx);
                            if (total_repair_cost <= cp.GetCareerPlayerState().GetMoney())
                            {
                                var popup = "Repair All Parts?";

                                var body = string.Format(
                                    "Are you sure you want to spend <style=\"Accent\">{0}</style> to fully repair all installed parts on this vehicle?",
                                    StringUtil.MakeCashString(total_repair_cost));

                                string ok = "Repair";

                                var cancel = "Cancel";

                                var popup_repair_confimation
                                    = new BasicPopupHandler(
                                        HandlerAction.HA_OPTION,
                                        popup,
                                        body,
                                        ok,
                                        cancel,
                                        true);

                                yield return MachUIWindowManager.DoScreen(popup_repair_confimation);

                                if (popup_repair_confimation.retval.Accepted())
                                {
                                    for (int x = 0; x < installed_parts.Length; x++)
                                    {
                                        // Empty slots are skipped.
                                        if (installed_parts[x] != null)
                                        {
                                            cp.RepairCarPart(leagueId, bay_idx, installed_parts[x].partType);
                                        }
                                    }

                                    // Waits half a second, plays the purchase sound and refreshes,
                                    // just as the single repair does.
                                    m_update_career_bar = true;
                                    yield return new WaitForSeconds(0.5f);
                                    DORNEMEXAudio.PlayUISound(UISound.Purchase);
                                    refresh_screen();
                                }
                            }
                            else
                            {
                                var popup_repair_confimation
                                    = new BasicPopupHandler(
                                        HandlerAction.HA_OPTION,
                                        "Not Enough Money",
                                        "You do not have enough money to repair all installed parts.",
                                        "Accept",
                                        "",
                                        true);

                                yield return MachUIWindowManager.DoScreen(popup_repair_confimation);
                            }
                        }
                        else
                        {
                            DORNEMEXAudio.PlayUISound(UISound.Bonk);
                        }
                    }
                    else if (m_input_state.UP)
                    {
                        // The side panel is refreshed after each move so the prompts and costs
                        // follow the new selection.
                        m_screen.DoImmediateAction("SelectUp");
                        update_side_panel();
                    }
                    else if( m_input_state.DOWN )
                    {
                        m_screen.DoImmediateAction("SelectDown");
                        update_side_panel();
                    }
                }

                if( !did_yield )
                {
                    // Yields one frame per pass, so input is read once per frame.
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Returns an HA_EXIT result.
        /// </summary>
        public override Career_TabRootReturn GetExitValue()
        {
            return new Career_TabRootReturn(HandlerAction.HA_EXIT);
        }

        protected override string get_tab_name()
        {
            return "Garage";
        }

        /// <summary>
        /// True once any purchase, install or repair has happened since the last cancel_changes.
        /// </summary>
        protected override bool changes_were_made()
        {
            return m_update_career_bar;
        }

        /// <summary>
        /// Clears the change flag whatever the value of save.
        /// </summary>
        protected override IEnumerator cancel_changes(bool save)
        {
            m_update_career_bar = false;
            yield break;
        }

        /// <summary>
        /// Passes the full type name of the Career_Garage screen to the base constructor.
        /// </summary>
        public Career_GarageHandler(HandlerAction action_to_enter)
            : base(typeof(Career_Garage).ToString(), action_to_enter)
        {
        }

        private ICareerProgress get_career_progress()
        {
            return GSProxy.gameState.GetCareerProgress();
        }
    } // Career_GarageHandler
}
