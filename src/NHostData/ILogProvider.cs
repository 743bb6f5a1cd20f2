/*
 * Accepts log strings and a request to terminate abnormally.
 */
namespace NHostData
{
    public interface ILogProvider
    {
        void LogString(string s);
        void AbnormallyTerminate();
    }
}
