/*
 * Serializable table of paint jobs unlocked by challenges, indexed by challenge number; each entry
 * holds a paint job file and a name, both empty strings by default.
 */
namespace DORNEMEX
{
    [System.Serializable]
    public class ChallengeUnlockList
    {
        [System.Serializable]
        public class ChallengePaintJobUnlock
        {
            public string PaintJobFile;
            public string PaintJobName;

            public ChallengePaintJobUnlock()
            {
                PaintJobFile = "";
                PaintJobName = "";
            }
        }

        [UnityEngine.SerializeField]
        private ChallengePaintJobUnlock[] m_unlocks;

        public ChallengePaintJobUnlock[] GetUnlocks()
        {
            return m_unlocks;
        }

        /// <summary>
        /// challenge_idx is used directly as an array index, so it must be in 0 to GetTotalLocks()
        /// - 1.
        /// </summary>
        public string GetUnlockPaintJobName(int challenge_idx)
        {
            return m_unlocks[challenge_idx].PaintJobName;
        }

        public int GetTotalLocks()
        {
            return m_unlocks.Length;
        }
    }
}
