/*
 * Static helpers over the DLCUnlockManager singleton and its unlockable registry. They tell
 * whether an unlockable needs DLC at all, whether one is unlocked by its unique id, and collect
 * the ids of DLC-gated unlockables.
 */
using static DORNEMEX.Types.BaseSingleton<DLCUnlockManager>;

namespace DORNEMEX {
    public static class DLCUnlockHelper {
        /// <summary>
        /// A null or empty DLC id means unlocked by default, matching is_unlocked's handling of
        /// empty ids.
        /// </summary>
        public static bool IsUnlockedByDefault(IDLCUnlockable u) {
            return string.IsNullOrEmpty(u.GetInfo().GetDLCId());
        }

        /// <summary>
        /// An id missing from the registry counts as unlocked by default.
        /// </summary>
        public static bool IsUnlockedByDefault(string unique_unlockable_id) {
            IDLCUnlockableRegistry registry = Instance.GetUnlockableRegistry();

            IDLCUnlockable unlock = registry.GetUnlockable(unique_unlockable_id);

            return unlock == null || IsUnlockedByDefault(unlock);
        }

        /// <summary>
        /// Unlike IsUnlockedByDefault(string), an unregistered id returns false here. A registered
        /// one is checked through its category and DLC id.
        /// </summary>
        public static bool IsUniqueUnlockableIdUnlocked(string unique_unlockable_id) {
            IDLCUnlockableRegistry registry = Instance.GetUnlockableRegistry();

            IDLCUnlockable unlock = registry.GetUnlockable(unique_unlockable_id);

            if (unlock != null) {
                IDLCUnlockableInfo info = unlock.GetInfo();

                DLCUnlockManager dlcum = Instance;
                return dlcum.IsUnlocked(info.GetDLCCategory(), info.GetDLCId());
            } else {
                return false;
            }
        }

        /// <summary>
        /// Default-unlocked items are skipped, and each id is added at most once.
        /// </summary>
        public static void MaybeAddUnlockableToList(System.Collections.Generic.List<string> list, IDLCUnlockable u) {
            if (!IsUnlockedByDefault(u) && !list.Contains(u.GetUniqueUnlockableId())) {
                list.Add(u.GetUniqueUnlockableId());
            }
        }
    }
}
