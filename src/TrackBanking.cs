using UnityEngine;

using DORNEMEX;

/// <summary>
/// ScriptableObject defining banking from the center of the track.
/// </summary>
[CreateAssetMenu(
	fileName = "TrackBanking.asset",
	menuName = "DORNEMEX/TrackExtruder/Banking"
)]
public class TrackBanking : ScriptableObject
{
	[Tooltip("Banking curve")]
	public AnimationCurve banking;

	/// <summary>
	/// Returns null when valid, otherwise a message naming the problem.
	/// </summary>
	public string Validate()
	{
		if (banking == null)
		{
			return "No banking curve";
		}

		return null;
	}
}
