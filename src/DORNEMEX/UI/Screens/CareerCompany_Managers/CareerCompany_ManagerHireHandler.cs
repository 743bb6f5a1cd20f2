using System;
using System.Collections;
using System.Collections.Generic;

using DORNEMEX.UI.MachUI;
using DORNEMEX.GameState;
using DORNEMEX.Utility;
using DORNEMEX.UI.Screens.Popups;

namespace DORNEMEX.UI.Screens.CareerCompany_Managers
{
	/// <summary>
	/// One carousel entry: a started league team, plus the manager of the offered type it already
	/// has, if any.
	/// </summary>
	class CompanyManagerSlotInfo
	{
		public LeagueId leagueId;
		public bool hasManager;
		public CompanyManagerType desiredType;
		public ICompanyManager companyManager;
	}

	public class CareerCompany_ManagerHireReturn : HandlerReturn
	{
		public CareerCompany_ManagerHireReturn(HandlerAction action_on_exit) : base(action_on_exit)
		{ }
	}

	public class CareerCompany_ManagerHireHandler :
		AMachScreenHandler<CareerCompany_ManagerHireReturn>
	{
		List<CompanyManagerSlotInfo> m_list_of_manager_slots;
		public CareerCompany_ManagerHireHandler() :
			base(typeof(CareerCompany_ManagerHire).ToString(), HandlerAction.HA_PRESENT)
		{ }
		protected override void mach_init()
		{
			//Career Company
			ICareerCompany htmh_ccsource = get_career_company();


			//Get Manager From Carousel
			ICompanyManager ss_manager = get_hireable_manager();

			//Send Manager for Hire to the UI
			m_screen.DoImmediateAction("SetManagerForHire", ss_manager);

			//Set the cm type to what we are trying to hire
			CompanyManagerType cm_type = ss_manager.GetManagerType();


			//Intialize my CarouselData List
			m_list_of_manager_slots = new List<CompanyManagerSlotInfo>();

			//Get all available leagues and initialize their Manager Slots
			List<LeagueTeamSummaryData> htmh_league_summaries = htmh_ccsource.GetLeagueTeamSummaries();

			// Sorted before the slots are built, so the carousel order follows
			// SortBySeriesRelevancy.
			htmh_league_summaries.Sort(CareerProgressUtil.SortBySeriesRelevancy);

			for (int ss_i = 0; ss_i < htmh_league_summaries.Count; ss_i++)
			{
				if (htmh_league_summaries[ss_i].IsLeagueTeamStarted())
				{
					LeagueId htmh_lg = htmh_league_summaries[ss_i].GetLeagueId();

					CompanyManagerSlotInfo htmh_info = new CompanyManagerSlotInfo();
					htmh_info.leagueId = htmh_lg;
					htmh_info.desiredType = cm_type;
					ICompanyManagerTeam lg_ss_manager = htmh_ccsource.GetCareerProgressByLeague(htmh_lg).GetCompanyManagerTeam();
					// A league with no manager team counts as having no manager of this type.
					htmh_info.hasManager = lg_ss_manager == null ? false : lg_ss_manager.GetManager(cm_type) != null;
					if (htmh_info.hasManager)
					{
						htmh_info.companyManager = lg_ss_manager.GetManager(cm_type);
					}
					m_list_of_manager_slots.Add(htmh_info);
				}
			}

			//Send Available League Managers to UI
			m_screen.DoImmediateAction("InitializeManagers", m_list_of_manager_slots);

			//Send the title to the UI
			m_screen.DoImmediateAction("SetTitle", string.Format("{0} Manager Hiring", CareerProgressUtil.GetManagerTypeDisplayName(cm_type)));

			//Send the Wallet info to the UI
			m_screen.DoImmediateAction("SetWallet", htmh_ccsource.GetMoney());

			// Sets the accept prompt for the initial selection. It is called again after each left
			// or right move.
			update_button_prompts();

			base.mach_init();
		}
		protected override IEnumerator mach_update()
		{
			bool should_exit = false;

			while (!should_exit)
			{
				if (m_input_state.ACCEPT_BTN)
				{
					//Get my Career Company
					ICareerCompany htmh_source = get_career_company();

					// The selected card's payload is a league id, which is used to find the
					// matching slot.
					LeagueId selected_league = m_screen.GetValue<LeagueId>("GetSelectedLeague");

					//Get Selected League
					int ind = m_list_of_manager_slots.FindIndex((CompanyManagerSlotInfo m) => { return m.leagueId == selected_league; });

					//If there is a manager present in that league
					if (ind > -1 && m_list_of_manager_slots[ind].hasManager)
					{
						//Do Popups n' Stuff

						//Get Selected Lg Info
						ILeagueInfo selected_lg_info = LeagueManager.Instance.GetLeagueInfo(selected_league);

						//Generate Message
						string message = $"Are you sure you want to fire your existing {selected_lg_info.shortName} Manager and hire this new one?";

						// The screen animates off behind the popup and back on afterwards, whether
						// or not the replacement was confirmed.
						yield return m_screen.DoAction("AnimateOff");

						//Do yes or no popup
						Popups.BasicPopup.BasicPopupHandler htmh_popupHandler = new Popups.BasicPopup.BasicPopupHandler(HandlerAction.HA_ACCEPT, "Replace Manager", message, "Confirm", "Cancel", true);
						yield return MachUIWindowManager.DoScreen(htmh_popupHandler);

						//if yes
						if (htmh_popupHandler.GetReturnValue().Accepted())
						{								
							//Fire the Old Manager
							fire_old_manager(selected_league, get_hireable_manager().GetManagerType());

							//then Hire the Manager
							hire_available_manager(selected_league);

							//Exit and Front End Knows there is a replacement
							SetReturnValue(new CareerCompany_ManagerHireReturn(HandlerAction.HA_CONFIRM));
							should_exit = true;
						}

						yield return m_screen.DoAction("AnimateOn");
					}

					//if no manager present in the league
					else
					{
						//Hire the Manager
						hire_available_manager(selected_league);

						//then accept
						SetReturnValue(new CareerCompany_ManagerHireReturn(HandlerAction.HA_ACCEPT));
						should_exit = true;
					}
				}
				else if (m_input_state.LEFT)
				{
					m_screen.DoImmediateAction("SelectLeft");
					update_button_prompts();
				}
				else if (m_input_state.RIGHT)
				{
					m_screen.DoImmediateAction("SelectRight");
					update_button_prompts();
				}
				else if (m_input_state.CANCEL_BTN)
				{
					ClearInput();
					SetReturnValue(new CareerCompany_ManagerHireReturn(HandlerAction.HA_BACK));
					should_exit = true;
				}

				yield return null;
			}
		}

		private void update_button_prompts()
		{
			LeagueId selected_league = m_screen.GetValue<LeagueId>("GetSelectedLeague");
			string button_prompt_text = m_list_of_manager_slots.Find((CompanyManagerSlotInfo cm) => { return cm.leagueId == selected_league; }).hasManager ? "Hire and Replace Current Manager" : "Hire and Assign Manager";
			m_screen.DoImmediateAction("SetAcceptButton", button_prompt_text);
		}

		private ICompanyManager get_hireable_manager()
		{
			ICompanyManagerLead out_m = get_career_company().GetCompanyManagerLead();
			return out_m != null ? out_m.GetHireableCompanyManager() : null;
		}

		private ICompanyManagerTeam get_company_manager_team_by_league(LeagueId league)
		{
			return get_career_company().GetCareerProgressByLeague(league).GetCompanyManagerTeam();
		}

		private void hire_available_manager(LeagueId desired_league)
		{
			//Get Service sources
			ICareerCompany co = get_career_company();

			//Get Manager From Carousel
			ICompanyManager man = get_hireable_manager();

			// The cost is charged to the wallet as a negative TEAM_COSTS transaction against the
			// selected league, before the manager is assigned. For example, a cost of 5000 is
			// recorded as -5000.
			co.GetWallet().AddTransaction(desired_league, -man.GetCost(), TransactionCategory.TEAM_COSTS, string.Format("Hired {0} Manager", DORNEMEX.Utility.CareerProgressUtil.GetManagerTypeDisplayName(man.GetManagerType())));


			//Note: Upon accepting the replacement, Hire and Assign, after hire manager
			get_company_manager_team_by_league(desired_league).AssignManager(man.GetManagerType(), man);
		}

		private void fire_old_manager(LeagueId desired_league, CompanyManagerType type)
		{
			// Removes only the manager of the given type.
			get_company_manager_team_by_league(desired_league).RemoveManager(type);
		}

		public override CareerCompany_ManagerHireReturn GetExitValue()
		{
			return new CareerCompany_ManagerHireReturn(HandlerAction.HA_EXIT);
		}

		private ICareerCompany get_career_company()
		{
			return GSProxy.gameState.GetCareerCompany();
		}
	}
}
