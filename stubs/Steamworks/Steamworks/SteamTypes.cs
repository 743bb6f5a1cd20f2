// Stand-in for the Steamworks handle, id and result types that the game passes around.
namespace Steamworks
{
    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultFail = 2,
    }

    public struct SteamAPICall_t : System.IEquatable<SteamAPICall_t>
    {
        public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0);

        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value)
        {
            m_SteamAPICall = value;
        }

        public bool Equals(SteamAPICall_t other)
        {
            return m_SteamAPICall == other.m_SteamAPICall;
        }

        public override bool Equals(object other)
        {
            return other is SteamAPICall_t && Equals((SteamAPICall_t)other);
        }

        public override int GetHashCode()
        {
            return m_SteamAPICall.GetHashCode();
        }

        public static bool operator ==(SteamAPICall_t a, SteamAPICall_t b)
        {
            return a.m_SteamAPICall == b.m_SteamAPICall;
        }

        public static bool operator !=(SteamAPICall_t a, SteamAPICall_t b)
        {
            return a.m_SteamAPICall != b.m_SteamAPICall;
        }
    }

    /// <summary>
    /// Unlike Steamworks.NET's HAuthTicket, this one defines no == or != operators and no
    /// Equals(object) or GetHashCode override, so only Equals(HAuthTicket) compares by value.
    /// </summary>
    public struct HAuthTicket : System.IEquatable<HAuthTicket>
    {
        public static readonly HAuthTicket Invalid = new HAuthTicket(0);

        public uint m_HAuthTicket;

        public HAuthTicket(uint value)
        {
            m_HAuthTicket = value;
        }

        public bool Equals(HAuthTicket other)
        {
            return m_HAuthTicket == other.m_HAuthTicket;
        }
    }

    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong id)
        {
            m_SteamID = id;
        }
    }

    public struct AppId_t
    {
        public static readonly AppId_t Invalid = new AppId_t(0);

        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }
    }
}
