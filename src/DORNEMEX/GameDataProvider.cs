/*
 * Declares the data-access and DLC contracts the game builds on. IGameDataProvider exposes loaded
 * content as read-only properties, mostly typed as interfaces so callers stay apart from concrete
 * lists: personas, tracks, events, seasons, teams, incentives, sponsors, showcases, tweets and
 * race stories. IGameDataWarehouse has an InitializeGameData entry point and getters for tweet
 * resources, race stories, challenge unlocks and career data. The DLC interfaces let unlockables
 * describe themselves through an info object and be registered and fetched by string id. An
 * observer hears about new unlocks and new availability. Loading returns IEnumerator, so it runs
 * as a Unity coroutine.
 */
using System.Collections;
using System.Collections.Generic;

namespace DORNEMEX
{
    public interface ICutSceneActivator
    {
        void Activate();
        void Deactivate();
    }

    public interface IDLCLoadable
    {
        IEnumerator LoadDLC();
    }

    public interface IDLCUnlockObserver
    {
        void OnNewUnlock(string key);
        void OnNewAvailable(string key);
    }

    public interface IDLCUnlockable
    {
        string GetUniqueUnlockableId();
        IDLCUnlockableInfo GetInfo();
    }

    public interface IDLCUnlockableInfo
    {
        string GetDLCCategory();
        string GetDLCId();
        string GetCategoryDescription();
        string GetItemDescription();
    }

    public interface IDLCUnlockableRegistry
    {
        void RegisterUnlockable(IDLCUnlockable u);
        IDLCUnlockable GetUnlockable(string id);
    }

    /// <summary>
    /// Count plus an int indexer give positional access, and GetById and ContainsId give keyed
    /// access. The redeclared GetEnumerator uses new with the same IEnumerator return type, so one
    /// public method in an implementing class satisfies both it and IEnumerable.GetEnumerator.
    /// </summary>
    public interface IDataList<TExposed, TId> : IEnumerable
    {
        int Count { get; }
        TExposed this[int i] {get;}
        TExposed GetById(TId id);
        bool ContainsId(TId id);
        new IEnumerator GetEnumerator();
    }

    /// <summary>
    /// SetNumberPlayers gives the player count, and GetDisconnectedControllerPlayerIdx reports a
    /// player index as an int.
    /// </summary>
    public interface IDisconnectedControllerMonitor
    {
        void SetNumberPlayers(int num);
        int GetDisconnectedControllerPlayerIdx();
    }

    /// <summary>
    /// Read-only content access. multiplayerEventSets is an array and
    /// championshipDefaultSeasonSlotList a List, while the rest are list interfaces or concrete
    /// data types.
    /// </summary>
    public interface IGameDataProvider
    {
        IPersonaList personaList { get; }
        ITrackList trackList { get; }
        IEventList eventList { get; }
        IUpgradeList upgradeList { get; }
        ISeasonList championshipSeasonList { get; }
        List<ISeasonInfo> championshipDefaultSeasonSlotList { get; }
        IMultiplayerEventSet[] multiplayerEventSets { get; }
        CareerSeasonDefinition careerSeasonDefinition { get; }
        ITeamList teamList { get; }
        IEventList hotSeatSchedule { get; }
        IHotSeatList hotSeatList { get; }
        IIncentiveOfferList incentiveOfferList { get; }
        IIncentivePayoutSchedule incentivePayoutSchedule { get; }
        IIncentiveList incentiveList { get; }
        global::PayoutSchedule payoutSchedule { get; }
        ISponsorInfoList sponsorInfoList { get; }
        IShowcaseInfoList showcaseInfoList { get; }
        IEventList teamPickSchedule { get; }
        TweetList tweetList {get; }
        IRaceStoryAssetManager raceStoryAssetManager { get; }
    }

    public interface IGameDataWarehouse
    {
        TweetResourceList GetTweetResourceList();
        IRaceStoryAssetManager GetRaceStoryAssetManager();
        ChallengeUnlockList GetChallengeUnlocks();
        MiscCareerData GetMiscCareerData();

        void InitializeGameData();
    }
}
