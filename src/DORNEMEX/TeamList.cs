/*
 * Team list built over a team resource asset; everything past the constructor comes from
 * IdDataList.
 */
using System;
using DORNEMEX;

#region typdefs
using UnityEngine;
using UnityEngine.Audio;
using Object = System.Object;
#endregion

namespace DORNEMEX
{
	public class TeamList : IdDataList<TeamResourceList, TeamInfo, ITeamInfo, TeamId>, ITeamList
	{
		public TeamList( TeamResourceList trl ) : base( trl )
		{
		}
	}
}
