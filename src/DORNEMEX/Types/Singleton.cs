namespace DORNEMEX.Types
{
    /// <summary>
    /// Singleton created by plain new, either by its owner or on first use of Instance.
    /// </summary>
    public abstract class Singleton<T> : BaseSingleton<T> where T : class
    {
        protected Singleton(BaseSingletonFlags flags)
            : base(flags)
        {
        }

        protected Singleton()
        {
        }
    }
}
