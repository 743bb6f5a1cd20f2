// Interface to provide pit stall constants to GameCore.
using System;
using System.Collections.ObjectModel;


using NHostData;
using PhysType;

using Log = DORNEMEXDebugBroker;



// This class serves as an adapter from GameCore to functionality derived
// from Unity's world.
public class DORNEMEXPitStallProvider : IPitStallProvider
{
    private DORNEMEXPitStalls m_stall_data;


    /// <summary>
    /// Returned for a car's pit frame when the track has no stall data.
    /// </summary>
    private static CalmeNo.Frame make_identity_frame()
    {
        CalmeNo.Frame frame = default(CalmeNo.Frame);
        frame.origin = new CalmeNo.Point3D(0, 0, 0);
        frame.rot.basis_x = new CalmeNo.Point3D(1, 0, 0);
        frame.rot.basis_y = new CalmeNo.Point3D(0, 1, 0);
        frame.rot.basis_z = new CalmeNo.Point3D(0, 0, 1);
        return frame;
    }


    private static CalmeNo.Point3D to_p3d(UnityEngine.Vector3 v)
    {
        return new CalmeNo.Point3D(v.x, v.y, v.z);
    }



    private ReadOnlyCollection<DORNEMEXPitStalls.PitStall> get_pitstall_list()
    {
        if (m_stall_data == null) { return null; }


        return m_stall_data.GetPitStallList();
    }


    /// <summary>
    /// pitstall_idx may exceed the stall count. get_pit_stall wraps it.
    /// </summary>
    private int get_stall_for_car(int car_num)
    {
        // Pretty simple value lookup.
        return CarList.GetGlobal()[car_num].pitstall_idx;
    }



    public void NotifyAwake(PhysDLLGameDataObjects gamedata_objects)
    {
        m_stall_data = gamedata_objects.pit_stalls;

        if (m_stall_data != null)
        {
            // Sorted once here, so later lookups see a fixed order.
            m_stall_data.SortStalls();
        }
    }


    // Stall indices wrap around the available stalls.
    private static bool SHOULD_RECYCLE_PIT_STALLS()
    {
        return true;
    }


    // Sometimes we add the dummy car to the end of the list and call it a stall.
    // We need to filter this for the junctures where we know this can happen.
    private static int get_actual_pit_stall_count(ReadOnlyCollection<DORNEMEXPitStalls.PitStall> ps)
    {
        if (ps == null) { return 0; }



        // A trailing pace car entry is excluded, but only if other entries exist. For example, 9
        // entries ending in the pace car give 8, and a lone pace car entry gives 1.
        if (ps.Count > 1 && ps[ps.Count - 1].IsPaceCar()) { return ps.Count - 1; }
        else { return ps.Count; }
    }



    private static DORNEMEXPitStalls.PitStall get_pit_stall(ReadOnlyCollection<DORNEMEXPitStalls.PitStall> ps, int stall_idx)
    {
        int actual_pit_stall_count = get_actual_pit_stall_count(ps);
        // For example, with 8 stalls, index 10 maps to stall 2.
        int actual_pit_stall_index = stall_idx % actual_pit_stall_count;
        return ps[actual_pit_stall_index];
    }


    // Utility functions to work around the pace car thing.
    int IPitStallProvider.GetStallCount()
    {
        // Because recycling is on, 64 is reported whatever the track holds.
        if (SHOULD_RECYCLE_PIT_STALLS()) { return 64; }
        else { return get_actual_pit_stall_count(get_pitstall_list()); }
    }



    void IPitStallProvider.GetStallLocOr(out CalmeNo.Point2D loc, out CalmeNo.Point2D or, int stall_idx)
    {
        ReadOnlyCollection<DORNEMEXPitStalls.PitStall> pit_stalls = get_pitstall_list();

        if (pit_stalls == null || pit_stalls.Count == 0)
        {
            // Without stall data, the stall sits at the origin facing +x.
            loc = new CalmeNo.Point2D(0, 0);
            or = new CalmeNo.Point2D(1, 0);
            return;
        }

        DORNEMEXPitStalls.PitStall ps = get_pit_stall(pit_stalls, stall_idx);

        loc = new CalmeNo.Point2D(ps.position.x, ps.position.z);
        // Orientation is the stall's forward vector flattened onto XZ.
        or = CalmeNo.Util.Normalize(new CalmeNo.Point2D(ps.forward.x, ps.forward.z));
    }



    public int GetStallForCar(int car_num)
    {
        return get_stall_for_car(car_num);
    }


    // Used to compute cars' visible transforms.
    void IPitStallProvider.GetPitFrameForCar(out CalmeNo.Frame dst, int car_num)
    {
        ReadOnlyCollection<DORNEMEXPitStalls.PitStall> pit_stalls = get_pitstall_list();

        if (pit_stalls == null || pit_stalls.Count == 0)
        {
            dst = make_identity_frame();
            return;
        }



        int stall_idx = get_stall_for_car(car_num);
        DORNEMEXPitStalls.PitStall ps = get_pit_stall(pit_stalls, stall_idx);


        dst.origin = to_p3d(ps.position);
        dst.rot.basis_z = CalmeNo.Util.Normalize(to_p3d(ps.forward));
        // Up is always world up, and x is taken from up crossed with forward.
        dst.rot.basis_y = new CalmeNo.Point3D(0f, 1f, 0f);
        dst.rot.basis_x = CalmeNo.Util.Normalize(CalmeNo.Util.Cross(dst.rot.basis_y, dst.rot.basis_z));
    }




    // This kicks the can of whether we should use a mutable list or not.
    public ReadOnlyCollection<DORNEMEXPitStalls.PitStall> GetSortedPitStallList()
    {
        if (m_stall_data == null) { return null; }
        return m_stall_data.GetSortedPitStallList();
    }
}
