/*
 * Asset for caution-period rules: the overtime and race-ending choices, plus pit and passing
 * options hidden from the inspector.
 */
using UnityEngine;

namespace DORNEMEX
{
	[CreateAssetMenu( fileName = "New Yellow Flag Rules.asset", menuName = "DORNEMEX/Rules/Yellow Flags" )]
	public class YellowFlagRules : ScriptableObject
	{
		public YellowFlagOvertime overtime;
		public YellowFlagInstantEndRace end_race;
		/// <summary>
		/// These stay serialized but can be set only from code or the asset file; they default to
		/// false.
		/// </summary>
		[HideInInspector] public bool free_pass;
		[HideInInspector] public bool wave_around;
		[HideInInspector] public bool can_pit;
		[HideInInspector] public bool can_get_tires;
		[HideInInspector] public bool can_get_gas;
		[HideInInspector] public bool can_repair_damage;

		public enum YellowFlagOvertime
		{
			GreenWhiteChecker
		}

		public enum YellowFlagInstantEndRace
		{
			IfLeaderOnFinalLap
		}
	}
}
