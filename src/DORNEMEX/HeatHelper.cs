/*
 * Reads heat stage information for the front end by combining the physics library's current and
 * pending stage indices with the stage list in the global heat rules. Stage counts, names and
 * types come from the rules object, while which stage is running and which cars take part come
 * from PhysDLL. The search helpers number stages of one simple type in rule order, so a stage can
 * be converted between its absolute index and its position among stages of the same type.
 */
namespace DORNEMEX
{
    // note that these functions do not have the same semantics as their counterparts elsewhere (the un-prefixed HM* functions)
    // definitely a candidate to evaporate over time.
    public static class HeatHelper
    {
        /// <summary>
        /// Returns on the first player whose car takes part; with no players it returns false.
        /// </summary>
        public static bool IsAnyPlayerParticipatingInStage(int stage_idx)
        {
            DORNEMEXGameMaster gm = DORNEMEXGameMaster.GetGlobal();
            int cnt = gm.GetPlayerCount();
            for (int i = 0; i < cnt; i++)
            {
                int plr_car = gm.GetPlayerCar(i);
                if (PhysDLL.HMIsCarParticipatingInStage(stage_idx, plr_car))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsAnyPlayerParticipatingInCurrentStage()
        {
            return IsAnyPlayerParticipatingInStage(PhysDLL.HMGetCurrentStageIdx());
        }

        public static bool IsAnyPlayerParticipatingInPendingStage()
        {
            return IsAnyPlayerParticipatingInStage(PhysDLL.HMGetPendingStageIdx());
        }

        public static int GetStageCount()
        {
            return DORNEMEXOptionsHub.GetGlobal().GetHeatRules().GetStageCount();
        }

        /// <summary>
        /// stage_idx is not range-checked here; valid values run from 0 to GetStageCount minus one.
        /// </summary>
        public static string GetStageName(int stage_idx)
        {
            // not very data intuitive: client must know that the count of stages in the heat logic is the count of stages in the heat rules,
            // and go ahead and ask for them.  We need to have some mutable state here--the rules are the place where we are stashing that state.
            return DORNEMEXOptionsHub.GetGlobal().GetHeatRules().stages[stage_idx].name;
        }

        public static string GetStageShortName(int stage_idx)
        {
            return DORNEMEXOptionsHub.GetGlobal().GetHeatRules().stages[stage_idx].short_name;
        }

        public static string GetStageGoalText(int stage_idx)
        {
            return DORNEMEXOptionsHub.GetGlobal().GetHeatRules().stages[stage_idx].GetGoalText();
        }

        public static HeatRules.SimpleStageType GetSimpleStageType(int stage_idx)
        {
            return DORNEMEXOptionsHub.GetGlobal().GetHeatRules().stages[stage_idx].GetSimpleStageType();
        }

        public static HeatRules.SimpleStageType GetCurrentSimpleStageType()
        {
            // When heats are off, MAX is returned as a no-stage value instead of reading a stage
            // index.
            if (DORNEMEXGameMaster.GetGlobal().AreHeatsActive())
            {
                return GetSimpleStageType(PhysDLL.HMGetCurrentStageIdx());
            }
            else
            {
                return HeatRules.SimpleStageType.MAX;
            }
        }

        public static HeatRules.SimpleStageType GetPendingSimpleStageType()
        {
            if (DORNEMEXGameMaster.GetGlobal().AreHeatsActive())
            {
                return GetSimpleStageType(PhysDLL.HMGetPendingStageIdx());
            }
            else
            {
                return HeatRules.SimpleStageType.MAX;
            }
        }

        public static int GetNumberOfStagesByType(HeatRules.SimpleStageType t)
        {
            HeatRules rules = DORNEMEXOptionsHub.GetGlobal().GetHeatRules();
            int stage_cnt = rules.GetStageCount();
            int ct = 0;
            for (int i = 0; i < stage_cnt; i++)
            {
                if (rules.stages[i].GetSimpleStageType() == t)
                {
                    ct++;
                }
            }
            return ct;
        }

        /// <summary>
        /// seq is zero-based: for stage types A, B, A, A, type A with seq 1 returns index 2, and
        /// seq 3 returns -1.
        /// </summary>
        public static int FindStageByTypeAndSequence(HeatRules.SimpleStageType t, int seq)
        {
            HeatRules rules = DORNEMEXOptionsHub.GetGlobal().GetHeatRules();
            int cur_seq = -1;
            int stage_cnt = rules.GetStageCount();
            for (int i = 0; i < stage_cnt; i++)
            {
                if (rules.stages[i].GetSimpleStageType() == t)
                {
                    cur_seq++;
                    if (cur_seq == seq)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the sequence number of the last stage of type t at or before stage. For types A,
        /// B, A, A and type A: stage 1 returns 0 because the second A sits at index 2; stage 3
        /// returns 2; stage 5 returns -1 since the loop ends without a match.
        /// </summary>
        public static int FindStageSequenceIndex(HeatRules.SimpleStageType t, int stage)
        {
            int cnt_by_type = GetNumberOfStagesByType(t);
            for (int i = 0; i < cnt_by_type; i++)
            {
                // Each call rescans the rules, so the whole search is quadratic in the stage
                // count.
                int stage_idx = FindStageByTypeAndSequence(t, i);
                if (stage_idx >= 0)
                {
                    if (stage_idx == stage)
                    {
                        return i;
                    }
                    if (stage_idx > stage)
                    {
                        return i - 1;
                    }
                }
            }
            return -1;
        }
    }
}
