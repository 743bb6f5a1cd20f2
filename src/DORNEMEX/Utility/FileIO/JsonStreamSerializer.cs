/*
 * Converts objects to and from indented ASCII JSON that carries .NET type names, with blocking
 * methods and coroutine variants that do the work on a new thread. The async variants set
 * m_is_serializing, start a thread that clears it as its last step, and yield null until it is
 * cleared. DeserializeAsync then yields the result as its final value. Failures set m_error
 * instead of being thrown. These fields belong to the instance and are shared by every call on it.
 */
using System.IO;
using System.Text;
using System.Threading;
using System.Collections;
using Newtonsoft.Json;

namespace DORNEMEX.Utility.FileIO
{
    public class JsonStreamSerializer : IStreamSerializer
    {
        /// <summary>
        /// Bundles the arguments because Thread.Start hands the thread method a single object.
        /// </summary>
        private class SerializeParams
        {
            public Stream stream;
            public object data;

            public SerializeParams(Stream s, object o)
            {
                stream = s;
                data = o;
            }

            public SerializeParams(Stream s) : this(s, null)
            {
            }
        }

        /// <summary>
        /// Polled by both async loops, and cleared by whichever thread is running.
        /// </summary>
        private bool m_is_serializing;
        private bool m_error;
        /// <summary>
        /// Carries the result from the deserialize thread to DeserializeAsync.
        /// </summary>
        private object m_deserialize_out;
        private System.Exception m_deserialize_exception;

        /// <summary>
        /// Returns object so the async path can store the result. ObjectCreationHandling.Replace
        /// creates new instances rather than filling ones a constructor already made.
        /// </summary>
        private object deserialize<T>(Stream stream)
        {
            m_deserialize_exception = null;
            // The stream is read outside the try, so I/O errors propagate to the caller instead of
            // setting m_error.
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string json = reader.ReadToEnd();

            try
            {
                return JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings {
                    TypeNameHandling = TypeNameHandling.All,
                    ObjectCreationHandling = ObjectCreationHandling.Replace,
                    SerializationBinder = new SaveTypeBinder()
                });
            }
            catch(System.Exception e)
            {
                m_deserialize_exception = e;
                m_error = true;
            }

            return default(T);
        }

        private static void serialize(Stream stream, object data)
        {
            StreamWriter writer = new StreamWriter(stream, Encoding.ASCII);
            // TypeNameHandling.All writes type entries so that deserialize can rebuild derived
            // types.
            string json = JsonConvert.SerializeObject(data, Formatting.Indented, new JsonSerializerSettings {
                TypeNameHandling = TypeNameHandling.All
            });

            writer.Write(json);
            // The writer is never disposed, so without this flush the buffered JSON might never
            // reach the stream.
            writer.Flush();
        }

        /// <summary>
        /// Thread body. A wrong argument type or any exception becomes m_error, and the flag is
        /// cleared in every case so the coroutine ends.
        /// </summary>
        private void serialize_async(object ser_params)
        {
            SerializeParams sp = ser_params as SerializeParams;
            if (sp != null)
            {
                Stream stream = sp.stream;
                object data = sp.data;

                try
                {
                    serialize(stream, data);
                }
                catch (System.Exception)
                {
                    m_error = true;
                }
            }
            else
            {
                m_error = true;
            }

            m_is_serializing = false;
        }

        private void deserialize_async<T>(object ser_params)
        {
            SerializeParams sp = ser_params as SerializeParams;
            // Reset first so that a failed read leaves null, not the previous result.
            m_deserialize_out = null;

            if (sp != null)
            {
                Stream stream = sp.stream;
                try
                {
                    m_deserialize_out = deserialize<T>(stream);
                }
                catch (System.Exception)
                {
                    m_error = true;
                }
            }
            else
            {
                m_error = true;
            }

            m_is_serializing = false;
        }

        public IEnumerator SerializeAsync(Stream stream, object data)
        {
            m_is_serializing = true;
            // Reset before the thread starts so that an earlier failure does not carry over.
            m_error = false;

            var thread = new Thread(serialize_async);
            thread.Start(new SerializeParams(stream, data));

            while(m_is_serializing)
            {
                yield return null;
            }
        }

        public void Serialize(Stream stream, object data)
        {
            serialize(stream, data);
        }

        public T Deserialize<T>(Stream stream)
        {
            m_error = false;
            T ret = default(T);

            object w = deserialize<T>(stream);
            // JSON of null, or a result of another type, fails this check and gives default(T).
            if (w is T)
            {
                ret = (T)w;
            }

            if (m_error)
            {
                System.Exception e = m_deserialize_exception;
            }

            return ret;
        }

        public IEnumerator DeserializeAsync<T>(Stream stream)
        {
            m_is_serializing = true;
            m_error = false;

            // Binding deserialize_async<T> here lets the thread method keep T.
            var thread = new Thread(deserialize_async<T>);
            thread.Start(new SerializeParams(stream));

            while (m_is_serializing)
            {
                yield return null;
            }

            if (m_error)
            {
                System.Exception e = m_deserialize_exception;
            }

            // copy-paste from the normal entry point
            T ret = default(T);

            object w = m_deserialize_out;
            if (w is T)
            {
                ret = (T)w;
            }

            // Callers read this value from Current after the last MoveNext that returns true.
            yield return ret;
        }  
    }
}
