/*
 * Holds, as public fields with no behaviour, the data that makes up one league's career series:
 * season, teams, event schedules, hot-seat, incentive, payout, sponsor and showcase lists, an
 * intro league, and the starRequirements and dlcStarRequirements arrays.
 */
using DORNEMEX.GameData;

namespace DORNEMEX.GameState
{
    public class CareerSeriesDefinition
    {
        public LeagueId league;

        public ISeasonInfo seasonInfo;
        public ITeamList teamList;
        public IEventList hotSeatSchedule;
        public IHotSeatList hotSeatList;
        public IIncentiveOfferList incentiveOfferList;
        public IIncentivePayoutSchedule incentivePayoutSchedule;
        public IIncentiveList incentiveList;
        public PayoutSchedule payoutSchedule;
        public ISponsorInfoList sponsorInfoList;
        public IShowcaseInfoList showcaseInfoList;
        public IEventList teamPickSchedule;

        public LeagueId introLeague;

        public CareerLeagueData.StarRequirementData[] starRequirements;
        public CareerLeagueData.StarRequirementData[] dlcStarRequirements;
    }
}
