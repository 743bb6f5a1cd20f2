/*
 * An asset holding per-league rule replacements, read only through getters. These are a pack size
 * override, heat rules, heat stage difficulty mods and a qualifying skill adjustment setting.
 */
using UnityEngine;



namespace DORNEMEX
{
    [CreateAssetMenu( fileName = "New League Rules Overrides.asset", menuName = "DORNEMEX/Rules/League Rules Overrides" )]
    public class LeagueRulesOverrides : ScriptableObject
    {
        public PackSizeRulesOverride GetPackSizeRulesOverride() { return m_packSizeOverride; }
        public HeatRules GetHeatRules() { return m_heatRules;  }
        public HeatStageDifficultyMods GetHeatStageDifficultyMods() { return m_heatDifficultyMods; }
        public DORNEMEXTrackRatingController.EQualifySkillAdjustment GetQualifySkillAdjustment() { return m_qualifySkillAdjustment; }


        [SerializeField] PackSizeRulesOverride  m_packSizeOverride;
        [SerializeField] HeatRules              m_heatRules;
        [SerializeField] HeatStageDifficultyMods  m_heatDifficultyMods;
        /// <summary>
        /// Unlike the reference fields, this enum always holds a value. If it is never set, that
        /// value is the enum's zero member.
        /// </summary>
        [SerializeField] DORNEMEXTrackRatingController.EQualifySkillAdjustment       m_qualifySkillAdjustment;
    }
}
