/*
 * Keeps a fan count that AddFans changes by any amount and that is clamped after every addition
 * and on load. The count is saved as a one-field object.
 */
using DORNEMEX.GameState;

namespace DORNEMEX.GameState
{
    public class FansTracker : IFansTracker
    {
        private const int MAX_FANS = 999999999;
        
        private int m_fans;
        
        /// <summary>
        /// Any value outside 0 to MAX_FANS is replaced by MAX_FANS. For example, 1000000000 becomes
        /// 999999999. In unchecked arithmetic, a sum that overflows int wraps to a negative number
        /// and so also ends up at MAX_FANS.
        /// </summary>
        private static int clamp_to_max (int f)
        {
            if (f < 0 || f > MAX_FANS)
            {
                return MAX_FANS;
            }
            return f;
        }

        public int GetFanCount ()
        {
            return m_fans;
        }

        public void AddFans (int amt)
        {
            m_fans += amt;
            m_fans = clamp_to_max(m_fans);
        }

        #region ISaveable
        
        private class FansTrackerSaveable
        {
            public int fans;
        }
        
        public object GetSaveData ()
        {
            return new FansTrackerSaveable { fans = m_fans };
        }

        /// <summary>
        /// Null or wrong-type data returns false and leaves the count unchanged. A loaded value
        /// goes through the same clamp as AddFans.
        /// </summary>
        public bool NotifyLoad (object data)
        {
            if (data == null)
            {
                return false;
            }

            FansTrackerSaveable saveable = null;
            if (data is FansTrackerSaveable)
            {
                saveable = (FansTrackerSaveable)data;
            }
            else
            {
                return false;
            }

            m_fans = clamp_to_max(saveable.fans);
            return true;
        }
        #endregion // ISaveable
    }
}
