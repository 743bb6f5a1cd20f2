/*
 * Looks up a company manager by its integer id.
 */
namespace DORNEMEX
{
    public interface ICompanyManagerList
    {
        ICompanyManager GetCompanyManagerById(int id);
    }
}
