/*
 * Describes a season keyed by SeasonId: name, logo, chase flag, sort order, target finish position
 * and number of target finishes, trophy, league, and its list of brackets.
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
	public interface ISeasonInfo : IIdResourceType<SeasonId>
	{
		string seasonName { get; }
		Sprite seasonLogo { get; }
		bool hasChase { get; }
		int sortOrder { get; }
		int targetFinishPosition { get; }
		int numberOfTargetFinishes { get; }
		ITrophyInfo trophy { get; }
		LeagueId leagueType { get; }
		List<GameState.ISeasonBracket> seasonBracketList { get; }
		/// <summary>
		/// Maps a bracket index to the indices of its events.
		/// </summary>
		int[] GetEventIndicesForBracketIdx(int bracket_idx);
		int FindFirstPlayoffBracketIdx();
		int FindLastPlayoffBracketIdx();
		/// <summary>
		/// Finds the index of a playoff bracket from a participant count, alongside the first and
		/// last playoff bracket lookups.
		/// </summary>
		int FindPlayoffBracketIdxByParticipants(int num_participants);
	}
}
