/*
 * Holds one global pause flag on the singleton instance; the static accessors read and write it
 * through Instance.
 */
using DORNEMEX.Types;

namespace DORNEMEX.UI {
	public class UISuspender : Singleton<UISuspender> {

        // Members ----------------
        private bool m_is_paused = false;
        public static bool IsPaused() { return Instance.m_is_paused; }
        public static void SetPaused(bool on) { Instance.m_is_paused = on; }            
    }
}
