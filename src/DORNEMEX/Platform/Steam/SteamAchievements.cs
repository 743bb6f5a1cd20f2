/*
 * Forwards completed achievements to Steam only when SteamManager is initialized, naming each one
 * by its AwardType enum name and storing stats immediately.
 */
namespace DORNEMEX.Platform.Steam
{
	public class SteamAchievements : IPlatAchievements
	{
		public void UserBegin()
		{
			if ( SteamManager.Initialized )
			{
				Steamworks.SteamUserStats.RequestCurrentStats();
			}
		}

		public void UserEnd()
		{
			//no-op
		}

		void IPlatAchievements.NotifyAchievementCompleted( AwardType ach )
		{
			if ( SteamManager.Initialized )
			{
				Steamworks.SteamUserStats.SetAchievement( ach.ToString () );
				Steamworks.SteamUserStats.StoreStats ();
			}
		}
	}
}
