using System;
using System.Security;
using System.Runtime.InteropServices;
using WebAPI.Responses;

/*****************************************************/
/* Prototypes for the crypto library's title server  */
/* connection, clock sync, chat and LAN discovery.   */
/*****************************************************/
[SuppressUnmanagedCodeSecurity()]
public static class CryptoDLL
{
    public enum StartResult
    {
        SCR_OK,
        SCR_MUST_SHUT_DOWN,
        SCR_FAILED
    }

    /// <summary>
    /// What a connection starts from: the title server named in the join response, the local
    /// port (0 lets the system pick one) and the chat settings.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public class StaticConnectionData
    {
        public string game_id;
        public string host;
        public Int32 port;
        public string token;
        public Int32 user_idx;
        public UInt32 local_port;
        public Int32 enable_chat;
        public Int32 chat_user_id;

        public StaticConnectionData(JoinResponse r, uint local_user_port, bool enable_chat, int local_user_platform_id)
        {
            this.game_id = r.game_id;
            this.host = r.host;
            this.port = r.port;
            this.token = r.token;
            this.user_idx = r.idx;
            this.local_port = local_user_port;
            this.enable_chat = enable_chat ? 1 : 0;
            this.chat_user_id = local_user_platform_id;
        }
    }

    /// <summary>
    /// A service found by LAN discovery; is_valid is set once one has answered.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public class Service
    {
        [MarshalAs(UnmanagedType.I1)]
        public bool is_valid;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string endpoint_address;
    }

    /// <summary>
    /// One byte a multiplayer index; non-zero while that user is talking.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class ChatActivity
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = DORNEMEX.Consts.MAX_CARS)]
        public Byte[] activity = new Byte[DORNEMEX.Consts.MAX_CARS];
    }

    /// <summary>
    /// The chat channel the local user is in; 255 is none.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class ChatEnvironment
    {
        public Int32 channel;

        public ChatEnvironment(int channel)
        {
            this.channel = channel;
        }
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate void log_func_t(string s);

    [DllImport("crypto")]
    public static extern void SetLogFunc(log_func_t f);

    [DllImport("crypto")]
    public static extern IntPtr VersionGetString();

    // Connection
    [DllImport("crypto")]
    public static extern StartResult ConnectionStart([In] StaticConnectionData d);

    [DllImport("crypto")]
    public static extern bool ConnectionUpdate();

    [DllImport("crypto")]
    public static extern void ConnectionShutdown();

    [DllImport("crypto")]
    public static extern bool GameSendPacket([In] FrameworkNetPacket p);

    /// <summary>
    /// Returns false when no packet is waiting.
    /// </summary>
    [DllImport("crypto")]
    public static extern bool GameRecvPacket([In, Out] FrameworkNetPacket p);

    [DllImport("crypto")]
    public static extern bool LiveStatusSendPacket([In] FrameworkNetPacket p);

    // Clock and sync with the server clock
    [DllImport("crypto")]
    public static extern UInt32 ClockElapsedMilliseconds();

    [DllImport("crypto")]
    public static extern void ClockReset();

    [DllImport("crypto")]
    public static extern void SyncStart();

    [DllImport("crypto")]
    public static extern bool SyncIsSynced();

    [DllImport("crypto")]
    public static extern bool SyncConvertServerToLocalMS(out UInt32 local_ms, UInt32 server_ms);

    [DllImport("crypto")]
    public static extern UInt32 SyncGetLat2Way();

    // Chat
    [DllImport("crypto")]
    public static extern bool GetChatActivity([In, Out] ChatActivity a);

    [DllImport("crypto")]
    public static extern void UpdateChatEnvironment([In] ChatEnvironment e);

    // LAN discovery
    [DllImport("crypto")]
    public static extern bool DiscoveryBegin(UInt32 port, string service_name);

    [DllImport("crypto")]
    public static extern void DiscoveryPoll([In, Out] Service s);

    [DllImport("crypto")]
    public static extern void DiscoveryShutdown();
}
