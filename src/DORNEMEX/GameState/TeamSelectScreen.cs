/*
 * Defines the data behind team selection: each TeamSlot pairs a league, its logo and a display
 * state with an ITeamDisplay describing the team, its sponsor, payout, members and unlock
 * requirements. TournamentClass and TeamDepartmentType are standalone enums declared alongside.
 */
using DORNEMEX;
using UnityEngine;
using System.Collections.Generic;

namespace DORNEMEX.GameState
{
	public enum TeamDisplayType 
	{
		TDT_JOINED_TEAM,
		TDT_HOT_SEATS_AVAILABLE,
		TDT_UNAVAILABLE,
		TDT_UNASSIGNED,
		TDT_CONTRACTS_AVAILABLE
	}

	public enum TournamentClass
	{
		Final_A, Final_B, Final_C, Final_D,
		RegularSeason, _Delimiter, Invalid,
		/// <summary>
		/// Eighth, Online, TC_NonParticipant and _LicenseEventBoundary all alias _Delimiter (5) and
		/// compare equal; the finals are 0 to 3, RegularSeason 4 and Invalid 6.
		/// </summary>
		Eighth = _Delimiter, Online = _Delimiter, TC_NonParticipant = _Delimiter, _LicenseEventBoundary = _Delimiter
	}

	public struct TeamSlot
	{
		public TeamDisplayType teamState;
		public LeagueId league;
		public Sprite leagueLogo;
		public ITeamDisplay teamDisplayInfo;
	}

	public interface ITeamDisplay
	{
		//Team level info.
		TeamId id { get; set; }
		string teamName { get; set; }
		Sprite teamLogo { get; set; }
		LeagueId league { get; set; }
		Sprite leagueLogo { get; set; }
		Sprite manufacturerLogo { get; set; }
		string manufacturerName { get; set; }
		string description { get; set; }
		// Minimum season finish position required to access team
		int unlockFinishPosition { get; set; }
		// Amount of reputation required to access team
		int reputationReq { get; set; }
		bool noRivalsOnTeamReq { get; set; }
		int friendInviteReq { get; set; }
		int ranking { get; set; }
    
		int incentiveRating { get; set; }


		int payout { get; set; }
		List<IPersona> members { get; set; }

		/// <summary>
		/// Get-only, unlike every other member here, which all have setters.
		/// </summary>
		bool isPlayerOwned { get; }
		SponsorDisplay sponsor { get; set; }
	}

	public enum TeamDepartmentType
	{
		TDT_ENGINE,
		TDT_CHASSIS,
		TDT_SUSPENSION,
		TDT_TIRES,
		TDT_WINGS,
		/// <summary>
		/// TDT_MAX is 5, the number of departments listed before it.
		/// </summary>
		TDT_MAX
	}
}
