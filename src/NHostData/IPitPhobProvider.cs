/*
 * Is told when a car enters or leaves the pit lane, nears its stall, and starts a stop of a given
 * type and duration.
 */
using CalmeNo;
namespace NHostData
{
    public interface IPitPhobProvider
    {
        void EnterPitLane(int car_idx);
        void LeavePitLane(int car_idx);
        void NearStall(int car_idx);
        void Start(int car_idx, PhysType.PitStopType type, float pit_time);
    }
}
