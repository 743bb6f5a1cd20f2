/*
 * A scene component that lists the leagues from the inspector, calls OnLoad on each one when
 * enabled, and caches their ids sorted by league order. It also serves the default league id from
 * an assigned id asset.
 */
using UnityEngine;

using System;
using System.Collections.Generic;



namespace DORNEMEX
{
    public class LeagueInfoWarehouse : MonoBehaviour, ILeagueInfoWarehouse
    {
        [SerializeField]
        private LeagueIdAsset m_defaultId = null;


        [SerializeField]
        private List<LeagueInfo> m_leagues = new List<LeagueInfo>();
        private LeagueId[] m_ids = null;


        List<LeagueInfo> ILeagueInfoWarehouse.GetLeagueInfos() { return m_leagues; }
        LeagueId[] ILeagueInfoWarehouse.GetLeagueIds() { return m_ids; }
        LeagueId ILeagueInfoWarehouse.GetDefaultLeagueId() { return m_defaultId.id; }

        /// <summary>
        /// Looks up both leagues with a linear search and subtracts their orders. For example,
        /// orders 2 and 5 give -3, so a sorts first.
        /// </summary>
        private int sort_league_ids( LeagueId a, LeagueId b )
        {
            LeagueInfo aInfo = m_leagues.Find( x => ((ILeagueInfo)x).id == a );
            LeagueInfo bInfo = m_leagues.Find( x => ((ILeagueInfo)x).id == b );
            return aInfo.GetLeagueOrder() - bInfo.GetLeagueOrder();
        }

        /// <summary>
        /// Rebuilds the sorted id array each time the component is enabled. A null list is replaced
        /// with an empty one, which gives an empty array.
        /// </summary>
        private void OnEnable()
        {
            if( m_leagues == null )
            {
                m_leagues = new List<LeagueInfo>();
            }

            List<LeagueId> leagueIdsList = new List<LeagueId>( m_leagues.Count );
            foreach( LeagueInfo league in m_leagues )
            {
                league.OnLoad();
                leagueIdsList.Add( ((ILeagueInfo)league).id );
            }
            leagueIdsList.Sort( new Comparison<LeagueId>( sort_league_ids ) );
            m_ids = leagueIdsList.ToArray();
        }
    }
}
