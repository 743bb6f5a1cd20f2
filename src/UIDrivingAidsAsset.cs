/*
 * A ScriptableObject, created from the editor's asset menu, that maps each driving aid preset to a
 * configuration asset and records which individual aids the user may change. Preset lookups call
 * GetData on the chosen asset, so every preset field must be assigned.
 */
using UnityEngine;

// UI information about driving aids
[CreateAssetMenu(fileName = "New UI Driving Aids.asset", menuName = "DORNEMEX/UI Driving Aids")]
public class UIDrivingAidsAsset : ScriptableObject
{
	// each preset describes a baseline kit of assists that result from the PRESET
	[Newtonsoft.Json.JsonProperty][SerializeField] private DORNEMEX.DrivingAidConfigurationAsset m_easy;
	[Newtonsoft.Json.JsonProperty][SerializeField] private DORNEMEX.DrivingAidConfigurationAsset m_normal;
	[Newtonsoft.Json.JsonProperty][SerializeField] private DORNEMEX.DrivingAidConfigurationAsset m_hard;
	[Newtonsoft.Json.JsonProperty][SerializeField] private DORNEMEX.DrivingAidConfigurationAsset m_expert;
	[Newtonsoft.Json.JsonProperty][SerializeField] private DORNEMEX.DrivingAidConfigurationAsset m_custom;

	/// <summary>
	/// Per-aid flags read by IsUserAdjustable, one for each DrivingAid case it handles.
	/// </summary>
	[SerializeField] public bool m_DrivingAssist;
	[SerializeField] public bool m_StabilityHelp;
	[SerializeField] public bool m_SteeringHelp;
	[SerializeField] public bool m_OffThrottleOversteer;
	[SerializeField] public bool m_BrakeOversteer;
	[SerializeField] public bool m_WallAvoidance;

	public DORNEMEX.DrivingAidConfiguration GetPresetData(DORNEMEX.DrivingAidPreset preset)
	{
		switch (preset)
		{
		case DORNEMEX.DrivingAidPreset.EASY:
			return m_easy.GetData();
		case DORNEMEX.DrivingAidPreset.NORMAL:
			return m_normal.GetData();
		case DORNEMEX.DrivingAidPreset.HARD:
			return m_hard.GetData();
		case DORNEMEX.DrivingAidPreset.EXPERT:
			return m_expert.GetData();
		case DORNEMEX.DrivingAidPreset.CUSTOM:
			return m_custom.GetData();
		// set easy as a default in case
		default:
			return m_easy.GetData();
		}
	}

	public bool IsUserAdjustable(DORNEMEX.DrivingAid aid)
	{
		// Aids without a flag here report false, so they count as not adjustable.
		switch (aid)
		{
		case DORNEMEX.DrivingAid.DrivingAssist:
			return m_DrivingAssist;
		case DORNEMEX.DrivingAid.StabilityHelp:
			return m_StabilityHelp;
		case DORNEMEX.DrivingAid.SteeringHelp:
			return m_SteeringHelp;
		case DORNEMEX.DrivingAid.OffThrottleOversteer:
			return m_OffThrottleOversteer;
		case DORNEMEX.DrivingAid.BrakeOversteer:
			return m_BrakeOversteer;
		case DORNEMEX.DrivingAid.WallAvoidance:
			return m_WallAvoidance;
		default:
			return false;
		}
	}
}
