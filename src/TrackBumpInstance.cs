using System;
using UnityEngine;

using DORNEMEX.TrackSupport;

/// <summary>
/// This class instantiates aspects of the TrackBump onto DORNEMEXTrackInitializer.
/// </summary>
public class TrackBumpInstance : MonoBehaviour, ISerializationCallbackReceiver
{
	public TrackBump bump;

	/// <summary>
	/// Positions are fractions of the track, from 0 to 1.
	/// </summary>
	[Serializable]
	public class Params
	{
		// Parameters that control where on the track the bump should go.
		// Always absolute (10% of length is always 10% of the track length),
		// even if the track length changes to/from the reference geometry.
		[Range(0.0f, 1.0f)]
		public float nlat = 0.5f;
		[Range(0.0f, 1.0f)]
		public float nlon = 0.5f;
		[Range(0.0f, 1.0f)]
		public float length_scale = 1.0f;

		/// <summary>
		/// Only used when the bump is inspected in the editor.
		/// </summary>
		[Range(5, 20)]
		public int inspection_splines = 10;
	}

	// Serialize/Deserialize assets for the editor:
	[HideInInspector]
	public TrackBumpParams inspection_params;
	[HideInInspector]
	public Params serialized_params;

	////////////////////////////////////////
	// ISERIALIZEABLE:
	void ISerializationCallbackReceiver.OnBeforeSerialize()
	{
		if (inspection_params != null)
		{
			// There's nothing to do here. It's assumed that serialized_params is already up to date.
		}
	}

	void ISerializationCallbackReceiver.OnAfterDeserialize()
	{
		// Dropping the wrapper forces BlessForInspection to rebuild it around the freshly
		// deserialized serialized_params.
		inspection_params = null;
	}

	////////////////////////////////////////
	// CONSTRUCTOR:
	public void BlessForInspection()
	{
		// Missing params get the defaults, placing the bump at the centre of the track.
		if (serialized_params == null)
		{
			serialized_params = new Params();
		}
		if (inspection_params == null)
		{
			inspection_params = ScriptableObject.CreateInstance<TrackBumpParams>();
			inspection_params.param = serialized_params;
		}
	}

	////////////////////////////////////////
	// VALIDATE:
	public string Validate()
	{
		// Returns null when valid, otherwise a message. Params are checked before the bump,
		// because the length needs both. Ranges are rechecked because serialized values do not
		// pass through the Range attributes.
		Params bumppar = serialized_params;
		if (serialized_params == null)
		{
			return "no params";
		}
		if (bump == null)
		{
			return "no bump";
		}
		if (bumppar.nlat < 0.0f || bumppar.nlat > 1.0f)
		{
			return "nlat out of range";
		}
		if (bumppar.nlon < 0.0f || bumppar.nlon > 1.0f)
		{
			return "nlon out of range";
		}
		// The effective length is the bump's length times the instance scale. For example, 0.1 *
		// 0.5 = 0.05 of the track.
		float length = bump.nlength * bumppar.length_scale;
		if (length < 0.0f || length > 1.0f)
		{
			return "length out of range";
		}
		return null;
	}
}
