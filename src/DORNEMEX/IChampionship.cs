/*
 * Manages championships held in numbered season slots. Callers can check or peek at a slot, start
 * a championship from a season, a player persona and a car appearance, make a slot current, and
 * clear or delete it.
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
	public interface IChampionship
	{
		void NotifyEnteringChampionshipMode();

		bool ChampionshipIsInProgress(int season_slot_idx);

		ChampionshipPeekStats PeekAtChampionshipStats(int season_slot_idx);

		void BeginChampionship(int season_slot_idx, SeasonId season_id, PersonaId player, CarAppearanceId appearance_id);

		/// <summary>
		/// Returns an IEnumerator, so selecting the slot can run over several steps when it is
		/// driven as a coroutine.
		/// </summary>
		IEnumerator SetCurrentChampionship(int season_slot_idx);

		void UpdateHeader();

		GameState.ChampionshipState GetCurrentChampionshipState();

		void ClearCurrentChampionship();

		void DeleteChampionship(int season_slot_idx);
	}
}
