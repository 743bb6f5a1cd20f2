/*
 * Reports invites as disabled and absent, while the clear, add and party methods do nothing.
 */
namespace DORNEMEX.Platform.Null
{
    public class NullInviteManager : IPlatformInviteManager
    {
        bool IPlatformInviteManager.IsEnabled() { return false; }
        bool IPlatformInviteManager.HasInvitation() { return false; }
        string IPlatformInviteManager.GetInvitedSessionId() { return "foosession"; }
        string IPlatformInviteManager.GetInvitationId() { return "fooinviteid"; }
        void IPlatformInviteManager.ClearInvitation() { }
        bool IPlatformInviteManager.HasParty() { return false; }
        /// <summary>
        /// Returns null rather than an empty array, so callers must check HasParty or guard before
        /// iterating.
        /// </summary>
        string[] IPlatformInviteManager.GetPartyInviteeIds() { return null; }
        void IPlatformInviteManager.ClearParty() { }
        void IPlatformInviteManager.AddInvitation(string session_id) { }
    }
}
