/*
 * Provides memory-card init, save, flush and load coroutines that each finish on their first step
 * without storing or returning any data.
 */
using System.Collections;

namespace DORNEMEX.Platform.Null
{
	public class NullMemCardTransport : IMemCardTransport
	{
		IEnumerator IMemCardTransport.Init() { yield break; }
		IEnumerator IMemCardTransport.Save(string save_id, string data) { yield break; }
		IEnumerator IMemCardTransport.FlushSave() { yield break; }
		IEnumerator IMemCardTransport.Load(string save_id) { yield break; }
	}
}
