/*
 * Reads a whole file into memory on a background thread while a coroutine yields once per frame
 * until the read finishes. Callers run LoadBundle as a coroutine and then read bytes, which is
 * null if opening or reading threw.
 */
using System.Collections;
using System.Threading;
using DORNEMEX.Utility.FileIO;

namespace DORNEMEX.Utility.AssetBundles
{
    public class AssetBundleFileLoader
    {
        public byte[] bytes { get; private set; }

        // flags
        private bool m_file_is_loaded = false;

        // members
        private string m_filename;

        private void load_file_thread()
        {
            try
            {
                string path = m_filename;
                var reader = new FileReader();
                reader.Open(path);
                bytes = reader.GetBytes();
                reader.Close();
            }
            catch (System.Exception)
            {
                bytes = null;
            }
            finally
            {
                // This is set in finally so the waiting coroutine also ends when the read failed.
                m_file_is_loaded = true;
            }
        }

        public IEnumerator LoadBundle(string name)
        {
            m_filename = name;

            var ldr_thread = new Thread(load_file_thread);
            ldr_thread.Priority = System.Threading.ThreadPriority.AboveNormal;
            ldr_thread.Start();

            while (m_file_is_loaded != true) { yield return null; }
        }
    }
}
