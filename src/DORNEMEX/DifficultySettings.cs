/*
 * Declares the difficulty contracts: a reporter that supplies an Experience value, and a listener
 * that receives one through UpdateExperience.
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
using static DORNEMEX.GameState.Settings;

namespace DORNEMEX
{
	namespace GameState
	{
			/// <summary>
			/// Experience resolves through the static import of GameState.Settings above.
			/// </summary>
			public interface IDifficultyListener
			{
				void UpdateExperience(Experience exp);
			}

			public interface IDifficultyReporter
			{
				Experience GetExperience();
			}
	}
}
