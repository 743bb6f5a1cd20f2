/*
 * Event data is edited as a Unity asset and exposed through read-only properties that return the
 * serialized fields unchanged. The asset is also its own DLC unlockable info, and the DLC methods
 * build their answers from those same fields. The only logic is the custom multiplayer set lookup
 * and the text fallbacks below.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX;

/// <summary>
/// Event definition asset: its track, time of day and lighting, laps, qualifying rules, trophy and
/// rule overrides. _id_asset must be set before the id is read.
/// </summary>
[Serializable]
[CreateAssetMenu(fileName = "New Event Info.asset", menuName = "DORNEMEX/Events/Event Info")]
public class EventInfo : ScriptableObject, IEventInfo, IDLCUnlockable, IDLCUnlockableInfo, IIdResourceType<EventId>
{
    /// <summary>
    /// Used both as the prefix of the unlockable id and as the DLC category, so the two always
    /// match.
    /// </summary>
    const string DLC_CATEGORY = "Event";

    [SerializeField] EventIdAsset _id_asset;
    [SerializeField] string _resource_id;
    [SerializeField] TrackInfo _track;
    [SerializeField] int _sort_value;
    [SerializeField] int _event_signage_idx;
    [SerializeField] DORNEMEX.EventData.TimeOfDay _time_of_day;
    [SerializeField] EventLightingInfo _lighting_info;
    [SerializeField] EventLaps _event_laps;
    [SerializeField] EventStageLaps _stage_laps;
    [SerializeField] QualifyRules _classic_qualify_rules;
    [SerializeField] QualifyRules _modern_qualify_rules;
    [SerializeField] Sprite _event_logo;
    [SerializeField] TrophyInfo _trophy;
    [SerializeField] VictoryLaneInfo _victory_lane_info;
    [SerializeField] LeagueRulesOverrides _rules_overrides;
    [SerializeField] string _unlock_key;
    [SerializeField] bool _is_hidden_from_event_choosers;
    /// <summary>
    /// Starts as an empty list, so a new asset can run the membership loop below without checking
    /// for null.
    /// </summary>
    [SerializeField] List<CustomMultiplayerEventSet> _custom_multiplayer_event_sets = new List<CustomMultiplayerEventSet>();

    public EventId id { get { return _id_asset.id; } }
    public string resourceId { get { return _resource_id; } }
    public ITrackInfo track { get { return _track; } }
    public int sortValue { get { return _sort_value; } }
    public int eventSignageIdx { get { return _event_signage_idx; } }
    public DORNEMEX.EventData.TimeOfDay timeOfDay { get { return _time_of_day; } }
    public EventLightingInfo lightingInfo { get { return _lighting_info; } }
    public EventLaps eventLaps { get { return _event_laps; } }
    public EventStageLaps stageLaps { get { return _stage_laps; } }
    public QualifyRules classicQualifyRules { get { return _classic_qualify_rules; } }
    public QualifyRules modernQualifyRules { get { return _modern_qualify_rules; } }
    public Sprite eventLogo { get { return _event_logo; } }
    public ITrophyInfo trophy { get { return _trophy; } }
    public IVictoryLaneInfo victoryLaneInfo { get { return _victory_lane_info; } }
    public LeagueRulesOverrides rulesOverrides { get { return _rules_overrides; } }
    public string unlockKey { get { return _unlock_key; } }
    public bool isHiddenFromEventChoosers { get { return _is_hidden_from_event_choosers; } }

    /// <summary>
    /// Sets are matched by resource id, so a copy of a listed set counts as present.
    /// </summary>
    public bool IsPresentInCustomMultiplayerEventSet(CustomMultiplayerEventSet set)
    {
        // Does a linear scan and returns at the first match, so a set listed twice is still just
        // present.
        for (int i = 0; i < _custom_multiplayer_event_sets.Count; i++)
        {
            // Empty slots in the list are skipped instead of being compared.
            if (_custom_multiplayer_event_sets[i] != null && _custom_multiplayer_event_sets[i].IsEqual(set))
            {
                return true;
            }
        }
        return false;
    }

    string IDLCUnlockable.GetUniqueUnlockableId()
    {
        // For example, an event id whose string is X gives the unlockable id Event#X.
        return string.Format("{0}#{1}", DLC_CATEGORY, id.ToString());
    }

    /// <summary>
    /// Returning this means the unlockable and its info always read the same fields.
    /// </summary>
    IDLCUnlockableInfo IDLCUnlockable.GetInfo() { return this; }

    string IDLCUnlockableInfo.GetDLCCategory() { return DLC_CATEGORY; }

    /// <summary>
    /// The DLC id is the unlock key field as it was stored.
    /// </summary>
    string IDLCUnlockableInfo.GetDLCId() { return unlockKey; }

    /// <summary>
    /// This text is written out separately from DLC_CATEGORY, so changing the constant does not
    /// change the description.
    /// </summary>
    string IDLCUnlockableInfo.GetCategoryDescription() { return "Event"; }

    /// <summary>
    /// When no track is assigned, the resource id is shown as the item's name.
    /// </summary>
    string IDLCUnlockableInfo.GetItemDescription() { return track != null ? track.trackName : resourceId; }
}
