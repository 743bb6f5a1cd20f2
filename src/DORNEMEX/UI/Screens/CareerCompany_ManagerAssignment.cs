/*
 * Builds a postseason picker that lets the player choose one manager of a given type (or none) for
 * the current league's team, then moves managers between league teams to match that choice.
 * CareerCompany_ManagerAssignmentHandler gathers the candidates and pushes them, a title and a
 * description to the screen through named immediate actions. CareerCompany_ManagerAssignment turns
 * each candidate into a card and tags it with a manager id, or -1 for the "None" card. On accept
 * the handler reads the selected id back through the "GetSelectedManager" request and rewrites the
 * team assignments. The handler's candidate list and the screen's cards must stay in the same
 * order, because ids are matched back against that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

using TMPro;

using DORNEMEX.GameState;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens;
using DORNEMEX.UI.Screens.CareerCompany_Managers;
using DORNEMEX.Utility;


namespace DORNEMEX.UI.Screens
{
    namespace CareerCompany_ManagerAssignment
    {
        /// <summary>
        /// Screen side of the picker; it only shows cards and forwards navigation, and all changes
        /// to game state happen in the handler.
        /// </summary>
        public class CareerCompany_ManagerAssignment : AMachScreen
        {
            [SerializeField] ManagerAssignmentHorizontalMenuController m_controller;
            [SerializeField] SeriesManagerAssignmentCard m_button_to_dupe;

            [SerializeField] TextMeshProUGUI m_title;
            [SerializeField] TextMeshProUGUI m_description;

            /// <summary>
            /// Tracks whether the screen is on screen, so AnimateOn and AnimateOff play their
            /// transition only when the state actually changes.
            /// </summary>
            bool m_is_displayed = false;

            protected override void mach_init()
            {
                // Immediate actions run synchronously with a typed argument, while OnInteract and
                // the animations below are registered as coroutines.
                m_msg_handler_registry.RegisterImmediateAction<List<UnassignedManagerInfo>>("InitializeManagers", init_controller);
                m_msg_handler_registry.RegisterImmediateAction<string>("SetTitle", set_title);
                m_msg_handler_registry.RegisterImmediateAction<string>("SetDescription", set_description);
                
                m_msg_handler_registry.RegisterImmediateAction("SelectLeft", m_controller.SelectLeft);
                m_msg_handler_registry.RegisterImmediateAction("SelectRight", m_controller.SelectRight);

                m_msg_handler_registry.RegisterAction("OnInteract", on_interact);

                m_msg_handler_registry.RegisterAction("AnimateOff", animate_off);
                m_msg_handler_registry.RegisterAction("AnimateOn", animate_on);

                // Returns the int payload of the highlighted card: a manager id, or -1 for the
                // "None" card.
                m_msg_handler_registry.RegisterRequest<int>("GetSelectedManager", m_controller.GetSelectedPayload<int>);
            }

            IEnumerator on_interact()
            {
                yield return m_controller.Interact();
            }

            protected override IEnumerator mach_transition_on()
            {
                yield return base.mach_transition_on();
                // Set only after the base transition completes, so a later AnimateOff sees the
                // screen as displayed and plays its exit animation.
                m_is_displayed = true;
            }

            IEnumerator animate_off()
            {
                // A second AnimateOff in a row does nothing, because the flag is already false.
                if (m_is_displayed)
                {
                    yield return AnimationHelper.MaybePlayAnimation(m_anim_system, this, "ScreenTransitionOff");
                    m_is_displayed = false;
                }
            }

            IEnumerator animate_on()
            {
                if (!m_is_displayed)
                {
                    yield return AnimationHelper.MaybePlayAnimation(m_anim_system, this, "ScreenTransitionOn");
                    m_is_displayed = true;
                }
            }

            void init_controller(List<UnassignedManagerInfo> unassignedManagers)
            {
                List<SeriesManagerAssignmentCardDataElement> data_elements = new List<SeriesManagerAssignmentCardDataElement>();
                for (int i = 0; i < unassignedManagers.Count; ++i)
                {
                    // An entry with no manager is the "None" option and becomes a disabled card
                    // that still carries its isCurrent flag.
                    if (unassignedManagers[i].managerInfo != null)
                        data_elements.Add(make_data_element(unassignedManagers[i]));
                    else
                        data_elements.Add(make_empty_data_element(unassignedManagers[i].isCurrent));
                }

                for (int i = 0; i < data_elements.Count; ++i)
                {
                    // A fresh copy of the template card is created for each data element on every
                    // call, and the controller receives them before Initialize.
                    GameObject go = Instantiate(m_button_to_dupe.gameObject);
                    m_controller.AddButton(go);
                }

                // Reads index 0, so the list needs at least one entry; the first card starts
                // selected.
                string start_id = data_elements[0].GetId();
                m_controller.Initialize(data_elements, start_id, m_anim_system);
            }

            SeriesManagerAssignmentCardDataElement make_data_element(UnassignedManagerInfo unassignedManagerInfo)
            {
                bool is_current = unassignedManagerInfo.isCurrent;
                ICompanyManager managerInfo = unassignedManagerInfo.managerInfo;

                CompanyManagerType manager_type = managerInfo.GetManagerType();
                // Any type other than BUSINESS is shown with facility figures, so value1 and
                // value2 come from parts and repair costs instead of incentive and merch payouts.
                float value1 = manager_type == CompanyManagerType.BUSINESS ? managerInfo.GetIncentivePayoutFactor() : managerInfo.GetPartsCostFactor();
                float value2 = manager_type == CompanyManagerType.BUSINESS ? managerInfo.GetMerchPayoutFactor() : managerInfo.GetRepairCostFactor();

                SeriesManagerAssignmentCardDataElement data_element = new SeriesManagerAssignmentCardDataElement
                (
                    true,
                    is_current,
                    managerInfo.GetPhoto(),
                    managerInfo.GetName(),
                    CareerProgressUtil.ConvertManagerFactorToDisplayFloatPercent(value1),
                    manager_type == CompanyManagerType.BUSINESS ? CareerManagerConstants.BUSINESS_MGR_BONUS1_LABEL : CareerManagerConstants.FACILITY_MGR_BONUS1_LABEL,
                    CareerProgressUtil.ConvertManagerFactorToDisplayFloatPercent(value2),
                    manager_type == CompanyManagerType.BUSINESS ? CareerManagerConstants.BUSINESS_MGR_BONUS2_LABEL : CareerManagerConstants.FACILITY_MGR_BONUS2_LABEL,
                    manager_type == CompanyManagerType.BUSINESS ? MachStyleSupplier.careerBusinessManagerColor : MachStyleSupplier.careerFacilityManagerColor
                );
                // The manager id is the payload that GetSelectedManager returns and that the
                // handler looks up in its candidate list.
                data_element.SetPayload(managerInfo.GetId());

                return data_element;
            }

            SeriesManagerAssignmentCardDataElement make_empty_data_element(bool isCurrent)
            {
                bool is_current = isCurrent;
                SeriesManagerAssignmentCardDataElement data_element = new SeriesManagerAssignmentCardDataElement
                (
                    false,
                    is_current,
                    null,
                    "None",
                    0,
                    "",
                    0,
                    "",
                    MachStyleSupplier.careerManagerColorDisabled
                );
                // -1 is the sentinel the handler checks with "manager_id > -1" to detect that
                // "None" was chosen.
                data_element.SetPayload(-1);
                return data_element;
            }

            void set_title(string t)
            {
                m_title.text = t;
            }

            void set_description(string t)
            {
                m_description.text = t;
            }
        }

        /// <summary>
        /// One candidate row: managerInfo is null for the "None" entry, and isCurrent marks the
        /// entry tied to the current league.
        /// </summary>
        public class UnassignedManagerInfo
        {
            public bool isCurrent;
            public ICompanyManager managerInfo;
        }

        /// <summary>
        /// Result of the picker; accepted is true only on the accept path, and GetExitValue reports
        /// it as canceled.
        /// </summary>
        public class CareerCompany_ManagerAssignmentReturn : HandlerReturn
        {
            private bool was_accepted;

            public bool Accepted() { return was_accepted; }
            public bool Canceled() { return !was_accepted; }

            public CareerCompany_ManagerAssignmentReturn(HandlerAction action_on_exit, bool accepted) : base(action_on_exit)
            {
                was_accepted = accepted;
            }
        }

        /// <summary>
        /// Drives the picker for one manager type: it builds the candidates, relays input to the
        /// screen and applies the chosen assignment.
        /// </summary>
        public class CareerCompany_ManagerAssignmentHandler : AMachScreenHandler<CareerCompany_ManagerAssignmentReturn>
        {
            CompanyManagerType m_manager_type;
            List<UnassignedManagerInfo> m_unassigned_managers;
            bool m_current_found;

            /// <summary>
            /// The screen is identified by the full type name of CareerCompany_ManagerAssignment.
            /// </summary>
            public CareerCompany_ManagerAssignmentHandler(CompanyManagerType managerType) : base(typeof(CareerCompany_ManagerAssignment).ToString(), HandlerAction.HA_PRESENT)
            {
                m_manager_type = managerType;
            }

            protected override void mach_init()
            {
                var cc = get_career_company();

                // The unassigned postseason managers filter the loop below: a team's manager
                // becomes a candidate only if this list contains it.
                List<ICompanyManager> unassigned = CareerProgressUtil.GetUnassignedPostseasonManagers(m_manager_type);

                m_unassigned_managers = new List<UnassignedManagerInfo>();
                m_current_found = false;

                var progresses = cc.GetCareerProgresses();
                for (int i = 0; i < progresses.Count; ++i)
                {
                    DORNEMEX.GameState.ICareerProgress progress = progresses[i];
                    ICompanyManagerTeam team = progress.GetCompanyManagerTeam();
                    if (team != null)
                    {
                        ICompanyManager manager = team.GetManager(m_manager_type);
                        if (manager != null && unassigned.Contains(manager))
                        {
                            UnassignedManagerInfo mi = new UnassignedManagerInfo();
                            // Compares the progress's league with the current league, so at most
                            // one candidate per league can be flagged; the cast requires each
                            // progress to be a CareerProgress.
                            mi.isCurrent = ((CareerProgress)progress).GetLeague() == LeagueManager.GetCurrentLeagueId();
                            mi.managerInfo = manager;
                            m_unassigned_managers.Add(mi);

                            // Records whether the current league's team already holds a candidate,
                            // which decides both the "None" card's flag and whether choosing
                            // "None" unassigns anyone.
                            m_current_found = m_current_found || mi.isCurrent;
                        }
                    }
                }

                // The "None" entry is added only when more plans are left than there are
                // candidates; for example 3 plans and 2 candidates gives 3 > 2, so a third "None"
                // card is appended at the end of the list.
                if(CareerProgressUtil.GetPostseasonPlansLeftToEnactCount() > m_unassigned_managers.Count)
                {
                    //There are plans left to enact, add an item to display 'None' as an option
                    UnassignedManagerInfo mi = new UnassignedManagerInfo();
                    // "None" is marked current only when no candidate belongs to the current
                    // league, meaning the current team has no manager of this type among the
                    // candidates.
                    mi.isCurrent = !m_current_found;
                    mi.managerInfo = null;
                    m_unassigned_managers.Add(mi);
                }

                m_screen.DoImmediateAction("InitializeManagers", m_unassigned_managers);
                m_screen.DoImmediateAction("SetTitle", string.Format("{0} Manager Assignment", CareerProgressUtil.GetManagerTypeDisplayName(m_manager_type)));
                m_screen.DoImmediateAction("SetDescription", string.Format("Select a <style=\"Accent\">{0} manager</style> to assign to this team.", CareerProgressUtil.GetManagerTypeDisplayName(m_manager_type)));

                base.mach_init();
            }

            protected override IEnumerator mach_update()
            {
                bool should_exit = false;
                while (!should_exit)
                {
                    if (m_input_state.ACCEPT_BTN)
                    {
                        // Any id other than -1 is a real manager's id taken from a card built from
                        // m_unassigned_managers.
                        int manager_id = m_screen.GetValue<int>("GetSelectedManager");
                        if (manager_id > -1)
                        {
                            // The matching entry is moved onto the current league's team by
                            // assign_manager.
                            UnassignedManagerInfo mi = m_unassigned_managers.Find(m => m.managerInfo.GetId() == manager_id);
                            LeagueId currentLeague = LeagueManager.GetCurrentLeagueId();
                            assign_manager(mi.managerInfo, currentLeague);
                        }
                        else if(m_current_found)
                        {
                            //if 'None' was selected, unassign the current one
                            ICareerCompany cc = get_career_company();
                            // The current league's manager of this type is captured before
                            // removal, so it can be handed to another league.
                            ICompanyManagerTeam current_managerTeam = cc.GetCurrentCareerProgress().GetCompanyManagerTeam();
                            ICompanyManager current_manager = current_managerTeam.GetManager(m_manager_type);

                            LeagueBundle<PostSeasonStatus> pss = cc.GetAllPostSeasonStatus();
                            List<LeagueId> league_order = LeagueManager.GetOrderedLeagues();
                            // Walks the leagues in their set order and gives the removed manager
                            // to the first planned, not yet complete league whose team has no
                            // manager of this type; only one team receives it.
                            for (int i = 0; i < league_order.Count; ++i)
                            {
                                PostSeasonStatus status = pss.GetByLeague(league_order[i]);
                                if (status.isPlanned && status.state != PostSeasonState.PSS_COMPLETE)
                                {
                                    ICompanyManagerTeam desiredManagerTeam = cc.GetCareerProgressByLeague(league_order[i]).GetCompanyManagerTeam();

                                    if (desiredManagerTeam.GetManager(m_manager_type) == null)
                                    {
                                        desiredManagerTeam.AssignManager(m_manager_type, current_manager);
                                        break;
                                    }
                                }
                            }

                            // Runs whether or not a receiving team was found, so the current team
                            // ends up without this manager type either way.
                            current_managerTeam.RemoveManager(m_manager_type);
                        }

                        // Reached on every accept, including "None" when the current league had no
                        // candidate, in which case nothing is changed.
                        SetReturnValue(new CareerCompany_ManagerAssignmentReturn(HandlerAction.HA_ACCEPT, true));
                        should_exit = true;
                    }
                    else if (m_input_state.LEFT)
                    {
                        m_screen.DoImmediateAction("SelectLeft");
                    }
                    else if (m_input_state.RIGHT)
                    {
                        m_screen.DoImmediateAction("SelectRight");
                    }
                    yield return null;
                }
            }

            /// <summary>
            /// Leaving without accepting reports HA_EXIT with accepted false, so Canceled() returns
            /// true.
            /// </summary>
            public override CareerCompany_ManagerAssignmentReturn GetExitValue()
            {
                return new CareerCompany_ManagerAssignmentReturn(HandlerAction.HA_EXIT, false);
            }

            /// <summary>
            /// Puts a manager on the desiredLeague team by swapping it with that team's current
            /// holder, then calls StashManager with the chosen manager whether or not anything
            /// moved.
            /// </summary>
            void assign_manager(ICompanyManager manager, LeagueId desiredLeague)
            {
                var cc = get_career_company();
                ICompanyManagerTeam desiredManagerTeam = cc.GetCareerProgressByLeague(desiredLeague).GetCompanyManagerTeam();
                // If the desired team already holds this manager, no teams change and only the
                // stash call runs.
                if (desiredManagerTeam.GetManager(m_manager_type) != manager)
                {
                    var progresses = cc.GetCareerProgresses();
                    ICompanyManagerTeam current_managerTeam = null;

                    // Finds the team that currently holds the manager; current_managerTeam is
                    // reset to null after each miss, so after the loop it is either that team or
                    // null.
                    for (int i = 0; i < progresses.Count; ++i)
                    {
                        current_managerTeam = progresses[i].GetCompanyManagerTeam();
                        if (current_managerTeam != null && current_managerTeam.GetManager(m_manager_type) == manager)
                        {
                            break;
                        }
                        current_managerTeam = null;
                    }

                    // The manager is taken off its old team before the swap, which frees that slot
                    // for the desired team's previous manager.
                    current_managerTeam.RemoveManager(m_manager_type);

                    // For example, if league A holds manager X and league B holds Y, choosing X
                    // for B moves Y to A and X to B; if B had no manager, A is simply left empty.
                    if (desiredManagerTeam.GetManager(m_manager_type) != null)
                    {
                        current_managerTeam.AssignManager(m_manager_type, desiredManagerTeam.GetManager(m_manager_type));
                        desiredManagerTeam.RemoveManager(m_manager_type);
                    }

                    desiredManagerTeam.AssignManager(m_manager_type, manager);
                }

                // Runs on both paths of the check above, including when no reassignment was
                // needed.
                cc.GetCompanyManagerLead().StashManager(manager);
            }

            private ICareerCompany get_career_company()
            {
                return GSProxy.gameState.GetCareerCompany();
            }
        }
    }
}
