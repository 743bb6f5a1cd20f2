/*
 * Shows a candidate company manager for hire and plays a reveal animation, driven by three
 * messages from its handler. set_manager_for_hire fills every SeriesManagerInfo card with the same
 * name, photo, colour and two percentage bonuses, choosing the bonus pair by manager type.
 * present_manager is a coroutine action, so callers can wait for the animation to end.
 * show_accept_button toggles the prompt.
 */
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.CareerCompany_Managers;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Screens.Popups.CareerCompany_NewManager
{
    public class CareerCompany_NewManager : AMachScreen
    {
        /// <summary>
        /// Every entry receives identical data.
        /// </summary>
        [SerializeField] private SeriesManagerInfo[] m_hm;
        [SerializeField] private Animator m_hm_animator;
        [SerializeField] private ButtonPrompt m_accept_button;

        protected override void mach_init()
        {
            m_msg_handler_registry.RegisterImmediateAction<bool>("ShowAcceptButton", show_accept_button);
            m_msg_handler_registry.RegisterImmediateAction<ICompanyManager>("SetManagerForHire", set_manager_for_hire);
            m_msg_handler_registry.RegisterAction("PresentManager", present_manager);
        }

        void set_manager_for_hire(ICompanyManager manager)
        {
            // Business managers show their incentive and merch payout factors. Any other type
            // falls to the facility branch, which shows parts and repair cost factors.
            if(manager.GetManagerType() == CompanyManagerType.BUSINESS)
            {
                // Each factor goes through ConvertManagerFactorToDisplayFloatPercent before
                // display, so the cards never receive the raw factor.
                Array.ForEach(m_hm, hm => hm.SetData(
                    true,
                    "Business Manager",
                    manager.GetName(),
                    Utility.CareerProgressUtil.ConvertManagerFactorToDisplayFloatPercent(manager.GetIncentivePayoutFactor()),
                    "Sponsor Goal Bonus",
                    Utility.CareerProgressUtil.ConvertManagerFactorToDisplayFloatPercent(manager.GetMerchPayoutFactor()),
                    "Merch Bonus",
                    manager.GetPhoto(),
                    MachStyleSupplier.careerBusinessManagerColor));
            }
            else
            {
                Array.ForEach(m_hm, hm => hm.SetData(
                    true,
                    "Facility Manager",
                    manager.GetName(),
                    Utility.CareerProgressUtil.ConvertManagerFactorToDisplayFloatPercent(manager.GetPartsCostFactor()),
                    "Car Part Discount",
                    Utility.CareerProgressUtil.ConvertManagerFactorToDisplayFloatPercent(manager.GetRepairCostFactor()),
                    "Repair Discount",
                    manager.GetPhoto(),
                    MachStyleSupplier.careerFacilityManagerColor));
            }
        }

        IEnumerator present_manager()
        {
            // Wraps the animator with the "VisualOnPresent" name. The coroutine finishes only when
            // the transition yields back.
            DORNEMEXAnimator m_hm_anim = new DORNEMEXAnimator(m_hm_animator, "VisualOnPresent", false);

            yield return m_anim_system.PlayTransition(m_hm_anim, false);
        }

        void show_accept_button(bool show)
        {
            // Hides or shows the whole prompt object, not just its text.
            m_accept_button.gameObject.SetActive(show);
        }
    }
}
