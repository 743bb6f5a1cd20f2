/*
 * An asset grouping a league's rule sets: pack size, yellow flag, pit stops, heat rules and
 * per-stage heat difficulty adjustments, each a separate referenced object.
 */
using UnityEngine;



namespace DORNEMEX
{
    [CreateAssetMenu( fileName = "New League Rules.asset", menuName = "DORNEMEX/Rules/League Rules" )]
    public class LeagueRules : ScriptableObject
    {
        public PackSizeRules        packSize;
        public YellowFlagRules      yellowFlag;
        public PitRules             pitRules;
        public HeatRules            heatRules;
        public HeatStageDifficultyMods   heatDifficultyMods;
    }
}
