/*
 * Describes a team keyed by TeamId: name, description, league, incentive rating, reputation, rival
 * and friend-invite requirements, ranking, unlock finish position, salary per race, logo and
 * sponsor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using WebAPI;
using PhysType;
using Object = UnityEngine.Object;
using UnityEngine.Video;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DORNEMEX
{
	public interface ITeamInfo : IIdResourceType<TeamId>
	{
		string teamName { get; }
		string description { get; }
		LeagueId league { get; }
		int incentiveRating { get; }
		int reputationReq { get; }
		bool noRivalsOnTeamReq { get; }
		int inviteFriendReq { get; }
		int ranking { get; }
		int unlockFinishPos { get; }
		int salaryPerRace { get; }
		Sprite logo { get; }
		SponsorId sponsorId { get; }
		/// <summary>
		/// Members are typed as the concrete Persona class rather than IPersona. The flag that
		/// follows marks the team for hot-seat use.
		/// </summary>
		List<Persona> members { get; }
		bool useForHotSeat { get; }
	}
}
