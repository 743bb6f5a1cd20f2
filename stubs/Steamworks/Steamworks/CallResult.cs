// Stand-in for Steamworks' CallResult<T>: the handler of one asynchronous Steam call. The result
// is delivered by SteamAPI.RunCallbacks once the call has completed and the handler is set.
using System.Collections.Generic;

namespace Steamworks
{
    public sealed class CallResult<T> where T : struct
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private readonly APIDispatchDelegate m_func;
        private SteamAPICall_t m_call = SteamAPICall_t.Invalid;

        private CallResult(APIDispatchDelegate func)
        {
            m_func = func;
        }

        public static CallResult<T> Create(APIDispatchDelegate func)
        {
            return new CallResult<T>(func);
        }

        /// <summary>
        /// Waits for the given call; a call this object waited for before is no longer delivered here.
        /// </summary>
        public void Set(SteamAPICall_t call)
        {
            if (m_call != SteamAPICall_t.Invalid)
            {
                SteamCallQueue.Unregister(m_call);
            }
            m_call = call;
            if (call != SteamAPICall_t.Invalid)
            {
                SteamCallQueue.Register(call, dispatch);
            }
        }

        private void dispatch(object result, bool io_failure)
        {
            m_call = SteamAPICall_t.Invalid;
            if (m_func != null)
            {
                m_func((T)result, io_failure);
            }
        }
    }

    /// <summary>
    /// Completed calls and the handlers waiting for them, paired up by SteamAPI.RunCallbacks.
    /// </summary>
    internal static class SteamCallQueue
    {
        private static ulong s_next_call = 1;
        private static readonly Dictionary<ulong, object> s_results = new Dictionary<ulong, object>();
        private static readonly Dictionary<ulong, System.Action<object, bool>> s_handlers = new Dictionary<ulong, System.Action<object, bool>>();

        public static SteamAPICall_t NewCall()
        {
            return new SteamAPICall_t(s_next_call++);
        }

        public static void Complete(SteamAPICall_t call, object result)
        {
            s_results[call.m_SteamAPICall] = result;
        }

        public static void Register(SteamAPICall_t call, System.Action<object, bool> handler)
        {
            s_handlers[call.m_SteamAPICall] = handler;
        }

        public static void Unregister(SteamAPICall_t call)
        {
            s_handlers.Remove(call.m_SteamAPICall);
        }

        public static void Dispatch()
        {
            if (s_results.Count == 0 || s_handlers.Count == 0)
            {
                return;
            }
            var ready = new List<ulong>();
            foreach (var call in s_results.Keys)
            {
                if (s_handlers.ContainsKey(call))
                {
                    ready.Add(call);
                }
            }
            foreach (var call in ready)
            {
                object result = s_results[call];
                System.Action<object, bool> handler = s_handlers[call];
                s_results.Remove(call);
                s_handlers.Remove(call);
                handler(result, false);
            }
        }
    }
}
