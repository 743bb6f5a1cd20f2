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
	};

	/// <summary>
	/// JsonProperty makes Newtonsoft.Json include these private fields.
	/// </summary>
	[JsonProperty, Range(1, 100)] [SerializeField]
	private int maxMultiplayerCars;
	[JsonProperty, Range(1, 100)] [SerializeField]
	private int defaultCarCount;

	/// <summary>
	/// Only Singleplayer gets defaultCarCount. Multiplayer and Profiling both take the default
	/// branch and get maxMultiplayerCars.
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
