/*
 * Loads two game data warehouses, one for the present game year and one for the future, and sends
 * each data request to whichever matches the year GameYearManager reports. CreateAsync builds the
 * singleton and returns a coroutine that loads and initializes the present warehouse, then does
 * the same for the future one. Until that coroutine has run, both warehouse fields are null and
 * the properties cannot be read. Each property checks the current year on every access, so a
 * change of year takes effect at once without reloading anything.
 */
using System.Collections;

using DORNEMEX.Types;
using DORNEMEX.Utility;
using DORNEMEX.Utility.Coroutines;

using UnityEngine;

namespace DORNEMEX
{
    public class GameDataManager : Singleton<GameDataManager>
    {
        private IGameDataWarehouse m_present_warehouse;
        private IGameDataWarehouse m_future_warehouse;

        /// <summary>
        /// Any year other than the two known ones falls back to the present warehouse.
        /// </summary>
        private IGameDataWarehouse get_cur_warehouse()
        {
            switch (LazySingleton<GameYearManager>.Instance.GetCurrentYear())
            {
                case GameYearManager.GameYear.PRESENT:
                    return m_present_warehouse;
                case GameYearManager.GameYear.FUTURE:
                    return m_future_warehouse;
                default:
                    return m_present_warehouse;
            }
        }

        /// <summary>
        /// A new TweetList wrapper over the current year's tweet resource list is built on every
        /// read.
        /// </summary>
        public TweetList tweetList
        {
            get
            {
                return new TweetList(get_cur_warehouse().GetTweetResourceList());
            }
        }

        public IRaceStoryAssetManager raceStoryAssetManager
        {
            get
            {
                return get_cur_warehouse().GetRaceStoryAssetManager();
            }
        }

        public ChallengeUnlockList challengeUnlocks
        {
            get
            {
                return get_cur_warehouse().GetChallengeUnlocks();
            }
        }

        public MiscCareerData miscCareerData
        {
            get
            {
                return get_cur_warehouse().GetMiscCareerData();
            }
        }

        /// <summary>
        /// Static and independent of the warehouses: league data comes from the league manager's
        /// current league.
        /// </summary>
        public static ILeagueDataProvider GetLeagueData()
        {
            return InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueDataProvider();
        }

        /// <summary>
        /// Loads the GameDataWarehouse prefab for year y asynchronously, instantiates it and
        /// parents it under the app manager object. It then yields the GameDataWarehouse component
        /// as the coroutine's final value. If the asset is missing or lacks that component, nothing
        /// is yielded after the load request, which is the case init_warehouses detects through
        /// HasValue.
        /// </summary>
        private static IEnumerator load_warehouse(GameYearManager.GameYear y)
        {
            var appman_go = Globals.AppManager.GetAppManagerGameObject();

            ResourceRequest req = DORNEMEXUnityResources.LoadAsyncForGameYear("GameDataWarehouse", y);
            yield return req;

            var obj = req.asset;
            if (obj != null)
            {
                var go = UnityEngine.Object.Instantiate(obj) as GameObject;

                if (go != null && go.GetComponent<GameDataWarehouse>() != null)
                {
                    go.transform.SetParent(appman_go.transform);
                    yield return go.GetComponent<GameDataWarehouse>();
                }
            }
        }

        /// <summary>
        /// Loads one year at a time, present first; the future load starts only after the present
        /// one has finished. A failed load leaves that year's field null without stopping the other
        /// load.
        /// </summary>
        private IEnumerator init_warehouses()
        {
            var co_pres = new ProductiveCoroutine<IGameDataWarehouse>(load_warehouse(GameYearManager.GameYear.PRESENT));

            yield return co_pres;

            if (co_pres.HasValue())
            {
                m_present_warehouse = co_pres.Value();
                m_present_warehouse.InitializeGameData();
            }

            var co_future = new ProductiveCoroutine<IGameDataWarehouse>(load_warehouse(GameYearManager.GameYear.FUTURE));

            yield return co_future;

            if (co_future.HasValue())
            {
                m_future_warehouse = co_future.Value();
                m_future_warehouse.InitializeGameData();
            }
        }

        /// <summary>
        /// Returns null when the singleton already exists, so callers must handle a null
        /// enumerator. Otherwise the new instance's warehouses load only as the returned coroutine
        /// is iterated.
        /// </summary>
        public static IEnumerator CreateAsync()
        {
            if (!Singleton<GameDataManager>.isInstantiated)
            {
                GameDataManager gdm = new GameDataManager();
                return gdm.init_warehouses();
            }

            return null;
        }
    }
}
