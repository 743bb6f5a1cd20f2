using System;
using UnityEngine;

// See TrackBumpInstance to parameterize how the bump lines up with the track.

[CreateAssetMenu(
	fileName = "TrackBump.asset",
	menuName = "DORNEMEX/TrackExtruder/Bump"
)]
public class TrackBump : ScriptableObject, ISerializationCallbackReceiver
{
	// The three curves are parameterized from 0 to 1 over the length of the bump.

	// Curve that goes from near zero to 1 to near zero for bump width as a percentage
	// of the available space per-TrackSection.
	public AnimationCurve width;

	// Curve that goes from 0.5 to 1 to 0.5 for the bump height, bump is measured at its center.
	public AnimationCurve height;

	// Curve that goes from 1 to 0.5 to 1 for how far the bump is relative to the edge of the track.
	public AnimationCurve edge;

	// Normalized length of the bump (1 = track length)
	[Range(0.0f, 0.2f)]
	public float nlength = 0.1f;

	// Serialize/Deserialize assets for the editor:
	[HideInInspector]
	public TrackBumpParams inspection_params;
	[HideInInspector]
	public TrackBumpInstance.Params serialized_params;

	////////////////////////////////////////
	// ISERIALIZEABLE:
	void ISerializationCallbackReceiver.OnBeforeSerialize()
	{
		if (inspection_params != null)
		{
			// There's nothing to do here. It's assumed that serialized_params is already up to date.
		}
	}

	/// <summary>
	/// Dropping the wrapper forces BlessForInspection to rebuild it around the freshly deserialized
	/// serialized_params.
	/// </summary>
	void ISerializationCallbackReceiver.OnAfterDeserialize()
	{
		inspection_params = null;
	}

	////////////////////////////////////////
	// CONSTRUCTOR:
	public void BlessForInspection()
	{
		// The wrapper shares this same Params instance, so edits made through it land directly in
		// serialized_params.
		if (serialized_params == null)
		{
			serialized_params = new TrackBumpInstance.Params();
		}
		if (inspection_params == null)
		{
			inspection_params = ScriptableObject.CreateInstance<TrackBumpParams>();
			inspection_params.param = serialized_params;
		}
	}

	/// <summary>
	/// Returns null when valid, otherwise the first missing curve in the order width, height, edge.
	/// nlength is not checked.
	/// </summary>
	public string Validate()
	{
		if (width == null)
		{
			return "No width curve";
		}

		if (height == null)
		{
			return "No height curve";
		}

		if (edge == null)
		{
			return "No edge curve";
		}

		return null;
	}
}
