/*
 * Never requests a pause, because ShouldPause always returns false.
 */
using UnityEngine;

namespace DORNEMEX.Platform.Null
{
	public class NullPlatformState : IPlatformState
	{
		public bool ShouldPause()
		{
			return false;
		}
	}
}
