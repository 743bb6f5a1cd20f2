/*
 * A named collection of objects, fetched either by name or by index together with that object's
 * name.
 */
namespace NHostData
{
    public interface IValueFileObjectCollection
    {
        string GetName();
        object GetObject(string name);
        object GetObjectByIndex(out string name, int idx);
    }
}
