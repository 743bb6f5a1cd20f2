/*
 * Lists the DLC files found in the user storage's DLC subdirectory and detects when that listing
 * changes. GetAllDLCPaths refreshes a sorted cache in files. IsNewDLCAvailable compares a fresh
 * sorted listing against that cache, so it reports new DLC if any file was added, removed or
 * renamed since the last GetAllDLCPaths call. Mounting is a no-op.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace DORNEMEX.Platform
{
    public class PCPlatformDLCLoader : IPlatformDLCLoader
    {
        /// <summary>
        /// Empty until GetAllDLCPaths runs, so before that call any file present counts as new.
        /// </summary>
        List<string> files = new List<string>();

        static string get_dlc_dir()
        {
            return PlatformProxy.platformFeatures.GetLocalStorage().GetLocator( LocalStorageType.USER ).GetSubdir( "DLC" );
        }

        static string[] get_dlc_files()
        {
            var dlc_dir = get_dlc_dir();
            if ( Directory.Exists( dlc_dir ) )
            {
                var paths = Directory.GetFiles( dlc_dir );
                return paths;
            }

            // A missing directory is treated as having no DLC rather than as an error.
            return new string[] {};
        }

        IEnumerator IPlatformDLCLoader.MountAllDLC()
        {
            //no-op
            yield break;
        }

        string[] IPlatformDLCLoader.GetAllDLCPaths()
        {
            files.Clear();

            var dlc_paths = get_dlc_files();

            files.AddRange( dlc_paths );

            files.Sort();

            return files.ToArray();
        }

        bool IPlatformDLCLoader.IsNewDLCAvailable()
        {
            var new_files = new List<string>( get_dlc_files() );
            new_files.Sort();

            if ( new_files.Count != files.Count )
            {
                return true;
            }

            for ( int i = 0; i < new_files.Count; i++ )
            {
                if ( new_files[i] != files[i] )
                {
                    return true;
                }
            }

            return false;
        }
    }
}
