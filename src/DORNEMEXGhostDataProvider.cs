using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;


//--------------------------------------------------
/// <summary>
/// Data source for the netsim verifier.
/// Launch netsim without PhysDLL and retrieve boot data through BootUtility.BootCtrl
/// Materialise boot data for netsim verifier using DORNEMEXNetworkControllerFactory.MakeNetworkController
/// DORNEMEXGhostDataProvider should be contructed with the boot data centerline and ghost info.
/// Afterwards, GetNewNetReceiverInit will contain the return value of GetGhostLineFrames in the normal ghost distribution process.
/// </summary>
public class DORNEMEXGhostDataProvider : NHostData.IGhostDataProvider
{
    /// <summary>
    /// Filled by NotifyAwake. GetGhostPoints and GetGhostLineFrames read it, so NotifyAwake must
    /// run before either is called.
    /// </summary>
    DORNEMEXGhostDataAsset.GhostPoint[]  m_gp;
    float                           m_laptime;
    HangoutZones                    m_hz;       // Null for fake ghost.

    static CalmeNo.Point3D to_p3d(Vector3 v)
    {
        return new CalmeNo.Point3D(v.x, v.y, v.z);
    }


    /// <summary>
    /// Keeps a point only once it lies farther from the last kept point than that point's speed
    /// covers in time_interval. At 11.11 m/s and 0.1 the gap is about 1.11 m. src must hold at
    /// least one point because src[0] is read unconditionally, and that first point is always kept.
    /// </summary>
    static DORNEMEXGhostDataAsset.GhostPoint[] reduce_to_fixed_time_interval(DORNEMEXGhostDataAsset.GhostPoint[] src, float time_interval)
    {
        // Reduce points to constant time interval.

        List<DORNEMEXGhostDataAsset.GhostPoint> pts = new List<DORNEMEXGhostDataAsset.GhostPoint>();

        DORNEMEXGhostDataAsset.GhostPoint last_pt = src[0];
        pts.Add(last_pt);

        for (int i = 1; i < src.Length; i++)
        {
            // A zero velocity gives a threshold of zero, so the next point that has moved at all
            // is kept.
            if (Vector3.Distance(src[i].p, last_pt.p) > time_interval * last_pt.v.magnitude)
            {
                pts.Add(src[i]);
                last_pt = src[i];
            }
        }

        return pts.ToArray();
    }


    static DORNEMEXGhostDataAsset.GhostPoint[] fabricate_ghostpoints_from_centerline(DORNEMEXCenterline cl)
    {
        DORNEMEXDebug.Assert(cl != null);

        const float speed = 120 * DORNEMEXMath.UnitConv.MPH;

        const float time_interval = 0.100f;
        // IsSlowpokeModeEnabled always returns false, so the 120 mph constant is the speed used.
        float ghost_speed = DORNEMEXGhostDataProvider.IsSlowpokeModeEnabled() ? DORNEMEXGhostDataProvider.GetSlowpokeSpeed() : speed;

        DORNEMEXCenterline.LinePoint[]  line_points = cl.CreateLinePoints();

        DORNEMEXGhostDataAsset.GhostPoint[]     gp = new DORNEMEXGhostDataAsset.GhostPoint[line_points.Length];

        // Each velocity points from the previous line point to this one. Index 0 wraps to the last
        // point, so the centerline is treated as a closed loop.
        for(int i=0 ; i<line_points.Length ; ++i)
            gp[i] = DORNEMEXGhostDataAsset.GhostPoint.MakeBogusGhostPoint(line_points[i].p,
                                                                     (line_points[i].p - line_points[(i + line_points.Length - 1) % line_points.Length].p).normalized * ghost_speed);

        return reduce_to_fixed_time_interval(gp, time_interval);
    }


    static bool should_fabricate(DORNEMEXGhostDataAsset gd)
    {
        // With slowpoke mode always off, fabrication happens only when there is no asset or the
        // asset has no points.
        return gd == null || gd.GetGhostPoints() == null
            || DORNEMEXGhostDataProvider.IsSlowpokeModeEnabled();
    }


    public void NotifyAwake(PhysDLLGameDataObjects gd)
    {
        if (should_fabricate(gd.ghostdata_asset))
        {
            m_gp        = fabricate_ghostpoints_from_centerline(gd.centerline);

            // Set to some magic value the netsim verifier expects to match what's stored in the boot file, but
            // which is in no way significant.
            m_laptime   = 60.0f;
            m_hz        = null;
        }
        else
        {
            m_gp        = gd.ghostdata_asset.GetGhostPoints();
            m_laptime   = gd.ghostdata_asset.GetLapTime();
            m_hz        = gd.hangout_zones;
        }
    }

    // Used by server to load GhostLineFrame[] in multiplayer
    public DORNEMEXGhostDataAsset.GhostPoint[] GetGhostPoints()
    {
        return m_gp;
    }

    //****************************************
    // Implement IGhostDataProvider
    NHostData.GhostInfo NHostData.IGhostDataProvider.GetGhostInfo()
    {
        NHostData.GhostInfo info = new NHostData.GhostInfo();

        info.hangout_zones = NHostData.HangoutZoneInfo.Construct ();
        // Fabricated ghosts have no zones, so cnt keeps whatever value Construct gave it.
        if (m_hz != null)
        {
            ReadOnlyCollection<HangoutZones.LonRange> zones = m_hz.GetHangoutZones ();
            // tab must have room for zones.Count entries. cnt is set only after every zone has
            // been copied.
            for (int i = 0; i != zones.Count; ++i)
            {
                info.hangout_zones.tab[i].start_lon = zones[i].start_lon;
                info.hangout_zones.tab[i].stop_lon  = zones[i].stop_lon;
            }

            info.hangout_zones.cnt = zones.Count;
        }
        return info;
    }

    NHostData.GhostLineFrame[] NHostData.IGhostDataProvider.GetGhostLineFrames()
    {
        // A new array is built on every call.
        var gf = new NHostData.GhostLineFrame[m_gp.Length];

        for (int i=0; i<m_gp.Length; i++)
        {
            gf[i] = new NHostData.GhostLineFrame();
            gf[i].p = to_p3d(m_gp[i].p);
            gf[i].v = to_p3d(m_gp[i].v);
        }
        return gf;
    }

    public float GetGhostLineTime()
    {
        return m_laptime;
    }
    // end implement IGhostDataProvider

    // *****************************************
    public static bool IsSlowpokeModeEnabled()
    {
        return false;
    }

    public static float GetSlowpokeSpeed()
    {
        const float _slowpoke_speed_km_hr = 40f;
        // 40 km/h times 1000/3600 gives about 11.11 m/s.
        const float _units_km_hr_to_m_s   = 1000f/3600f;

        return _slowpoke_speed_km_hr * _units_km_hr_to_m_s;
    }
}
