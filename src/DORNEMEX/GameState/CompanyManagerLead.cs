/*
 * Decides which company manager, if any, can be offered for hire, and keeps a list of stashed
 * managers. The schedule proposes a candidate from the wallet's total earnings. Every valid league
 * is then scanned, and the candidate is withdrawn if an unlocked league with a career in progress
 * already holds it in the slot for its type. Stashed managers build up until ClearManagerStash
 * empties the list.
 */
using System.Collections.Generic;
using DORNEMEX.GameData;
using DORNEMEX.Types;

namespace DORNEMEX.GameState
{
    public class CompanyManagerLead : ICompanyManagerLead
    {
        private CompanyManagerSchedule m_schedule;

        private IWalletReader m_wallet;

        private ICareerProgressSupplier m_career_progress_supplier;

        private List<ICompanyManager> m_stashed_company_managers;

        ICompanyManager ICompanyManagerLead.GetHireableCompanyManager()
        {
            ICompanyManager company_manager = m_schedule.GetScheduledManager(m_wallet.GetTotalEarnings());

            //Early out if there's no available manager
            if (company_manager == null)
            {
                return null;
            }

            //Search all the leagues for our manager team to see if the selected manager is already assigned to a team!
            LeagueManager.ForAllValidLeagues((league_id) =>
            {
                // Once a league has claimed the candidate it is set to null, and this check makes
                // the remaining leagues skip their lookups.
                if (company_manager == null)
                {
                    return;
                }

                ILeagueInfo league = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(league_id);

                if (!InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.LeagueIsUnlocked(league))
                {
                    return;
                }

                ICareerProgress career_progress = m_career_progress_supplier.GetCareerProgress(league_id);

                if (career_progress == null)
                {
                    return;
                }

                if (!career_progress.IsCareerInProgress())
                {
                    return;
                }

                ICompanyManager assigned_manager = career_progress.GetCompanyManagerTeam().GetManager(company_manager.GetManagerType());

                // A match needs the same id, and it is looked for only in the candidate's own type
                // slot.
                if (assigned_manager != null &&
                    assigned_manager.GetId() == company_manager.GetId())
                {
                    company_manager = null;
                }
            });

            return company_manager;
        }

        List<ICompanyManager> ICompanyManagerLead.GetStashedManagers()
        {
            // Returns the live list, so changes the caller makes to it change the stash.
            return m_stashed_company_managers;
        }

        void ICompanyManagerLead.StashManager(ICompanyManager manager)
        {
            // There is no duplicate check, so stashing the same manager twice gives two entries.
            m_stashed_company_managers.Add(manager);
        }

        public void ClearManagerStash()
        {
            m_stashed_company_managers.Clear();
        }

        public CompanyManagerLead(CompanyManagerSchedule schedule, IWalletReader wallet, ICareerProgressSupplier career_progress_supplier)
        {
            // The schedule's ids are initialised once here, before any candidate id is compared
            // through this lead.
            schedule.InitManagerIds();

            m_schedule = schedule;
            m_wallet = wallet;
            m_career_progress_supplier = career_progress_supplier;

            m_stashed_company_managers = new List<ICompanyManager>();
        }
    }
}
