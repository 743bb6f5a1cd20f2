/*
 * Enumerates driving aids and supplies display names. Iteration starts at DrivingAssist and
 * increments the enum while its integer value is below DRIVING_AID_COUNT. The two filtered
 * variants split that same range by UIDrivingAidsAsset.IsUserAdjustable, so together they visit
 * each aid once.
 */
using System;
using DORNEMEX.GameState;
using DORNEMEX;

public static class DrivingAidHelper {
	/// <summary>
	/// Exclusive upper bound on the aid's integer value; an aid at or beyond it is never visited.
	/// </summary>
	private const int DRIVING_AID_COUNT = 6;

	public static void ForAllDrivingAidsThatCanPossiblyExist(Action<DrivingAid> func) {
		for (DrivingAid a = DrivingAid.DrivingAssist; (int)a < DRIVING_AID_COUNT; ++a) {
			func(a);
		}
	}

	public static void ForAllUserAdjustableDrivingAids(UIDrivingAidsAsset uad, Action<DrivingAid> func) {
		for (DrivingAid a = DrivingAid.DrivingAssist; (int)a < DRIVING_AID_COUNT; ++a) {
			if(uad.IsUserAdjustable(a)) {
				func(a);
			}
		}
	}

	public static void ForAllNonUserAdjustableDrivingAids(UIDrivingAidsAsset uad, Action<DrivingAid> func) {
		for (DrivingAid a = DrivingAid.DrivingAssist; (int)a < DRIVING_AID_COUNT; ++a) {
			if(!uad.IsUserAdjustable(a)) {
				func(a);
			}
		}
	}

	/// <summary>
	/// EXPERT is always expert, CUSTOM defers to the custom configuration, and any other preset
	/// returns false.
	/// </summary>
	public static bool AreDrivingAidsExpert(Settings.Data settings) {
		if(settings.drivingAidsPreset == DrivingAidPreset.EXPERT) {
			return true;
		} else if(settings.drivingAidsPreset == DrivingAidPreset.CUSTOM) {
			return settings.customDrivingAids.IsApparentlyExpert();
		}
		return false;
	}

	/// <summary>
	/// Returns null for a preset value not listed.
	/// </summary>
	public static string GetPresetFriendlyName(DrivingAidPreset p) {
		switch(p) {
		case DrivingAidPreset.EASY: return "Easy";
		case DrivingAidPreset.NORMAL: return "Normal";
		case DrivingAidPreset.HARD: return "Hard";
		case DrivingAidPreset.EXPERT: return "Expert";
		case DrivingAidPreset.CUSTOM: return "Custom";
		}
		return null;
	}

	/// <summary>
	/// Returns null for an aid value not listed.
	/// </summary>
	public static string GetDrivingAidFriendlyName(DrivingAid d) {
		switch (d) {
		case DrivingAid.DrivingAssist: return "Driving Assist";
		case DrivingAid.StabilityHelp: return "Stability Help";
		case DrivingAid.SteeringHelp: return "Steering Help";
		case DrivingAid.OffThrottleOversteer: return "Off Throttle Oversteer";
		case DrivingAid.BrakeOversteer: return "Braking Oversteer";
		case DrivingAid.WallAvoidance: return "Wall Avoidance";
		}

		return null;
	}
}
