/*
 * Exposes one league's game data as read-only properties. Unlike IGameDataProvider, many members
 * are concrete types such as PersonaList, EventList, SeasonList, TeamList and HotSeatList rather
 * than interfaces. It adds a separate careerPersonaList, and hotSeatSchedule and teamPickSchedule
 * reuse the EventList type.
 */
using System.Collections.Generic;

namespace DORNEMEX
{
    public interface ILeagueDataProvider
    {
        PersonaList personaList { get; }
        PersonaList careerPersonaList { get; }
        ITrackList trackList { get; }
        EventList eventList { get; }
        SeasonList seasonList { get; }
        List<ISeasonInfo> defaultSeasonSlotList { get; }
        UpgradeList upgradeList { get; }
        CareerSeasonDefinition careerSeasonDefinition { get; }
        TeamList teamList { get; }
        EventList hotSeatSchedule { get; }
        HotSeatList hotSeatList { get; }
        IncentiveOfferList incentiveOfferList { get; }
        IIncentivePayoutSchedule incentivePayoutSchedule { get; }
        IIncentiveList incentiveList { get; }
        global::PayoutSchedule payoutSchedule { get; }
        ISponsorInfoList sponsorInfoList { get; }
        IShowcaseInfoList showcaseInfoList { get; }
        EventList teamPickSchedule { get; }
        MultiplayerEventSet[] multiplayerEventSets { get; }
    }
}
