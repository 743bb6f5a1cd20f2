using System;
using System.Collections.Generic;

namespace DORNEMEX
{
    /// <summary>
    /// Queries over the game's lists.
    /// </summary>
    public static class DORNEMEXEnumerable
    {
        /// <summary>
        /// True when any item matches; stops at the first match.
        /// </summary>
        public static bool DORNEMEXAny<T>(this IEnumerable<T> items, Func<T, bool> predicate)
        {
            foreach (T item in items)
            {
                if (predicate(item))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
