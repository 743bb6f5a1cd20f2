/*
 * Runs the career screen where the player picks a simulation driver to hire and race in their
 * place. The handler reads the active league's drivers from career progress, sorts them by rank in
 * the dirt long category, and works out the current event's pack size. It then sends the list to
 * the screen through "SetDisplay" and the player's money through "SetWallet". The screen builds
 * one menu button per driver, with the driver attached as that button's payload, and answers the
 * handler's selection, interaction and query messages. The handler's update loop turns up, down,
 * accept and cancel input into those messages, checks money against price before storing a choice,
 * and exits with a return that records whether a driver was accepted.
 */
using DORNEMEX.AudioSystem;
using DORNEMEX.Game;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Popups.BasicPopup;
using DORNEMEX.Utility;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace DORNEMEX.UI.Screens
{
    namespace Popups
    {
        namespace Career_SimDriverSelection
        {
            /// <summary>
            /// Bundles what set_display needs to build the list: the drivers in display order, the
            /// ranking category used to read each driver's rank, and the pack size that rank is
            /// scaled against for the skill grade.
            /// </summary>
            internal struct SimDriverScreenParams
            {
                public List<SimulationDriver> driverList;
                public TrackData.DriverRankingCategory currentRankingCategory;
                public int maxEventDrivers;
                public SimDriverScreenParams(List<SimulationDriver> driver_list, TrackData.DriverRankingCategory ranking_category, int max_event_drivers)
                {
                    driverList = driver_list;
                    currentRankingCategory = ranking_category;
                    maxEventDrivers = max_event_drivers;
                }
            }

            /// <summary>
            /// Screen view that turns the driver list into menu buttons. The handler below never
            /// touches these fields directly; it works only through the messages registered in
            /// mach_init.
            /// </summary>
            public class Career_SimDriverSelection : MachUI.AMachScreen
            {
                [SerializeField]
                private PopupVerticalMenuController_N19 m_list;

                [SerializeField]
                private TextMeshProUGUI m_title_text;

                [SerializeField]
                private TextMeshProUGUI m_message_text;

                [SerializeField]
                private PopupMenuButton m_button_prefab;

                [SerializeField]
                private Transform m_button_attach_point;

                [SerializeField]
                private TextMeshProUGUI m_wallet_value;

                /// <summary>
                /// Optional; activate_darkener does nothing while this is unassigned.
                /// </summary>
                [SerializeField]
                private ScreenDarkener m_screen_darkener;

                /// <summary>
                /// Same key for push and pop, so the pop in activate_darkener removes the darkener
                /// this screen pushed.
                /// </summary>
                private const string DARKENER_NAME = "SimDriverDarkener";

                private const bool IS_SKIPPABLE = false;
                private const bool IS_LOOPING = false;

                /// <summary>
                /// Registers every message the handler uses. Immediate actions run at once,
                /// "OnInteract" is a coroutine action, and the two requests return values to
                /// GetValue callers; "HowManyOptions" is answered directly by the list's own count
                /// method.
                /// </summary>
                protected override void mach_init()
                {
                    base.mach_init();

                    m_msg_handler_registry.RegisterImmediateAction<SimDriverScreenParams>("SetDisplay", set_display);
                    m_msg_handler_registry.RegisterImmediateAction("SelectUp", select_up);
                    m_msg_handler_registry.RegisterImmediateAction("SelectDown", select_down);
                    m_msg_handler_registry.RegisterImmediateAction<int>("SetWallet", set_wallet);
                    m_msg_handler_registry.RegisterImmediateAction<bool>("ActivateDarkener", activate_darkener);

                    m_msg_handler_registry.RegisterAction("OnInteract", on_interact);
                    m_msg_handler_registry.RegisterRequest<SimulationDriver>("GetSelectedOption", get_selected_option);
                    m_msg_handler_registry.RegisterRequest<int>("HowManyOptions", m_list.GetSelectableElementCount);
                    // Starts with the named darkener popped, so the screen is not dimmed until the
                    // handler asks for it.
                    activate_darkener(false);
                }

                private void select_up()
                {
                    m_list.SelectUp();
                }

                private void select_down()
                {
                    m_list.SelectDown();
                }

                /// <summary>
                /// Shows the money figure without a currency symbol, whereas each button's price
                /// goes through MakeCashString.
                /// </summary>
                private void set_wallet(int amount)
                {
                    m_wallet_value.text = StringUtil.MakeCashStringWithoutCurrencySymbol(amount);
                }

                private IEnumerator on_interact()
                {
                    yield return m_list.Interact();
                }

                /// <summary>
                /// Returns the payload that make_data_element attached to the selected button, so
                /// the handler gets the SimulationDriver object itself rather than its label.
                /// </summary>
                private SimulationDriver get_selected_option()
                {
                    return m_list.GetSelectedPayload<SimulationDriver>();
                }

                /// <summary>
                /// SetParent keeps world position by default, so local position and scale are reset
                /// afterwards and the button sits exactly at the attach point at unit scale.
                /// </summary>
                private PopupMenuButton instantiate_vertical_button()
                {
                    PopupMenuButton button = Instantiate(m_button_prefab);
                    button.transform.SetParent(m_button_attach_point);
                    button.transform.localPosition = Vector3.zero;
                    button.transform.localScale = Vector3.one;
                    return button;
                }

                /// <summary>
                /// Pairs a button label with its driver; that payload is what GetSelectedPayload
                /// later hands back.
                /// </summary>
                private PopupMenuDataElement_N19 make_data_element(SimulationDriver driver_option, string button_text)
                {
                    PopupMenuDataElement_N19 option_data = new PopupMenuDataElement_N19(button_text);

                    option_data.SetPayload(driver_option);
                    return option_data;
                }

                /// <summary>
                /// Builds buttons and data elements in two parallel lists, one pair per driver in
                /// the given order, so index i in each list belongs to the same driver when both go
                /// to the list controller.
                /// </summary>
                private void set_display(SimDriverScreenParams screen_params)
                {
                    List<PopupMenuButton> buttons = new List<PopupMenuButton>();
                    List<PopupMenuDataElement_N19> datas = new List<PopupMenuDataElement_N19>();

                    m_title_text.text = "Choose Hot Seat Driver";
                    m_message_text.text = "Select a driver to hire and race in your place.";

                    for (int i = 0; i < screen_params.driverList.Count; i++)
                    {
                        buttons.Add(instantiate_vertical_button());

                        SimulationDriver driver_option = screen_params.driverList[i];

                        string driving_style = get_driving_style_text(driver_option.GetAggressionLevel());

                        // Unnamed drivers get a position-based label; for example, the third entry
                        // (i = 2) shows as "Driver 3".
                        string driver_name = string.IsNullOrEmpty(driver_option.GetName()) ? "Driver " + (i + 1) : driver_option.GetName();

                        // The <pos=88%> TextMeshPro tag moves the price to 88 percent of the line
                        // width, so prices line up in a column. The skill grade comes from the
                        // rank in the passed category, scaled by the event's pack size.
                        string button_text = driver_name +
                            " - Skill: " + get_driving_skill_display(driver_option.GetRank(screen_params.currentRankingCategory), screen_params.maxEventDrivers) + ", " +
                            "Driving Style: " + driving_style + "<pos=88%>" +
                            StringUtil.MakeCashString(driver_option.GetPrice());

                        datas.Add(make_data_element(driver_option, button_text));
                    }

                    // The first driver's element id becomes the starting selection, so after the
                    // handler's sort the driver with the lowest rank value starts highlighted.
                    string first_id = datas[0].GetId();
                    m_list.Initialize(datas, buttons, first_id, m_anim_system);
                }

                /// <summary>
                /// Checks run in order: exactly 10 gives "Very Reckless", and above 5 gives
                /// "Reckless", which covers 6 to 9 and anything over 10. Exactly 5 gives
                /// "Moderate", 2 to 4 give "Cautious", and 1 or less gives "Very Cautious". For
                /// example, 7 fails the first test and passes the second, giving "Reckless".
                /// </summary>
                private string get_driving_style_text(int aggression_level)
                {
                    int moderate_value = 5;

                    if(aggression_level == 10)
                    {
                        return "Very Reckless";
                    }
                    else if(aggression_level > moderate_value)
                    {
                        return "Reckless";
                    }
                    else if(aggression_level == moderate_value)
                    {
                        return "Moderate";
                    }
                    else if(aggression_level > 1)
                    {
                        return "Cautious";
                    }
                    else
                    {
                        return "Very Cautious";
                    }
                }

                /// <summary>
                /// Rounds the mapped rank to an integer and checks thresholds from highest to
                /// lowest, returning the first one met. Each band runs from its threshold up to one
                /// below the next: 92 gives "A", 86 to 89 give "A-", and 21 to 30 give "D". Only
                /// exactly 20 gives "D-", and anything under 20, negatives included, gives "F".
                /// </summary>
                private string get_driving_skill_display(int rank, int pack_size)
                {
                    // Convert it for percentage
                    int display_rank = Mathf.RoundToInt(DORNEMEXMath.Map(pack_size, 0, 0, 100, rank));

                    if (display_rank >= 96)
                    {
                        return "A+";
                    }
                    else if(display_rank >= 90)
                    {
                        return "A";
                    }
                    else if(display_rank >= 86)
                    {
                        return "A-";
                    }
                    else if(display_rank >= 80)
                    {
                        return "B+";
                    }
                    else if(display_rank >= 75)
                    {
                        return "B";
                    }
                    else if(display_rank >= 70)
                    {
                        return "B-";
                    }
                    else if(display_rank >= 61)
                    {
                        return "C+";
                    }
                    else if(display_rank >= 51)
                    {
                        return "C";
                    }
                    else if(display_rank >= 41)
                    {
                        return "C-";
                    }
                    else if(display_rank >= 31)
                    {
                        return "D+";
                    }
                    else if(display_rank >= 21)
                    {
                        return "D";
                    }
                    else if (display_rank >= 20)
                    {
                        return "D-";
                    }
                    else
                    {
                        return "F";
                    }
                }

                /// <summary>
                /// The handler calls this with true before showing the can't-afford popup and with
                /// false after it closes, so each push is matched by a pop.
                /// </summary>
                private void activate_darkener(bool a)
                {
                    if (m_screen_darkener != null)
                    {
                        if (a)
                        {
                            m_screen_darkener.PushDarkener(DARKENER_NAME, false);
                        }
                        else
                        {
                            m_screen_darkener.PopDarkener(DARKENER_NAME);
                        }
                    }
                }
            }

            /// <summary>
            /// Result of the selection screen. Accepted and Canceled are always opposites, both
            /// read from the one flag set in the constructor.
            /// </summary>
            public class Career_SimDriverSelectionReturn : MachUI.HandlerReturn
            {
                private bool was_accepted = false;

                public bool Accepted()
                {
                    return was_accepted;
                }

                public bool Canceled()
                {
                    return !was_accepted;
                }

                public Career_SimDriverSelectionReturn(MachUI.HandlerAction action_on_exit, bool accepted) : base(action_on_exit)
                {
                    was_accepted = accepted;
                }
            }

            /// <summary>
            /// Feeds career data into the screen and turns player input into screen messages and a
            /// return value.
            /// </summary>
            public class Career_SimDriverSelectionHandler : MachUI.AMachScreenHandler<Career_SimDriverSelectionReturn>
            {
                public Career_SimDriverSelectionReturn retval;

                /// <summary>
                /// Returns false, so this screen opts out of the screen history system.
                /// </summary>
                protected override bool m_uses_screen_history_system
                {
                    get
                    {
                        return false;
                    }
                }

                /// <summary>
                /// Copied into the transition-off blocking flag; nothing in this class changes it
                /// from true.
                /// </summary>
                private bool m_close_darkener = true;

                public Career_SimDriverSelectionHandler(MachUI.HandlerAction action_to_enter) : base(typeof(Career_SimDriverSelection).ToString(), action_to_enter)
                { }

                /// <summary>
                /// Both screen messages are sent before base.mach_init runs.
                /// </summary>
                protected override void mach_init()
                {
                    GameState.ICareerProgress career_progress = get_career_progress();
                    LeagueId activeLeague = LeagueManager.GetCurrentLeagueId();
                    List<SimulationDriver> playable_drivers = career_progress.GetSimulationDrivers(activeLeague);
                    // Rank is always read in the dirt long category here, both for sorting and,
                    // through the params, for each button's skill grade.
                    TrackData.DriverRankingCategory current_category = (TrackData.DriverRankingCategory.DRC_DIRT_LONG);

                    // Sorts in ascending order of rank value in that category; a null on either
                    // side compares as equal. For example, ranks 3, 1, 2 end up ordered 1, 2, 3.
                    playable_drivers.Sort((SimulationDriver a, SimulationDriver b) =>
                    {
                        if (a == null || b == null)
                            return 0;
                        int rankA = a.GetRank(current_category);
                        int rankB = b.GetRank(current_category);
                        return rankA - rankB;
                    });

                    // Pack size for the active league's current singleplayer event; set_display
                    // uses it to scale each rank onto a percentage.
                    int max_pack_size = DORNEMEXOptionsHub.GetRealPackSizeForEvent(
                        career_progress.GetSeasonProgressByLeague(activeLeague).GetCurrentEventInfo(),
                        PackSizeRules.EventType.Singleplayer);

                    m_screen.DoImmediateAction<SimDriverScreenParams>("SetDisplay", new SimDriverScreenParams(playable_drivers, current_category, max_pack_size));
                    m_screen.DoImmediateAction<int>("SetWallet", career_progress.GetCareerPlayerState().GetMoney());
                    base.mach_init();
                }

                /// <summary>
                /// Polls input each pass until an accept succeeds or cancel is pressed; up and down
                /// each move the selection and then wait one frame. The checks are chained, so if
                /// several inputs are down at once, only the first of up, down, accept and cancel
                /// is handled.
                /// </summary>
                protected override IEnumerator mach_update()
                {
                    bool should_exit = false;

                    while (!should_exit)
                    {
                        if (m_input_state.UP)
                        {
                            m_screen.DoImmediateAction("SelectUp");
                            yield return null;
                        }
                        else if (m_input_state.DOWN)
                        {
                            m_screen.DoImmediateAction("SelectDown");
                            yield return null;
                        }

                        else if (m_input_state.ACCEPT_BTN)
                        {
                            ClearInput();

                            GameState.ICareerPlayerState career_save = get_career_progress().GetCareerPlayerState();
                            SimulationDriver selected = m_screen.GetValue<SimulationDriver>("GetSelectedOption");
                            // Hiring needs money at least equal to the price. With 500 money, a
                            // price of 500 passes, while a price of 501 goes to the popup branch.
                            if (career_save.GetMoney() >= selected.GetPrice())
                            {
                                // Stores the chosen driver in career progress, then sets the
                                // accept return and ends the loop.
                                get_career_progress().SetSimDriver(selected);

                                retval = new Career_SimDriverSelectionReturn(MachUI.HandlerAction.HA_ACCEPT, true);
                                should_exit = true;
                                SetReturnValue(retval);
                            }
                            else
                            {
                                // Dims the screen, plays the bonk sound, and waits for the "Not
                                // Enough Money" popup to finish before undimming. The loop keeps
                                // running afterwards, so the player can pick another driver.
                                m_screen.DoImmediateAction<bool>("ActivateDarkener", true);
                                DORNEMEXAudio.PlayUISound(UISound.Bonk);

                                IMachScreenHandler handler = new BasicPopup.BasicPopupHandler(HandlerAction.HA_PRESENT,
                                                                    "Not Enough Money",
                                                                    "You cannot afford this driver.",
                                                                    "Ok",
                                                                    "",
                                                                    true);
                                yield return MachUIWindowManager.DoScreen(handler, null);
                                m_screen.DoImmediateAction<bool>("ActivateDarkener", false);
                            }
                        }

                        else if (m_input_state.CANCEL_BTN)
                        {
                            ClearInput();
                            // Cancel leaves career progress untouched and returns HA_BACK with
                            // accepted set to false.
                            retval = new Career_SimDriverSelectionReturn(HandlerAction.HA_BACK, false);
                            should_exit = true;
                            SetReturnValue(retval);
                        }

                        else
                        {
                            // No handled input on this pass, so wait one frame before polling
                            // again.
                            yield return null;
                        }
                    }
                }

                protected override IEnumerator mach_transition_off()
                {
                    // With m_close_darkener true, transition off is told to block.
                    m_should_block_on_transtion_off = m_close_darkener;
                    yield return base.mach_transition_off();
                }

                /// <summary>
                /// Reports HA_EXIT and not accepted, so Canceled() is true for callers.
                /// </summary>
                public override Career_SimDriverSelectionReturn GetExitValue()
                {
                    return new Career_SimDriverSelectionReturn(MachUI.HandlerAction.HA_EXIT, false);
                }

                /// <summary>
                /// Reads career progress from the global game state proxy on each call rather than
                /// caching it.
                /// </summary>
                private GameState.ICareerProgress get_career_progress()
                {
                    return GameState.GSProxy.gameState.GetCareerProgress();
                }
            }
        }
    }
}
