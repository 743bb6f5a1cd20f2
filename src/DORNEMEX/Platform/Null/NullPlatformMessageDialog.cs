/*
 * The message coroutine ends immediately without displaying anything, and cancelling does nothing.
 */
using System.Collections;

namespace DORNEMEX.Platform.Null
{
	public class NullPlatformMessageDialog : IPlatformMessageDialog
	{
		IEnumerator IPlatformMessageDialog.DisplayMessage(string msg) { yield break; }
		void IPlatformMessageDialog.CancelMessage() {}
	}
}
