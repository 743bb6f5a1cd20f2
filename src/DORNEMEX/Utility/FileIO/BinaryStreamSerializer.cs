/*
 * Writes object graphs to a stream with BinaryFormatter and reads them back, logging failures
 * instead of throwing them. Reads resolve type names through SaveTypeBinder, and a read that fails
 * gives default(T).
 */
using System.IO;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;
using DORNEMEX.Debug;

#pragma warning disable SYSLIB0011

namespace DORNEMEX.Utility.FileIO
{
    public class BinaryStreamSerializer : IStreamSerializer
    {
        public IEnumerator SerializeAsync(Stream stream, object data)
        {
            yield break;
        }

        public IEnumerator DeserializeAsync<T>(Stream stream)
        {
            yield break;
        }

        public void Serialize(Stream stream, object data)
        {
            BinaryFormatter b_formatter = new BinaryFormatter();

            try
            {
                b_formatter.Serialize(stream, data);
            }
            catch (System.Exception e)
            {
                Log.LogErrorFormat("BinaryStreamSerializer.Serialize() error: {0}", e.ToString());
            }
        }

        public T Deserialize<T>(Stream stream)
        {
            BinaryFormatter b_formatter = new BinaryFormatter();
            // The binder is set before Deserialize runs, so every type name in the stream is
            // resolved through it.
            b_formatter.Binder = new SaveTypeBinder();
            try
            {
                // A cast that fails also lands in the catch, so a stream holding a different type
                // logs a warning and returns default(T).
                return (T)b_formatter.Deserialize(stream);
            }
            catch (System.Exception e)
            {
                Log.LogWarningFormat("BinaryStreamSerializer.Deserialize() error: {0}", e.ToString());
            }

            return default(T);
        }
    }
}
