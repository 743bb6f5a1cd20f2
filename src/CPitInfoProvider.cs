// Pit info provider (IPitInfoProvider interface).
using UnityEngine;
using UnityEngine.Rendering;


using Log = DORNEMEXDebugBroker;

using NHostData;
using PhysType;



public class CPitInfoProvider : IPitInfoProvider
{
    // Constructor parameters.
    private int m_num_racing_cars;
    private DORNEMEXCenterlineProvider m_cld;
    private float m_flag_offset;

    // Cached values.
    private float m_track_len;


    /// <summary>
    /// Used when the track supplies no flag object.
    /// </summary>
    private const float DEFAULT_FLAG_OFFSET = 76.200005f;



    public CPitInfoProvider(DORNEMEXCenterlineProvider cld, int num_racing_cars)
    {
        m_num_racing_cars = num_racing_cars;
        m_cld = cld;
        m_flag_offset = DEFAULT_FLAG_OFFSET;
    }



    /// <summary>
    /// Must run before CalcRollingStartLon0, which reads m_track_len.
    /// </summary>
    public void NotifyAwake(PhysDLLGameDataObjects gd)
    {
        m_track_len = m_cld.GetLineLength();



        // Read the flag offset from the track, if it can be found there.
        if (gd.flag_offset != null)
        {
            // Transform flag to linepos.
            CalmeNo.Segment2D centerline_sf_xz;
            ((ICenterLineProvider)m_cld).GetSFLine(out centerline_sf_xz);
            CalmeNo.Point2D flagpos_xz = new CalmeNo.Point2D(gd.flag_offset.transform.position.x, gd.flag_offset.transform.position.z);


            // Judge only the lesser of the distances to start or finish.
            m_flag_offset = DORNEMEXMath.Min(CalmeNo.Util.DistanceBetween(flagpos_xz, centerline_sf_xz.a), CalmeNo.Util.DistanceBetween(flagpos_xz, centerline_sf_xz.b));
        }
    }

    float IPitInfoProvider.CalcRollingStartTime(bool is_long_intro)
    {
        // The short intro always takes 5.5 s.
        if (!is_long_intro) { return 5.5f; }



        const float hipoint_correction_delay = 0f;
        const float track_length = 7f;
        // Rounds up, so 7 cars give 4 stalls.
        int number_of_pitstalls = (m_num_racing_cars + 1) / 2;

        // For 7 cars this is 0 + 7 + 4 * 4 + 4 + 5.5 = 32.5 s.
        float time =
            hipoint_correction_delay
          + track_length
          + number_of_pitstalls * 4f    // Show the pit stalls in order.
          + 4f
          + 5.5f;                       // Fixed time from gauntlet shot driving out of pits.

        return time;
    }




    float IPitInfoProvider.CalcRollingStartLon0(bool is_long_intro, float t)
    {
        IPitInfoProvider THIS = this;

        // A negative t means the full rolling start time is used.
        float final_t = (t < 0.0f ? THIS.CalcRollingStartTime(is_long_intro) : t);


        // compute ghost lon0
        float track_len = m_track_len;
        float final_lon0;
        // Example: track 1000, flag 76.2, t times speed 1500 gives -576.2. The loop below then
        // lifts it to 423.8.
        final_lon0 = track_len - THIS.GetFlagOffset() - final_t * THIS.GetPitSpeed();

        while (final_lon0 < 0f)
        {
            final_lon0 += track_len;
        }

        return final_lon0;
    }


    float IPitInfoProvider.GetFlagOffset()
    {
        return m_flag_offset;
    }


    // Not certain we're supporting this one anymore
    float IPitInfoProvider.GetRestartIntercar()
    {
        DORNEMEXDebug.Assert(false);
        return 0;
    }



    float IPitInfoProvider.GetPitSpeed()
    {
        DORNEMEXDebug.Assert(false);
        return 0;
    }



    // Place the cars into this numbered pit location
    float IPitInfoProvider.GetPitSide(int pit_number)
    {
        // Every stall reports the same side.
        return 1.0f;
    }






    bool IPitInfoProvider.DoesPacecarStartOnTrack(bool is_long_intro)
    {
        DORNEMEXDebug.Assert(false);
        return false;
    }
}
