/*
 * Viewing player info does nothing, and the invite-dialog coroutine ends immediately without
 * showing a dialog.
 */
using System.Collections;

namespace DORNEMEX.Platform.Null
{
	public class NullPlatformPlayerTools : IPlatformPlayerTools
	{
        void IPlatformPlayerTools.ViewPlayerInfo(string platform_user_id) { }
        IEnumerator IPlatformPlayerTools.ProduceInviteDialog(string platform_session_id) { yield break; }
	}
}
