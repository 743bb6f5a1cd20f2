using System;
using DORNEMEX.Input;
using DORNEMEX.Types;
using UnityEngine;
using DORNEMEX.Debug;
using DORNEMEX.GameState;
using System.Linq;
using Object = System.Object;
using PhysType;
using WebAPI.Net;
using WebAPI;

namespace DORNEMEX.NG
{
    // This is a bridge class for PhysDLL.MultiSendPacket and PhysDLL.MultiReceivePacket, it is only for online multiplayer
    // (because split-screen is implemented separately) and exists to provide some abstraction from the *physics dll* for
    // the *rest of the game* when it comes time to replace the underlying network code and framework code and worry about
    // to do specific things and when to do them, should there ever be a need.
    //
    // There are three classes of things that need to integrate here:
    // 1) Long distance networking
    // 2) Network prediction to remove ping lag
    // 3) Split screen compatibility
    //
    // It is important that all of these function as expected together, so it is important that NetGamePacketHandler wrap them
    // in a very narrow way so that the code remains easy to understand, and easy to replace when another networking framework
    // comes around.  When the time comes to replace the networking framework, it is expected that when that happens you
    // will only have to replace this interface and some pieces of InGameSessionManager.
    //
    public class PacketHandler : IPacketHandler, ISyncPointHandler
    {
        private int m_sync_id = default(int);
        private SyncPointPair m_sync_point;

        static private bool physdll_is_live()
        {
            // TryGlobal is checked first so GetGlobal is not called when there is no game master.
            // Both packet methods do nothing until physics has started.
            return (DORNEMEXGameMaster.TryGlobal() != null) && (DORNEMEXGameMaster.GetGlobal().HasPhysicsStarted());
        }

        private uint get_ms_until_syncpoint(int sync_id, ISynchronizer s, bool is_spectator)
        {
            uint rv;

            // Non-spectators wait only on the point whose id they requested. Spectators accept
            // whatever point was received.
            if (!is_spectator && (sync_id != m_sync_point.sync_id)) {
                // Each case without a usable point returns its own fixed value instead of a
                // computed wait.
                return 4000000;
            }
            else if (m_sync_point.sync_id < 0) {
                return 3000000;
            }
            else if (!s.ConvertServerToLocalMS(out rv, m_sync_point.global_time)) {
                return 2000000;
            }
            else {
                uint ms = s.Clock().ElapsedMilliseconds();

                // Subtracting only when rv >= ms keeps a passed point at 0 instead of wrapping to
                // near uint.MaxValue; rv 1500 with ms 1200 gives 300.
                if (rv >= ms) {
					// Wait this many milliseconds before exiting, convert back to unsigned ms
					return (rv - ms);
                } else {
                    return 0;
                }
            }
        }

        void ISyncPointHandler.ResetSyncPoints()
        {
            m_sync_id = -1;
            m_sync_point = default(SyncPointPair);
            m_sync_point.sync_id = -1;
        }

        void ISyncPointHandler.RequestSyncPoint(SyncPointType t)
        {
            // The garage-to-track transition gets 8000 ms; every other type gets 5000 ms.
            var timeout_ms = (t == SyncPointType.MP_GARAGE_TO_TR) ? 8000 : 5000;
            m_sync_id = PhysDLL.MultiRequestNewSyncPoint(timeout_ms);
        }

        uint ISyncPointHandler.GetMillisecondsUntilPoint(SyncPointType t, ISynchronizer s, bool is_spectator)
        {
            return get_ms_until_syncpoint(m_sync_id, s, is_spectator);
        }

        void ISyncPointHandler.NotifySyncPointComplete(SyncPointType t, bool is_spectator)
        {
            PhysDLL.MultiNotifySyncPoint(m_sync_point.sync_id);
            // Clearing the id after notifying makes get_ms_until_syncpoint report no point until
            // the engine delivers a new one.
            m_sync_point.sync_id = -1;
        }

        WebAPI.IWWWError IPacketHandler.HandleIncomingPacket(FrameworkNetPacket pk)
        {
            if (!physdll_is_live()) {
                return null;
            } else {
                // Sync points arrive here, since MultiReceivePacket can update m_sync_point by
                // ref. Unlisted results map to a generic transport error.
                switch (PhysDLL.MultiReceivePacket(pk, ref m_sync_point))  {
                case MultiReceivePacketResult.OK:
                    return null;

                case MultiReceivePacketResult.BAD_FORMAT:
                    return new WebAPI.TransportError("Incompatible client version.");

                case MultiReceivePacketResult.RELIABLE_PROTOCOL_FAILURE:
                    return new WebAPI.TransportError("Excessive network loss.");

                case MultiReceivePacketResult.TOTAL_DLL_FAILURE:
                    return new WebAPI.TransportError("Internal error.");

                default:
                    return new WebAPI.TransportError("Unknown internal error.");
                }
            }
        }

        bool IPacketHandler.MakeOutgoingPacket(FrameworkNetPacket pk)
        {
            if (!physdll_is_live()) {
                // Nothing is sent while physics is not running.
                return false;
            } else {
                return PhysDLL.MultiSendPacket(pk);
            }
        }
    }
}
