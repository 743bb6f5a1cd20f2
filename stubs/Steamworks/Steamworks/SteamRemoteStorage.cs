// Stand-in for Steam remote storage (the cloud save store), kept in a folder on this machine.
// The folder is StorageFolder: set by the host, or named by the STEAM_REMOTE_STORAGE_DIR
// environment variable, else a folder under the temp directory. An empty setting turns the
// cloud off. The async calls do their file work at once and complete through their CallResult
// on the next SteamAPI.RunCallbacks.
using System.Collections.Generic;
using System.IO;

namespace Steamworks
{
    public static class SteamRemoteStorage
    {
        private static string s_folder = default_folder();
        private static readonly Dictionary<ulong, byte[]> s_read_data = new Dictionary<ulong, byte[]>();

        public static string StorageFolder
        {
            get { return s_folder; }
            set { s_folder = value; }
        }

        private static string default_folder()
        {
            string dir = System.Environment.GetEnvironmentVariable("STEAM_REMOTE_STORAGE_DIR");
            if (dir != null)
            {
                return dir;
            }
            return Path.Combine(Path.GetTempPath(), "steam-remote-storage");
        }

        private static string file_path(string name)
        {
            return Path.Combine(s_folder, name);
        }

        private static bool enabled()
        {
            return !string.IsNullOrEmpty(s_folder);
        }

        public static bool IsCloudEnabledForAccount()
        {
            // This and IsCloudEnabledForApp both report only whether a folder is set; Steam
            // reports the account setting and the app setting separately.
            return enabled();
        }

        public static bool IsCloudEnabledForApp()
        {
            return enabled();
        }

        private static string[] list_files()
        {
            if (!enabled() || !Directory.Exists(s_folder))
            {
                return new string[0];
            }
            string[] names = Directory.GetFiles(s_folder);
            for (int i = 0; i < names.Length; ++i)
            {
                names[i] = Path.GetFileName(names[i]);
            }
            System.Array.Sort(names, System.StringComparer.Ordinal);
            return names;
        }

        public static int GetFileCount()
        {
            return list_files().Length;
        }

        public static string GetFileNameAndSize(int iFile, out int pnFileSizeInBytes)
        {
            string[] names = list_files();
            if (iFile < 0 || iFile >= names.Length)
            {
                pnFileSizeInBytes = 0;
                return "";
            }
            pnFileSizeInBytes = GetFileSize(names[iFile]);
            return names[iFile];
        }

        public static bool FileExists(string pchFile)
        {
            return enabled() && File.Exists(file_path(pchFile));
        }

        public static int GetFileSize(string pchFile)
        {
            if (!FileExists(pchFile))
            {
                return 0;
            }
            return (int)new FileInfo(file_path(pchFile)).Length;
        }

        public static bool FileDelete(string pchFile)
        {
            if (!FileExists(pchFile))
            {
                return false;
            }
            File.Delete(file_path(pchFile));
            return true;
        }

        public static SteamAPICall_t FileWriteAsync(string pchFile, byte[] pvData, uint cubData)
        {
            if (!enabled() || pvData == null || cubData > pvData.Length)
            {
                return SteamAPICall_t.Invalid;
            }
            var result = new RemoteStorageFileWriteAsyncComplete_t();
            try
            {
                Directory.CreateDirectory(s_folder);
                using (var fs = new FileStream(file_path(pchFile), FileMode.Create, FileAccess.Write))
                {
                    fs.Write(pvData, 0, (int)cubData);
                }
                result.m_eResult = EResult.k_EResultOK;
            }
            catch (IOException)
            {
                result.m_eResult = EResult.k_EResultFail;
            }
            catch (System.UnauthorizedAccessException)
            {
                result.m_eResult = EResult.k_EResultFail;
            }
            SteamAPICall_t call = SteamCallQueue.NewCall();
            SteamCallQueue.Complete(call, result);
            return call;
        }

        public static SteamAPICall_t FileReadAsync(string pchFile, uint nOffset, uint cubToRead)
        {
            if (!FileExists(pchFile))
            {
                return SteamAPICall_t.Invalid;
            }
            SteamAPICall_t call = SteamCallQueue.NewCall();
            var result = new RemoteStorageFileReadAsyncComplete_t();
            result.m_hFileReadAsync = call;
            result.m_nOffset = nOffset;
            try
            {
                byte[] all = File.ReadAllBytes(file_path(pchFile));
                if (nOffset + (ulong)cubToRead > (ulong)all.Length)
                {
                    result.m_eResult = EResult.k_EResultFail;
                }
                else
                {
                    byte[] data = new byte[cubToRead];
                    System.Array.Copy(all, nOffset, data, 0, cubToRead);
                    s_read_data[call.m_SteamAPICall] = data;
                    result.m_cubRead = cubToRead;
                    result.m_eResult = EResult.k_EResultOK;
                }
            }
            catch (IOException)
            {
                result.m_eResult = EResult.k_EResultFail;
            }
            SteamCallQueue.Complete(call, result);
            return call;
        }

        /// <summary>
        /// Copies the data of a completed FileReadAsync into pvBuffer; each read hands its data
        /// out once.
        /// </summary>
        public static bool FileReadAsyncComplete(SteamAPICall_t hReadCall, byte[] pvBuffer, uint cubToRead)
        {
            byte[] data;
            if (!s_read_data.TryGetValue(hReadCall.m_SteamAPICall, out data))
            {
                return false;
            }
            s_read_data.Remove(hReadCall.m_SteamAPICall);
            if (pvBuffer == null || cubToRead > data.Length || cubToRead > pvBuffer.Length)
            {
                return false;
            }
            System.Array.Copy(data, pvBuffer, cubToRead);
            return true;
        }
    }
}
