/*
 * Supplies a hireable company manager and holds stashed managers through StashManager and
 * GetStashedManagers.
 */
using System.Collections.Generic;

namespace DORNEMEX
{
    public interface ICompanyManagerLead
    {
        ICompanyManager GetHireableCompanyManager();

        List<ICompanyManager> GetStashedManagers();

        void StashManager(
            ICompanyManager manager
        );
    }
}
