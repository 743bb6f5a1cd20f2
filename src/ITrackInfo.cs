/*
 * Read-only description of a track, keyed by TrackId through IIdResourceType. It gives names and
 * location, day assets, map and race data, type and banking categories, career upgrade and
 * type-name overrides per league, length, logo, tint and pit box mirroring, and it answers whether
 * a track is recommended for a league.
 */
using DORNEMEX;
using DORNEMEX.GameState;
using DORNEMEX.TrackData;
using CalmeNo;
using System.Collections.Generic;
using UnityEngine;

public interface ITrackInfo : IIdResourceType<TrackId>
{
    string resourceId { get; }
    TrackAssetInfo dayAssets { get; }

    TrackMapData trackMapData { get; }
    RaceTrackData raceTrackData { get; }

    TrackType trackType { get; }
    TrackBankingType trackBankingType { get; }
    TrackType spotterTrackType { get; }

	CareerTrackUpgradeType careerTrackUpgradeType { get; }
	IList< CareerUpgradeTypeLeagueOverride > careerTrackUpgradeLeagueOverrides { get; }
    IList< TrackTypeNameLeagueOverride > trackTypeNameLeagueOverrides { get; }

    DriverRankingCategory driverRankingCategory { get; }
    HighLineCategory highlineCategory { get; }
    string trackName { get; }
    string fullName { get; }
    bool indoor { get; }
    string location { get; }

    float trackLength { get; }

    Sprite logoTexture { get; }
	bool mirrorPitBoxes { get; }
    Color filthTint { get; }

    /// <summary>
    /// The interface's only method, and it is asked about one league at a time.
    /// </summary>
    bool IsRecommendedForLeague(LeagueId l);
}
