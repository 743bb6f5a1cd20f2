using UnityEngine;

/// <summary>
/// This object only exists to be paired with TrackBumpInstance.Params as
/// a Unity asset, allowing custom editor widgets to modify the bump contents.
/// </summary>
public class TrackBumpParams : ScriptableObject
{
	/// <summary>
	/// Shares the Params instance of its owner, so editing here changes the owner directly.
	/// </summary>
	public TrackBumpInstance.Params param;
}
