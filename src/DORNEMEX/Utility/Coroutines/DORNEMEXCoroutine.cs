using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/* DESCRIPTION:
 * Extender class for the Unity engine Coroutine object, which allows us to have a 
 * return value from our coroutines.  The wrapping happens in the static DORNEMEXCoroutine.Start()
 * method, and we use the Coroutine to get the value.
 */

namespace DORNEMEX.Utility.Coroutines
{
    /// <summary>
    /// Entry points for coroutines that return no value. All of them are tracked by
    /// DORNEMEXCoroutineMaster.
    /// </summary>
    public static class DORNEMEXCoroutine
    {
        public static DORNEMEXCoroutine<DORNEMEXCoroutineNoReturnVal> Start(string name, IEnumerator e)
        {
            return DORNEMEXCoroutine<DORNEMEXCoroutineNoReturnVal>.Start(name, e);
        }

        /// <summary>
        /// Returns only the Unity Coroutine, tracked under this fixed name, so it can be yielded
        /// on.
        /// </summary>
        public static Coroutine StartCoroutine(IEnumerator e)
        {
            return DORNEMEXCoroutine<DORNEMEXCoroutineNoReturnVal>.Start("DORNEMEXCoroutine.StartCoroutine", e).theCoroutine;
        }
    }
}
