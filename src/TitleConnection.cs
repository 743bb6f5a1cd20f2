using System;
using System.Runtime.InteropServices;
using AOT;

using DORNEMEX;
using WebAPI.Net;
using WebAPI.Net.Time;
using WebAPI;

//==========================================================
// API for the game to talk to the titleserver
//==========================================================
public class TitleConnection : ITitleConnection
{
    // recycled every round trip.
    private FrameworkNetPacket	        m_tmp_packet;
    private Synchronizer                m_sync;
    private IPacketHandler              m_ph;
    private bool                        m_60hz_limiter;

    /// <summary>
    /// Adapter that exposes the native CryptoDLL clock and sync calls through ISynchronizer.
    /// </summary>
    private class Synchronizer : ISynchronizer
    {
        private class Clock : ITitleConnectionClock
        {
            UInt32 ITitleConnectionClock.ElapsedMilliseconds()
            {
                return CryptoDLL.ClockElapsedMilliseconds();
            }

            void ITitleConnectionClock.Reset()
            {
                CryptoDLL.ClockReset();
            }
        }

        Clock m_clock;

        public Synchronizer()
        {
            m_clock = new Clock();
        }
        
        void ISynchronizer.StartSync()
        {
            CryptoDLL.SyncStart();
        }
        bool ISynchronizer.IsSynced()
        {
            return CryptoDLL.SyncIsSynced();
        }
        bool ISynchronizer.ConvertServerToLocalMS(out UInt32 local_ms, UInt32 server_ms)
        {
            return CryptoDLL.SyncConvertServerToLocalMS(out local_ms, server_ms);
        }
        Int32 ISynchronizer.GetLat2Way()
        {
            return (Int32)CryptoDLL.SyncGetLat2Way();
        }
        ITitleConnectionClock ISynchronizer.Clock()
        {
            return m_clock;
        }
    }


    private TitleConnection(IPacketHandler ph)
    {
        m_ph = ph;
        m_sync = new Synchronizer();

        m_tmp_packet = new FrameworkNetPacket();
        m_60hz_limiter = false;
    }


    // ITitleConnection interface.

    WebAPI.IWWWError ITitleConnection.Update()
    {
        // only run once every 16.6ms (aka 60 hz).
        // otherwise, if we get 240fps or whatever, we end up locking everything up by overloading the pipe way too quickly.
        if(m_60hz_limiter)
            return null;
        // The flag is cleared only in FixedUpdate, so Update sends at most one packet between two
        // FixedUpdate calls.
        m_60hz_limiter = true;


        // m_tmp_packet is shared by sending here and receiving in FixedUpdate. Its contents last
        // only until the next call.
        if (m_ph.MakeOutgoingPacket(m_tmp_packet))
            CryptoDLL.GameSendPacket(m_tmp_packet);

        // Returns null on success. A false from ConnectionUpdate is reported as a lost connection.
        return CryptoDLL.ConnectionUpdate() ? null : new WebAPI.TransportError("Lost connection");
    }

    WebAPI.IWWWError ITitleConnection.FixedUpdate()
    {
        // reset the 60hz limiter for next time around.
        m_60hz_limiter = false;

        // pump the task system
        while(CryptoDLL.GameRecvPacket(m_tmp_packet))
        {
            WebAPI.IWWWError err = m_ph.HandleIncomingPacket(m_tmp_packet);
            if(err != null)
                return err;
        }

        return null;
    }

    ISynchronizer ITitleConnection.Synchronizer()
    {
        return m_sync;
    }

    void ITitleConnection.Dispose()
    {
        CryptoDLL.ConnectionShutdown();
        // Once disposed, Synchronizer() returns null.
        m_sync = null;
    }


    /// <summary>
    /// The attribute lets AOT builds call this static method from native code. Native log output is
    /// discarded.
    /// </summary>
    [MonoPInvokeCallback(typeof(CryptoDLL.log_func_t))]
    private static void my_log_func(string s)
    {
    }

    public static void InstallCryptoLogFunc()
    {
        CryptoDLL.SetLogFunc(my_log_func);
    }


    // to create a connection, we pass it the static data to start with.  after that there's no real shutdown issue.
    public static ITitleConnection Create(CryptoDLL.StaticConnectionData startup_data, IPacketHandler ph)
    {
        InstallCryptoLogFunc();

        var cmj_version_string = Marshal.PtrToStringAnsi(CryptoDLL.VersionGetString());

		CryptoDLL.StartResult result = CryptoDLL.ConnectionStart(startup_data);
        // If native state from an earlier connection is still alive, shut it down and retry once.
        if(result == CryptoDLL.StartResult.SCR_MUST_SHUT_DOWN)
        {
            CryptoDLL.ConnectionShutdown();
            result = CryptoDLL.ConnectionStart(startup_data);
        }

        // Any other start result gives no connection, so callers must handle null.
        if(result != CryptoDLL.StartResult.SCR_OK)
            return null;

        return new TitleConnection(ph);
    }
}
