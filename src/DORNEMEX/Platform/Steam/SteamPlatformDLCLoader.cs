/*
 * Finds the DLC files to load from the DLC folder under the Steam install directory. If an
 * installed DLC's name ends in "Season Pass", every file in that folder is taken. Otherwise, each
 * parenthesised token in an installed DLC's name is matched case-insensitively against the file
 * paths. GetAllDLCPaths stores the sorted result in files, and IsNewDLCAvailable recomputes the
 * list and compares it with that stored copy. Before the first GetAllDLCPaths call, that copy is
 * empty.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Steamworks;
using DORNEMEX;

namespace DORNEMEX.Platform.Steam
{
    public class SteamPlatformDLCLoader : IPlatformDLCLoader
    {
        public IEnumerator MountAllDLC()
        {
            // Mounts nothing; the coroutine ends on its first step.
            yield break;
        }

        /// <summary>
        /// Sorted result of the last GetAllDLCPaths call, kept so IsNewDLCAvailable has a baseline
        /// to compare against.
        /// </summary>
        private List<string> files = new List<string>();

        /// <summary>
        /// Ownership alone is not enough: the DLC must also be installed. The name test ignores
        /// case under the current culture, and 1024 is the buffer size for the returned name.
        /// </summary>
        private bool do_they_own_the_season_pass()
        {
            for (int i = 0; i < SteamApps.GetDLCCount(); ++i)
            {
                AppId_t dlc;
                bool available;
                string dlc_name;
                if (SteamApps.BGetDLCDataByIndex(i, out dlc, 
                    out available, out dlc_name, 1024) && SteamApps.BIsDlcInstalled(dlc))
                    if(dlc_name.EndsWith("Season Pass", System.StringComparison.CurrentCultureIgnoreCase))
                        return true;
            }
            return false;
        }

        /// <summary>
        /// Counts only opening parentheses. "Pack (a) (b)" gives 2, and a name with no '(' gives 0.
        /// </summary>
        private int get_dlc_count_in_string(string dlc_to_parse)
        {
            int start = 0;
            int count = 0;
            int new_index = 0;

            while (start < dlc_to_parse.Length && new_index > -1)
            {
                new_index = dlc_to_parse.IndexOf('(', start);
                if (new_index == -1) break;
                count++;
                start = new_index + 1;
            }
            return count;
        }
        /// <summary>
        /// Returns the index of the zero-based asset_idx-th '(' or -1 if there are fewer. In "Pack
        /// (a) (b)", index 1 gives 9.
        /// </summary>
        private int find_dlc_asset_offset_in_string(string dlc_to_parse, int asset_idx)
        {
            int start = 0;
            int count = 0;
            int new_index = 0;

            while (start < dlc_to_parse.Length && new_index > -1)
            {
                new_index = dlc_to_parse.IndexOf('(', start);
                if (new_index == -1) break;
                if (count == asset_idx) return new_index;
                count++;
                start = new_index + 1;
            }

            return -1;
        }

        /// <summary>
        /// Takes the text between the chosen '(' and the next ')'. For "Pack (a) (b)" and index 1,
        /// offset is 9 and end is 11, giving Substring(10, 1) = "b". With no ')' after the '(', end
        /// is -1 and Substring throws ArgumentOutOfRangeException.
        /// </summary>
        private string get_dlc_string(string dlc_to_parse, int asset_idx)
        {
            int offset = find_dlc_asset_offset_in_string(dlc_to_parse, asset_idx);
            int end = dlc_to_parse.IndexOf(")", offset);
            return dlc_to_parse.Substring(offset + 1, end - offset - 1);
        }

        private void find_all_dlc_available(List<string> fill_in_files)
        {
            // Clearing first lets the same list be refilled on every call without keeping old
            // entries.
            fill_in_files.Clear();


            List<string> found_files = new List<string>();

            string install_dir = "";
            SteamApps.GetAppInstallDir(SteamUtils.GetAppID(), out install_dir, 1024);


            // The path uses the alternate separator '/'. If the folder is missing, found_files
            // stays empty and nothing is added on either branch.
            if (Directory.Exists(install_dir + Path.AltDirectorySeparatorChar + "DLC" + Path.AltDirectorySeparatorChar))
            {
                found_files = new List<string>(Directory.GetFiles(install_dir + Path.AltDirectorySeparatorChar + "DLC" + Path.AltDirectorySeparatorChar));
            }

            bool do_they_own_all = do_they_own_the_season_pass();

            if (do_they_own_all)
            {
                for (int i = 0; i < found_files.Count; ++i)
                {
                    fill_in_files.Add(found_files[i]);
                }
            }
            else
            {
                for (int i = 0; i < SteamApps.GetDLCCount(); ++i)
                {
                    AppId_t dlc;
                    bool available;
                    string dlc_name;
                    if (SteamApps.BGetDLCDataByIndex(i, out dlc, out available, out dlc_name, 1024) && SteamApps.BIsDlcInstalled(dlc))
                    {
                        // Callers pass only indices below this count, so
                        // find_dlc_asset_offset_in_string never returns -1 here.
                        int count = get_dlc_count_in_string(dlc_name);
                        for (int file_idx = 0; file_idx < count; ++file_idx)
                        {
                            string dlc_asset_to_find = get_dlc_string(dlc_name, file_idx).ToLower();

                            for (int check_against_file_idx = 0; check_against_file_idx < found_files.Count; ++check_against_file_idx)
                            {
                                // The token is matched as a substring anywhere in the full path,
                                // not just the file name. The break adds at most one file per
                                // token, but two tokens that match the same file add it twice.
                                if (found_files[check_against_file_idx].IndexOf(dlc_asset_to_find, System.StringComparison.OrdinalIgnoreCase) >= 0)
                                {
                                    fill_in_files.Add(found_files[check_against_file_idx]);
                                    break;
                                }

                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Sorting lets IsNewDLCAvailable compare the two lists position by position.
        /// </summary>
        public string[] GetAllDLCPaths()
        {
            find_all_dlc_available(files);
            files.Sort();
            return files.ToArray();
        }

        /// <summary>
        /// Does not update files, so it keeps reporting true until GetAllDLCPaths is called again.
        /// The string comparison is ordinal and case-sensitive.
        /// </summary>
        public bool IsNewDLCAvailable()
        {
            List<string> possibly_new_files = new List<string>();

            find_all_dlc_available(possibly_new_files);
            possibly_new_files.Sort();

            if (possibly_new_files.Count != files.Count)
                return true;

            for (int i = 0; i < possibly_new_files.Count; ++i)
            {
                if (possibly_new_files[i] != files[i])
                    return true;
            }
            return false;
        }
    }
}
