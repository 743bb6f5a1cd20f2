/*
 * Looks up value-file object collections and track-info objects by name.
 */
namespace NHostData
{
    public interface IValueFileObjectCollectionProvider
    {
        IValueFileObjectCollection GetObjectCollection(string name);
        object GetTrackInfoObject(string name);
    }
}
