/*
 * Ignores both presence updates, for menus and for racing, and sets nothing on the platform.
 */
namespace DORNEMEX.Platform.Null
{
    public class NullPlatformPresenceFeatures : IPlatformPresenceFeatures
    {
        public void SetUsersPresenceToInMenus(bool isPlayerActiveInGame) {}
        public void SetUsersPresenceToRacing(ITrackInfo track) {}
    }
}
