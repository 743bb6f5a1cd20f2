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
	namespace GameState
	{
		namespace Settings
		{
			/// <summary>
			/// Receives changes to the player's Experience setting.
			/// </summary>
			public interface IDifficultyListener
			{
				void UpdateExperience(Experience exp);
			}

			/// <summary>
			/// Source of the current Experience setting.
			/// </summary>
			public interface IDifficultyReporter
			{
				Experience GetExperience();
			}
		}
	}
}
