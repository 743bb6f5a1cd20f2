namespace D2DConvertedDataWarehouse
{
    /// <summary>
    /// The AI settings of a track for the current chassis, handed to the physics as the "AI"
    /// track info object.
    /// </summary>
    public class AI
    {
        public bool can_pit = true;

        /// <summary>
        /// A track with no AI tuning for the chassis gets the defaults.
        /// </summary>
        public static AI Make(RaceTrackData.AITuningData src)
        {
            var ai = new AI();
            if (src != null && src.ai_tuning != null) {
                ai.can_pit = src.ai_tuning.can_pit;
            }
            return ai;
        }
    }

    /// <summary>
    /// The AI settings of one skill level, handed to the physics under that level's name.
    /// </summary>
    public class SkillTable
    {
        public Skill skill;

        public static SkillTable Make(Skill skill, RaceTrackData.AITuningData src)
        {
            var t = new SkillTable();
            t.skill = skill;
            return t;
        }
    }
}
