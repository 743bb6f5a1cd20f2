/*
 * Implements the achievements interface with a notification method that ignores every completed
 * award it receives.
 */
using UnityEngine;
using DORNEMEX;
using DORNEMEX.AudioSystem;
using DORNEMEX.GameState;
using Overlay;

namespace DORNEMEX.Platform.Null
{
    public class NullAchievements : IPlatAchievements
	{
		public void NotifyAchievementCompleted(AwardType ach)
        {
        }
	}
}
