/*
 * Builds the manager-hiring view from messages sent by CareerCompany_ManagerHireHandler: a
 * carousel with one card per league slot, a card for the manager on offer, a title, the wallet and
 * the accept prompt. InitializeManagers turns each CompanyManagerSlotInfo into a card whose
 * payload is its LeagueId, and GetSelectedLeague hands that payload back for the currently
 * selected card. m_is_displayed is the only state shared between the transition and the
 * AnimateOn/AnimateOff coroutines, so each animation plays only when the visible state actually
 * changes.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.MachUI;
using DORNEMEX.Utility;

namespace DORNEMEX.UI.Screens.CareerCompany_Managers
{
	public class CareerCompany_ManagerHire : AMachScreen
	{
        //Manager carousel and manager info
		[SerializeField] ManagerHireHorizontalMenuController m_controller = null;
		/// <summary>
		/// Template card; one clone of its GameObject is made per slot in init_controller.
		/// </summary>
		[SerializeField] SeriesManagerHireCard m_button_to_dupe = null;
		[SerializeField] TextMeshProUGUI m_title = null;
		[SerializeField] TextMeshProUGUI m_wallet_text = null;
		[SerializeField] ButtonPrompt m_accept_button = null;

		[Header("Manager for Hire")]
		[SerializeField] SeriesManagerInfo m_hm;
		[SerializeField] Image m_hm_header_background;
		[SerializeField] TextMeshProUGUI m_hm_cost;

		/// <summary>
		/// Becomes true only once the base transition-on has finished, and from then on is flipped
		/// by animate_off and animate_on.
		/// </summary>
		bool m_is_displayed = false;

		protected override void mach_init()
		{
			// Immediate actions run synchronously, while the RegisterAction entries are coroutines
			// that the handler yields on through DoAction.
			m_msg_handler_registry.RegisterImmediateAction<List<CompanyManagerSlotInfo>>("InitializeManagers", init_controller);
			m_msg_handler_registry.RegisterImmediateAction<ICompanyManager>("SetManagerForHire", set_manager_for_hire);
			m_msg_handler_registry.RegisterImmediateAction<string>("SetAcceptButton", set_accept_button_text);
			m_msg_handler_registry.RegisterImmediateAction<string>("SetTitle", set_title);
			m_msg_handler_registry.RegisterImmediateAction<int>("SetWallet", set_wallet);
			m_msg_handler_registry.RegisterImmediateAction("SelectLeft", m_controller.SelectLeft);
			m_msg_handler_registry.RegisterImmediateAction("SelectRight", m_controller.SelectRight);
			m_msg_handler_registry.RegisterAction("OnInteract", on_interact);
			m_msg_handler_registry.RegisterAction("AnimateOff", animate_off);
			m_msg_handler_registry.RegisterAction("AnimateOn", animate_on);
			// Returns the LeagueId payload that make_data_element attached to the currently
			// selected card.
			m_msg_handler_registry.RegisterRequest("GetSelectedLeague", m_controller.GetSelectedPayload<LeagueId>);
		}

		IEnumerator on_interact()
		{
			yield return m_controller.Interact();
		}

		protected override IEnumerator mach_transition_on()
		{
			yield return base.mach_transition_on();
			m_is_displayed = true;
		}

		IEnumerator animate_off()
		{
			// For the handler's sequence AnimateOff, popup, AnimateOn, the hide plays once and the
			// show plays once; a second AnimateOff while already hidden does nothing.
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

		private void init_controller(List<CompanyManagerSlotInfo> managerList)
		{
			// Data elements are built first, and then one button clone is added per element, so
			// the button count always equals the data count.
			List<SeriesManagerHireCardDataElement> htmh_data_elements = new List<SeriesManagerHireCardDataElement>();

			for (int i = 0; i < managerList.Count; i++)
			{
				htmh_data_elements.Add(make_data_element(managerList[i]));
			}

			for (int i = 0; i < htmh_data_elements.Count; i++)
			{
				GameObject htmf_local = GameObject.Instantiate(m_button_to_dupe.gameObject);
				m_controller.AddButton(htmf_local);
			}

			// The first slot starts selected, so the list needs at least one entry; the handler
			// only adds leagues whose team has started.
			string htmf_starting_name = htmh_data_elements[0].GetId();

			m_controller.Initialize(htmh_data_elements, htmf_starting_name, m_anim_system);
		}

		private SeriesManagerHireCardDataElement make_data_element(CompanyManagerSlotInfo cmi)
		{
			ILeagueInfo lg_info = LeagueManager.Instance.GetLeagueInfo(cmi.leagueId);
			float incentive_payout_factor = 0f;
			float merch_payout_factor = 0f;
			// With no manager, both factors stay 0, the photo is null and the name is empty.
			if (cmi.hasManager == true)
			{
				// For a BUSINESS slot the two numbers are the incentive and merch factors; for any
				// other type they are the parts and repair cost factors, and the labels are picked
				// by the same test.
				incentive_payout_factor = cmi.desiredType == CompanyManagerType.BUSINESS ? cmi.companyManager.GetIncentivePayoutFactor() : cmi.companyManager.GetPartsCostFactor();
				merch_payout_factor = cmi.desiredType == CompanyManagerType.BUSINESS ? cmi.companyManager.GetMerchPayoutFactor() : cmi.companyManager.GetRepairCostFactor();

				incentive_payout_factor = CareerProgressUtil.ConvertManagerFactorToDisplayFloatPercent(incentive_payout_factor);
				merch_payout_factor = CareerProgressUtil.ConvertManagerFactorToDisplayFloatPercent(merch_payout_factor);
			}

			SeriesManagerHireCardDataElement htmh_element =
				new SeriesManagerHireCardDataElement(lg_info.shortName,
											lg_info.logo,
											cmi.hasManager,
											cmi.hasManager ? cmi.companyManager.GetPhoto() : null,
											cmi.hasManager ? cmi.companyManager.GetName() : "",
											incentive_payout_factor,
											cmi.desiredType == CompanyManagerType.BUSINESS ? "Sponsor Goal Bonus" : "Car Part Discount",
											merch_payout_factor,
											cmi.desiredType == CompanyManagerType.BUSINESS ? "Merch Bonus" : "Repair Discount");

			// This payload is what GetSelectedLeague reads back to find the chosen league.
			htmh_element.SetPayload(cmi.leagueId);
			return htmh_element;
		}
		/// <summary>
		/// A null manager shows a disabled "No Manager Available" card with "--" stats and cost;
		/// any type other than BUSINESS is shown as a Facility Manager.
		/// </summary>
		private void set_manager_for_hire(ICompanyManager manager)
		{
			if (manager != null)
			{
				if (manager.GetManagerType() == CompanyManagerType.BUSINESS)
				{
					m_hm.SetData(true, "Business Manager", manager.GetName(), CareerProgressUtil.ConvertManagerFactorToDisplayFloatPercent(manager.GetIncentivePayoutFactor()), "Sponsor Goal Bonus", CareerProgressUtil.ConvertManagerFactorToDisplayFloatPercent(manager.GetMerchPayoutFactor()), "Merch Bonus", manager.GetPhoto(), MachStyleSupplier.careerBusinessManagerColor);
					m_hm_header_background.color = MachStyleSupplier.careerBusinessManagerColor;
				}
				else
				{
					m_hm.SetData(true, "Facility Manager", manager.GetName(), CareerProgressUtil.ConvertManagerFactorToDisplayFloatPercent(manager.GetPartsCostFactor()), "Car Part Discount", CareerProgressUtil.ConvertManagerFactorToDisplayFloatPercent(manager.GetRepairCostFactor()), "Repair Discount", manager.GetPhoto(), MachStyleSupplier.careerFacilityManagerColor);
					m_hm_header_background.color = MachStyleSupplier.careerFacilityManagerColor;
				}
				// The cost is shown with a currency symbol, while the wallet in set_wallet is
				// shown without one.
				m_hm_cost.text = StringUtil.MakeCashString(manager.GetCost());
			}
			else
			{
				m_hm.SetData(true, "No Manager Available", "", 0f, "--", 0f, "--", null, MachStyleSupplier.careerManagerColorDisabled);
				m_hm_header_background.color = MachStyleSupplier.careerManagerColorDisabled;
				m_hm_cost.text = "--";
			}
		}

		private void set_title(string title)
		{
			m_title.text = title;
		}

		private void set_wallet(int money)
		{
			m_wallet_text.text = StringUtil.MakeCashStringWithoutCurrencySymbol(money);
		}

		private void set_accept_button_text(string text)
		{
			m_accept_button.SetButtonPromptText(text);
		}
	}
}
