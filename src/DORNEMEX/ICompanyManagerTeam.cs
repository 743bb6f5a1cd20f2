/*
 * Gets, assigns or removes a team's company manager, keyed by manager type.
 */
namespace DORNEMEX
{
    public interface ICompanyManagerTeam
    {
        ICompanyManager GetManager(CompanyManagerType type);

        void RemoveManager(CompanyManagerType type);

        void AssignManager(CompanyManagerType type, ICompanyManager manager);
    }
}
