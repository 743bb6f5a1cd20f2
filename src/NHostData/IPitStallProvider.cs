/*
 * Maps pits to stalls: the stall count, each stall's loc and or points by index, the stall for a
 * car number, and a car's pit Frame.
 */
using CalmeNo;
namespace NHostData
{
    public interface IPitStallProvider
    {
        int GetStallCount();
        void GetStallLocOr(out Point2D loc, out Point2D or, int stall_idx);
        int GetStallForCar(int car_num);
        void GetPitFrameForCar(out Frame dst, int car_num);
    }
}
