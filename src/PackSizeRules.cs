using UnityEngine;
using System;
using Newtonsoft.Json;

// DORNEMEX
using DORNEMEX;

[CreateAssetMenu(fileName = "New Pack Size Rules.asset", menuName = "DORNEMEX/Rules/Pack Size")]
public class PackSizeRules : ScriptableObject
{
	public enum EventType
	{
		Singleplayer,
		Multiplayer,
		Profiling,
		QUALIFY,
		NO_HEATS,
		WITH_HEATS,
	};

	/// <summary>
	/// JsonProperty makes Newtonsoft.Json include these private fields.
	/// </summary>
	[JsonProperty, Range(1, 100)] [SerializeField]
	private int maxMultiplayerCars;
	[JsonProperty, Range(1, 100)] [SerializeField]
	private int defaultCarCount;

	/// <summary>
	/// Only Singleplayer gets defaultCarCount. Every other type takes the default branch and gets
	/// maxMultiplayerCars.
	/// </summary>
	public int GetDefaultCarCount(EventType t)
	{
		switch (t)
		{
			case EventType.Singleplayer: return defaultCarCount;
			default: return maxMultiplayerCars;
		}
	}
}
