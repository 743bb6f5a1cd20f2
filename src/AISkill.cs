/*
 * Holds one driver's AI tuning as Unity-serialized data: twelve integer ratings keyed by driver
 * ranking category, six high-line preferences keyed by high-line category, and a chase weight.
 * GetRank and GetHighlinePreference map a TrackData category onto the matching field. Any category
 * without its own case falls back to the short-track value. The disabled high-line category
 * instead yields HLP_NEVER without reading any stored field. CreateBogus builds a placeholder in
 * which only the chase weight is set.
 */
using System;
using UnityEngine;
using DORNEMEX;
using TrackData = DORNEMEX.TrackData;
using DORNEMEX.Debug;

[Serializable]
public class AISkill
{
    [SerializeField] int _short_rating;
    [SerializeField] int _speedway_rating;
    [SerializeField] int _superspeedway_rating;
    [SerializeField] int _road_rating;
    [SerializeField] int _dirt_short_rating;
    [SerializeField] int _dirt_long_rating;
    [SerializeField] int _dirt_road_rating;
    [SerializeField] int _special_a_rating;
    [SerializeField] int _special_b_rating;
    [SerializeField] int _special_c_rating;
    [SerializeField] int _special_d_rating;
    [SerializeField] int _special_e_rating;
    /// <summary>
    /// Only six high-line fields exist, so GetHighlinePreference returns the short-track field for
    /// any category its cases do not match.
    /// </summary>
    [SerializeField] PhysType.AIHighLinePreference _superspeedway_highline;
    [SerializeField] PhysType.AIHighLinePreference _speedway_highline;
    [SerializeField] PhysType.AIHighLinePreference _short_highline;
    [SerializeField] PhysType.AIHighLinePreference _dirt_highline;
    [SerializeField] PhysType.AIHighLinePreference _special_a_highline;
    [SerializeField] PhysType.AIHighLinePreference _special_b_highline;
    /// <summary>
    /// Read through chaseWeight, and the only field CreateBogus sets (to 200).
    /// </summary>
    [SerializeField] int _chase_weight;

    public int chaseWeight { get { return _chase_weight; } }

    public PhysType.AIHighLinePreference GetHighlinePreference(TrackData.HighLineCategory hlc)
    {
        switch(hlc)
        {
            case TrackData.HighLineCategory.HLC_SPEEDWAY:   return _speedway_highline;
            case TrackData.HighLineCategory.HLC_SUPERSPEEDWAY: return _superspeedway_highline;
            case TrackData.HighLineCategory.HLC_SHORT:      return _short_highline;
            case TrackData.HighLineCategory.HLC_DIRT:       return _dirt_highline;
            case TrackData.HighLineCategory.HLC_SPECIAL_A:  return _special_a_highline;
            case TrackData.HighLineCategory.HLC_SPECIAL_B:  return _special_b_highline;

            // Disabled tracks bypass per-driver data entirely, so no serialized preference can
            // override HLP_NEVER here.
            case TrackData.HighLineCategory.HLC_DISABLED:   return PhysType.AIHighLinePreference.HLP_NEVER;

            // default to the short highline
            default: return _short_highline;
        }
    }

    /// <summary>
    /// Unmatched values, including out-of-range enum casts such as (DriverRankingCategory)999,
    /// leave the switch and return _short_rating.
    /// </summary>
    public int GetRank(TrackData.DriverRankingCategory drs)
    {
        switch(drs)
        {
            case TrackData.DriverRankingCategory.DRC_SHORT:        return _short_rating;
            case TrackData.DriverRankingCategory.DRC_SPEEDWAY:     return _speedway_rating;
            case TrackData.DriverRankingCategory.DRC_SUPERSPEEDWAY: return _superspeedway_rating;
            case TrackData.DriverRankingCategory.DRC_ROAD:         return _road_rating;
            case TrackData.DriverRankingCategory.DRC_DIRT_SHORT:   return _dirt_short_rating;
            case TrackData.DriverRankingCategory.DRC_DIRT_LONG:    return _dirt_long_rating;
            case TrackData.DriverRankingCategory.DRC_DIRT_ROAD:    return _dirt_road_rating;
            case TrackData.DriverRankingCategory.DRC_SPECIAL_A:    return _special_a_rating;
            case TrackData.DriverRankingCategory.DRC_SPECIAL_B:    return _special_b_rating;
            case TrackData.DriverRankingCategory.DRC_SPECIAL_C:    return _special_c_rating;
            case TrackData.DriverRankingCategory.DRC_SPECIAL_D:    return _special_d_rating;
            case TrackData.DriverRankingCategory.DRC_SPECIAL_E:    return _special_e_rating;
        }

        // default to short rating
        return _short_rating;
    }

    /// <summary>
    /// Plain construction leaves every rating at 0 and every high-line field at its enum's zero
    /// value, so the result differs from real data except for chase weight.
    /// </summary>
    public static AISkill CreateBogus()
    {
        var bs = new AISkill();
        bs._chase_weight = 200;
        return bs;
    }
}
