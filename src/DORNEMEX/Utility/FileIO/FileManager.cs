/*
 * Keeps a process-wide list of open file streams, which FileBase adds to and removes from as files
 * open and close. On a true application quit it reports how many are still open and closes the
 * leftovers. The constructor subscribes to the quit event, so only an instance created before quit
 * takes part. AddFile and RemoveFile reach the list through the singleton Instance.
 */
using System.Collections.Generic;
using DORNEMEX.Debug;
using DORNEMEX.Types;
using DORNEMEX.Globals;

namespace DORNEMEX.Utility.FileIO
{
    public class FileManager : Singleton<FileManager> 
    {
        /// <summary>
        /// The list starts with room for four entries (1 &lt;&lt; 2).
        /// </summary>
        private const int INITIAL_CAPACITY = (int)(1 << 2);

        private class FileNode
        {
            public string name;
            public System.IO.FileStream fstream;

            public FileNode(string _name, System.IO.FileStream _fstream)
            {
                name = _name;
                fstream = _fstream;
            }
        }

        // global reporting
        List<FileNode> m_files = new List<FileNode>(INITIAL_CAPACITY);

        public FileManager()
        {
            MessageRelay.Instance.e_OnTrueApplicationQuit += on_application_quit;
        }

        void on_application_quit()
        {
            if(m_files.Count > 0)
            {
                DumpFileList();
                close_all_filestreams();
            }
        }

        /// <summary>
        /// Closes all open FileStreams, in reverse order as they were added.
        /// </summary>
        private void close_all_filestreams()
        {
            // Iterating from the end lets RemoveAt shrink the list without skipping entries; with
            // three entries it handles indices 2, 1, then 0.
            for(int i = m_files.Count - 1; i >= 0; --i)
            {
                // Entries can hold a null stream, so those are removed without being closed.
                if (m_files[i].fstream != null)
                {
                    m_files[i].fstream.Close();
                }
                m_files.RemoveAt(i);
            }
        }

        /// <summary>
        /// Registers an open file stream.
        /// </summary>
        public static void AddFile(string filename, System.IO.FileStream strm)
        {
            BaseSingleton<FileManager>.Instance.m_files.Add( new FileNode(filename, strm) );
        }

        /// <summary>
        /// Unregisters a file stream.
        /// </summary>
        public static void RemoveFile(string filename, System.IO.FileStream strm)
        {
            // Both the name and the stream must match, so two opens of the same filename stay
            // separate entries and only the matching one is removed. A pair that was never
            // registered is ignored.
            FileNode i_node = BaseSingleton<FileManager>.Instance.m_files.Find(x => x.name == filename && x.fstream == strm);
            if (i_node != null)
            {
                BaseSingleton<FileManager>.Instance.m_files.Remove(i_node);
            }
        }

        public void DumpFileList()
        {
            Log.LogReportFormat("FileManager: Files currently open ({0}):", m_files.Count);
            for (int i = 0; i < m_files.Count; ++i)
            {
            }
        }
    }
}
