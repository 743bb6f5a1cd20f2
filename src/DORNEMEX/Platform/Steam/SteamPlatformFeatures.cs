/*
 * Provides the Steam platform's service objects. It is a mix of Steam, PC and Null
 * implementations, each created once and returned by the same accessor every time. The constructor
 * builds the controller manager and chooses a real or null movie player from the headless policy.
 * It then creates a system game object carrying the SteamManager component, and only after that
 * creates the platform state. PlatformInit starts the controller manager and clears cloud saves
 * when the command line asks for it.
 */
using System.Collections;
using DORNEMEX.Platform.Null;
using DORNEMEX.Platform.PC;
using UnityEngine;

namespace DORNEMEX.Platform.Steam
{
    public class SteamPlatformFeatures : IPlatformFeatures, IPCPlatformFeatures
    {
        readonly PlatformType m_plat_type = new PlatformType(PlatformType.Platform.STEAM);
        readonly IPlatformCommandLineParams m_command_line_params = new SteamPlatformCommandLineParams();
        readonly IPlatformDLCLoader m_dlc = new SteamPlatformDLCLoader();
        readonly PCControllerManager m_controller_man;
        readonly IPlatformNetworkConnectionManager m_net_conn_man = new NullNetworkConnectionManager();
        readonly IPlatformLocalStorage m_storage = new PCPlatformLocalStorage();
        readonly IPlatformStreamingInstall m_strm_inst = new NullPlatformStreamingInstall();
        readonly IPlatformMessageDialog m_msg = new NullPlatformMessageDialog();
        readonly IPlatformVsyncPolicy m_vsync_policy = new NullPlatformVsyncPolicy();
        /// <summary>
        /// Not readonly, unlike the other fields, but it is assigned only in the constructor.
        /// </summary>
        IPlatMoviePlayer m_movie_player;
        readonly SteamPlatformState m_state;

        public SteamPlatformFeatures()
        {
            m_controller_man = new PCControllerManager();
            // A headless run gets NullMoviePlayer instead of the Unity player.
            if (!Policy.IsHeadless())
                m_movie_player = new UnityPlatformMoviePlayer();
            else
                m_movie_player = new NullMoviePlayer();

            // The SteamManager component is added here, before m_state is constructed.
            GameObject t = Globals.AppManager.CreateSysGameObject("SteamManager");
            t.AddComponent<SteamManager>();
            m_state = new SteamPlatformState();
        }

        /// <summary>
        /// Explicit interface implementations like this one can be reached only through the
        /// interface type. GetPlatformState, GetNetworkConnectionManager and GetDLCLoader are
        /// public instead.
        /// </summary>
        PCControllerManager IPCPlatformFeatures.GetPCControllerManager()
        {
            return m_controller_man;
        }

        PlatformType IPlatformFeatures.GetPlatformType()
        {
            return m_plat_type;
        }

        IEnumerator IPlatformFeatures.PlatformInit()
        {
            // The controller manager is started before the cloud-save check. The coroutine
            // finishes in a single step.
            m_controller_man.Begin();
            // Cloud save data is cleared only when the command-line parameters request it.
            if (m_command_line_params.ShouldClearCloudSaveData())
                SteamMemCardTransport.ClearAllCloudSaveData();
            yield break;
        }

        IPlatMoviePlayer IPlatformFeatures.GetMoviePlayer()
        {
            return m_movie_player;
        }

        public IPlatformState GetPlatformState()
        {
            return m_state;
        }
        public IPlatformNetworkConnectionManager GetNetworkConnectionManager()
        {
            return m_net_conn_man;
        }
        public IPlatformDLCLoader GetDLCLoader()
        {
            return m_dlc;
        }
        IPlatformCommandLineParams IPlatformFeatures.GetCommandLineParams()
        {
            return m_command_line_params;
        }
        IPlatformLocalStorage IPlatformFeatures.GetLocalStorage()
        {
            return m_storage;
        }
        IPlatformStreamingInstall IPlatformFeatures.GetStreamingInstall()
        {
            return m_strm_inst;
        }
        IPlatformMessageDialog IPlatformFeatures.GetMessageDialog()
        {
            return m_msg;
        }
        IPlatformVsyncPolicy IPlatformFeatures.GetVsyncPolicy()
        {
            return m_vsync_policy;
        }
    }
}
