/*
 * Implements IGameDataProvider mostly by forwarding each property to the league data provider
 * returned by GameDataManager.GetLeagueData(). That provider is looked up on every property read,
 * so results follow whatever league is current at the time of the call. The tweet list and race
 * story asset manager come from the GameDataManager singleton instead. The subclass returns a
 * fixed persona list supplied at construction and keeps all other lookups.
 */
using System;
using System.Collections.Generic;
using DORNEMEX;

public class BaseGameDataProvider : IGameDataProvider {
	/// <summary>
	/// Not cached. It is protected static so subclasses can reach the current league provider in
	/// the same way.
	/// </summary>
	protected static ILeagueDataProvider get_current_league_dp() {
		return GameDataManager.GetLeagueData();
	}

	#region IGameDataProvider Members
	public virtual IPersonaList personaList {
		get { return get_current_league_dp().personaList; }
	}

	public virtual ITrackList trackList {
		get { return get_current_league_dp().trackList; }
	}

	public virtual IEventList eventList {
		get { return get_current_league_dp().eventList; }
	}

	public virtual IUpgradeList upgradeList {
		get { return get_current_league_dp().upgradeList; }
	}

	public virtual ISeasonList championshipSeasonList {
		get { return get_current_league_dp().seasonList; }
	}

	public virtual List<ISeasonInfo> championshipDefaultSeasonSlotList {
		get { return get_current_league_dp().defaultSeasonSlotList; }
	}

	/// <summary>
	/// Array.ConvertAll builds a new array on each read, so changing the returned array does not
	/// alter the league provider's array.
	/// </summary>
	public virtual IMultiplayerEventSet[] multiplayerEventSets {
		get { return Array.ConvertAll<MultiplayerEventSet, IMultiplayerEventSet>(get_current_league_dp().multiplayerEventSets, x => x); }
	}

	public virtual CareerSeasonDefinition careerSeasonDefinition {
		get { return get_current_league_dp().careerSeasonDefinition; }
	}

	public virtual ITeamList teamList {
		get { return get_current_league_dp().teamList; }
	}

	public virtual IEventList hotSeatSchedule {
		get { return get_current_league_dp().hotSeatSchedule; }
	}

	public virtual IHotSeatList hotSeatList {
		get { return get_current_league_dp().hotSeatList; }
	}

	public virtual IIncentiveOfferList incentiveOfferList {
		get { return get_current_league_dp().incentiveOfferList; }
	}

	public virtual IIncentivePayoutSchedule incentivePayoutSchedule {
		get { return get_current_league_dp().incentivePayoutSchedule; }
	}

	public virtual IIncentiveList incentiveList {
		get { return get_current_league_dp().incentiveList; }
	}

	public virtual PayoutSchedule payoutSchedule {
		get { return get_current_league_dp().payoutSchedule; }
	}


	public virtual ISponsorInfoList sponsorInfoList {
		get { return get_current_league_dp().sponsorInfoList; }
	}

	public virtual IShowcaseInfoList showcaseInfoList {
		get { return get_current_league_dp().showcaseInfoList; }
	}

	public virtual IEventList teamPickSchedule {
		get { return get_current_league_dp().teamPickSchedule; }
	}

	/// <summary>
	/// Read from the GameDataManager singleton rather than the league provider, so it does not vary
	/// with the current league.
	/// </summary>
	public virtual TweetList tweetList {
		get { return ((DORNEMEX.Types.BaseSingleton<GameDataManager>.Instance).tweetList); }
	}

	public virtual IRaceStoryAssetManager raceStoryAssetManager {
		get { return ((DORNEMEX.Types.BaseSingleton<GameDataManager>.Instance).raceStoryAssetManager); }
	}

	#endregion
}

/// <summary>
/// The persona list passed in is returned for every read, even after the current league changes,
/// and a null list passes through as null.
/// </summary>
public class BaseGameDataProviderWithCustomPersonaList : BaseGameDataProvider {
	private IPersonaList m_persona_list;

	public BaseGameDataProviderWithCustomPersonaList(IPersonaList pl) {
		m_persona_list = pl;
	}

	public override IPersonaList personaList {
		get { return m_persona_list; }
	}
}
