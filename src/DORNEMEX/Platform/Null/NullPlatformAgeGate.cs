/*
 * Reports no age gate and an unverified age, and its user-begin coroutine completes immediately.
 */
using System.Collections;
using DORNEMEX.GameState;

namespace DORNEMEX.Platform.Null
{
	public class NullPlatformAgeGate : IPlatformAgeGate
	{
		IEnumerator IPlatformAgeGate.UserBegin() { yield break; }
		bool IPlatformAgeGate.PlatformHasAgeGate() { return false; }
		bool IPlatformAgeGate.PlayerAgeIsVerified() { return false; }
	}
}
