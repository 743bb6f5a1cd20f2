/*
 * Gives write-only access to a file on top of FileBase, opened either by truncating it (Create) or
 * by appending to it (Append). Text, raw bytes or serializer output are written to the same
 * stream. Every write logs its exceptions instead of throwing them.
 */
using System.IO;
using System.Text;
using DORNEMEX.Debug;

namespace DORNEMEX.Utility.FileIO
{
    public class FileWriter : FileBase, IFileWriter
    {
        // ctors

        public FileWriter() { }

        public enum FileWriterOpenMode
        {
            CREATE,
            APPEND,
        }

        /// <summary>
        /// A mode outside the two cases leaves the writer unopened.
        /// </summary>
        public FileWriter(string filename, FileWriterOpenMode mode)
        {
            switch (mode)
            {
            case FileWriterOpenMode.CREATE:
                Create(filename);
                break;
            case FileWriterOpenMode.APPEND:
                Append(filename);
                break;
            }
        }

        /// <summary>
        /// The finalizer closes a stream left open, so its FileManager registration is removed too.
        /// </summary>
        ~FileWriter()
        {
            if (m_file != null)
            {
                Close();
            }
        }

        public void Append(string filename)
        {
            file_open(filename, FileMode.Append, FileAccess.Write);
        }

        public void Create(string filename)
        {
            file_open(filename, FileMode.Create, FileAccess.Write);
        }

        public void WriteString(string text)
        {
            try
            {
                // only write the byte-order-mark to the beginning of the stream, b/c it's skissy
                var encoding = new UTF8Encoding(m_file.Position == 0, true);
                // Each call creates a new writer and flushes it right away, so nothing stays
                // buffered between calls. The second UTF8Encoding argument makes invalid
                // characters throw, which lands in the catch.
                var streamWriter = new StreamWriter(m_file, encoding);

                streamWriter.Write(text);
                streamWriter.Flush();
            }
            catch (System.Exception e)
            {
                Log.LogErrorFormat("FileWriter.WriteString() exception: {0}", e.ToString()); 
            }
        } 

        public void WriteBytes(byte[] buf)
        {
            try
            {
                // Write(byte[]) writes the raw bytes with no length prefix.
                var binaryWriter = new BinaryWriter(m_file);
                binaryWriter.Write(buf);
            }
            catch (System.Exception e)
            {
                Log.LogErrorFormat("FileWriter.WriteBytes() exception: {0}", e.ToString()); 
            }
        }

        public void Serialize(object data, IStreamSerializer ser)
        {
            try
            {
                ser.Serialize(m_file, data);
            }
            catch (System.Exception e)
            {
                Log.LogErrorFormat("FileWriter.Serialize() exception: {0}", e.ToString()); 
            }


            // reopen the file for appending if the serializer left the stream unwritable
            if (!m_file.CanWrite)
            {
                // If the serializer left the stream unwritable, closing and reopening the same
                // name in Append mode gives a fresh writable stream after the data just written.
                // It also re-registers that stream with FileManager.
                file_close();
                file_open(m_filename, FileMode.Append, FileAccess.Write);
            }
        }

        public override void Close()
        {
            file_close();
        }
    }
}
