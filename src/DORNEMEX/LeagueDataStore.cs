/*
 * A scene component that holds one league's data assets and, in Awake, wraps each one in a list
 * object served through ILeagueDataProvider. A few assets are passed out directly without a
 * wrapper: the career season definition, the payout schedules and the multiplayer event sets. The
 * track list comes from outside through SetTrackList. GetExportData builds its own fresh wrappers,
 * so it does not depend on Awake having run.
 */
using UnityEngine;
using System.Collections.Generic;



namespace DORNEMEX
{
	public class LeagueDataStore : MonoBehaviour, ILeagueDataProvider
	{
		/// <summary>
		/// Supplies the league id used in exported data.
		/// </summary>
		[SerializeField]
		private LeagueIdAsset m_league_id;

		[SerializeField]
		private PersonaResourceList m_persona_res_list;

		/// <summary>
		/// A second persona asset kept apart from m_persona_res_list and exposed as
		/// careerPersonaList.
		/// </summary>
		[SerializeField]
		private PersonaResourceList m_career_persona_res_list;

		[SerializeField]
		private EventResourceList m_event_res_list;

		[SerializeField]
		private SeasonResourceList m_season_res_list;

		/// <summary>
		/// Its elements are copied into a plain List&lt;ISeasonInfo&gt; in Awake rather than
		/// wrapped in a SeasonList.
		/// </summary>
		[SerializeField]
		private SeasonResourceList m_default_season_slot_res_list;

		[SerializeField]
		private CareerSeasonDefinition m_career_season_definition;

		[SerializeField]
		private TeamResourceList m_team_res_list;

		[SerializeField]
		private HotSeatResourceList m_hot_seat_res_list;

		[SerializeField]
		private IncentiveOfferResourceList m_incentive_offer_res_list;

		[SerializeField]
		private IncentivePayoutSchedule m_incentive_payout_schedule;

		[SerializeField]
		private IncentiveResourceList m_incentive_res_list;

		/// <summary>
		/// Hot seat and team pick schedules reuse EventResourceList, so they are wrapped in
		/// EventList the same way as the main event list.
		/// </summary>
		[SerializeField]
		private EventResourceList m_hot_seat_schedule_res_list;

		[SerializeField]
		private UpgradeResourceList m_upgrade_res_list;

		[SerializeField]
		private SponsorInfoResourceList m_sponsor_info_res_list;

		[SerializeField]
		private ShowcaseInfoResourceList m_showcase_info_res_list;

		[SerializeField]
		private PayoutSchedule m_payout_schedule;

		[SerializeField]
		private EventResourceList m_team_pick_schedule_res_list;

		[SerializeField]
		private MultiplayerEventSet[] m_multiplayer_event_sets;


		private PersonaList			m_persona_list;
		private PersonaList			m_career_persona_list;
		/// <summary>
		/// Not built from an asset. It stays null until SetTrackList is called.
		/// </summary>
		private ITrackList			m_track_list;
		private EventList			m_event_list;
		private SeasonList			m_season_list;
		private List<ISeasonInfo>	m_default_season_slot_list;
		private UpgradeList         m_upgrade_list;
		private TeamList			m_team_list;
		private EventList			m_hot_seat_schedule;
		private HotSeatList			m_hot_seat_list;
		private IncentiveOfferList	m_incentive_offer_list;
		private IncentiveList		m_incentive_list;
		private SponsorInfoList		m_sponsor_info_list;
		private ShowcaseInfoList	m_showcase_info_list;
		private EventList           m_team_pick_schedule;


        /// <summary>
        /// A plain snapshot of a league's id, personas and events for code outside the provider
        /// interface.
        /// </summary>
        public class ExportData
        {
            public LeagueId id;
            public IPersonaList personas;
            public IEventList events;
        }
        /// <summary>
        /// Builds new PersonaList and EventList wrappers on every call instead of reusing the ones
        /// made in Awake. Two calls therefore return separate objects.
        /// </summary>
        public ExportData GetExportData()
        {
            return new ExportData()
            {
                id = m_league_id.id,
                personas = new PersonaList( m_persona_res_list ),
                events = new EventList( m_event_res_list )
            };
        }

