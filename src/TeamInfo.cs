/*
 * Stores a team asset exposed as read-only properties: identity, league, ranking, unlock and
 * invite requirements, salary, logo, members and sponsor. Unassigned league or sponsor assets
 * yield LeagueId.Invalid or null instead of failing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using DORNEMEX;

[Serializable]
public class TeamInfo : ScriptableObject, ITeamInfo, IIdResourceType<TeamId>
{
	[SerializeField] TeamIdAsset _id_asset;

    [SerializeField] string         _teamName;
	[TextArea(3,7)]
    [SerializeField] string         _description;

    [SerializeField] LeagueIdAsset _league;

    [SerializeField] int            _ranking;
    [SerializeField] int            _incentiveRating;
    [SerializeField] int            _unlockFinishPos;
    [SerializeField] int            _reputationReq;
    [SerializeField] bool           _noRivalsOnTeamReq;
    [SerializeField] int            _inviteFriendReq;
    
    [SerializeField] int            _salaryPerRace;

	[SerializeField] Sprite         _logo;

	[SerializeField] List<Persona>  _members;

	[SerializeField] SponsorIdAsset _sponsor_id;
	[SerializeField] bool _dont_use_for_hotseat;

    /// <summary>
    /// Reads the id from the linked id asset, which must be assigned.
    /// </summary>
    public TeamId   id                  { get { return _id_asset.id; } }

    public string   teamName            { get { return _teamName; } }
    public string   description         { get { return _description; } }

    public LeagueId league              { get { return _league ? _league.id : LeagueId.Invalid; } }

    public int      ranking             { get { return _ranking; } }
    public int      incentiveRating     { get { return _incentiveRating; } }
    public int      unlockFinishPos     { get { return _unlockFinishPos; } }
    public int      reputationReq       { get { return _reputationReq; } }
    public bool     noRivalsOnTeamReq   { get { return _noRivalsOnTeamReq; } }
    public int      inviteFriendReq     { get { return _inviteFriendReq; } }

    public int      salaryPerRace       { get { return _salaryPerRace; } }

    public Sprite   logo                { get { return _logo; } }

	public SponsorId sponsorId          { get { return _sponsor_id != null ? _sponsor_id.id : null;} }

	/// <summary>
	/// Returns the serialized list itself, so changes made by a caller alter the team's members.
	/// </summary>
	public List<Persona> members        { get { return _members;} }

	/// <summary>
	/// Inverts the serialized opt-out flag, so a team is used for hot seat unless that flag is
	/// ticked.
	/// </summary>
	public bool useForHotSeat { get { return !_dont_use_for_hotseat; } }
}
