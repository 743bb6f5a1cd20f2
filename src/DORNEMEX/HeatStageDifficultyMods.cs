/*
 * An asset that maps each heat stage type to a whole-number difficulty adjustment, using an array
 * indexed by the stage type's integer value.
 */
using UnityEngine;



namespace DORNEMEX
{
    // This is basically a pseudo-map, indexed by heat stage type.
    [CreateAssetMenu(fileName = "New Heat Stage Difficulty Mods.asset", menuName = "DORNEMEX/Rules/Heat Stage Difficulty Mods")]
    public class HeatStageDifficultyMods : ScriptableObject
    {
        [NamedArray(typeof(HeatRules.Stage.HeatStageType))]
        [SerializeField]
        private int[] m_difficultyAdjustments = new int[8];


        public int GetDifficultyAdjustmentForStageType( HeatRules.Stage.HeatStageType t )
        {
            int type = (int)t;
            // Stage types past the end of the array get 0, so an older asset with a shorter array
            // still works without throwing.
            if ( type >= m_difficultyAdjustments.Length ) { return 0; }

            return m_difficultyAdjustments[type];
        }
    }
}