		/// <summary>
		/// Every wrapper field is null until this runs, so interface properties read earlier in the
		/// same frame return null.
		/// </summary>
		void Awake()
		{
			m_persona_list		        = new PersonaList( m_persona_res_list );
			m_career_persona_list       = new PersonaList( m_career_persona_res_list );
			m_event_list		        = new EventList( m_event_res_list );
			m_season_list		        = new SeasonList( m_season_res_list );
			m_upgrade_list		        = new UpgradeList( m_upgrade_res_list );
			m_team_list			        = new TeamList( m_team_res_list );
			m_hot_seat_schedule	        = new EventList( m_hot_seat_schedule_res_list );
			m_hot_seat_list		        = new HotSeatList( m_hot_seat_res_list );
			m_incentive_offer_list	    = new IncentiveOfferList( m_incentive_offer_res_list );
			m_incentive_list	        = new IncentiveList( m_incentive_res_list );
			m_sponsor_info_list	        = new SponsorInfoList( m_sponsor_info_res_list );
			m_showcase_info_list        = new ShowcaseInfoList( m_showcase_info_res_list );
			m_team_pick_schedule        = new EventList( m_team_pick_schedule_res_list );

			// The capacity is preset to the source count so that adding each element one by one
			// does not trigger resizing.
			m_default_season_slot_list	= new List<ISeasonInfo>( m_default_season_slot_res_list.Count );

			for ( int i = 0; i < m_default_season_slot_res_list.Count; ++ i )
			{
				m_default_season_slot_list.Add( m_default_season_slot_res_list[i] );
			}
		}

		/// <summary>
		/// The only way m_track_list gets set. Calling it again replaces the list.
		/// </summary>
		public void SetTrackList( ITrackList l )
		{
			m_track_list = l;
		}


		PersonaList ILeagueDataProvider.personaList
		{
			get { return m_persona_list; }
		}


		PersonaList ILeagueDataProvider.careerPersonaList
		{
			get { return m_career_persona_list; }
		}


        ITrackList ILeagueDataProvider.trackList
        {
            get { return m_track_list; }
        }


        EventList ILeagueDataProvider.eventList
		{
			get { return m_event_list; }
		}


		SeasonList ILeagueDataProvider.seasonList
		{
			get { return m_season_list; }
		}


		List<ISeasonInfo> ILeagueDataProvider.defaultSeasonSlotList
		{
			get { return m_default_season_slot_list; }
		}


		UpgradeList ILeagueDataProvider.upgradeList
		{
			get { return m_upgrade_list; }
		}


		CareerSeasonDefinition ILeagueDataProvider.careerSeasonDefinition
		{
			get { return m_career_season_definition; }
		}


		TeamList ILeagueDataProvider.teamList
		{
			get { return m_team_list; }
		}


		EventList ILeagueDataProvider.hotSeatSchedule
		{
			get { return m_hot_seat_schedule; }
		}


		HotSeatList ILeagueDataProvider.hotSeatList
		{
			get { return m_hot_seat_list; }
		}


		IncentiveOfferList ILeagueDataProvider.incentiveOfferList
		{
			get { return m_incentive_offer_list; }
		}


		/// <summary>
		/// Returns the serialized asset itself through its interface, with no wrapper.
		/// </summary>
		IIncentivePayoutSchedule ILeagueDataProvider.incentivePayoutSchedule
		{
			get { return m_incentive_payout_schedule; }
		}


		IIncentiveList ILeagueDataProvider.incentiveList
		{
			get { return m_incentive_list; }
		}


		PayoutSchedule ILeagueDataProvider.payoutSchedule
		{
			get { return m_payout_schedule; }
		}


		ISponsorInfoList ILeagueDataProvider.sponsorInfoList
		{
			get { return m_sponsor_info_list; }
		}


		IShowcaseInfoList ILeagueDataProvider.showcaseInfoList
		{
			get { return m_showcase_info_list; }
		}


		EventList ILeagueDataProvider.teamPickSchedule
		{
			get { return m_team_pick_schedule; }
		}


		/// <summary>
		/// Returns the serialized array itself, so changes a caller makes to its elements affect
		/// this store.
		/// </summary>
		MultiplayerEventSet[] ILeagueDataProvider.multiplayerEventSets
		{
			get { return m_multiplayer_event_sets; }
		}
	}
}
