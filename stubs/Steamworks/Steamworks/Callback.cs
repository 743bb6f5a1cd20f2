// Stand-in for Steamworks' Callback<T>: a handler for a broadcast Steam event. With no Steam
// client nothing is broadcast, so a registered handler is kept and never called.
namespace Steamworks
{
    public sealed class Callback<T> where T : struct
    {
        public delegate void DispatchDelegate(T param);

        private readonly DispatchDelegate m_func;

        private Callback(DispatchDelegate func)
        {
            m_func = func;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            return new Callback<T>(func);
        }
    }
}
