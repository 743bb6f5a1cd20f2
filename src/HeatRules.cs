using System;
using UnityEngine;

/// <summary>
/// An event's heat format: its stages in running order (heats, the qualifying dash and the
/// mains). An event without heat rules runs as a single race.
/// </summary>
[CreateAssetMenu(fileName = "New Heat Rules.asset", menuName = "DORNEMEX/Rules/Heat Rules")]
public class HeatRules : ScriptableObject
{
    public enum SimpleStageType
    {
        HEAT,
        QUALIFY_DASH,
        MAIN,
        MAX
    }

    [Serializable]
    public class Stage
    {
        /// <summary>
        /// The kind of stage, which also indexes per-kind tables such as HeatStageDifficultyMods.
        /// </summary>
        public enum HeatStageType
        {
            HEAT,
            LAST_CHANCE,
            QUALIFY_DASH,
            E_MAIN,
            D_MAIN,
            C_MAIN,
            B_MAIN,
            A_MAIN,
        }

        public string name;
        public string short_name;
        public HeatStageType stage_type;
        [SerializeField] string goal_text;

        public SimpleStageType GetSimpleStageType()
        {
            switch (stage_type)
            {
                case HeatStageType.HEAT:
                case HeatStageType.LAST_CHANCE:
                    return SimpleStageType.HEAT;
                case HeatStageType.QUALIFY_DASH:
                    return SimpleStageType.QUALIFY_DASH;
                default:
                    return SimpleStageType.MAIN;
            }
        }

        public string GetGoalText()
        {
            return goal_text;
        }

        /// <summary>
        /// The stage definition handed to the physics heat manager.
        /// </summary>
        public PhysType.HeatStageDef Export()
        {
            PhysType.HeatStageDef def = new PhysType.HeatStageDef();
            def.stage_type = (int)stage_type;
            return def;
        }
    }

    public Stage[] stages = new Stage[0];
    [SerializeField] bool m_is_big_event;

    public int GetStageCount()
    {
        return stages.Length;
    }

    public bool IsBigEvent()
    {
        return m_is_big_event;
    }
}
