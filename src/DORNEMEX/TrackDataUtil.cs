/*
 * Static helpers that test or strip the dirt bit of a track type and turn track type and banking
 * enums into display text. GetTrackTypeNameForTrackAndLeague lets a track supply its own label for
 * a league and otherwise falls back to the generic type name.
 */
using DORNEMEX;
using System.Collections.Generic;
using UnityEngine;

namespace DORNEMEX
{
    public static class TrackDataUtil
    {
        public static bool IsTrackTypeDirt(TrackData.TrackType tt)
        {
            // DIRT_SHORT serves as a mask here: the result is true only when every bit it has is
            // also set in tt.
            return (tt & TrackData.TrackType.DIRT_SHORT) == TrackData.TrackType.DIRT_SHORT;
        }

        public static TrackData.TrackType GetTrackTypeIgnoringDirtBit(TrackData.TrackType tt)
        {
            // Clears DIRT_SHORT's bits, so passing DIRT_SHORT itself yields the enum's zero value.
            return tt & ~TrackData.TrackType.DIRT_SHORT;
        }

        public static string GetTrackTypeName( TrackData.TrackType type)
        {
            switch( type )
            {
                case TrackData.TrackType.SHORT: return "Short Track";
                case TrackData.TrackType.SPEEDWAY: return "Speedway";
                case TrackData.TrackType.SUPERSPEEDWAY: return "Super Speedway";
                case TrackData.TrackType.ROAD: return "Road Course";
                case TrackData.TrackType.DIRT_SHORT: return "Short Track";
                case TrackData.TrackType.DIRT_LONG: return "Long Track";
                case TrackData.TrackType.DIRT_ROAD: return "Road Course";
            }
            // Any value without a case, including flag combinations, gives an empty string; SHORT
            // and DIRT_SHORT share the same label.
            return "";
        }

        public static string GetTrackBankingTypeName( TrackData.TrackBankingType type)
        {
            switch( type )
            {
                case TrackData.TrackBankingType.LOW: return "Low";
                case TrackData.TrackBankingType.MID: return "Mid";
                case TrackData.TrackBankingType.HIGH: return "High";
                case TrackData.TrackBankingType.MULTIPLE: return "Multiple";
            }
            return "";
        }

        public static string GetTrackTypeNameForTrackAndLeague(ITrackInfo ti, LeagueId league)
        {
            // The first override whose league equals the given one wins; a null list or no match
            // falls back to the generic name.
            IList<TrackTypeNameLeagueOverride> tLeagueOver = ti.trackTypeNameLeagueOverrides;

            if (tLeagueOver != null)
            {
                for (int i = 0; i < tLeagueOver.Count; i++)
                {
                    TrackTypeNameLeagueOverride o = tLeagueOver[i];

                    if (o.league == league)
                    {
                        return o.name;
                    }
                }
            }

            return TrackDataUtil.GetTrackTypeName(ti.trackType);
        }
    }
}
