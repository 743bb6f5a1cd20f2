/*
 * Lets an object report whether its initialization has finished.
 */
namespace DORNEMEX
{
    public interface IInitable
    {
        bool IsInited();
    }
}
