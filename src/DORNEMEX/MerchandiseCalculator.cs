using UnityEngine;

namespace DORNEMEX
{
    /// <summary>
    /// Merchandise money after a race: every fan pays an amount that rises from the league's
    /// minimum (last place) to its maximum (a win), the total is capped at the league's maximum
    /// payout, and a business manager scales it by the manager's merch factor.
    /// </summary>
    public static class MerchandiseCalculator
    {
        /// <summary>
        /// finish_pos is 0-based (0 is a win) among total_racers cars.
        /// </summary>
        public static int CalcAdjustedMerchPayout(LeagueId league, int total_racers, int finish_pos, int fans)
        {
            CareerLeagueData data = LeagueManager.Instance.GetLeagueInfo(league).careerData;

            float t = total_racers > 1 ? 1f - (float)finish_pos / (total_racers - 1) : 1f;
            float per_fan = Mathf.Lerp(data.GetMerchandiseMinPerFanPayout(), data.GetMerchandiseMaxPerFanPayout(), Mathf.Clamp01(t));
            ICompanyManager manager = GameState.GSProxy.gameState.GetCareerProgress().GetCompanyManagerTeam().GetManager(CompanyManagerType.BUSINESS);
            float factor = manager != null ? manager.GetMerchPayoutFactor() : 1f;
            return Mathf.RoundToInt(Mathf.Min(Mathf.RoundToInt(fans * per_fan), data.GetMerchandiseMaxPayout()) * factor);
        }
    }
}
