/*
 * A career settings asset giving the intro series, the intro incentive offer and index, the
 * company manager schedule and custom team logos. All are read through getters.
 */
using UnityEngine;



namespace DORNEMEX
{
	[System.Serializable]
	[CreateAssetMenu( fileName = "New Misc Career Data.asset", menuName = "DORNEMEX/Career/Misc Career Data" )]
	public class MiscCareerData : ScriptableObject
	{
		[SerializeField] private LeagueIdAsset m_introSeries;

		/// <summary>
		/// Requires m_introSeries to be assigned, because the id is read from that asset.
		/// </summary>
		public LeagueId GetIntroSeries() { return m_introSeries.id; }


        [SerializeField]
        CustomTeamLogoResourceList m_custom_team_logo_res_list;


        /// <summary>
        /// Wraps the logo resource list in a new CustomTeamLogoList on every call, so separate
        /// calls return separate wrapper objects.
        /// </summary>
        public ICustomTeamLogoList GetCustomTeamLogoList()
        {
            return new CustomTeamLogoList( m_custom_team_logo_res_list );
        }


        [SerializeField]
        CompanyManagerSchedule m_company_manager_schedule;


        public CompanyManagerSchedule GetCompanyManagerSchedule()
        {
            return m_company_manager_schedule;
        }


        [SerializeField]
        IncentiveOfferInfo m_introIncentiveOffer;

        [SerializeField]
        int m_introIncentiveIdx;
        public IncentiveOfferInfo GetIntroIncentiveOffer() { return m_introIncentiveOffer; }
        public int GetIntroIncentiveIdx() { return m_introIncentiveIdx; }
	}
}
