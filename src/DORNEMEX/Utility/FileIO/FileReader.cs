/*
 * Gives read-only access to a file on top of FileBase. Open, or the constructor that takes a name,
 * opens an existing file. Its contents can then be fetched as raw bytes or handed to an
 * IStreamSerializer.
 */
using System.IO;
using DORNEMEX.Debug;

namespace DORNEMEX.Utility.FileIO
{
    public class FileReader : FileBase, IFileReader
    {
        // ctors

        public FileReader() { }
        
        public FileReader(string filename)
        {
            Open(filename);
        }

        /// <summary>
        /// The finalizer closes a stream left open, so its FileManager registration is removed too.
        /// </summary>
        ~FileReader()
        {
            if (m_file != null)
            {
                Close();
            }
        }

        public void Open(string filename)
        {
            file_open(filename, FileMode.Open, FileAccess.Read);
        }

        public TObject Deserialize<TObject>(IStreamSerializer ser)
        {
            try
            {
                return ser.Deserialize<TObject>(m_file);
            }
            catch (System.Exception e)
            {
                Log.LogErrorFormat("FileReader.Deserialize() exception: {0}", e.ToString());
            }

            // This is reached only when the serializer threw; the error has been logged and
            // default is returned instead.
            return default(TObject);
        }

        public byte[] GetBytes()
        {
            byte[] buf = new byte[m_file.Length];
            m_file.Read(buf, 0, (int)m_file.Length);

            return buf;
        }

        public override void Close()
        {
            file_close();
        }
    }
}
