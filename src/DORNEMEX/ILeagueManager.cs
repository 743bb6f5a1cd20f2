/*
 * Gives central access to leagues. It tracks the current league, looks up league infos and data
 * providers by LeagueId, and answers unlock and availability questions. It also searches every
 * league for events, personas and multiplayer event sets.
 */
using System;
using System.Collections;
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
	public interface ILeagueManager
	{
		/// <summary>
		/// A separate initialization entry point for unlock handling, kept apart from construction.
		/// </summary>
		void LateInitForUnlockHandling();

		ILeagueInfo GetCurrentLeagueInfo();

		ILeagueInfo GetLeagueInfo(LeagueId id);

		/// <summary>
		/// Returns only the valid ids. The next method also includes leagues that are unavailable
		/// or invalid.
		/// </summary>
		List<LeagueId> GetValidIds();

		List<ILeagueInfo> GetAllLeagueInfosIncludingUnavailableAndInvalid();

		ILeagueDataProvider GetCurrentLeagueDataProvider();

		ILeagueDataProvider GetLeagueDataProvider(LeagueId id);

		bool CurrentLeagueMatches(LeagueId id);

		void SetCurrentLeague(LeagueId id);

		LeagueId GetDefaultLeagueIdForTrackProjects();

		LeagueId GetDefaultLeagueId();

		IEventInfo GetEventInfoFromAnyLeagueByEventId(EventId event_id);

		IPersona GetPersonaFromAnyLeagueByPersonaId(PersonaId persona_id);

		bool DoesMultiplayerEventSetExistInAnyLeague(string resource_id);

		/// <summary>
		/// Unlock state can be asked for by info or by id. Availability is a separate check that
		/// takes only an id.
		/// </summary>
		bool LeagueIsUnlocked(ILeagueInfo info);

		bool LeagueIsUnlocked(LeagueId id);

		bool LeagueIsAvailable(LeagueId id);

		void DumpValidIds(string caller);

		/// <summary>
		/// Returns an IEnumerator, so a reload can run over several steps when it is driven as a
		/// coroutine.
		/// </summary>
		IEnumerator Reload();
	}
}
