using System.Collections;

namespace DORNEMEX
{
    /// <summary>
    /// Opens platform dialogs for players.
    /// </summary>
    public interface IPlatformPlayerTools
    {
        // Display the platform's dialog for viewing someone else's player profile.
        void ViewPlayerInfo(string platform_user_id);

        // Display the platform's dialog for inviting friends to a MP game.
        IEnumerator ProduceInviteDialog(string platform_session_id);
    }
}
