/*
 * Describes a race goal keyed by GoalId through IIdResourceType: its GoalType, a display name and
 * a position.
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
	/// <summary>
	/// Finish and qualify goals use a place. The last two kinds are about laps led.
	/// </summary>
	public enum GoalType
	{
		GT_FINISH_POS,
		GT_QUALIFY_POS,
		GT_LED_A_LAP,
		GT_LED_MOST_LAPS
	}

	public interface IGoalInfo : IIdResourceType<GoalId>
	{
		GoalType type { get; }
		string goalName { get; }
		int position { get; }
	}
}
