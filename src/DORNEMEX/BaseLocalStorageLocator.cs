/*
 * Resolves a local storage root once at construction, creating it on disk, and hands out that root
 * and named subdirectories beneath it.
 */
using System.IO;

namespace DORNEMEX
{
    public abstract class BaseLocalStorageLocator : LocalStorageLocator
    {
        private readonly string m_root;

        protected abstract string make_root_path();

        private static bool is_path_drive_root(string path)
        {
            return new DirectoryInfo(path).Parent == null;
        }

        private static string ensure_created(string dir)
        {
            if (!is_path_drive_root(dir))
            {
                Directory.CreateDirectory(dir);
            }
            return dir;
        }

        /// <summary>
        /// make_root_path runs from the base constructor, before any derived constructor body, so
        /// an override cannot rely on fields that body sets.
        /// </summary>
        public BaseLocalStorageLocator()
        {
            m_root = make_root_path();
            ensure_created(m_root);
        }

        public BaseLocalStorageLocator(string root)
        {
            m_root = root;
            ensure_created(m_root);
        }

        string LocalStorageLocator.GetDir()
        {
            return m_root;
        }

        string LocalStorageLocator.GetSubdir(string name)
        {
            // The subdirectory is created on every call.
            return ensure_created(Path.Combine(m_root, name));
        }
    }
}
