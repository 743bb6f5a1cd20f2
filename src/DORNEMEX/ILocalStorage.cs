namespace DORNEMEX
{
    /// <summary>
    /// Paths are only for the storage type the locator was obtained for.
    /// </summary>
    public interface LocalStorageLocator
    {
        // Get the name of the local directory in which you can find local stored files of the specified type.
        string GetDir();

        // Get the name of a subdirectory of your locator's directory with would match the given name.
        string GetSubdir(string name);
    };

    // PC has no fundamental requirement for a location to be temp/persistent/user, but PS4 (at least) does.
    // For any sample / new title the temp directory can be used to store trivial files, for everything else,
    // persistent or user must be used!
    public enum LocalStorageType
    {
        TEMP,
        PERSISTENT, // Temp or user files are deleted when the title is updated
        USER, // (User location files are managed by users and can be deleted when the disk is low on space. We usually never delete anything from them.)
    };
}
