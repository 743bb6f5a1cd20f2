/*
 * Holds per-track configuration as an editor-created asset: lists of chassis-specific setups, AI
 * tuning, ghost cars, driving aids and lite physics, plus one game-config block and the track
 * physics. Each list entry either names a chassis or leaves it empty. GetChassisData picks the
 * entry for a given chassis and falls back to an empty-chassis entry.
 */
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX;

[CreateAssetMenu(fileName="New Race Track Data.asset", menuName="DORNEMEX/Race Track Data")]
public class RaceTrackData : ScriptableObject
{
	public interface IPerChassisData
	{
		ChassisId GetChassisId();
	}

	/// <summary>
	/// Scans the whole list and returns the first entry whose chassis equals key. Failing that, it
	/// returns the last entry whose chassis is null, or default(T) when there is none or the list
	/// is empty. For entries [A, null, B], key B returns B and key C returns the null-chassis
	/// entry.
	/// </summary>
	static public T GetChassisData<T>(List<T> src, ChassisId key)
		where T : IPerChassisData
	{
		T deflt = default(T);
		for (int i = 0; i < src.Count; ++i) {
			ChassisId cid = src[i].GetChassisId();

			// See if this entry matches the key exactly
			if (cid == key) {
				return src[i];
			}

			// Otherwise, keep looking for a wildcard entry,
			// cache it off in case we don't find a matching key...
			if (cid == null) {
				deflt = src[i];
			}
		}
		return deflt;
	}

	// Per-Chassis data

	public class PerChassisData : IPerChassisData
	{
		[Tooltip("Leave as 'None' for default choice")]
		public ChassisIdAsset chassis_id;

		/// <summary>
		/// An unassigned chassis asset yields null, which GetChassisData treats as the wildcard
		/// entry.
		/// </summary>
		ChassisId IPerChassisData.GetChassisId()
		{
			return chassis_id != null ? chassis_id.id : null;
		}
	}

	[System.Serializable]
	public class SetupData : PerChassisData
	{
		[Tooltip("Set to non-zero to override")]
		public float final_drive;
		public GarageSetupAsset default_setup;
		public GarageSetupAsset advanced_setup;
		public GarageSetupAsset ai_setup;

		/// <summary>
		/// Starts from the setup held by src and writes final_drive into rear_end_ratio only when
		/// final_drive is at least 0.01. Zero or negative values leave the stored ratio as it is.
		/// </summary>
		public NHostData.GarageSetup MakeSetup(GarageSetupAsset src)
		{
			NHostData.GarageSetup setup = src.setup;

			if (final_drive < 0.01f) {
				return setup;
			}

			setup.rear_end_ratio = final_drive;
			return setup;
		}
	}
	[SerializeField] public List<SetupData> setups;

	[System.Serializable]
	public class AITuningData : PerChassisData
	{
		public AITuningAsset ai_tuning;
	}
	[SerializeField] public List<AITuningData> ai_tuning;

	[System.Serializable]
	public class GhostcarData : PerChassisData
	{
		public DORNEMEXGhostDataAsset ghostcar;
	}
	[SerializeField] public List<GhostcarData> ghostcars;

	[System.Serializable]
	public class DrivingAidsData : PerChassisData
	{
		public DrivingAidsAsset driving_aids;
	}
	[SerializeField] public List<DrivingAidsData> driving_aids;

	[System.Serializable]
	public class LitePhysics : PerChassisData
	{
		public LitePhysicsAsset physics;
		public LitePhysicsHangoutAsset hangout;
	}
	[SerializeField] public List<LitePhysics> lite_physics;

	// Per-GCS Physics/Physimation/GameplayConfig data

	[System.Serializable]
	public class GameConfigData
	{
		public bool is_road_course;
		public PhysicsConfig.GameConfig.QualifyStartType qualify_start_type = PhysicsConfig.GameConfig.QualifyStartType.SLOW;
		public float restart_intercar = 10.0f;
		public float restart_leader_lane_lat = -3.0f;
		public float restart_other_lane_lat = 3.0f;
		public float restart_other_lane_lon_offset = 1.0f;
		public float yellow_flag_speed = 30.0f;
		public float pit_speed = 30.0f;
		public int practice_mode_car_cnt = 8;
	}
	[SerializeField] public GameConfigData game_config = new GameConfigData();
	[SerializeField] public TrackPhysicsAsset track_physics;
}
