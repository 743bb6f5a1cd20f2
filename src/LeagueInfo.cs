using System;
using UnityEngine;
using DORNEMEX;

/// <summary>
/// League definition asset: names, look, chassis, data store scene and the league's data and
/// rules assets. _id_asset must be set before the id is read.
/// </summary>
[Serializable]
[CreateAssetMenu(fileName = "New League Info.asset", menuName = "DORNEMEX/Leagues/League Info")]
public class LeagueInfo : ScriptableObject, ILeagueInfo, IDLCUnlockable, IDLCUnlockableInfo
{
    const string DLC_CATEGORY = "League";

    /// <summary>
    /// A debug state that the command line may force per league (--force-league-ID).
    /// </summary>
    public enum DebugLeagueAvailability
    {
        DEFAULT,
        FORCE_AVAILABLE,
        FORCE_UNAVAILABLE,
    }

    [SerializeField] LeagueIdAsset _id_asset;
    [SerializeField] string _full_name;
    [SerializeField] string _short_name;
    [SerializeField] string _acronym;
    [SerializeField] Sprite _logo;
    [SerializeField] Color32 _league_color;
    [SerializeField] string _data_store_scene;
    [SerializeField] bool _is_official_league;
    [SerializeField] string _resource_id;
    [SerializeField] ChassisInfo _chassis_info;
    [SerializeField] MiscLeagueData _misc_data;
    [SerializeField] CareerLeagueData _career_data;
    [SerializeField] LeagueRules _rules;
    [SerializeField] string _unlock_key;
    [SerializeField] int _league_order;
    [SerializeField] DebugLeagueAvailability _debug_availability;

    public LeagueId id { get { return _id_asset.id; } }
    public string fullName { get { return _full_name; } }
    public string shortName { get { return _short_name; } }
    public string acronym { get { return _acronym; } }
    public Sprite logo { get { return _logo; } }
    public Color32 leagueColor { get { return _league_color; } }
    public string dataStoreScene { get { return _data_store_scene; } }
    public bool isOfficialLeague { get { return _is_official_league; } }
    public string resourceId { get { return _resource_id; } }
    public IChassisInfo chassisInfo { get { return _chassis_info; } }
    public MiscLeagueData miscData { get { return _misc_data; } }
    public CareerLeagueData careerData { get { return _career_data; } }
    public LeagueRules rules { get { return _rules; } }
    public string unlockKey
    {
        get
        {
            if (_debug_availability == DebugLeagueAvailability.FORCE_AVAILABLE && !string.IsNullOrEmpty(_unlock_key)) return DLCUnlockManager.FORCE_LOCKED_ID;
            if (_debug_availability == DebugLeagueAvailability.FORCE_UNAVAILABLE) return DLCUnlockManager.FORCE_UNAVAILABLE_ID;
            return _unlock_key;
        }
    }

    /// <summary>
    /// Position of the league in the warehouse's ordered id list; lower comes first.
    /// </summary>
    public int GetLeagueOrder() { return _league_order; }

    /// <summary>
    /// Called by the warehouse once the asset is loaded, before its id is read.
    /// </summary>
    public void OnLoad()
    {
        PlatformProxy.platformFeatures.GetCommandLineParams().OverrideDebugLeagueAvailability(ref _debug_availability, id);
    }

    string IDLCUnlockable.GetUniqueUnlockableId()
    {
        return string.Format("{0}#{1}", DLC_CATEGORY, id.ToString());
    }

    IDLCUnlockableInfo IDLCUnlockable.GetInfo() { return this; }

    string IDLCUnlockableInfo.GetDLCCategory() { return DLC_CATEGORY; }

    string IDLCUnlockableInfo.GetDLCId() { return unlockKey; }

    string IDLCUnlockableInfo.GetCategoryDescription() { return "Series"; }

    string IDLCUnlockableInfo.GetItemDescription() { return fullName; }
}
