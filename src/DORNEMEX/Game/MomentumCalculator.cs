/*
 * Updates a driver's momentum after a race and clamps the result to 0..3. The league's position
 * table is read at index rank minus 3, so rank 5 uses entry 0 and rank 3 uses entry 2.
 */
using DORNEMEX.Types;

namespace DORNEMEX.Game
{
    public static class MomentumCalculator
    {
        public const int SUPER_STATE_THRESHOLD = 3;
        const int INCREASE_VAL = 1;
        const int DECREASE_VAL = -3;
        const int A_RANK = 5;
        const int B_RANK = 4;
        const int C_RANK = 3;
        const int RANK_OFFSET = 3;
        const int MAX_MOMENTUM = 3;
        const int MIN_MOMENTUM = 0;

        public static int CalcMomentum(CalcMomentumParams p)
        {
            int rank_idx = p.rank - RANK_OFFSET;
            CareerLeagueData.MomentumParams.PosValPair pos_vals = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(p.league).careerData.GetMomentumParams().posVals[rank_idx];

            int new_momentum = p.momentum;
            // The increase test runs first and wins if both thresholds match. Example: momentum 1,
            // increase_pos 5, decrease_pos 10. Finishing 4 gives 2, finishing 7 keeps 1, and
            // finishing 12 gives 1-3 = -2, which is clamped to 0.
            if (p.finishPos <= pos_vals.increase_pos)
            {
                new_momentum += INCREASE_VAL;
            }
            else if (p.finishPos >= pos_vals.decrease_pos)
            {
                new_momentum += DECREASE_VAL;
            }

            new_momentum = DORNEMEXMath.iMax(new_momentum, MIN_MOMENTUM);
            new_momentum = DORNEMEXMath.iMin(new_momentum, MAX_MOMENTUM);

            return new_momentum;
        }
    }
}
