/*
 * Defines the contract for turning objects into stream contents and back, either in one call or as
 * coroutine-style enumerators.
 */
using System.IO;
using System.Collections;

namespace DORNEMEX.Utility.FileIO
{
    public interface IStreamSerializer
    {
        IEnumerator SerializeAsync(Stream stream, object data);
        IEnumerator DeserializeAsync<T>(Stream stream);
        void Serialize(Stream stream, object data);
        T Deserialize<T>(Stream stream);
    }
}
