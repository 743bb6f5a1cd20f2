namespace DORNEMEX
{
    /// <summary>
    /// Sets the rich presence line shown to friends.
    /// </summary>
    public interface IPlatformPresenceFeatures
    {
        // Any platform specific code necessary to change presence string to "In Menus"
        void SetUsersPresenceToInMenus(bool isPlayerActiveInGame);

        // set the user's presence to "Racing [track name]" on the platform
        void SetUsersPresenceToRacing(global::ITrackInfo track);
    }
}
