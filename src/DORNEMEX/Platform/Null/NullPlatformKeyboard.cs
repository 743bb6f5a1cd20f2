/*
 * Shows no keyboard: the show coroutine ends at once and cancelling does nothing.
 */
using System.Collections;

namespace DORNEMEX.Platform.Null
{
	public class NullPlatformKeyboard : IPlatformKeyboard
	{
		IEnumerator IPlatformKeyboard.ShowKeyboard(string title, string description, int max_length) { yield break; }
		PlatformKeyboardResult IPlatformKeyboard.GetLastResult() {
            // Builds a new result on each call that is always accepted with empty text, so callers
            // see acceptance with nothing typed.
            return new PlatformKeyboardResult() {
                text = "",
                exit_state = PlatformKeyboardExitState.ACCEPTED
            };
        }
        void IPlatformKeyboard.CancelKeyboard() {}

	}
}
