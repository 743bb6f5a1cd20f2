/*
 * Holds past seasons as an indexed collection. Seasons can be appended, counted, read or fixed up
 * by index, and checked by season id.
 */
using System;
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
	public interface IHistoricSeasons
	{
		void AddPastSeason(HistoricSeasonData season);

		int Count();

		HistoricSeasonData GetPastSeason(int idx);

		void FixupSeason(int season_idx, HistoricSeasonData season);

		bool HasDataForSeasonId(int season_id);

		/// <summary>
		/// Both save and load pass untyped objects, so the save format is up to the implementation.
		/// </summary>
		bool NotifyLoad(object save);

		object GetSaveData();
	}
}
