using UnityEngine;
using System.Collections;
using System;

/* DESCRIPTION:
 * Extender class for the Unity engine Coroutine object, which allows us to have a 
 * return value from our coroutines.  The wrapping happens in the static DORNEMEXCoroutine.Start()
 * method, and we use the Coroutine to get the value.
 */

namespace DORNEMEX.Utility.Coroutines
{
    /// <summary>
    /// Marker meaning "no return value". Unless a coroutine yields one of these, the wrapper runs
    /// it to its end.
    /// </summary>
    public class DORNEMEXCoroutineNoReturnVal { }

    /// <summary>
    /// Wraps a Unity Coroutine. The first non-null value of type T that the user coroutine yields
    /// becomes returnValue.
    /// </summary>
    public class DORNEMEXCoroutine<T>
    {
        private T m_val;
        private bool m_has_val;
        private Coroutine m_coroutine;
        
        private DORNEMEXCoroutine()
        {
            m_coroutine = null;
            m_has_val = false;
        }

        public Coroutine theCoroutine { get { return m_coroutine; } }
        public T returnValue { get { return m_val; } }
        public bool hasReturnValue { get { return m_has_val; } }
        private void set_val(T v)
        {
            m_val = v;
            m_has_val = true;
        }

        /// <summary>
        /// An coroutine wrapper to allow user coroutines to pass return values.
        /// </summary>
        /// <param name="user_coroutine">The coroutine to be executed</param>
        /// <returns>IENumerator corresponding to internal_routine</returns>
        private static IEnumerator internal_routine(IEnumerator user_coroutine, Action on_termination, Action<T> on_success)
        {
            // Non-T yields pass to Unity unchanged. A T yield is stored, never passed on, and ends
            // the routine, so any later steps of the user coroutine never run.
            while (true)
            {
                if (!user_coroutine.MoveNext())
                {
                    // on_termination runs on both exits, so the tracking node is removed exactly
                    // once.
                    if (on_termination != null)
                    {
                        on_termination();
                    } 
                    break;
                }

                object curr = user_coroutine.Current;
                if ((curr != null) && (curr is T))
                {
                    T cast = (T)curr;
                    on_success(cast);

                    if (on_termination != null)
                    {
                        on_termination();
                    }

                    break;
                }

                yield return curr;
            }
        }

        public static DORNEMEXCoroutine<T> Start(string name, IEnumerator coroutine)
        {
            // A fresh GUID for each start. The removal lambda captures it together with name.
            var guid = new DORNEMEXCoroutineGUID();
            var mgic = new DORNEMEXCoroutine<T>();
            // If the user coroutine yields T before any other yield, set_val has already run
            // before StartCoroutine returns, so hasReturnValue is true immediately.
            mgic.m_coroutine = DORNEMEXCoroutineMaster.StartTrackedDORNEMEXCoroutine<T>(name, guid, 
                DORNEMEXCoroutine<T>.internal_routine(coroutine,
                () => { DORNEMEXCoroutineMaster.TryRemoveTrackedDORNEMEXCoroutine(guid, name); },
                mgic.set_val) );
            return mgic;
        }
    }
}
