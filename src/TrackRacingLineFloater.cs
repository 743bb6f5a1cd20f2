/*
 * Data asset holding inside, outside and alpha curves plus a flag enabling the alpha curve.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TrackRacingLineFloater.asset", menuName = "DORNEMEX/TrackExtruder/RacingLineFloater")]
public class TrackRacingLineFloater : ScriptableObject
{
    public AnimationCurve inside;
    public AnimationCurve outside;
    public bool enable_alpha;
    public AnimationCurve alpha;
}
