/*
 * A standings display element that reports whether the player has been sorted into place, and can
 * be asked to skip its animation.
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
	namespace UI
	{
		public interface ISeasonStandingsVisualElement
		{
			bool IsPlayerSortedIntoStandings();

			void PleaseSkipAnimation();
		}
	}
}
