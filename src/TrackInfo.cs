/*
 * Holds the design-time data for one track as a Unity asset and exposes it only through explicit
 * ITrackInfo and IIdResourceType<TrackId> members, so callers must hold a reference of the
 * interface type to read any of it. Most members return their serialized field unchanged. The two
 * override arrays are wrapped read-only, the spotter type is passed through TrackDataUtil, and the
 * id is read from a referenced id asset. SortByName is a static comparison with the
 * Comparison<ITrackInfo> shape, so it can be passed to List.Sort.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.TrackData;
using DORNEMEX.GameState;

/// <summary>
/// Contains all global data for a track. This is serialized at design time, 
/// not at runtime, so be careful what you put in here.
/// </summary>
[Serializable]
public class TrackInfo : ScriptableObject, ITrackInfo, IIdResourceType<TrackId>
{
    [SerializeField]
    TrackAssetInfo      _dayAssets;
    [SerializeField]
    TrackMapData        _trackMapData;
    [SerializeField]
    RaceTrackData       _raceTrackData;
    [SerializeField]
    string              _resourceId;
    [SerializeField]
    TrackIdAsset        _id_asset;
    [SerializeField]
    string              _trackName;
    [SerializeField]
    string              _fullName;
    [SerializeField]
    bool                _indoor;
    [SerializeField]
    float               _trackLength;
    [SerializeField]
    string              _location;
    [SerializeField]
    TrackType           _trackType;
    [SerializeField]
    TrackBankingType    _trackBankingType;
    [SerializeField]
    CareerTrackUpgradeType _careerTrackUpgradeType;
    /// <summary>
    /// Stays null when no overrides are authored; the interface getter below keeps that null
    /// instead of turning it into an empty list.
    /// </summary>
    [SerializeField]
    CareerUpgradeTypeLeagueOverride[] _careerTrackUpgradeLeagueOverrides;

    [SerializeField]
    TrackTypeNameLeagueOverride[] _trackTypeNameLeagueOverrides;

    [SerializeField]
    DriverRankingCategory _driverRankingCategory;
    [SerializeField]
    HighLineCategory    _highlineCategory;
    [SerializeField]
    bool                _mirrorPitBoxes;
    [SerializeField]
    Sprite              _logoTextureSprite;

    /// <summary>
    /// This list is searched by IsRecommendedForLeague; it is initialized so a freshly created
    /// asset starts with an empty list.
    /// </summary>
    [SerializeField]
    List<LeagueIdAsset> _suitableLeagues = new List<LeagueIdAsset>();
    [SerializeField]
    Color               _filthTint = new Color(0.588f,0.522f,0.408f,1);
    
    string ITrackInfo.resourceId { get { return _resourceId; } }
    TrackAssetInfo ITrackInfo.dayAssets { get { return _dayAssets; } }
    TrackMapData ITrackInfo.trackMapData { get { return _trackMapData; } }
    RaceTrackData ITrackInfo.raceTrackData { get { return _raceTrackData; } }

    TrackType           ITrackInfo.trackType { get { return _trackType; } }
    TrackBankingType    ITrackInfo.trackBankingType { get { return _trackBankingType; } }
    TrackType           ITrackInfo.spotterTrackType { get { return DORNEMEX.TrackDataUtil.GetTrackTypeIgnoringDirtBit(_trackType); } }
    CareerTrackUpgradeType ITrackInfo.careerTrackUpgradeType { get { return _careerTrackUpgradeType; } }
    
    IList<CareerUpgradeTypeLeagueOverride> ITrackInfo.careerTrackUpgradeLeagueOverrides 
    {
        get
        {
            if (_careerTrackUpgradeLeagueOverrides != null)
            {
                // Array.AsReadOnly wraps the same array without copying it, so callers cannot
                // assign elements through the returned IList.
                return Array.AsReadOnly(_careerTrackUpgradeLeagueOverrides);
            }

            return null;
        }
    }

    IList<TrackTypeNameLeagueOverride> ITrackInfo.trackTypeNameLeagueOverrides
    {
        get
        {
            if (_trackTypeNameLeagueOverrides != null)
            {
                return Array.AsReadOnly(_trackTypeNameLeagueOverrides);
            }

            return null;
        }
    }

    DriverRankingCategory ITrackInfo.driverRankingCategory { get { return _driverRankingCategory; } }
    HighLineCategory    ITrackInfo.highlineCategory { get { return _highlineCategory; } }

    string ITrackInfo.trackName { get { return _trackName; } }
    string ITrackInfo.fullName { get { return _fullName; } }

    bool ITrackInfo.indoor { get { return _indoor; } }
    string ITrackInfo.location { get { return _location; } }
    float ITrackInfo.trackLength { get { return _trackLength; } }

    Sprite ITrackInfo.logoTexture { get { return _logoTextureSprite; } }

    bool ITrackInfo.mirrorPitBoxes { get { return _mirrorPitBoxes; } }
    Color ITrackInfo.filthTint { get { return _filthTint; } }

    /// <summary>
    /// Reads through _id_asset, so that reference must be assigned; otherwise this dereferences
    /// null.
    /// </summary>
    TrackId                  IIdResourceType<TrackId>.id { get { return _id_asset.id; } }
    
    bool ITrackInfo.IsRecommendedForLeague(LeagueId l)
    {
        // List.Find returns the first entry whose id equals l, or null when none matches. Any
        // match therefore gives true, and an empty list gives false.
        return _suitableLeagues.Find(x => x.id == l) != null;
    }

    public static int SortByName(ITrackInfo a, ITrackInfo b)
    {
        // Asterisks are stripped from both names before comparing, so "*B" sorts after "A" and
        // compares equal to "B". String.Compare here uses the current culture's rules.
        string s1 = a.trackName.Replace("*", "");
        string s2 = b.trackName.Replace("*", "");

        return String.Compare(s1, s2);
    }
}
