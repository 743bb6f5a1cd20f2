/*
 * Defines a string team id type with a per-league custom id, whose text is the league's string
 * plus "_CUSTOM_TEAM_ID", and a shared NONE id.
 */
using System;
using UnityEngine;

[Serializable]
public class TeamId : BaseIdType<string, TeamId>
{
	// needed for serialization
	public TeamId() {}
	private TeamId(string val) : base(val) {}
	public static TeamId GetCustomTeamId(LeagueId league) { return new TeamId(string.Format("{0}_CUSTOM_TEAM_ID", league.ToString())); }
    public static readonly TeamId NONE_TEAM_ID = new TeamId("NONE");
}

public class TeamIdAsset : BaseIdAsset<string, TeamId> {}
