using System;
using DORNEMEX;
using UnityEngine;
using System.Collections.Generic;

namespace DORNEMEX
{
	/// <summary>
	/// Asset holding team entries, created from the DORNEMEX/Leagues/Team List menu.
	/// </summary>
	[Serializable]
	[CreateAssetMenu( fileName = "New Team List.asset", menuName = "DORNEMEX/Leagues/Team List" )]
	public class TeamResourceList : IdResourceList<TeamInfo, ITeamInfo, TeamId>
	{
	}
}
