/*
 * Groups the Steam per-user services: Steam save transport, achievements, player tools, a
 * disconnected-controller monitor, the PC keyboard, a PC test invite manager, and null
 * implementations for the rest. UserBegin starts achievements, builds the user info from the Steam
 * persona name and starts the controller monitor. UserEnd stops the monitor before ending
 * achievements. Until UserBegin runs, GetUserInfo returns the default-valued struct, and
 * UpdateUserInfo does not refresh it.
 */
using System.Collections;
using DORNEMEX.Platform.Null;
using UnityEngine;
using Steamworks;

namespace DORNEMEX.Platform.Steam
{
    public class SteamPlatformUserFeatures : IPlatformUserFeatures
    {
        readonly IMemCardTransport m_mc_transport = new SteamMemCardTransport();
        readonly SteamAchievements m_steam_achievements;
        readonly SteamPlatformPlayerTools m_player_tools;
        readonly DisconnectedControllerMonitor m_controller_monitor = new DisconnectedControllerMonitor();
        readonly IPlatformKeyboard m_keyboard = new DORNEMEX.Platform.PC.PCPlatformKeyboard();
        readonly IPlatformStats m_stats = new NullPlatformStats();
        readonly IPlatformPresenceFeatures m_presence = new NullPlatformPresenceFeatures();
        readonly IPlatformInviteManager m_invite = new PC.PCTestInviteManager();
        readonly IPlatformPrivilegeChecker m_privilege_checker = new NullPlatformPrivilegeChecker();
        readonly IPlatformAgeGate m_age_gate = new NullPlatformAgeGate();
        readonly IPlatformMarketplace m_marketplace = new NullPlatformMarketplace();
        readonly IPlatformControllerAudio m_controller_audio = new NullPlatformControllerAudio();
        readonly IPlatformEntitlements m_entitlements = new NullPlatformEntitlements();
        PlatformUserInfo m_user;

        public SteamPlatformUserFeatures()
        {
            m_steam_achievements = new SteamAchievements();
            m_player_tools = new SteamPlatformPlayerTools();
        }

        void IPlatformUserFeatures.UpdateUserInfo()
        {
        }

        /// <summary>
        /// Returns a default struct before UserBegin, and afterwards the value UserBegin stored.
        /// </summary>
        PlatformUserInfo IPlatformUserFeatures.GetUserInfo()
        {
            return m_user;
        }

        /// <summary>
        /// Returns an empty string when Steam is not initialised, which make_plat_userinfo turns
        /// into the invalid user info.
        /// </summary>
        static string get_logged_in_user()
        {
            if(SteamManager.Initialized)
                return SteamFriends.GetPersonaName();
            else
                return "";
        }

        /// <summary>
        /// Every field must be assigned before the struct can be returned. -1 and the empty string
        /// mark the console ids as unset.
        /// </summary>
        static PlatformUserInfo make_invalid_userinfo()
        {
            PlatformUserInfo pui;
            pui.name = "";
            pui.ps4_user_id = -1;
            pui.xb1_uid = "";
            pui.xb1_user_id = -1;
            return pui;
        }
        /// <summary>
        /// An empty name, whether from an uninitialised Steam or a blank persona name, gives the
        /// same invalid info. Any other name differs from that only in name.
        /// </summary>
        static PlatformUserInfo make_plat_userinfo(string username)
        {
            if (username == "")
                return make_invalid_userinfo();
            PlatformUserInfo pui;
            pui.name = username;
            pui.ps4_user_id = -1;
            pui.xb1_uid = "";
            pui.xb1_user_id = -1;
            return pui;
        }

        IEnumerator IPlatformUserFeatures.UserBegin()
        {
            // Achievements are started before the user info is read and before the controller
            // monitor begins.
            m_steam_achievements.UserBegin();
            
            m_user = make_plat_userinfo(get_logged_in_user());
            m_controller_monitor.Begin();
            yield break;
        }
        IEnumerator IPlatformUserFeatures.UserEnd()
        {

            // Yields whatever the monitor's End returns before ending achievements, which is the
            // reverse of the order in UserBegin.
            yield return m_controller_monitor.End();
            m_steam_achievements.UserEnd();
        }

        IMemCardTransport IPlatformUserFeatures.GetMemCardTransport()
        {
            return m_mc_transport;
        }
        IPlatAchievements IPlatformUserFeatures.GetAchievements()
        {
            return m_steam_achievements;
        }
        IPlatformStats IPlatformUserFeatures.GetStats()
        {
            return m_stats;
        }
        IPlatformPresenceFeatures IPlatformUserFeatures.GetPresenceFeatures()
        {
            return m_presence;
        }
        IPlatformInviteManager IPlatformUserFeatures.GetInviteManager()
        {
            return m_invite;
        }
        IPlatformPlayerTools IPlatformUserFeatures.GetPlayerTools()
        {
            return m_player_tools;
        }
        IPlatformPrivilegeChecker IPlatformUserFeatures.GetPrivilegeChecker()
        {
            return m_privilege_checker;
        }
        IDisconnectedControllerMonitor IPlatformUserFeatures.GetDisconnectedControllerMonitor()
        {
            return m_controller_monitor;
        }
        IPlatformAgeGate IPlatformUserFeatures.GetAgeGate()
        {
            return m_age_gate;
        }
        IPlatformMarketplace IPlatformUserFeatures.GetMarketplace()
        {
            return m_marketplace;
        }
        IPlatformControllerAudio IPlatformUserFeatures.GetControllerAudio()
        {
            return m_controller_audio;
        }
        IPlatformKeyboard IPlatformUserFeatures.GetKeyboard()
        {
            return m_keyboard;
        }
        IPlatformEntitlements IPlatformUserFeatures.GetEntitlements()
        {
            return m_entitlements;
        }
    }
}
