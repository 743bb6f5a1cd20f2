/*
 * Simulates invites and parties in memory. FakeReceiveInvitation and FakeHavingAParty set the
 * flags that the interface queries read. When the screen is the main menu or beyond it, they then
 * return the screen to the main menu. The Clear methods reset the flags, while IsEnabled always
 * reports false.
 */
using UnityEngine;
using DORNEMEX.Utility.Coroutines;

/* This is a fake implementation of invites that is basically a no-op for release builds. */

namespace DORNEMEX.Platform.PC
{
    public class PCTestInviteManager : IPlatformInviteManager
    {
        private bool m_has_invitation;
		private bool m_has_party;
        private string m_session_id;

        /// <summary>
        /// Screen states other than MAIN_MENU and BEYOND_MAIN_MENU are left untouched.
        /// </summary>
        private void return_to_main_menu()
        {
			var s = ApplicationState.GetScreenState();
			if (s == ApplicationState.ScreenState.MAIN_MENU || s == ApplicationState.ScreenState.BEYOND_MAIN_MENU) {
				ApplicationState.ReturnToScreen(ApplicationState.ScreenState.MAIN_MENU);
			}
		}

        public void FakeReceiveInvitation()
        {
            m_has_invitation = true;
            m_session_id = "TestSessionId";

            // The flag and session id are set before this check. A rejected invite therefore still
            // shows in HasInvitation, but the error is shown and no menu return happens.
            var err = CommonPlatformUtils.CanAcceptInvitation();
            if (err != CommonPlatformUtils.InvitationAcceptanceErrorType.NONE)
            {
                DORNEMEXCoroutine.StartCoroutine(CommonPlatformUtils.DisplayInvitationAcceptanceError(err));
                return;
            }

            return_to_main_menu();
        }

        public void FakeHavingAParty()
        {
            m_has_party = true;
            return_to_main_menu();
        }

        // Interface methods:

        bool IPlatformInviteManager.IsEnabled()
        {
            return false;
        }

        bool IPlatformInviteManager.HasInvitation()
        {
            return m_has_invitation;
        }

        string IPlatformInviteManager.GetInvitedSessionId()
        {
            return m_session_id;
        }

        string IPlatformInviteManager.GetInvitationId()
        {
            return "";
        }

        void IPlatformInviteManager.ClearInvitation()
        {
            // Only the flag is cleared, so GetInvitedSessionId still returns the last session id.
            m_has_invitation = false;
        }

        bool IPlatformInviteManager.HasParty()
        {
            return m_has_party;
        }

        string[] IPlatformInviteManager.GetPartyInviteeIds()
        {
            // Returns a new array of the same two ids on every call, whether or not a party is
            // set.
            return new[]
            {
                "smoochy",
                "penguin"
            };
        }

        void IPlatformInviteManager.ClearParty()
        {
            m_has_party = false;
        }

        /// <summary>
        /// This overwrites any earlier session id and, unlike FakeReceiveInvitation, neither checks
        /// acceptance nor changes screens.
        /// </summary>
        void IPlatformInviteManager.AddInvitation(string session_id)
        {
            m_has_invitation = true;
            m_session_id = session_id;
        }
    }
}
