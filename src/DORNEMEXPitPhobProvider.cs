/*
 * Receives pit-lane events for a car (entering, leaving, nearing its stall, starting a stop) and
 * only logs them. is_verbose returns false, so every handler does nothing. Start words its message
 * differently for BLOOD stops.
 */
using System;

using UnityEngine;

using Log = DORNEMEXDebugBroker;
using NHostData;
using PhysType;


public class DORNEMEXPitPhobProvider : NHostData.IPitPhobProvider
{
    /// <summary>
    /// Returning true turns on the Log.Info messages in all four handlers.
    /// </summary>
    private static bool is_verbose() { return false; }


    void IPitPhobProvider.EnterPitLane(int car_idx)
    {
        if (is_verbose()) { Log.Info(String.Format("Car {0} entered the pit lane", car_idx)); }
    }

    void IPitPhobProvider.LeavePitLane(int car_idx)
    {
        if (is_verbose()) { Log.Info(String.Format("Car {0} left the pit lane", car_idx)); }
    }

    void IPitPhobProvider.NearStall(int car_idx)
    {
        if (is_verbose()) { Log.Info(String.Format("Car {0} closed in on pit stall", car_idx)); }
    }

    void IPitPhobProvider.Start(int car_idx, PitStopType type, float pit_time)
    {
        if (is_verbose())
        {
            if (type == PitStopType.BLOOD)
            {
                Log.Info(String.Format("Car {0} started blood pit {1}s", car_idx, pit_time));
            }
            else
            {
                Log.Info(String.Format("Car {0} started normal pit {1}s", car_idx, pit_time));
            }
        }
    }
}
