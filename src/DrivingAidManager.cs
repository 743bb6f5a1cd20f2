/*
 * Turns the player's driving-aid settings into physics factors. ApplyDrivingAids picks the preset,
 * forcing EXPERT in competition mode. It builds a configuration from the preset table or, for
 * CUSTOM, from user values mixed with CUSTOM defaults. Each aid value is reshaped by a two-segment
 * curve and sent to PhysDLL.CarSetDrivingAids together with a bump force that depends on track
 * type.
 */
using UnityEngine;
using DORNEMEX.GameState;
using DORNEMEX.TrackData;
using DORNEMEX;

public class DrivingAidManager {
	public const DrivingAidPreset DEFAULT_PRESET = DrivingAidPreset.NORMAL;

	/// <summary>
	/// Both branches give 0.5 at an input of 0.2, so the curve is continuous. Inputs 0 and 1 map to
	/// 0 and 1.
	/// </summary>
	private static float tweak_custom_driving_aid(float f) {
		//Apply a slope change
		//When value <= 0.2 range is rescaled to [0, 0.5]
		//When value  > 0.2 range is rescaled to [0.5, 1]
		if (f <= 0.2f) {
			return DORNEMEXMath.Map(0.0f, 0.2f, 0.0f, 0.5f, f);
		} else {
			return DORNEMEXMath.Map(0.2f, 1.0f, 0.5f, 1.0f, f);
		}
	}

	private static PhysType.InGameDrivingAidFactors
	calculate_driving_aid_for_physics(
		DrivingAidConfiguration src,
		TrackType tt) {

		PhysType.InGameDrivingAidFactors res = new PhysType.InGameDrivingAidFactors();

		// Bump force reuses the reshaped stability value as the interpolation factor within the
		// track's range. For example, on SUPERSPEEDWAY a stability of 0.2 gives t = 0.5 and a
		// force of 0.2 + 0.5 × 0.6 = 0.5. Mathf.Lerp clamps t to [0, 1].
		BumpForceFactorRange range = BumpForceFactorRange.Make(tt);
		res.da_steering_help_f     = tweak_custom_driving_aid(src.steeringHelp);
		res.da_stability_help_f    = tweak_custom_driving_aid(src.stabilityHelp);
		res.bump_force_f           = Mathf.Lerp(range.min, range.max, tweak_custom_driving_aid(src.stabilityHelp));
		res.da_off_throttle_oversteer_f = tweak_custom_driving_aid(src.offThrottleOversteer);
		res.da_brake_oversteer_f   = tweak_custom_driving_aid(src.brakeOversteer);
		res.da_driving_assist_f    = tweak_custom_driving_aid(src.drivingAssist);
		res.da_wall_avoidance_f    = tweak_custom_driving_aid(src.wallAvoidance);

		return res;
	}

	/// <summary>
	/// Takes the user's value for adjustable aids and the CUSTOM preset default for the rest, so
	/// saved custom data cannot change non-adjustable aids.
	/// </summary>
	private static DrivingAidConfiguration
	make_custom(DrivingAidConfiguration user_data, UIDrivingAidsAsset uad) {
		DrivingAidConfiguration default_values = uad.GetPresetData(DrivingAidPreset.CUSTOM);
		DrivingAidConfiguration dst = new DrivingAidConfiguration();

		DrivingAidHelper.ForAllDrivingAidsThatCanPossiblyExist(aid => {
			bool user_adjustable = uad.IsUserAdjustable(aid);

			DrivingAidConfiguration src = user_adjustable ? user_data : default_values;

			dst.Set(aid, src.Get(aid));
		});

		return dst;
	}

	/// <summary>
	/// For CUSTOM this returns the saved values as they are, without the mixing that
	/// ApplyDrivingAids applies.
	/// </summary>
	public static DrivingAidConfiguration GetPresetData(UIDrivingAidsAsset uad, Settings.Data data) {
		if(data.drivingAidsPreset != DrivingAidPreset.CUSTOM) {
			return uad.GetPresetData(data.drivingAidsPreset);
		} else {
			return data.customDrivingAids;
		}
	}

	public static void ApplyDrivingAids(UIDrivingAidsAsset uad, TrackType tt) {
		Settings.Data playerData = GSProxy.playerState.GetSettingsData();

		// Competition mode overrides the preset for this application only; the saved setting is
		// left unchanged.
		DrivingAidPreset preset  = CompetitionMode.IsCompetitionModeEnabled() ? DrivingAidPreset.EXPERT : playerData.drivingAidsPreset;

		DrivingAidConfiguration config;
		if (preset == DrivingAidPreset.CUSTOM) {
			config = make_custom(playerData.customDrivingAids, uad);
		} else {
			config = uad.GetPresetData(preset);
		}

		PhysDLL.CarSetDrivingAids(calculate_driving_aid_for_physics(config, tt));
	}

	private struct BumpForceFactorRange {
		public float min;
		public float max;

		private BumpForceFactorRange(float min, float max) {
			this.min = min;
			this.max = max;
		}

		/// <summary>
		/// Dirt types use a higher minimum of 0.4. Unlisted types get a (0, 0) range, which makes
		/// bump_force_f 0.
		/// </summary>
		public static BumpForceFactorRange Make(TrackType t) {
			switch (t) {
				case TrackType.ROAD:
					return new BumpForceFactorRange(0.2f, 1.2f);
				case TrackType.SUPERSPEEDWAY:
					return new BumpForceFactorRange(0.2f, 0.8f);
				case TrackType.SPEEDWAY:
					return new BumpForceFactorRange(0.2f, 1.2f);
				case TrackType.SHORT:
					return new BumpForceFactorRange(0.2f, 1.2f);
				case TrackType.DIRT_SHORT:
					return new BumpForceFactorRange(0.4f, 1.2f);
				case TrackType.DIRT_LONG:
					return new BumpForceFactorRange(0.4f, 1.2f);
				case TrackType.DIRT_ROAD:
					return new BumpForceFactorRange(0.4f, 1.2f);
				default:
					return default(BumpForceFactorRange);
			}
		}
	}
}
