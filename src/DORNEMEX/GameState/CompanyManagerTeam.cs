/*
 * Holds one business and one facility manager slot for a career and saves them as a pair of
 * manager ids. GetSaveData writes each slot's id, or -1 when the slot is empty, into a private
 * serializable record. NotifyLoad accepts only that record type back, looks each non-negative id
 * up in the game's company manager schedule and fills the matching slot.
 */
using DORNEMEX.GameData;
using DORNEMEX.Types;
using System;

namespace DORNEMEX.GameState
{
    public class CompanyManagerTeam : ICompanyManagerTeam
    {
        [Serializable]
        private class CompanyManagerTeamSaveable
        {
            public int businessManagerId;
            public int facilityManagerId;
        }

        private ICompanyManager m_business_manager;
        private ICompanyManager m_facility_manager;

        /// <summary>
        /// Any type other than BUSINESS or FACILITY yields null here, and AssignManager and
        /// RemoveManager do nothing for it.
        /// </summary>
        ICompanyManager ICompanyManagerTeam.GetManager(CompanyManagerType type)
        {
            switch (type)
            {
                case CompanyManagerType.BUSINESS:
                    return m_business_manager;
                case CompanyManagerType.FACILITY:
                    return m_facility_manager;
                default:
                    return null;
            }
        }

        void ICompanyManagerTeam.AssignManager(CompanyManagerType type, ICompanyManager manager)
        {
            switch (type)
            {
                case CompanyManagerType.BUSINESS:
                    m_business_manager = manager;
                    break;
                case CompanyManagerType.FACILITY:
                    m_facility_manager = manager;
                    break;
            }
        }

        void ICompanyManagerTeam.RemoveManager(CompanyManagerType type)
        {
            switch(type)
            {
                case CompanyManagerType.BUSINESS:
                    m_business_manager = null;
                    break;
                case CompanyManagerType.FACILITY:
                    m_facility_manager = null;
                    break;
            }
        }

        /// <summary>
        /// The returned object must be passed back to NotifyLoad unchanged, because loading rejects
        /// any other type.
        /// </summary>
        public object GetSaveData()
        {
            CompanyManagerTeamSaveable saveable = new CompanyManagerTeamSaveable();
            saveable.businessManagerId = m_business_manager != null ? m_business_manager.GetId() : -1;
            saveable.facilityManagerId = m_facility_manager != null ? m_facility_manager.GetId() : -1;

            return saveable;
        }

        public bool NotifyLoad(object data)
        {
            CompanyManagerTeamSaveable saveable = null;
            // Any other object, including null, makes the load return false and leaves both slots
            // untouched.
            if(data is CompanyManagerTeamSaveable)
            {
                saveable = (CompanyManagerTeamSaveable)data;
            }
            else
            {
                return false;
            }

            if (saveable != null)
            {
                ICompanyManagerList schedule = GameDataManager.Instance.miscCareerData.GetCompanyManagerSchedule();

                // A -1 id skips the lookup, so the slot keeps whatever it held before the load
                // instead of being cleared.
                if (saveable.businessManagerId >= 0)
                {
                    ICompanyManager manager = schedule.GetCompanyManagerById(saveable.businessManagerId);

                    // The business slot is filled only if the looked-up manager reports BUSINESS
                    // type.
                    if (manager.GetManagerType() == CompanyManagerType.BUSINESS)
                    {
                        m_business_manager = manager;
                    }
                }
                if (saveable.facilityManagerId >= 0)
                {
                    // The facility slot takes the looked-up manager with no type check.
                    ICompanyManager manager = schedule.GetCompanyManagerById(saveable.facilityManagerId);

                    m_facility_manager = manager;
                }
            }

            return true;
        }
    }
}
