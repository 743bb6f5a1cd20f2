/*
 * Holds references to data assets assigned in the inspector and hands them out through
 * IGameDataWarehouse, whose members are implemented explicitly and so can only be reached through
 * an interface reference. Tweet ids are set only when InitializeGameData runs.
 */
using UnityEngine;



namespace DORNEMEX
{
	public class GameDataWarehouse : MonoBehaviour, IGameDataWarehouse
    {
        [SerializeField]
        TweetResourceList   m_tweetResourceList;

        [SerializeField]
        RaceStoryAssetManager   m_raceStoryAssetManager;

        [SerializeField]
        ChallengeUnlockList m_challengeUnlocks;

        [SerializeField]
        MiscCareerData m_miscCareerData;

        TweetResourceList IGameDataWarehouse.GetTweetResourceList()
        {
            return m_tweetResourceList;
        }

        IRaceStoryAssetManager IGameDataWarehouse.GetRaceStoryAssetManager()
        {
            return m_raceStoryAssetManager;
        }

        ChallengeUnlockList IGameDataWarehouse.GetChallengeUnlocks()
        {
            return m_challengeUnlocks;
        }

        MiscCareerData IGameDataWarehouse.GetMiscCareerData()
        {
            return m_miscCareerData;
        }

        /// <summary>
        /// Assumes m_tweetResourceList is assigned. Calling this again gives the same ids as long
        /// as the list order has not changed.
        /// </summary>
        void IGameDataWarehouse.InitializeGameData()
        {
            // Give every tweet a unique id based on its position in the list,
            // so that no two tweets share an id
            for( int i = 0; i < m_tweetResourceList.Count; ++i )
            {
              m_tweetResourceList[i].SetId(i); 
            }
        }
	}
}
