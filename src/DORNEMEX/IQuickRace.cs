/*
 * Quick-race setting for the number of players, read with GetPlayerCount and written with
 * SetPlayerCount.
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
	public interface IQuickRace
	{
		int GetPlayerCount();

		void SetPlayerCount(int player_cnt);
	}
}
