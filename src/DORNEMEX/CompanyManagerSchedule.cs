/*
 * Maps earnings thresholds to company managers. Each entry pairs a minimum earnings value with a
 * manager, and lookups go either by earnings or by an id taken from list position.
 */
using System.Collections.Generic;

using UnityEngine;

namespace DORNEMEX
{
    [CreateAssetMenu(fileName = "CompanyManagerSchedule.asset", menuName = "DORNEMEX/Career/Company Manager Schedule")]
    public class CompanyManagerSchedule : ScriptableObject, ICompanyManagerList
    {
        [System.Serializable]
        public class Entry
        {
            public int earnings;
            public ABaseCompanyManagerInfo manager;
        }

        [SerializeField]
        private List<Entry> m_schedule;

        /// <summary>
        /// Scans from the last entry backward and returns the first whose threshold the earnings
        /// meet, so entries must be in ascending threshold order. With thresholds 0, 1000 and 5000,
        /// earnings of 3000 return the 1000 entry; earnings below every threshold give null.
        /// </summary>
        public ICompanyManager GetScheduledManager(int earnings)
        {
            for (int i = m_schedule.Count - 1; i >= 0; i--)
            {
                var e = m_schedule[i];
                if (earnings >= e.earnings)
                {
                    return e.manager;
                }
            }
            return null;
        }

        /// <summary>
        /// Ids are list positions, so this must run before lookups by id mean anything, and
        /// reordering the list changes every later id.
        /// </summary>
        public void InitManagerIds()
        {
            for (int i = 0; i < m_schedule.Count; i++)
            {
                m_schedule[i].manager.SetId(i);
            }
        }

        ICompanyManager ICompanyManagerList.GetCompanyManagerById(int id)
        {
            var entry = m_schedule.Find((Entry e) => ((ICompanyManager)e.manager).GetId() == id);
            return (entry == null) ? null : entry.manager;
        }
    }
}
