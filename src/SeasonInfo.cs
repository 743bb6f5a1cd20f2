/*
 * Defines a season asset with its id, name, logo, playoff flag, trophy, league, brackets and
 * ordered list of events. At play time OnEnable resizes the last bracket to take all events not
 * claimed by earlier brackets, then stamps each event with its bracket index. The query methods
 * map each bracket to a contiguous run of event indices by summing race counts in list order. The
 * bracket list handed to callers is a fresh copy holding the same bracket objects.
 */
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX;

[System.Serializable]
public class SeasonId : BaseIdType<string, SeasonId>
{
    // needed for serialization
    public SeasonId() {}
    private SeasonId(string val) : base(val) {}
}


[System.Serializable]
[CreateAssetMenu(fileName = "New Season Info.asset", menuName = "DORNEMEX/Season/Season Info")]
public class SeasonInfo : ScriptableObject, ISeasonInfo, IIdResourceType<SeasonId>, ISeasonSchedule
{
    [SerializeField] private SeasonId _seasonId;

    [SerializeField] private string _seasonName;
    [SerializeField] private Sprite _seasonLogo;

    [SerializeField] private bool _hasPlayoffs;
    [SerializeField] private int _sortOrder;
    [SerializeField] private int _targetFinishPosition;
    [SerializeField] private int _numberOfTargetFinishes;
    [SerializeField] private TrophyInfo _trophy;
    [SerializeField] private LeagueIdAsset _leagueType;
    [SerializeField] private List<SeasonBracket> _seasonBracketList;
    [SerializeField] private List<SeasonEvent> _seasonEventList;


    /// <summary>
    /// Runs only in play mode and only when brackets exist. The final bracket's numRaces is
    /// overwritten on the shared asset: with earlier brackets of 10 and 8 races and 26 events, the
    /// last gets 8. Bracket indices must be set after this resize, because get_bracket_for_event
    /// reads it.
    /// </summary>
    private void OnEnable()
    {
        if (!Application.isPlaying) return;

        if (_seasonBracketList.Count > 0)
        {
            int num_prev_brackets_races = 0;
            for (int iBracket = 0; iBracket < _seasonBracketList.Count - 1; ++iBracket)
            {
                num_prev_brackets_races += _seasonBracketList[iBracket].numRaces;
            }

            int num_scheduled_races = _seasonEventList.Count;
            int remaining_races = num_scheduled_races - num_prev_brackets_races;
            _seasonBracketList[_seasonBracketList.Count - 1].numRaces = remaining_races;
            for (int iEvent = 0; iEvent < _seasonEventList.Count; iEvent++)
            {
                if (_seasonEventList[iEvent] != null)
                {
                    _seasonEventList[iEvent].seasonBracketIdx = get_bracket_for_event(iEvent);
                }
            }

            for (int i = 0; i < _seasonEventList.Count; i++)
            {
                SeasonEvent.Date d = _seasonEventList[i].date;

                for (int j = i + 1; j < _seasonEventList.Count; j++)
                {
                    d.Compare(_seasonEventList[j].date);
                }
            }
        }
    }

    /// <summary>
    /// Adds up each non-null bracket's race count until the running total exceeds eventIdx. With
    /// brackets of 10, 8 and 8, event 9 maps to 0 and event 10 to 1. An index past every bracket
    /// falls back to 0.
    /// </summary>
    private int get_bracket_for_event(int eventIdx)
    {
        int numRaces = 0;
        
        for (int iBracket = 0; iBracket < _seasonBracketList.Count; iBracket++)
        {
            if (seasonBracketList[iBracket] != null)
            {
                numRaces += _seasonBracketList[iBracket].numRaces;

                if (eventIdx < numRaces)
                {
                    return iBracket;
                }
            }
        }

        return 0;
    }

    public SeasonId id
    {
        get { return _seasonId; }
    }

    public string seasonName
    {
        get { return _seasonName; }
    }

    public Sprite seasonLogo
    {
        get { return _seasonLogo; }
    }

    public bool hasChase
    {
        get { return _hasPlayoffs; }
    }

    public int sortOrder
    {
        get {  return _sortOrder; }
    }

    public int targetFinishPosition
    {
        get {  return _targetFinishPosition; }
    }

    public int numberOfTargetFinishes
    {
        get {  return _numberOfTargetFinishes; }
    }

    public ITrophyInfo trophy
    {
        get { return _trophy; }
    }

    public LeagueId leagueType
    {
        get
        {
            if(_leagueType != null)
            {
                return _leagueType.id;
            }
            
            return LeagueId.Invalid;
        }
    }

	public List<DORNEMEX.GameState.ISeasonBracket> seasonBracketList
    {
        get
        {
            return new List<DORNEMEX.GameState.ISeasonBracket>(_seasonBracketList.ToArray());
        }
    }
    
    List<SeasonEvent> ISeasonSchedule.seasonEventList
    {
        get
        {
            return _seasonEventList;
        }
    }

    /// <summary>
    /// Returns the indices from the summed races of all earlier brackets up to, but not including,
    /// that sum plus this bracket's races; brackets of 10, 8 and 8 give 10 through 17 for index 1.
    /// A negative index or one equal to the bracket count yields an empty array, while a larger
    /// index reads past the list and throws.
    /// </summary>
    int[] ISeasonInfo.GetEventIndicesForBracketIdx(int bracket_idx)
    {
        int start_race_idx = 0;
        int end_race_idx   = 0;

        if(bracket_idx > 0)
        {
            for(int b_idx = 0; b_idx < bracket_idx; b_idx++)
            {
                start_race_idx += this.seasonBracketList[b_idx].numRaces;
            }
        }

        if(bracket_idx < this.seasonBracketList.Count)
        {
            for(int b_idx = 0; b_idx <= bracket_idx; b_idx++)
            {
                end_race_idx += this.seasonBracketList[b_idx].numRaces;
            }
        }

        List<int> event_indices = new List<int>();
        for(int i = start_race_idx; i < end_race_idx; i++)
        {
            event_indices.Add(i);
        }

        return event_indices.ToArray();
    }

    int ISeasonInfo.FindFirstPlayoffBracketIdx()
    {
        int l = _seasonBracketList.Count;

        for (int i = 0; i < l; ++i)
        {
            if (_seasonBracketList[i].isChase)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Only the final bracket is checked, so -1 means the last bracket is not a playoff one, even
    /// when earlier brackets are.
    /// </summary>
    int ISeasonInfo.FindLastPlayoffBracketIdx()
    {
        int idx = _seasonBracketList.Count - 1;
        if (idx >= 0 && _seasonBracketList[idx].isChase)
        {
            return idx;
        }

        return -1; // we didn't find a playoff bracket, so return -1
    }

    /// <summary>
    /// Returns -1 when the season has playoffs turned off. Otherwise it returns the first playoff
    /// bracket whose driver count equals num_participants, or -1 when none matches.
    /// </summary>
    int ISeasonInfo.FindPlayoffBracketIdxByParticipants(int num_participants)
    {
        if (!_hasPlayoffs)
        {
            return -1;
        }

        for (int idx = 0; idx < seasonBracketList.Count; ++idx)
        {
            var bracket = _seasonBracketList[idx];
            if (bracket.isChase && bracket.numChaseDrivers == num_participants)
            {
                return idx;
            }
        }

        return -1;
    }

	/// <summary>
	/// Comparison for sorting seasons in ascending sortOrder.
	/// </summary>
	static public int SortBySeasonOrder(ISeasonInfo a, ISeasonInfo b)
	{
	    return a.sortOrder - b.sortOrder;
	}
}
