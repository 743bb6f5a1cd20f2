/*
 * Runs the Managers tab of the career company screen: one card per started league team showing its
 * business and facility managers, plus a panel for the manager currently available for hire.
 * CareerCompany_ManagersHandler reads the career company, sorts and filters the league teams, and
 * sends them, the hireable manager and the hire-button visibility to CareerCompany_Managers
 * through named immediate actions. The handler shows a one-time tutorial, then loops over input:
 * left and right scroll the cards, ALT1 opens the hire screen when hiring is allowed, and cancel
 * backs out. After a hire it rebuilds the whole display and flags that changes were made for the
 * tab root.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

using TMPro;

using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens;
using DORNEMEX.UI.Screens.Career_TabRoot;
using DORNEMEX.UI.Screens.Popups.TutorialScreens;
using DORNEMEX.Utility;

namespace DORNEMEX.UI.Screens
{
    namespace CareerCompany_Managers
    {
        /// <summary>
        /// Screen side of the Managers tab; it only renders what the handler sends and scrolls on
        /// request.
        /// </summary>
        public class CareerCompany_Managers : AMachScreen
        {
            [SerializeField] ManagersHorizontalMenuController m_controller;
            [SerializeField] SeriesManagersCard m_button_to_dupe;
            [SerializeField] ButtonPrompt m_alt1_button;

            [Header("Manager for Hire")]
            [SerializeField] SeriesManagerInfo m_hm;
            [SerializeField] Image m_hm_header_background;
            [SerializeField] TextMeshProUGUI m_hm_header_label;
            [SerializeField] TextMeshProUGUI m_hm_cost;

            /// <summary>
            /// Card objects already created, kept across InitializeManagers calls so a refresh
            /// reuses them instead of creating a full new set.
            /// </summary>
            List<GameObject> m_visual_objects = new List<GameObject>();

            protected override void mach_init()
            {
                m_msg_handler_registry.RegisterImmediateAction<List<LeagueManagerTeam>>("InitializeManagers", init_controller);
                m_msg_handler_registry.RegisterImmediateAction<ICompanyManager>("SetManagerForHire", set_manager_for_hire);
                m_msg_handler_registry.RegisterImmediateAction<bool>("ShowAlt1Button", show_alt1_button);
                m_msg_handler_registry.RegisterImmediateAction("SelectLeft", m_controller.ScrollLeft);
                m_msg_handler_registry.RegisterImmediateAction("SelectRight", m_controller.ScrollRight);
            }

            void init_controller(List<LeagueManagerTeam> list_of_team_managers)
            {
                List<SeriesManagersCardDataElement> data_elements = new List<SeriesManagersCardDataElement>();
                for (int i = 0; i < list_of_team_managers.Count; ++i)
                {
                    data_elements.Add(make_data_element(list_of_team_managers[i]));
                }

                // Creates only the cards still missing; for example 3 existing cards and 4 leagues
                // creates one more, while 4 existing cards and 3 leagues creates none and keeps
                // the extra card.
                for (int i = m_visual_objects.Count; i < data_elements.Count; ++i)
                {
                    GameObject go = Instantiate(m_button_to_dupe.gameObject);
                    m_controller.AddButton(go);

                    m_visual_objects.Add(go);
                }

                // Reads index 0, so at least one league team is needed, and the first card starts
                // selected after every refresh.
                string start_id = data_elements[0].GetId();
                m_controller.Initialize(data_elements, start_id, m_anim_system);
            }

            SeriesManagersCardDataElement make_data_element(LeagueManagerTeam manager_team)
            {
                ICompanyManager business_manager = manager_team.teamManagers.GetManager(CompanyManagerType.BUSINESS);
                ICompanyManager facility_manager = manager_team.teamManagers.GetManager(CompanyManagerType.FACILITY);

                // Each side of the card is filled independently; a missing manager gives a null
                // photo, an empty name and zero bonuses.
                return new SeriesManagersCardDataElement(manager_team.leagueName,
                    business_manager == null ? null : business_manager.GetPhoto(),
                    business_manager == null ? "" : business_manager.GetName(),
                    business_manager == null ? 0 : CareerProgressUtil.ConvertManagerFactorToDisplayFloatPercent(business_manager.GetIncentivePayoutFactor()),
                    business_manager == null ? 0 : CareerProgressUtil.ConvertManagerFactorToDisplayFloatPercent(business_manager.GetMerchPayoutFactor()),
                    facility_manager == null ? null : facility_manager.GetPhoto(),
                    facility_manager == null ? "" : facility_manager.GetName(),
                    facility_manager == null ? 0 : CareerProgressUtil.ConvertManagerFactorToDisplayFloatPercent(facility_manager.GetPartsCostFactor()),
                    facility_manager == null ? 0 : CareerProgressUtil.ConvertManagerFactorToDisplayFloatPercent(facility_manager.GetRepairCostFactor())
                );

            }

            /// <summary>
            /// A null manager shows the "None for Hire" state; otherwise the label, bonus pair and
            /// colors follow the type, with any type other than BUSINESS shown as a facility
            /// manager.
            /// </summary>
            void set_manager_for_hire(ICompanyManager managerInfo)
            {
                if (managerInfo != null)
                {
                    if (managerInfo.GetManagerType() == CompanyManagerType.BUSINESS)
                    {
                        m_hm.SetData(true,
                            CareerManagerConstants.BUSINESS_MGR_LABEL,
                            managerInfo.GetName(),
                            CareerProgressUtil.ConvertManagerFactorToDisplayFloatPercent(managerInfo.GetIncentivePayoutFactor()),
                            CareerManagerConstants.BUSINESS_MGR_BONUS1_LABEL,
                            CareerProgressUtil.ConvertManagerFactorToDisplayFloatPercent(managerInfo.GetMerchPayoutFactor()),
                            CareerManagerConstants.BUSINESS_MGR_BONUS2_LABEL,
                            managerInfo.GetPhoto(),
                            MachStyleSupplier.careerBusinessManagerColor);
                        m_hm_header_background.color = MachStyleSupplier.careerBusinessManagerColor;
                    }
                    else
                    {
                        m_hm.SetData(true,
                            CareerManagerConstants.FACILITY_MGR_LABEL,
                            managerInfo.GetName(),
                            CareerProgressUtil.ConvertManagerFactorToDisplayFloatPercent(managerInfo.GetPartsCostFactor()),
                            CareerManagerConstants.FACILITY_MGR_BONUS1_LABEL,
                            CareerProgressUtil.ConvertManagerFactorToDisplayFloatPercent(managerInfo.GetRepairCostFactor()),
                            CareerManagerConstants.FACILITY_MGR_BONUS2_LABEL,
                            managerInfo.GetPhoto(),
                            MachStyleSupplier.careerFacilityManagerColor);
                        m_hm_header_background.color = MachStyleSupplier.careerFacilityManagerColor;
                    }
                    m_hm_cost.text = StringUtil.MakeCashString(managerInfo.GetCost());
                    m_hm_header_label.text = "Available for Hire";
                }
                else
                {
                    // Same empty state as SeriesManagerInfo.SetData(), with the header background
                    // also switched to the disabled color.
                    m_hm.SetData(false, CareerManagerConstants.NO_MGR_LABEL, "", 0, "--", 0, "--", null, MachStyleSupplier.careerManagerColorDisabled);
                    m_hm_header_background.color = MachStyleSupplier.careerManagerColorDisabled;
                    m_hm_header_label.text = "None for Hire";
                    m_hm_cost.text = "--";
                }
            }

            void show_alt1_button(bool show)
            {
                m_alt1_button.ShowImageAndText(show);
            }
        }

        /// <summary>
        /// League short name paired with that league team's manager team, one per card.
        /// </summary>
        public class LeagueManagerTeam
        { 
            public string leagueName;
            public ICompanyManagerTeam teamManagers;
        }

        /// <summary>
        /// Handler for the Managers tab, returning CareerCompany_TabRootReturn to the tab root that
        /// hosts it.
        /// </summary>
        public class CareerCompany_ManagersHandler : AMachScreenHandler<CareerCompany_TabRootReturn>
        {
            /// <summary>
            /// True while the tutorial or the hire screen is open, and reported through
            /// subscreen_popup_is_up.
            /// </summary>
            bool m_popup_is_up;
            /// <summary>
            /// Set by update_display, and checked together with ALT1 so the hire screen opens only
            /// when a hireable manager is affordable.
            /// </summary>
            bool m_can_hire;
            /// <summary>
            /// Becomes true after a visit to the hire screen and is reported as changes_were_made;
            /// cancel_changes clears it.
            /// </summary>
            bool m_update_career_bar;

            public CareerCompany_ManagersHandler() : base(typeof(CareerCompany_Managers).ToString(), HandlerAction.HA_PRESENT) { }

            protected override void mach_init()
            {
                update_display();
                base.mach_init();
            }

            protected override IEnumerator mach_update()
            {
                var cc = get_career_company();

                // The tutorial blocks the input loop until it closes, and it is marked seen so
                // later visits skip it.
                if (cc.ShouldShowTutorial(TutorialType.MANAGERS))
                {
                    m_popup_is_up = true;
                    BaseTutorialScreenHandler handler = new BaseTutorialScreenHandler("Managers", HandlerAction.HA_PRESENT);
                    yield return MachUIWindowManager.DoScreen(handler);
                    cc.NotifyTutorialSeen(TutorialType.MANAGERS);
                    m_popup_is_up = false;
                }

                bool should_exit = false;
                while (!should_exit)
                {
                    if (m_input_state.LEFT)
                    {
                        m_screen.DoImmediateAction("SelectLeft");
                    }
                    else if (m_input_state.RIGHT)
                    {
                        m_screen.DoImmediateAction("SelectRight");
                    }
                    else if (m_input_state.ALT1_BTN && m_can_hire)
                    {
                        // The hire screen runs to completion before the display is rebuilt, so
                        // cards, hire panel and m_can_hire reflect whatever it changed.
                        CareerCompany_ManagerHireHandler handler = new CareerCompany_ManagerHireHandler();
                        m_popup_is_up = true;
                        yield return MachUIWindowManager.DoScreen(handler);
                        // Set after any visit to the hire screen, even if nothing was bought.
                        m_update_career_bar = true;
                        update_display();
                        m_popup_is_up = false;
                    }
                    else if (m_input_state.CANCEL_BTN)
                    {
                        // Input is cleared before returning HA_BACK so the same cancel press is
                        // not read again.
                        ClearInput();
                        SetReturnValue(new CareerCompany_TabRootReturn(HandlerAction.HA_BACK));
                    }
                    yield return null;
                }
            }

            public override CareerCompany_TabRootReturn GetExitValue()
            {
                return new CareerCompany_TabRootReturn(HandlerAction.HA_EXIT);
            }

            protected override bool subscreen_popup_is_up()
            {
                return m_popup_is_up;
            }

            protected override string get_tab_name()
            {
                return "Managers";
            }

            protected override void child_screen_activated()
            {
                base.child_screen_activated();
            }

            protected override void child_screen_deactivated()
            {
                // Clears any pending return value when the tab loses focus.
                SetReturnValue(null);
                base.child_screen_deactivated();
            }

            protected override bool changes_were_made()
            {
                return m_update_career_bar;
            }

            protected override IEnumerator cancel_changes(bool save)
            {
                m_update_career_bar = false;
                yield break;
            }

            void update_display()
            {
                ICareerCompany cc = get_career_company();
                List<LeagueTeamSummaryData> summaries = cc.GetLeagueTeamSummaries();
                // Sorting before filtering sets the card order, so the first card shown is the
                // first started league by series relevancy.
                summaries.Sort(CareerProgressUtil.SortBySeriesRelevancy);

                List<LeagueManagerTeam> list_of_team_managers = new List<LeagueManagerTeam>();

                for (int i = 0; i < summaries.Count; ++i)
                {
                    // Leagues whose team has not started get no card.
                    if (summaries[i].IsLeagueTeamStarted())
                    {
                        LeagueId leagueId = summaries[i].GetLeagueId();
                        LeagueManagerTeam manager_team = new LeagueManagerTeam();
                        manager_team.leagueName = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(leagueId).shortName;

                        ICompanyManagerTeam team_managers = cc.GetCareerProgressByLeague(leagueId).GetCompanyManagerTeam();
                        manager_team.teamManagers = team_managers;
                        list_of_team_managers.Add(manager_team);
                    }
                }

                m_screen.DoImmediateAction("InitializeManagers", list_of_team_managers);

                //Manager Hire
                ICompanyManagerLead manager_lead = cc.GetCompanyManagerLead();

                // A missing manager lead is treated the same as having no manager for hire.
                ICompanyManager manager_for_hire = manager_lead == null ? null : manager_lead.GetHireableCompanyManager();
                m_screen.DoImmediateAction("SetManagerForHire", manager_for_hire);

                bool has_manager = manager_for_hire != null;
                int cost_to_hire = has_manager ? manager_for_hire.GetCost() : 0;
                // The check is strictly less than, so with a cost of 500 and exactly 500 money
                // hiring is not allowed and the ALT1 prompt is hidden.
                m_can_hire = has_manager && cost_to_hire < cc.GetMoney();

                m_screen.DoImmediateAction("ShowAlt1Button", m_can_hire);
            }

            ICareerCompany get_career_company()
            {
                return GSProxy.gameState.GetCareerCompany();
            }
        }
    }
}
