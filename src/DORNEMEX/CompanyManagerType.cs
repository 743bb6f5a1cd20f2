/*
 * The four company manager roles; BUSINESS is the zero default.
 */
namespace DORNEMEX
{
    public enum CompanyManagerType
    {
        BUSINESS,
        FACILITY,
        SPONSORSHIP,
        TECHNICAL
    }
}
