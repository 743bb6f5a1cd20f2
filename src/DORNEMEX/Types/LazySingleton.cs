namespace DORNEMEX.Types
{
    /// <summary>
    /// Singleton that may be asked for before its owner constructs it; the first use of Instance
    /// then creates it.
    /// </summary>
    public abstract class LazySingleton<T> : BaseSingleton<T> where T : class
    {
        protected LazySingleton(BaseSingletonFlags flags)
            : base(flags)
        {
        }

        protected LazySingleton()
        {
        }
    }
}
