/*
 * Tracks one league's single-player career: the calendar of weeks, the career screen state, race
 * payouts and part wear, offers, sponsors, relationships, stars and save data. The state is never
 * stored; get_career_progress_state derives it on every call from season progress, the calendar,
 * the display fields and the event league override. A race runs through SubmitRaceResults, which
 * sets the override, then CommitRaceResults, which pays out and fills the result displays, then
 * NotifyEventComplete, which clears them, sims to the next calendar event and rebuilds offers.
 * Activate must precede most calls, and NotifyLoad only stores save data that prepare_season
 * applies.
 */
using DORNEMEX.Game;
using DORNEMEX.Types;
using DORNEMEX.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.Utility.Coroutines;
using UnityEngine;
using HotSeatOfferType = DORNEMEX.GameState.HotSeatOfferType;
using ReturnDamageState = DORNEMEX.GameState.ReturnDamageState;

namespace DORNEMEX.GameState
{
	/// <summary>
	/// Serves the UI through ICareerProgress, receives race results as a standings handler and
	/// records other participants' incidents as an anger coordinator; the constructor only stores
	/// the league, and everything else is built in Activate.
	/// </summary>
	public class CareerProgress : ICareerProgress, IStandingsResultsHandler, IParticipantAngerCoordinator
	{
		public CareerProgress( LeagueId league )
		{
			m_league_id = league;
		}

		/// <summary>
		/// Scans the calendar from the current week and day onward, today included, for a day
		/// flagged as a hot seat. Only the first week scanned starts at m_current_day; later weeks
		/// start at index 0. Returns false without scanning when the player is not in a hot-seat
		/// league.
		/// </summary>
		bool any_hot_seats_remaining()
		{
			if(((ICareerPlayerState)m_career_player_state).PlayerIsInHotSeatLeague())
			{
				for(int week_idx = m_current_week_idx; week_idx < m_season_weeks.Count; week_idx++)
				{
					for(int day_idx = week_idx == m_current_week_idx ? (int)m_current_day : 0; day_idx < m_season_weeks[week_idx].days.Length; day_idx++)
					{
						if(m_season_weeks[week_idx].days[day_idx].isHotSeat)
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		bool is_career_in_progress()
		{
			return m_career_started;
		}

		/// <summary>
		/// Storing any league here makes should_override_current_league true, which forces
		/// is_pre_season, is_post_season and is_end_of_season to return false, so the derived state
		/// falls through to the event states while results are in flight. Only the Invalid test
		/// matters; get_current_series_manager ignores which league is stored.
		/// </summary>
		void override_current_series_manager( LeagueId league )
		{
			m_current_event_league_override = league;
		}

		/// <summary>
		/// Invalid is the no-override value tested by should_override_current_league.
		/// </summary>
		void clear_current_event_league_override()
		{
			m_current_event_league_override = LeagueId.Invalid;
		}

		/// <summary>
		/// Every caller goes through this one manager; there is no per-league lookup, and
		/// get_series_manager_for_prev_event returns the same object.
		/// </summary>
		CareerSeriesManager get_current_series_manager()
		{
			return m_career_series_manager;
		}

		bool should_override_current_league()
		{
			return m_current_event_league_override != LeagueId.Invalid;
		}

		/// <summary>
		/// Playoffs are read from the season view model's chase flag.
		/// </summary>
		bool are_playoffs_active_for_season( CareerSeriesManager series_manager )
		{
			return series_manager.GetSeasonProgressViewModel().IsChaseActive();
		}

		bool is_null_test<T>( T obj ) where T : class
		{
			return obj == null;
		}

		/// <summary>
		/// Returns false when the player has joined no teams, and true only when no joined team's
		/// league has a current incentive; the first league that has one ends the scan. For
		/// example, two joined teams with an incentive only in the second team's league give false.
		/// </summary>
		bool no_incentives_picked_yet()
		{
			ICareerPlayerState cps = m_career_player_state;
			var teams = cps.GetJoinedTeams();

			if(teams.Count == 0)
			{
				return false;
			}

			for(int i = 0; i < teams.Count; ++i)
			{
				var incentive = cps.GetCurrentIncentive( teams[i].league );
				if(!is_null_test( incentive ))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Pre-season needs all three: the current event is the first event placed on the calendar,
		/// neither the hot-seat offer nor the incentive offer display is filled, and the player is
		/// still looking for a ride, meaning a hot seat exists whose offer hasn't been shown or no
		/// joined team has an incentive. With no hot seat at all, only the incentive test can make
		/// that last part true.
		/// </summary>
		bool is_pre_season()
		{
			if(should_override_current_league())
			{
				return false;
			}

			bool no_offer_display = m_hot_seat_offer_display == null && m_incentive_offer_display == null;
			IHotSeat hot_seat = ((ICareerPlayerStateController)m_career_player_state).GetHotSeat();
			bool player_hasnt_been_offered_a_hot_seat = hot_seat != null ? !hot_seat.wasOfferDisplayed : false;
			bool showing_looking_for_ride = player_hasnt_been_offered_a_hot_seat || no_incentives_picked_yet();

			return is_first_event_on_calendar() && no_offer_display && showing_looking_for_ride;
		}

		/// <summary>
		/// Any filled result display means the last race's results are waiting to be shown;
		/// reset_result_displays, called from notify_event_complete, clears them and so ends the
		/// post-event state.
		/// </summary>
		bool is_post_event()
		{
			if(m_race_result_display != null)
			{
				return true;
			}
			if(m_incentive_result_display != null)
			{
				return true;
			}
			if(m_hot_seat_result_display != null)
			{
				return true;
			}
			if(m_sim_result_display != null)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Checked last in get_career_progress_state, so it only decides between PRE_EVENT and
		/// READY_TO_RACE. Three cases are tried in order: a hot seat in this series' league, then a
		/// signed incentive, then a default of true.
		/// </summary>
		bool is_pre_event()
		{
			var current_series_manager = get_current_series_manager();
			ICareerPlayerState player = m_career_player_state;
			ICareerPlayerStateController career_player_state_controller = m_career_player_state;
			LeagueId league_type = current_series_manager.GetLeague();

			// If player is in a hot seat, pre-race state is true if it hasn't been shown yet
			if(player.PlayerIsInHotSeatLeague() && player.GetHotSeatLeague() == league_type)
			{
				var hs = career_player_state_controller.GetHotSeat();
				return hs != null ? !hs.wasOfferDisplayed : false;
			}

			// If player has an incentive for this league, we are only in pre-race when a new team pick is pending
			if(player.GetCurrentIncentive( league_type ) != null)
			{
				// With an incentive already signed, pre-race depends only on m_has_new_team_pick,
				// which notify_ready_to_race clears.
				if(m_has_new_team_pick)
				{
					return true;
				}

				return false;
			}

			// Assume race has not been run, we are in pre-race state.
			return true;
		}

		/// <summary>
		/// Post-season means no next event remains and is_end_of_season is false. With the season
		/// over, that false can only come from historic data already existing for
		/// m_current_season_id, so a finished season first reads as END_OF_SEASON and turns into
		/// POST_SEASON once its historic record has been written.
		/// </summary>
		bool is_post_season()
		{
			if(should_override_current_league())
			{
				return false;
			}

			bool at_the_end_of_season = get_next_event_from_season( m_career_series_manager.GetSeasonProgress() ) == null;

			return !is_end_of_season() && at_the_end_of_season;
		}

		/// <summary>
		/// All four must hold: the career has not started, the company counts no seasons, no series
		/// intro has been seen, and no series other than this league has started.
		/// </summary>
		bool is_career_start()
		{
			return !m_career_started && get_season_count() <= 0 && !m_career_company.HasSeenAnySeriesIntro() && !m_career_company.HasAnyOtherSeriesStarted( m_league_id );
		}

		/// <summary>
		/// True only for the intro league's first season. get_season_count reads the company-wide
		/// count, while is_first_season_of_alternate_series below uses this league's own count.
		/// </summary>
		bool is_intro_season()
		{
			bool is_in_intro_league = ((ICareerCompany)m_career_company).IsIntroLeague( m_league_id );
			bool is_first_season_in_league = get_season_count() <= 0;

			return is_in_intro_league && is_first_season_in_league;
		}

		bool is_first_season_of_alternate_series()
		{
			ICareerCompany career_company = m_career_company;
			bool is_first_season_in_league = career_company.GetSeasonCountByLeague( m_league_id ) <= 0;
			bool is_in_intro_league = career_company.IsIntroLeague( m_league_id );

			return is_first_season_in_league && !is_in_intro_league;
		}

		/// <summary>
		/// True when the season has no next event and the company holds no historic data for the
		/// current season id yet; once that data is written the same situation reads as
		/// post-season.
		/// </summary>
		bool is_end_of_season()
		{
			if(should_override_current_league())
			{
				return false;
			}

			bool at_the_end_of_season = get_next_event_from_season( m_career_series_manager.GetSeasonProgress() ) == null;
			bool haventShownEndOfSeasonScreen = !m_career_company.GetHistoricSeasons( m_league_id ).HasDataForSeasonId( m_current_season_id );

			return at_the_end_of_season && haventShownEndOfSeasonScreen;
		}

		/// <summary>
		/// The checks run in a fixed priority and the first match wins, so order matters: a
		/// finished season with a filled race result display reports END_OF_SEASON, not POST_EVENT.
		/// READY_TO_RACE is the fallback when no check matches.
		/// </summary>
		CareerProgressState get_career_progress_state()
		{
			var state = CareerProgressState.READY_TO_RACE;

			if(is_career_start())
			{
				state = CareerProgressState.PRE_CAREER;
			}
			else if(is_post_season())
			{
				state = CareerProgressState.POST_SEASON;
			}
			else if(is_end_of_season())
			{
				state = CareerProgressState.END_OF_SEASON;
			}
			else if(is_pre_season())
			{
				state = CareerProgressState.PRE_SEASON;
			}
			else if(is_post_event())
			{
				state = CareerProgressState.POST_EVENT;
			}
			else if(is_pre_event())
			{
				state = CareerProgressState.PRE_EVENT;
			}

			return state;
		}

		/// <summary>
		/// Acts only when the current league has no available sponsors and the player owns a team
		/// there. It adds the owned team's sponsor, or, when that is null, the first sponsor in the
		/// manager's full list wrapped with its logo; an empty list adds nothing.
		/// NotifyStartPostSeason calls this before its own default-sponsor fallback.
		/// </summary>
		void add_missing_owned_team_sponsors()
		{
			ICareerPlayerStateController cps = m_career_player_state;
			LeagueId league_id = LeagueManager.GetCurrentLeagueId();

			if(cps.GetSponsorsAvailable( league_id ).Count > 0)
			{
				return;
			}

			PlayerOwnedTeam pot = cps.GetPlayerOwnedTeamForLeague( league_id );
			if(pot == null)
			{
				return;
			}

			if(pot.sponsor != null)
			{
				cps.AddSponsorAvailable( league_id, pot.sponsor );
				return;
			}
			else
			{
				var all_sponsors = m_sponsor_manager.GetAllSponsors();
				if(all_sponsors.Count > 0)
				{
					Sprite logo = m_sponsor_manager.GetLogo( all_sponsors[0].id );
					SponsorDisplay sponsor = new SponsorDisplay( all_sponsors[0], logo );
					cps.AddSponsorAvailable( league_id, sponsor );
				}
			}
		}

		int get_team_purchase_cost( LeagueId league )
		{
			return CareerProgressUtil.CalculateNewTeamCost( league );
		}

		/// <summary>
		/// Award thresholds use the company-wide season count and are inclusive: 2 or more sends
		/// the one-season award (plus the league season-finish award when an owned team exists in
		/// m_league_id), 6 or more the five-season award and 11 or more the ten-season award, so a
		/// count of 11 sends all three.
		/// </summary>
		void check_post_season_awards()
		{
			var cps = m_career_player_state;

			if(get_season_count() >= 2)
			{
				if(does_player_owned_team_exist())
				{
					AwardManager.NotifyLeagueAwardCompleted( LeagueAwardCategory.SEASON_FINISH, m_league_id );
				}

				AwardManager.NotifyAwardCompleted( AwardType.CAREER_FINISH_ONE_SEASON );
			}
			if(get_season_count() >= 6)
			{
				AwardManager.NotifyAwardCompleted( AwardType.CAREER_FINISH_FIVE_SEASONS );
			}
			if(get_season_count() >= 11)
			{
				AwardManager.NotifyAwardCompleted( AwardType.CAREER_FINISH_TEN_SEASONS );
			}

			// The season win awards need the player's bracket position in the view model to be 0
			// and the season to be finished; both come from the current series manager.
			int curr_total_laps = m_career_series_manager.GetSeasonProgressPlayerViewModel().GetBracketPos();
			bool is_player_champion = m_career_series_manager.GetSeasonProgress().IsSeasonFinished();
			if(curr_total_laps == 0 && is_player_champion)
			{
				LeagueId league_id = get_current_league();
				AwardManager.NotifyLeagueAwardCompleted( LeagueAwardCategory.SEASON_WIN, league_id );
				AwardManager.NotifyLeagueAwardCompleted( LeagueAwardCategory.SEASON_WIN_CHAMPIONSHIP, league_id );
			}
		}

		/// <summary>
		/// Compares the summed maximum skill of the installed parts (calculate_performance with
		/// current false) against the facility's maximum possible for the player bay; only an exact
		/// match sends the max-chassis award. InstallCarPart calls this after every install.
		/// </summary>
		void check_performance_awards()
		{
			int player_bay_idx = m_team_facility.GetPlayerBayIdx();
			int current_performance = calculate_performance( m_league_id, player_bay_idx, false );
			int max_performance = m_team_facility.CalculateMaxPossiblePerformance( m_league_id, player_bay_idx );
			if(current_performance == max_performance)
			{
				AwardManager.NotifyLeagueAwardCompleted( LeagueAwardCategory.CAREER_MAX_CHASSIS, m_league_id );
			}
		}

		/// <summary>
		/// After the season the week is reset to its default value (whose days array is null), the
		/// index to -1 and the day to LENGTH; IsPlayerInRace and GetNextWeeksSchedule detect this
		/// through the null days. Otherwise the calendar moves to the season's current event,
		/// unless the season reports finished.
		/// </summary>
		void update_this_week()
		{
			CareerProgressState state = get_career_progress_state();

			if(state == CareerProgressState.POST_SEASON || state == CareerProgressState.END_OF_SEASON)
			{
				m_current_week = default;
				m_current_week_idx = -1;
				m_current_day = DayOfWeek.LENGTH;
			}
			else
			{
				var series_manager = get_current_series_manager();
				ISeasonProgress season_progress = series_manager.GetSeasonProgress();
				var schedule = season_progress.GetSeasonSchedule();

				var week = m_current_week;

				if(!season_progress.IsSeasonFinished())
				{
					SeasonEvent this_event = schedule[season_progress.GetCurrentEventIdx()];
					init_calendar_to_event( this_event, week );
				}
			}
		}

		/// <summary>
		/// Positions the calendar on the most recent completed event that appears on the calendar;
		/// prepare_season calls this when the derived state is POST_EVENT so the result screens
		/// refer to the race just run.
		/// </summary>
		void init_calendar_to_prev_event()
		{
			var series_manager = get_series_manager_for_prev_event();
			var season_progress = series_manager.GetSeasonProgress();

			var week = m_current_week;

			SeasonEvent prev_event = get_prev_event_from_season( season_progress );
			init_calendar_to_event( prev_event, week );
		}

		/// <summary>
		/// Walks the weeks from the first until one contains the event's date; if none does, the
		/// loop stops on the last week rather than running past the list. It then sets the current
		/// day from the date and, when that calendar day was flagged as a hot seat while the
		/// calendar was built, activates the hot seat on the player state.
		/// </summary>
		void init_calendar_to_event( SeasonEvent season_event, Week prev_week )
		{
			m_current_week_idx = 0;

			while(m_current_week_idx < m_season_weeks.Count - 1 && !is_date_between_dates( season_event.date, m_season_weeks[m_current_week_idx].startDate, m_season_weeks[m_current_week_idx].endDate ))
			{
				m_current_week_idx++;
			}

			// Week is a struct, so this copies it, but the days array is shared, so later writes
			// to calendar days are visible through m_current_week.
			m_current_week = m_season_weeks[m_current_week_idx];

			update_today( season_event.date, m_current_week );

			// Automatically enroll player in the hot seat if reason to be in one (offers or something)
			if(m_current_week.days[(int)m_current_day].isHotSeat)
			{
				((ICareerPlayerStateController)m_career_player_state).ActivateHotSeat();
			}
		}

		/// <summary>
		/// Finds the earliest calendar day holding an event, in week then day order, and compares
		/// its event id with the season's current event; only that first placed event is checked,
		/// so any later current event gives false. With no calendar yet it returns true, and with a
		/// calendar holding no events it returns false.
		/// </summary>
		bool is_first_event_on_calendar()
		{
			if(m_season_weeks == null)
			{
				return true;
			}

			for(int i = 0; i < m_season_weeks.Count; i++)
			{
				for(int j = 0; j < m_season_weeks[i].days.Length; j++)
				{
					if(m_season_weeks[i].days[j].todaysEvent != null)
					{
						CalendarDay day = m_season_weeks[i].days[j];
						ISeasonProgress sp = m_career_series_manager.GetSeasonProgress();
						return sp.GetSeasonSchedule()[sp.GetCurrentEventIdx()].eventInfo.id == day.todaysEvent.id;
					}
				}
			}

			return false;
		}

		CareerSeriesManager get_series_manager_for_prev_event()
		{
			return m_career_series_manager;
		}

		void update_today( SeasonEvent.Date d, Week w )
		{
			m_current_day = get_day_of_week( d, w.startDate, w.endDate );
		}

		/// <summary>
		/// Outside the special first seasons, a player in the current league gets every schedule
		/// event placed. In the intro season only intro showcase events are placed, and in the
		/// first season of another series nothing is placed here. The weeks must already exist, so
		/// create_season_week_schedule runs first in prepare_season.
		/// </summary>
		void create_calendar()
		{
			ICareerPlayerState cps = m_career_player_state;
			bool is_in_special_first_season_league = is_intro_season() || is_first_season_of_alternate_series();
			bool is_in_intro_league = is_intro_season();
			LeagueId current_league_id = LeagueManager.GetCurrentLeagueId();

			if(cps.PlayerIsInLeague( current_league_id ) && !is_in_special_first_season_league)
			{
				var series_manager = m_career_series_manager;
				ISeasonProgress season_progress = series_manager.GetSeasonProgress();
				var season_schedule = season_progress.GetSeasonSchedule();

				add_all_events_to_calendar( season_schedule, current_league_id );
			}

			if(is_in_intro_league)
			{
				var cps1 = m_career_player_state;
				var series_manager = m_career_series_manager;
				ISeasonProgress season_progress = series_manager.GetSeasonProgress();
				var season_schedule = season_progress.GetSeasonSchedule();

				add_only_intro_showcase_event_to_calendar( season_schedule, current_league_id );
			}
		}

		/// <summary>
		/// The calendar helpers below differ only in the filter they pass to
		/// add_events_to_calendar.
		/// </summary>
		void add_all_events_to_calendar( List<SeasonEvent> season_schedule, LeagueId league )
		{
			add_events_to_calendar( season_schedule, league, filter_include_all_events );
		}

		void add_all_hot_seat_events_to_calendar( List<SeasonEvent> season_schedule, LeagueId league )
		{
			add_events_to_calendar( season_schedule, league, filter_include_hot_seats_only );
		}

		void add_all_regular_season_events_to_calendar( List<SeasonEvent> season_schedule, LeagueId league )
		{
			add_events_to_calendar( season_schedule, league, filter_include_all_regular_season_events );
		}

		void add_only_intro_showcase_event_to_calendar( List<SeasonEvent> season_schedule, LeagueId league )
		{
			add_events_to_calendar( season_schedule, league, filter_include_intro_showcase_only );
		}

		/// <summary>
		/// Trims the schedule to the span from the first hot-seat event to the last one, inclusive,
		/// and places every event in that span. For a schedule A, H1, B, H2, C where H1 and H2 are
		/// hot seats, the first loop removes C and the second removes A, leaving H1, B, H2.
		/// </summary>
		void add_all_regular_season_events_end_at_last_hot_seat( List<SeasonEvent> season_schedule, LeagueId league )
		{
			List<SeasonEvent> strip_end_schedule = new List<SeasonEvent>( season_schedule );

			// Remove events after the last hot seat first
			var cps = m_career_player_state;
			// Walking from the end keeps index i valid in the copy, since only entries after i
			// have been removed so far.
			for(int i = season_schedule.Count - 1; i >= 0; --i)
			{
				if(m_hot_seat_scheduler.IsEventHotSeat( season_schedule[i].eventInfo.id, league ))
				{
					break;
				}

				strip_end_schedule.RemoveAt( i );
			}

			// Remove non-hot-seat events
			while(!m_hot_seat_scheduler.IsEventHotSeat( strip_end_schedule[0].eventInfo.id, league ))
			{
				strip_end_schedule.RemoveAt( 0 );
			}

			add_events_to_calendar( strip_end_schedule, league, filter_include_all_events );
		}

		bool filter_include_all_events( SeasonEvent e, LeagueId league )
		{
			return true;
		}

		/// <summary>
		/// Excludes events whose season bracket is marked as the chase, keeping regular-season
		/// events only.
		/// </summary>
		bool filter_include_all_regular_season_events( SeasonEvent e, LeagueId league )
		{
			var series_manager = m_career_series_manager;
			ISeasonProgress season_progress = series_manager.GetSeasonProgress();
			var season_info = season_progress.GetSeasonInfo();

			var bracket_info = season_info.seasonBracketList[e.seasonBracketIdx];

			return !(bracket_info.isChase);
		}

		bool filter_include_hot_seats_only( SeasonEvent e, LeagueId league )
		{
			return m_hot_seat_scheduler.IsEventHotSeat( e.eventInfo.id, league );
		}

		bool filter_include_intro_showcase_only( SeasonEvent e, LeagueId league )
		{
			return e.isIntroShowcase;
		}

		/// <summary>
		/// Places each event that passes the filter onto its calendar day, writing the league,
		/// event, logo, hot-seat flag and showcase. week_ctr carries over between events and is
		/// never reset, so the list must be in date order and every event must fall in a calendar
		/// week: after placing one event the scan resumes in the same week, allowing several events
		/// per week, but an event with no matching week from week_ctr onward runs week_ctr to the
		/// end and no later event is placed.
		/// </summary>
		void add_events_to_calendar( List<SeasonEvent> event_list, LeagueId league, EventCalendarFilter filter )
		{
			var league_display = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo( league );

			var logo = league_display.logo;

			ICareerPlayerState cps = m_career_player_state;
			// A day is flagged as a hot seat only when the player's active hot-seat league is this
			// league and the scheduler lists the event as a hot seat.
			bool player_is_hot_seat_in_this_league = cps.PlayerIsInHotSeatLeague() ? cps.GetHotSeatLeague() == league : false;

			int season_event_ctr = 0;
			int week_ctr = 0;

			for(; season_event_ctr < event_list.Count; season_event_ctr++)
			{
				var season_event = event_list[season_event_ctr];

				for(; week_ctr < m_season_weeks.Count; week_ctr++)
				{
					if(is_date_between_dates( season_event.date, m_season_weeks[week_ctr].startDate, m_season_weeks[week_ctr].endDate ))
					{
						// A rejected event also stops the inner loop at its week, so the next
						// event resumes searching from that week.
						if(!filter( season_event, league ))
						{
							break;
						}

						int dayIdx = (int)get_day_of_week( season_event.date, m_season_weeks[week_ctr].startDate, m_season_weeks[week_ctr].endDate );

						m_season_weeks[week_ctr].days[dayIdx].eventsLeague = league;
						m_season_weeks[week_ctr].days[dayIdx].todaysEvent = season_event.eventInfo;

						m_season_weeks[week_ctr].days[dayIdx].leagueLogo = logo;
						m_season_weeks[week_ctr].days[dayIdx].isHotSeat = player_is_hot_seat_in_this_league && m_hot_seat_scheduler.IsEventHotSeat( season_event.eventInfo.id, league );

						// A showcase counts only if the showcase manager resolves its id;
						// otherwise the day shows as an ordinary event.
						ShowcaseDisplay sc = (season_event.showcase == null) ? null : m_showcase_manager.GetShowcaseById( season_event.showcase.id );
						m_season_weeks[week_ctr].days[dayIdx].isShowcase = sc != null;
						m_season_weeks[week_ctr].days[dayIdx].showcaseDisplay = sc;

						break;
					}
				}
			}
		}

		/// <summary>
		/// Collects the events from the season's current event onward that fall inside the range,
		/// then sorts them by date.
		/// </summary>
		List<SeasonEventWithLeague> find_events_in_week( SeasonEvent.Date start_date, SeasonEvent.Date end_date )
		{
			LeagueId league_type = LeagueManager.GetCurrentLeagueId();
			List<SeasonEventWithLeague> events = find_events_in_week_helper( start_date, end_date, m_career_series_manager.GetSeasonProgress(), league_type );

			events.Sort( sort_events_by_date );

			return events;
		}

		int sort_events_by_date( SeasonEventWithLeague se_a, SeasonEventWithLeague se_b )
		{
			return se_a.seasonEvent.date.Compare( se_b.seasonEvent.date );
		}

		/// <summary>
		/// The loop ends at the first event outside the range, so only a contiguous run starting at
		/// the current event is returned; a finished season yields an empty list.
		/// </summary>
		List<SeasonEventWithLeague> find_events_in_week_helper( SeasonEvent.Date start_date, SeasonEvent.Date end_date, ISeasonProgress season_progress, LeagueId league_type )
		{
			var events = new List<SeasonEventWithLeague>();

			if(!season_progress.IsSeasonFinished())
			{
				var schedule = season_progress.GetSeasonSchedule();

				if(!season_progress.IsSeasonFinished())
				{
					for(int i = season_progress.GetCurrentEventIdx(); i < schedule.Count && is_date_between_dates( schedule[i].date, start_date, end_date ); i++)
					{
						events.Add( new SeasonEventWithLeague( schedule[i], league_type ) );
					}
				}
			}

			return events;
		}

		/// <summary>
		/// Both bounds are inclusive, using the date type's Compare.
		/// </summary>
		bool is_date_between_dates( SeasonEvent.Date d, SeasonEvent.Date start_d, SeasonEvent.Date end_d )
		{
			return d.Compare( start_d ) >= 0 && d.Compare( end_d ) <= 0;
		}

		/// <summary>
		/// Returns a date's position within a seven-day week whose start and end may fall in
		/// different months. When the date shares the start's month it counts forward from the
		/// start day; otherwise it counts back from the end day. For a week running from day 27 to
		/// day 2 of the next month, day 29 gives index 2 and day 1 gives 6 - 1 = 5. A date matching
		/// neither search falls back to MONDAY.
		/// </summary>
		DayOfWeek get_day_of_week( SeasonEvent.Date target_date, SeasonEvent.Date week_start, SeasonEvent.Date week_end )
		{
			DayOfWeek day = DayOfWeek.MONDAY;

			if(target_date.month == week_start.month)
			{
				for(int day_ctr = 0; day_ctr < 7; day_ctr++)
				{
					if(target_date.day == week_start.day + day_ctr)
					{
						day = (DayOfWeek)day_ctr;
						break;
					}
				}
			}
			else
			{
				for(int day_ctr = 0; day_ctr < 7; day_ctr++)
				{
					if(target_date.day == week_end.day - day_ctr)
					{
						day = (DayOfWeek)(6 - day_ctr);
						break;
					}
				}
			}

			return day;
		}

		/// <summary>
		/// A player races in a league either as a member or through an active hot seat in that
		/// league.
		/// </summary>
		bool player_has_races_in_league( LeagueId league )
		{
			ICareerPlayerState cps = m_career_player_state;
			bool is_in_league = cps.PlayerIsInLeague( league );
			bool is_hotseat_active = cps.PlayerIsInHotSeatLeague() ? cps.GetHotSeatLeague() == league : false;

			return is_in_league || is_hotseat_active;
		}

		/// <summary>
		/// Null signals the season is over; is_post_season and is_end_of_season use that null as
		/// their end-of-season test.
		/// </summary>
		SeasonEvent get_next_event_from_season( ISeasonProgress season_progress )
		{
			var schedule = season_progress.GetSeasonSchedule();
			if(!season_progress.IsSeasonFinished())
			{
				int current_event = season_progress.GetCurrentEventIdx();

				return schedule[current_event];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Returns the most recent event before the current one that is placed on the calendar, or
		/// null when the player has no races in that league or none is found. For a finished season
		/// the search starts below the schedule's length, so the last event is considered.
		/// </summary>
		SeasonEvent get_prev_event_from_season( ISeasonProgress season_progress )
		{
			var season_info = season_progress.GetSeasonInfo();
			var schedule = season_progress.GetSeasonSchedule();
			SeasonEvent prev_season_event = null;

			if(player_has_races_in_league( season_info.leagueType ))
			{
				var next_event_index = (season_progress.IsSeasonFinished()) ? schedule.Count : season_progress.GetCurrentEventIdx();
				var valid_prev_event_index = find_valid_previous_event_index( next_event_index, schedule );
				if(valid_prev_event_index >= 0)
				{
					var season_event = schedule[valid_prev_event_index];
					if(check_event_is_on_calendar( season_event ))
					{
						prev_season_event = season_event;
					}
				}
			}

			return prev_season_event;
		}

		/// <summary>
		/// Steps back from the event before next_event_index to the first one found on the
		/// calendar; when none is found the loop leaves index at -1, which callers treat as absent.
		/// </summary>
		int find_valid_previous_event_index( int next_event_index, List<SeasonEvent> event_list )
		{
			var index = next_event_index - 1;
			for(; index >= 0; index--)
			{
				if(check_event_is_on_calendar( event_list[index] ))
				{
					break;
				}
			}
			return index;
		}

		/// <summary>
		/// Computes the day index inline the same way get_day_of_week does: same month counts from
		/// the start day, otherwise back from the end day using the days array length. For a week
		/// from day 27 to day 2, an event on day 1 of the next month gives 7 - 1 - (2 - 1) = 5. The
		/// event counts only if that day holds the same event id.
		/// </summary>
		bool check_event_is_on_calendar( SeasonEvent season_event )
		{
			var week = find_week_of_date( season_event.date );

			var day = -1;
			if(season_event.date.month == week.startDate.month)
			{
				day = season_event.date.day - week.startDate.day;
			}
			else
			{
				day = week.days.Length - 1 - (week.endDate.day - season_event.date.day);
			}

			return week.days[day].todaysEvent != null && week.days[day].todaysEvent.id == season_event.eventInfo.id;
		}

		/// <summary>
		/// Returns the first week whose inclusive range holds the date, or a default week with a
		/// null days array when none does.
		/// </summary>
		Week find_week_of_date( SeasonEvent.Date date )
		{
			for(int week_ctr = 0; week_ctr < m_season_weeks.Count; week_ctr++)
			{
				if(is_date_between_dates( date, m_season_weeks[week_ctr].startDate, m_season_weeks[week_ctr].endDate ))
				{
					return m_season_weeks[week_ctr];
				}
			}
			return default;
		}

		void disconnect_view_models()
		{
			m_career_series_manager.DisconnectViewModels();
		}

		/// <summary>
		/// Arguments for prepare_season. shouldCreateTeamManagerAndHotSeatScheduler is true from
		/// Activate and false from NotifyStartNewSeason, and controls whether the facility, tweet,
		/// team, hot-seat, incentive, sponsor, showcase and star managers are rebuilt or kept from
		/// the previous season.
		/// </summary>
		struct PrepareSeasonParams
		{
			public CareerSeriesDefinition careerSeriesDefinition;
			public bool shouldLoadFromSave;
			public bool shouldCreateTeamManagerAndHotSeatScheduler;
			public CarAppearanceId nextSeasonVehicle;
			public LeagueId startLeague;
		}

		/// <summary>
		/// Sets the league manager's current league first, then builds a fresh series manager for
		/// the season and, when loading, feeds it the saved series manager data before storing it
		/// in m_career_series_manager.
		/// </summary>
		void prepare_season_progress( LeagueId league, CareerSeriesDefinition career_series_definition, bool should_load_from_save, CarAppearanceId next_season_car )
		{
			InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.SetCurrentLeague( league );

			var series_manager = new CareerSeriesManager( league, career_series_definition.seasonInfo, next_season_car );

			if(should_load_from_save)
			{
				series_manager.NotifyLoad( m_save.careerSeriesManager );
			}

			m_career_series_manager = series_manager;
		}

		/// <summary>
		/// Copies the saved calendar position and flags into fields and hands each sub-object its
		/// saved data; the first sub-load that fails returns false, with the fields set so far
		/// already overwritten. Hot-seat extras load later through load_hot_seats_from_save, once
		/// the managers they need exist. m_current_season_id is restored last, replacing the
		/// increment prepare_season made just before.
		/// </summary>
		bool load_from_save()
		{
			m_current_week_idx = m_save.currentWeekIdx;
			m_current_day = m_save.currentDay;

			if(!m_career_player_state.NotifyLoad( m_save.careerPlayerState ))
			{
				return false;
			}
			if(!m_relation_manager.NotifyRelationManagerLoad( m_save.rivalManager ))
			{
				return false;
			}
			if(!m_team_facility.NotifyLoad( m_save.facility ))
			{
				return false;
			}
			m_paused_team_facility = m_save.pausedFacility;
			if(!m_tweet_manager.NotifyLoad( m_save.tweetManager ))
			{
				return false;
			}
			if(!m_company_manager_team.NotifyLoad( m_save.companyManagerTeam ))
			{
				return false;
			}
			m_has_seen_series_intro = m_save.hasSeenSeriesIntro;
			m_has_new_team_pick = m_save.hasNewTeamPick;

			m_career_started = m_save.careerStarted;
			m_can_view_garage_setups = m_save.canViewGarageSetups;

			m_current_season_id = m_save.currentSeasonId;

			return true;
		}

		/// <summary>
		/// Passes the saved player-state data together with the managers built in prepare_season,
		/// so the player state can rebuild its hot seat, incentive and sponsor references; its
		/// success flag is returned unchanged.
		/// </summary>
		bool load_hot_seats_from_save( ICareerPlayerState cps, HotSeatScheduler hot_seat_scheduler, TeamManager team_manager, IncentiveFactory incentive_factory, IIncentiveList incentive_list, SponsorManager sponsor_manager, TeamFacility team_facility )
		{
			bool success = ((ICareerPlayerStateController)m_career_player_state).LoadExtraData( new CPS_ExtraDataParams
			{
				data = m_save.careerPlayerState,
				hot_seat_scheduler = hot_seat_scheduler,
				team_manager = team_manager,
				incentive_factory = incentive_factory,
				incentive_list = incentive_list,
				sponsor_manager = sponsor_manager,
				team_facility = team_facility
			}
			);
			if(!success)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Points the league manager at the series manager's league so league-dependent lookups
		/// match the next event.
		/// </summary>
		void set_league_for_next_event()
		{
			var league = get_current_series_manager().GetLeague();

			InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.SetCurrentLeague( league );
		}

		bool does_player_own_team( LeagueId league )
		{
			var team = ((ICareerPlayerState)m_career_player_state).GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague( league );
			return team != null && team.isPlayerOwned;
		}

		/// <summary>
		/// Rebuilds the calendar as a fixed list of 40 consecutive weeks, each running from its
		/// start date to six days later with no gaps between weeks. Every Week starts with empty
		/// days on the default league, so any events placed earlier are lost and create_calendar
		/// must follow.
		/// </summary>
		void create_season_week_schedule()
		{
			m_season_weeks = new List<Week>()
			{
				new Week(
					new SeasonEvent.Date(2017, 2, 20),
					new SeasonEvent.Date(2017, 2, 26)
				),
				new Week(
					new SeasonEvent.Date(2017, 2, 27) ,
					new SeasonEvent.Date(2017, 3, 5)
				),
				new Week(
					new SeasonEvent.Date(2017, 3, 6) ,
					new SeasonEvent.Date(2017, 3, 12)
				),
				new Week(
					new SeasonEvent.Date(2017, 3, 13) ,
					new SeasonEvent.Date(2017, 3, 19)
				),
				new Week(
					new SeasonEvent.Date(2017, 3, 20) ,
					new SeasonEvent.Date(2017, 3, 26)
				),
				new Week(
					new SeasonEvent.Date(2017, 3, 27) ,
					new SeasonEvent.Date(2017, 4, 2)
				),
				new Week(
					new SeasonEvent.Date(2017, 4, 3) ,
					new SeasonEvent.Date(2017, 4, 9)
				),
				new Week(
					new SeasonEvent.Date(2017, 4, 10) ,
					new SeasonEvent.Date(2017, 4, 16)
				),
				new Week(
					new SeasonEvent.Date(2017, 4, 17) ,
					new SeasonEvent.Date(2017, 4, 23)
				),
				new Week(
					new SeasonEvent.Date(2017, 4, 24) ,
					new SeasonEvent.Date(2017, 4, 30)
				),
				new Week(
					new SeasonEvent.Date(2017, 5, 1) ,
					new SeasonEvent.Date(2017, 5, 7)
				),
				new Week(
					new SeasonEvent.Date(2017, 5, 8) ,
					new SeasonEvent.Date(2017, 5, 14)
				),
				new Week(
					new SeasonEvent.Date(2017, 5, 15) ,
					new SeasonEvent.Date(2017, 5, 21)
				),
				new Week(
					new SeasonEvent.Date(2017, 5, 22) ,
					new SeasonEvent.Date(2017, 5, 28)
				),
				new Week(
					new SeasonEvent.Date(2017, 5, 29) ,
					new SeasonEvent.Date(2017, 6, 4)
				),
				new Week(
					new SeasonEvent.Date(2017, 6, 5) ,
					new SeasonEvent.Date(2017, 6, 11)
				),
				new Week(
					new SeasonEvent.Date(2017, 6, 12) ,
					new SeasonEvent.Date(2017, 6, 18)
				),
				new Week(
					new SeasonEvent.Date(2017, 6, 19) ,
					new SeasonEvent.Date(2017, 6, 25)
				),
				new Week(
					new SeasonEvent.Date(2017, 6, 26) ,
					new SeasonEvent.Date(2017, 7, 2)
				),
				new Week(
					new SeasonEvent.Date(2017, 7, 3) ,
					new SeasonEvent.Date(2017, 7, 9)
				),
				new Week(
					new SeasonEvent.Date(2017, 7, 10) ,
					new SeasonEvent.Date(2017, 7, 16)
				),
				new Week(
					new SeasonEvent.Date(2017, 7, 17) ,
					new SeasonEvent.Date(2017, 7, 23)
				),
				new Week(
					new SeasonEvent.Date(2017, 7, 24) ,
					new SeasonEvent.Date(2017, 7, 30)
				),
				new Week(
					new SeasonEvent.Date(2017, 7, 31) ,
					new SeasonEvent.Date(2017, 8, 6)
				),
				new Week(
					new SeasonEvent.Date(2017, 8, 7) ,
					new SeasonEvent.Date(2017, 8, 13)
				),
				new Week(
					new SeasonEvent.Date(2017, 8, 14) ,
					new SeasonEvent.Date(2017, 8, 20)
				),
				new Week(
					new SeasonEvent.Date(2017, 8, 21) ,
					new SeasonEvent.Date(2017, 8, 27)
				),
				new Week(
					new SeasonEvent.Date(2017, 8, 28) ,
					new SeasonEvent.Date(2017, 9, 3)
				),
				new Week(
					new SeasonEvent.Date(2017, 9, 4) ,
					new SeasonEvent.Date(2017, 9, 10)
				),
				new Week(
					new SeasonEvent.Date(2017, 9, 11) ,
					new SeasonEvent.Date(2017, 9, 17)
				),
				new Week(
					new SeasonEvent.Date(2017, 9, 18) ,
					new SeasonEvent.Date(2017, 9, 24)
				),
				new Week(
					new SeasonEvent.Date(2017, 9, 25) ,
					new SeasonEvent.Date(2017, 10, 1)
				),
				new Week(
					new SeasonEvent.Date(2017, 10, 2) ,
					new SeasonEvent.Date(2017, 10, 8)
				),
				new Week(
					new SeasonEvent.Date(2017, 10, 9) ,
					new SeasonEvent.Date(2017, 10, 15)
				),
				new Week(
					new SeasonEvent.Date(2017, 10, 16) ,
					new SeasonEvent.Date(2017, 10, 22)
				),
				new Week(
					new SeasonEvent.Date(2017, 10, 23) ,
					new SeasonEvent.Date(2017, 10, 29)
				),
				new Week(
					new SeasonEvent.Date(2017, 10, 30) ,
					new SeasonEvent.Date(2017, 11, 5)
				),
				new Week(
					new SeasonEvent.Date(2017, 11, 6) ,
					new SeasonEvent.Date(2017, 11, 12)
				),
				new Week(
					new SeasonEvent.Date(2017, 11, 13) ,
					new SeasonEvent.Date(2017, 11, 19)
				),
				new Week(
					new SeasonEvent.Date(2017, 11, 20) ,
					new SeasonEvent.Date(2017, 11, 26)
				)
			};
		}

		/// <summary>
		/// Activation is judged only by the series manager existing, which prepare_season sets and
		/// Deactivate clears.
		/// </summary>
		bool is_activated()
		{
			return m_career_series_manager != null;
		}

		/// <summary>
		/// Always attempts the race result display, using a zeroed damage report and zero cars when
		/// there is no player result, as for simulated races. Then exactly one follows: a hot-seat
		/// result when a hot seat is active, a sim result when the event's league is the player's
		/// hot-seat league in an intro season, or otherwise an incentive result when a player
		/// result exists.
		/// </summary>
		void fill_result_displays( PlayerRaceResult pr, ChassisDisplay chassis_before_race, ChassisDisplay chassis_after_race, SeasonProgress season_progress )
		{
			ICareerPlayerStateController career_player_state_controller = m_career_player_state;
			ICareerPlayerState career_player_state = m_career_player_state;
			HotSeatDisplay hot_seat = career_player_state.GetActiveHotSeat();
			LeagueId event_league = m_current_week.days[(int)m_current_day].eventsLeague;

			NHostData.DamageReport damage_report;
			if(pr != null)
			{
				damage_report = pr.DamageReport;
			}
			else
			{
				damage_report = new NHostData.DamageReport();
				damage_report.damage_aero = 0;
				damage_report.damage_chassis = 0;
				damage_report.damage_engine = 0;
				damage_report.damage_radiator = 0;
			}
			fill_race_result_display( chassis_before_race, chassis_after_race, damage_report, pr != null ? pr.CarsInEvent : 0 );

			if(hot_seat != null)
			{
				fill_hot_seat_result_display( hot_seat );
			}
			else if(career_player_state.PlayerIsInHotSeatLeague() && event_league == career_player_state.GetHotSeatLeague() && career_player_state_controller.IsIntroSeason())
			{
				fill_sim_result_display();
			}
			else
			{
				if(pr != null)
				{
					CareerSeriesManager csm = get_current_series_manager();
					int event_idx = get_previous_event_idx( season_progress );
					int actual_finish = csm.GetSeasonProgressPlayerViewModel().GetFinishPos( event_idx );

					fill_incentive_result_display( pr, actual_finish );
				}
			}
		}

		/// <summary>
		/// Builds the post-race summary for the event just run, found through
		/// get_previous_event_idx; a negative finish position leaves the display null, so
		/// is_post_event does not fire on it. Per-part maxima, condition status and previous bonus
		/// are filled only when both chassis snapshots exist, which commit_race_results provides
		/// for a player-owned team outside a hot seat; wings are filled only when the league's
		/// chassis has them.
		/// </summary>
		void fill_race_result_display( ChassisDisplay chassis_before_race, ChassisDisplay chassis_after_race, NHostData.DamageReport damage_report,
			int racing_car_cnt )
		{
			CareerSeriesManager series_manager = get_current_series_manager();
			LeagueId league = series_manager.GetLeague();
			SeasonProgress season_progress = series_manager.GetSeasonProgress();
			int bay_idx = m_team_facility.GetPlayerBayIdx();
			int event_idx = get_previous_event_idx( season_progress );
			int actualFinish = series_manager.GetSeasonProgressPlayerViewModel().GetFinishPos( event_idx );

			if(actualFinish < 0)
			{
				return;
			}

			m_race_result_display = new RaceResultDisplay();
			List<CarPart> parts = m_team_facility.GetInstalledCarParts( bay_idx );

			m_race_result_display.chassisBeforeRace = chassis_before_race;
			m_race_result_display.chassisAfterRace = chassis_after_race;

			for(int i = 0; chassis_before_race != null && chassis_after_race != null && i < parts.Count; ++i)
			{
				var part = parts[i];
				switch(part.GetPartType())
				{
					case TeamDepartmentType.TDT_ENGINE:
						{
							m_race_result_display.chassisBeforeRace.engineMax = part.GetConditionMax();
							m_race_result_display.chassisAfterRace.engineMax = part.GetConditionMax();
							m_race_result_display.chassisBeforeRace.engineConditionStatus = part.CalculateCarPartConditionStatus( chassis_before_race.engineCurrent );
							m_race_result_display.chassisAfterRace.engineConditionStatus = part.CalculateCarPartConditionStatus( chassis_after_race.engineCurrent );
							m_race_result_display.chassisAfterRace.engineBonusPrevious = chassis_before_race.engineBonusCurrent;
							break;
						}
					case TeamDepartmentType.TDT_CHASSIS:
						{
							m_race_result_display.chassisBeforeRace.chassisMax = part.GetConditionMax();
							m_race_result_display.chassisAfterRace.chassisMax = part.GetConditionMax();
							m_race_result_display.chassisBeforeRace.chassisConditionStatus = part.CalculateCarPartConditionStatus( chassis_before_race.chassisCurrent );
							m_race_result_display.chassisAfterRace.chassisConditionStatus = part.CalculateCarPartConditionStatus( chassis_after_race.chassisCurrent );
							m_race_result_display.chassisAfterRace.chassisBonusPrevious = chassis_before_race.chassisBonusCurrent;
							break;
						}


					case TeamDepartmentType.TDT_SUSPENSION:
						{
							m_race_result_display.chassisBeforeRace.suspensionMax = part.GetConditionMax();
							m_race_result_display.chassisAfterRace.suspensionMax = part.GetConditionMax();
							m_race_result_display.chassisBeforeRace.suspensionConditionStatus = part.CalculateCarPartConditionStatus( chassis_before_race.suspensionCurrent );
							m_race_result_display.chassisAfterRace.suspensionConditionStatus = part.CalculateCarPartConditionStatus( chassis_after_race.suspensionCurrent );
							m_race_result_display.chassisAfterRace.suspensionBonusPrevious = chassis_before_race.suspensionBonusCurrent;
							break;
						}
					case TeamDepartmentType.TDT_TIRES:
						{
							m_race_result_display.chassisBeforeRace.tiresMax = part.GetConditionMax();
							m_race_result_display.chassisAfterRace.tiresMax = part.GetConditionMax();
							m_race_result_display.chassisBeforeRace.tiresConditionStatus = part.CalculateCarPartConditionStatus( chassis_before_race.tiresCurrent );
							m_race_result_display.chassisAfterRace.tiresConditionStatus = part.CalculateCarPartConditionStatus( chassis_after_race.tiresCurrent );
							m_race_result_display.chassisAfterRace.tiresBonusPrevious = chassis_before_race.tiresBonusCurrent;
							break;
						}
					case TeamDepartmentType.TDT_WINGS:
						{
							if(league_chassis_has_wings( league ))
							{
								m_race_result_display.chassisBeforeRace.wingsMax = part.GetConditionMax();
								m_race_result_display.chassisAfterRace.wingsMax = part.GetConditionMax();
								m_race_result_display.chassisBeforeRace.wingsConditionStatus = part.CalculateCarPartConditionStatus( chassis_before_race.wingsCurrent );
								m_race_result_display.chassisAfterRace.wingsConditionStatus = part.CalculateCarPartConditionStatus( chassis_after_race.wingsCurrent );
								m_race_result_display.chassisAfterRace.wingsBonusPrevious = chassis_before_race.wingsBonusCurrent;
							}
							break;
						}
				}
			}

			// The four damage values are averaged, then divided by the durability factor, which
			// runs from 5.0 at the league's minimum durability rank down to 0.8 at its maximum.
			// For damages 0.2, 0.4, 0.0 and 0.2 the average is 0.2; with a factor of 0.8 the score
			// is 0.25, which lands in AVERAGE since it is above 0.02 and not above 0.25.
			var damage_score = (damage_report.damage_aero + damage_report.damage_chassis + damage_report.damage_engine + damage_report.damage_radiator) / 4;
			// Lower is better (0.0 means no damage)

			var durability_score = calc_overall_durability( m_team_facility.GetAllCarParts( bay_idx ), m_team_facility.GetWorkPlans( bay_idx ), league );
			var durability_factor = calc_durablity_damage_factor( durability_score );

			// A zero factor forces the score to 0, which reports CLEAN instead of dividing by
			// zero.
			damage_score = 0 == durability_factor ? 0 : damage_score / durability_factor;

			if(damage_score <= 0.02f)
			{
				m_race_result_display.returnDamageState = ReturnDamageState.CLEAN;
			}
			else if(damage_score <= 0.25f)
			{
				m_race_result_display.returnDamageState = ReturnDamageState.AVERAGE;
			}
			else if(damage_score <= 0.50f)
			{
				m_race_result_display.returnDamageState = ReturnDamageState.OK;
			}
			else
			{
				m_race_result_display.returnDamageState = ReturnDamageState.ROUGH;
			}

			ICareerPlayerState cps = m_career_player_state;

			// moneyStart backs out what the race has already paid: outside the intro season
			// commit_race_results calls add_event_and_team_money before this runs, so the balance
			// already includes event, team and merchandise money, and practice award money is
			// removed too. moneyFinish is the balance as it stands.
			m_race_result_display.moneyStart = cps.GetMoney() - get_event_team_and_merch_money_earned() - cps.GetPracticeAwardMoney();
			m_race_result_display.moneyFinish = cps.GetMoney();
			m_race_result_display.fanStart = cps.GetFans();

			// Fans are not yet added here; fanFinish predicts them, and commit_race_results later
			// adds fanFinish - fanStart through get_post_race_fans_earned. The calendar must still
			// be on the race day, since the league, showcase flag and event come from it.
			int fan_gain = EventUtil.CalculateFansEarned(
				m_current_week.days[(int)m_current_day].eventsLeague,
				actualFinish,
				racing_car_cnt,
				m_current_week.days[(int)m_current_day].isShowcase
				);
			m_race_result_display.fanFinish = cps.GetFans() + fan_gain;
			m_race_result_display.finishPos = actualFinish;
			m_race_result_display.eventInfo = m_current_week.days[(int)m_current_day].todaysEvent;
		}

		/// <summary>
		/// The hot-seat result is built for the event just run, not the current one.
		/// </summary>
		void fill_hot_seat_result_display( HotSeatDisplay hot_seat_display )
		{
			var series_manager = get_current_series_manager();
			SeasonProgress season_progress = series_manager.GetSeasonProgress();
			int event_idx = get_previous_event_idx( season_progress );

			m_hot_seat_result_display = make_hot_seat_display( hot_seat_display, season_progress, event_idx, HotSeatOfferType.HST_RESULT );
		}

		/// <summary>
		/// Success means a finish position less than or equal to the requirement: with a
		/// requirement of 10, a finish of 10 succeeds and 11 fails.
		/// </summary>
		bool hot_seat_succeeded( ISeasonProgressPlayerViewModel sp_player_vm, int event_idx, HotSeatDisplay hot_seat_display )
		{
			return finish_pos_achieved( sp_player_vm, event_idx, hot_seat_display.finishPosRequired );
		}

		bool finish_pos_achieved( ISeasonProgressPlayerViewModel sp_player_vm, int event_idx, int finish_pos_req )
		{
			return sp_player_vm.GetFinishPos( event_idx ) <= finish_pos_req;
		}

		/// <summary>
		/// Builds either an offer before the race or a result after it from the same data. For
		/// offers the weekday is derived from the event date against the current week and success,
		/// finish and money earned stay false, 0 and 0; for results the weekday is today, the
		/// finish comes from the view model and moneyFinish adds the payout only on success.
		/// fanFinish reuses the race result display's prediction when there is one.
		/// </summary>
		HotSeatOfferDisplay make_hot_seat_display( HotSeatDisplay hot_seat_display, ISeasonProgress season_progress, int event_idx, HotSeatOfferType offer_type )
		{
			ICareerPlayerState cps = m_career_player_state;
			List<SeasonEvent> schedule = season_progress.GetSeasonSchedule();
			var sp_player_vm = get_current_series_manager().GetSeasonProgressPlayerViewModel();

			bool is_result = offer_type == HotSeatOfferType.HST_RESULT;
			SeasonEvent hot_seat_race = schedule[event_idx];

			HotSeatOfferDisplay hot_seat_offer_display = new HotSeatOfferDisplay();

			hot_seat_offer_display.carNumber = hot_seat_display.carNumber;
			hot_seat_offer_display.finishPosGoal = hot_seat_display.finishPosRequired;
			hot_seat_offer_display.offerType = offer_type;
			var hot_seat_league = cps.GetHotSeatLeague();
			hot_seat_offer_display.leagueInfo = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo( hot_seat_league );

			hot_seat_offer_display.eventInfo = hot_seat_race.eventInfo;
			hot_seat_offer_display.payout = hot_seat_display.payout;
			hot_seat_offer_display.teamLogo = hot_seat_display.team.teamLogo;
			hot_seat_offer_display.teamName = hot_seat_display.team.teamName;
			hot_seat_offer_display.teamRating = hot_seat_display.team.ranking;
			hot_seat_offer_display.trackName = hot_seat_race.eventInfo.track.trackName;
			hot_seat_offer_display.weekDay = is_result ? m_current_day : get_day_of_week( hot_seat_race.date, m_current_week.startDate, m_current_week.endDate );

			int result = is_result ? sp_player_vm.GetFinishPos( event_idx ) : 0;
			hot_seat_offer_display.finishResult = result;
			hot_seat_offer_display.success = is_result ? hot_seat_succeeded( sp_player_vm, event_idx, hot_seat_display ) : false;

			hot_seat_offer_display.moneyStart = cps.GetMoney();
			hot_seat_offer_display.moneyFinish = cps.CalculateMoneySum( cps.GetMoney(), hot_seat_offer_display.success ? hot_seat_display.payout : 0 );
			if(is_result)
			{
				int earned = hot_seat_offer_display.success ? hot_seat_offer_display.payout : 0;
				hot_seat_offer_display.moneyFinish = cps.CalculateMoneySum( cps.GetMoney(), earned );
			}

			hot_seat_offer_display.fanStart = cps.GetFans();
			hot_seat_offer_display.fanFinish = m_race_result_display != null ? m_race_result_display.fanFinish : cps.GetFans();

			return hot_seat_offer_display;
		}

		/// <summary>
		/// Shows the winner of the event just simulated; the entry at position 0 of the event's
		/// results is taken as the winner.
		/// </summary>
		void fill_sim_result_display()
		{
			var series_manager = get_current_series_manager();
			var league_id = m_current_week.days[(int)m_current_day].eventsLeague;
			ISeasonProgress season_progress = series_manager.GetSeasonProgress();
			List<SeasonEvent> schedule = season_progress.GetSeasonSchedule();
			int event_idx = get_previous_event_idx( season_progress );

			var season_progress_vm = series_manager.GetSeasonProgressViewModel();

			m_sim_result_display = new SimResultDisplay();
			m_sim_result_display.league = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo( league_id );
			m_sim_result_display.seasonEvent = schedule[event_idx];

			var winner = season_progress_vm.GetResultsForEventAtPosition( event_idx, 0 );

			m_sim_result_display.winnerName = winner.driverName;
			m_sim_result_display.winnerNumber = winner.driverNumber;
			m_sim_result_display.winnerNumberImg = winner.driverNumberImg;
		}

		/// <summary>
		/// Snapshots every goal before update_incentive changes it and again afterward, so each
		/// IncentiveGoalDisplayDelta holds a before and after pair; the update must run between the
		/// two loops. With no incentive signed the display is set back to null and nothing is
		/// updated.
		/// </summary>
		void fill_incentive_result_display( PlayerRaceResult pr, int actual_finish )
		{
			m_incentive_result_display = new IncentiveResultDisplay();

			// Person has user incentives.  Fill with current values, then udpate with race results.
			ICareerPlayerStateController cps = m_career_player_state;
			var league_type = get_current_league();
			var incentive = cps.GetIncentive( league_type );
			if(incentive != null)
			{
				m_incentive_result_display.initialNumberOfRacesCompleted = incentive.racesCompleted;

				// Fill initial goal values.  Fill equal total amount of goals
				m_incentive_result_display.goals = new IncentiveGoalDisplayDelta[incentive.goals.Count];

				for(int goal_idx = 0; goal_idx < incentive.goals.Count; ++goal_idx)
				{
					m_incentive_result_display.goals[goal_idx] = new IncentiveGoalDisplayDelta();
					m_incentive_result_display.goals[goal_idx].initialGoal = new IncentiveGoalDisplay( incentive.goals[goal_idx] );
				}
			}
			else
			{
				// No incentive signed in this league, so there is no incentive result.
				m_incentive_result_display = null;
				return;
			}

			update_incentive( pr, actual_finish );

			// Get the values of the incentive after updating
			var updated_incentive = cps.GetIncentive( league_type );
			// The after loop indexes the array sized from the goal count before the update, so the
			// update must not add goals.
			for(int goal_idx = 0; goal_idx < updated_incentive.goals.Count; ++goal_idx)
			{
				m_incentive_result_display.goals[goal_idx].currentGoal = new IncentiveGoalDisplay( updated_incentive.goals[goal_idx] );
			}

			// Pull the number for the current goal.
			ICareerPlayerState ccp = m_career_player_state;
			// The business manager adds a bonus of payout times its factor, converted by
			// CareerProgressUtil and rounded; without that manager the bonus is 0.
			// commit_race_results later credits basePayout plus bonusPayout only when success,
			// which needs both success and complete, is true.
			ICompanyManager business_manager = ((ICompanyManagerTeam)m_company_manager_team).GetManager( CompanyManagerType.BUSINESS );
			int incentive_payout_bonus = business_manager != null ? Mathf.RoundToInt( updated_incentive.payout * CareerProgressUtil.ConvertManagerFactorToDisplayFloatPercent( business_manager.GetIncentivePayoutFactor() ) ) : 0;
			bool success = updated_incentive.success && updated_incentive.complete;

			m_incentive_result_display.id = updated_incentive.id;

			// Money
			m_incentive_result_display.moneyStart = ccp.GetMoney();
			m_incentive_result_display.moneyFinish = success ? ccp.CalculateMoneySum( ccp.GetMoney(), updated_incentive.payout + incentive_payout_bonus ) : ccp.GetMoney();

			// Goals
			m_incentive_result_display.numberOfRaces = updated_incentive.races;
			m_incentive_result_display.currentNumberOfRacesCompleted = updated_incentive.racesCompleted;

			m_incentive_result_display.basePayout = updated_incentive.payout;
			m_incentive_result_display.bonusPayout = incentive_payout_bonus;
			m_incentive_result_display.success = success;
			m_incentive_result_display.complete = updated_incentive.complete;

			var curr_team = ccp.GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague( league_type );
			// Player-owned teams show their sponsor's logo, other teams their own logo.
			m_incentive_result_display.teamLogo = curr_team.isPlayerOwned ? curr_team.sponsor.logo : curr_team.teamLogo;

			m_incentive_result_display.fanStart = ccp.GetFans();
			m_incentive_result_display.fanFinish = m_race_result_display != null ? m_race_result_display.fanFinish : ccp.GetFans();
		}

		/// <summary>
		/// Picks the team member with the highest relationship score as the one sending the invite.
		/// A member must score above the starting value to be picked, and ties keep the earlier
		/// member because the comparison is strict.
		/// </summary>
		void fill_special_invite_display( TeamDisplay team )
		{
			m_special_invite_display = new TeamInviteDisplay();
			m_special_invite_display.team = team;

			int relationship_score = -141;
			for(int i = 0; i < team.members.Count; ++i)
			{
				int curr_relationship_score = m_relation_manager.GetRelationshipScore( team.members[i].id );
				if(relationship_score < curr_relationship_score)
				{
					m_special_invite_display.invitePersona = team.members[i];
					relationship_score = curr_relationship_score;
				}
			}
		}

		/// <summary>
		/// Always replaces the display with a fresh object, but fills its summary only when the
		/// player has a team for the league and the season is finished. The summary pairs each
		/// race's position with that event's id in schedule order, and adds the points position and
		/// the points-sorted standings.
		/// </summary>
		void fill_season_completion_display( LeagueId league )
		{
			m_season_completion_display = new SeasonCompletionDisplay();


			LeagueId localLeague = league;
			var team = ((ICareerPlayerState)m_career_player_state).GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague( league );
			bool playerOwnsCurrentTeam = team != null;
			bool seasonFinished = m_career_series_manager.GetSeasonProgress().IsSeasonFinished();
			if(!playerOwnsCurrentTeam || !seasonFinished)
			{
				return;
			}


			SeasonSummaryNode summary = new SeasonSummaryNode();
			var vm = m_career_series_manager.GetSeasonProgressPlayerViewModel();

			List<SeasonSummaryPlayerPositionNode> playerPositions = new List<SeasonSummaryPlayerPositionNode>();

			int[] rounds = vm.GetPositionEachRace();

			List<SeasonEvent> schedule = ((ISeasonProgress)m_career_series_manager.GetSeasonProgress()).GetSeasonSchedule();

			// rounds and the schedule are indexed together, so rounds must not be longer than the
			// schedule.
			for(int i = 0; i < rounds.Length; i++)
			{
				var node = new SeasonSummaryPlayerPositionNode();
				node.result = rounds[i];
				node.eventId = schedule[i].eventInfo.id;
				playerPositions.Add( node );
			}
			summary.playerPositionDuringSeason = playerPositions.ToArray();

			summary.standingsPosition = vm.GetPointsPos();

			var results = new List<int>();
			for(int iHistoric = 0; iHistoric < m_career_company.GetHistoricSeasons( m_league_id ).Count(); ++iHistoric)
			{
				if(m_career_company.GetHistoricSeasons( m_league_id ) == null)
				{
					results.Add( -1 );
					break;
				}

				var pastYear = m_career_company.GetHistoricSeasons( m_league_id ).GetPastSeason( iHistoric );
				if(pastYear != null)
				{
					var playerHistoricSeasonStats = pastYear.participantSeasonStats.Find( pss => pss.isPlayer );
					results.Add( playerHistoricSeasonStats.finishPosition );
				}
				else
				{
					results.Add( -1 );
				}
			}
			results.Add( vm.GetPointsPos() );

			var seasonVm = m_career_series_manager.GetSeasonProgressViewModel();
			summary.standingsResults = seasonVm.GetPointsSortedStandings();
			summary.league = localLeague;
			m_season_completion_display.seasonSummary = summary;
			localLeague = LeagueManager.NextValidLeague( localLeague );
		}

		/// <summary>
		/// For a finished season this returns the last event's index instead of the end position:
		/// with 30 events, current index 12 gives 12 and a finished season gives 29.
		/// </summary>
		int get_current_event_idx( ISeasonProgress season_progress )
		{
			var schedule = season_progress.GetSeasonSchedule();
			int event_idx = season_progress.IsSeasonFinished() ? schedule.Count - 1 : season_progress.GetCurrentEventIdx();

			return event_idx;
		}

		/// <summary>
		/// Index of the event just run: one before the current index, or the last event when the
		/// season is finished. With 30 events, current 12 gives 11 and finished gives 29; at
		/// current 0 it returns -1, which callers must handle.
		/// </summary>
		int get_previous_event_idx( ISeasonProgress season_progress )
		{
			var schedule = season_progress.GetSeasonSchedule();
			int event_idx = (season_progress.IsSeasonFinished() ? schedule.Count : season_progress.GetCurrentEventIdx()) - 1;

			return event_idx;
		}

		LeagueId get_current_league()
		{
			return get_current_series_manager().GetLeague();
		}

		CareerChassisData get_current_league_chassis_data()
		{
			return LeagueManager.GetChassisForLeague( get_current_league() ).GetCareerData();
		}

		/// <summary>
		/// Wing parts are counted in sums, displays and wear only when this returns true.
		/// </summary>
		bool league_chassis_has_wings( LeagueId league )
		{
			return LeagueManager.GetChassisForLeague( league ).GetCareerData().HasWing();
		}

		/// <summary>
		/// Simulated races pass a null result and skip the update. The current league must have an
		/// incentive, which fill_incentive_result_display checks before calling.
		/// </summary>
		void update_incentive( PlayerRaceResult pr, int actual_finish )
		{
			// Check to see if player has a incentive for this league, if so, update it.
			if(pr != null)
			{
				ICareerPlayerStateController cps = m_career_player_state;

				LeagueId league = get_current_league();
				Incentive incentive = cps.GetIncentive( league );

				incentive.UpdateIncentive( pr, actual_finish );
			}
		}

		/// <summary>
		/// Multiplier on repair costs; 1.0 with no facility manager, leaving costs unchanged.
		/// </summary>
		float get_facility_manager_repair_factor()
		{
			var fm = ((ICompanyManagerTeam)m_company_manager_team).GetManager( CompanyManagerType.FACILITY );

			if(fm == null)
			{
				return 1.0f;
			}

			return fm.GetRepairCostFactor();
		}

		/// <summary>
		/// Creates a random incentive offer only while the season is running, the player is in the
		/// current league and no offer is pending, so an existing offer is never replaced. The
		/// offer is sized from the bracket position and the current team's ranking.
		/// </summary>
		void update_incentive_offer()
		{
			var series_manager = get_current_series_manager();

			// Exit early if we don't have a career manager yet
			if(series_manager == null)
			{
				return;
			}

			ICareerPlayerStateController cpsc = m_career_player_state;
			ICareerPlayerState cps = m_career_player_state;
			var league_type = get_current_league();

			var seasonProgress = m_career_series_manager.GetSeasonProgress();
			if(!seasonProgress.IsSeasonFinished() && cps.PlayerIsInLeague( league_type ) && cpsc.GetIncentiveOffer( league_type ) == null)
			{
				var randomOfferCreationParams = new RandomIncentiveOfferCreationParams();
				randomOfferCreationParams.seasonProgress = series_manager.GetSeasonProgress();
				randomOfferCreationParams.standingsPosition = series_manager.GetSeasonProgressPlayerViewModel().GetBracketPos();
				randomOfferCreationParams.leagueRank = cps.GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague( league_type ).ranking;

				IncentiveOffer io = m_incentive_factory.MakeRandomIncentiveOffer( randomOfferCreationParams );
				cpsc.SetIncentiveOffer( io, league_type );
			}
		}

		/// <summary>
		/// Builds up to three offer displays independently: the looking-for-offer card in an intro
		/// season, the hot-seat offer when a hot seat is active, and the incentive contracts when
		/// the league has an offer but no signed incentive. A filled hot-seat or incentive offer
		/// display makes is_pre_season false on the next state check.
		/// </summary>
		void fill_offer_displays()
		{
			ICareerPlayerStateController cps = m_career_player_state;
			ICareerPlayerState career_player_state = m_career_player_state;

			if(cps.IsIntroSeason())
			{
				fill_looking_for_offer_display();
			}

			if(career_player_state.GetActiveHotSeat() != null)
			{
				// We want to swap current league to the actual hotseat league when showing the offer display
				var league = get_current_league();
				InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.SetCurrentLeague( career_player_state.GetHotSeatLeague() );

				fill_hot_seat_offer_display();

				InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.SetCurrentLeague( league );
			}

			var current_league = get_current_league();
			bool not_already_signed = career_player_state.GetCurrentIncentive( current_league ) == null;
			bool offer_available = cps.GetIncentiveOffer( current_league ) != null;
			if(not_already_signed && offer_available)
			{
				fill_available_incentive_contracts();
			}
		}

		/// <summary>
		/// weekNumber is 1-based, matching GetCurrentWeek.
		/// </summary>
		void fill_looking_for_offer_display()
		{
			ICareerPlayerStateController cps = m_career_player_state;

			m_offer = new OfferDisplay();

			m_offer.hasOffer = cps.GetScheduledHotSeat() != null;
			m_offer.weekNumber = m_current_week_idx + 1;
		}

		/// <summary>
		/// Uses the current event, or the last one when the season is finished, as the race for the
		/// scheduled hot seat.
		/// </summary>
		void fill_hot_seat_offer_display()
		{
			ICareerPlayerStateController cps = m_career_player_state;
			var season_progress = m_career_series_manager.GetSeasonProgress();

			int event_idx = get_current_event_idx( season_progress );
			m_hot_seat_offer_display = make_hot_seat_display( cps.GetScheduledHotSeat(), season_progress, event_idx, HotSeatOfferType.HST_OFFER );
		}

		/// <summary>
		/// Wraps the easy, medium and hard incentives of the pending offer with standings data.
		/// canUpgradePayout is true when the factory reports a next payout-increase position of 0
		/// or more, a negative value meaning there is none.
		/// </summary>
		void fill_available_incentive_contracts()
		{
			m_incentive_offer_display = new IncentiveOfferDisplay();

			ICareerPlayerStateController ccp = m_career_player_state;
			var league = get_current_league();

			var io = ccp.GetIncentiveOffer( league );

			m_incentive_offer_display.easyIncentive = new IncentiveDisplay( io.easyIncentive );
			m_incentive_offer_display.mediumIncentive = new IncentiveDisplay( io.mediumIncentive );
			m_incentive_offer_display.hardIncentive = new IncentiveDisplay( io.hardIncentive );

			int bracket_pos = m_career_series_manager.GetSeasonProgressPlayerViewModel().GetBracketPos();
			m_incentive_offer_display.currentStandingsPos = bracket_pos;
			m_incentive_offer_display.nextUpgradeStandingsPos = m_incentive_factory.GetNextPayoutIncreasePos( bracket_pos );
			m_incentive_offer_display.canUpgradePayout = m_incentive_offer_display.nextUpgradeStandingsPos >= 0;

			var team = ((ICareerPlayerState)m_career_player_state).GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague( league );
			m_incentive_offer_display.teamLogo = team.isPlayerOwned ? team.sponsor.logo : team.teamLogo;
		}

		/// <summary>
		/// Clearing the result displays ends the POST_EVENT state.
		/// </summary>
		void reset_result_displays()
		{
			m_sim_result_display = null;
			m_hot_seat_result_display = null;
			m_incentive_result_display = null;
			m_race_result_display = null;
		}

		/// <summary>
		/// Offer displays are dropped once the player commits to racing, and on Deactivate.
		/// </summary>
		void reset_offer_displays()
		{
			m_offer = null;
			m_hot_seat_offer_display = null;
			m_incentive_offer_display = null;
		}

		/// <summary>
		/// Sets the event league override, if none is set, before forwarding the results to the
		/// season progress, so while results are pending the season-level checks in
		/// get_career_progress_state stay false. The override stays until notify_event_complete,
		/// sim_to_next_calendar_event or RemoveLastSubmittedRaceResults clears it.
		/// </summary>
		void submit_race_results( ISPParticipantRaceResults[] race, bool should_enforce_state = true )
		{
			var curr_career_progress_state = get_career_progress_state();

			// This is a bunch of hacky code to fake the idea that 
			// all races have been actually simulated by this point
			// in their current incarnation.
			if(!should_override_current_league())
			{
				override_current_series_manager( get_current_series_manager().GetLeague() );
			}
			((IStandingsResultsHandler)get_current_series_manager().GetSeasonProgress()).SubmitRaceResults( race );
		}

		/// <summary>
		/// Splits the payout curve in two: positions up to finalTopPosition interpolate from
		/// finalTopPercentage toward 100%, and lower positions interpolate from lastPlacePercentage
		/// up to finalTopPercentage over the remaining racers. With finalTopPosition 10 at 0.3,
		/// last place 0.05, 40 racers and 1000 winnings, 5th gives t = 1 - 5/10 = 0.5 and Lerp(0.3,
		/// 1, 0.5) = 0.65, paying 650; 25th becomes position 15 of 30, t = 0.5, Lerp(0.05, 0.3,
		/// 0.5) = 0.175, paying 175.
		/// </summary>
		static int calc_event_payout_based_on_finish_position( PayoutSchedule event_payout_schedule, int winningsValue, int finishPosition, int totalRacers )
		{
			float top_percentage = 1.0f;
			float bottom_percentage = event_payout_schedule.finalTopPercentage;
			int num_racers = event_payout_schedule.finalTopPosition;

			// If the racer place is lower than the defined final position, find the position percentage between the defined final payout percentage and the lowest payout
			if(finishPosition > event_payout_schedule.finalTopPosition)
			{
				top_percentage = event_payout_schedule.finalTopPercentage;
				bottom_percentage = event_payout_schedule.lastPlacePercentage;
				num_racers = totalRacers - num_racers;
				finishPosition -= event_payout_schedule.finalTopPosition;
			}

			float positionPercent = 1.0f - ((float)finishPosition / (float)num_racers);
			var eventPayoutPercentage = Mathf.Lerp( bottom_percentage, top_percentage, positionPercent );

			return Mathf.RoundToInt( eventPayoutPercentage * winningsValue );
		}

		/// <summary>
		/// Sum of the three amounts add_event_and_team_money credits, recomputed so the race result
		/// display can back them out of the balance.
		/// </summary>
		int get_event_team_and_merch_money_earned()
		{
			return
				get_event_payout() +
				get_team_payout() +
				get_merch_money_earned();
		}

		/// <summary>
		/// Pays only when the player has a team in the current league; the finish position and
		/// field size come from the event just run.
		/// </summary>
		int get_event_payout()
		{
			if(((ICareerPlayerState)m_career_player_state).GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague( get_current_league() ) != null)
			{
				var series_manager = get_current_series_manager();
				ISeasonProgress season_progress = series_manager.GetSeasonProgress();
				int event_idx = get_previous_event_idx( season_progress );
				SeasonEvent se = season_progress.GetSeasonSchedule()[event_idx];

				int finish_pos = series_manager.GetSeasonProgressPlayerViewModel().GetFinishPos( event_idx );
				var totalRacers = series_manager.GetSeasonProgressViewModel().GetEventResults( event_idx ).Length;

				return calc_event_payout_based_on_finish_position( m_event_payout_schedule, se.winningsValue, finish_pos, totalRacers );
			}
			return 0;
		}

		/// <summary>
		/// Merchandise also depends on the current fan count, so it is read before
		/// commit_race_results adds this race's fans.
		/// </summary>
		int get_merch_money_earned()
		{
			ICareerPlayerState cps = m_career_player_state;
			if(cps.GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague( get_current_league() ) != null)
			{
				var series_manager = get_current_series_manager();
				var season_progress = series_manager.GetSeasonProgress();
				int event_idx = get_previous_event_idx( season_progress );

				int finish_pos = series_manager.GetSeasonProgressPlayerViewModel().GetFinishPos( event_idx );
				var total_racers = series_manager.GetSeasonProgressViewModel().GetEventResults( event_idx ).Length;

				return MerchandiseCalculator.CalcAdjustedMerchPayout( m_league_id, total_racers, finish_pos, cps.GetFans() );
			}
			return 0;
		}

		int get_team_payout()
		{
			var team = ((ICareerPlayerState)m_career_player_state).GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague( get_current_league() );
			if(team != null)
			{
				return team.payout;
			}
			return 0;
		}

		/// <summary>
		/// Credits race winnings labelled with the track name, the team payout under sponsors and
		/// merchandise under merch, each recomputed from the last event and all recorded against
		/// m_league_id.
		/// </summary>
		void add_event_and_team_money()
		{
			ICareerPlayerStateController ccp = m_career_player_state;
			var series_manager = get_current_series_manager();
			ISeasonProgress season_progress = series_manager.GetSeasonProgress();
			int event_idx = get_previous_event_idx( season_progress );
			SeasonEvent se = season_progress.GetSeasonSchedule()[event_idx];

			ccp.AddMoney( m_league_id, TransactionCategory.RACE_WINNINGS, get_event_payout(), se.eventInfo.track.trackName );
			ccp.AddMoney( m_league_id, TransactionCategory.SPONSORS, get_team_payout(), null );
			ccp.AddMoney( m_league_id, TransactionCategory.MERCH, get_merch_money_earned(), null );
		}

		/// <summary>
		/// Wears each installed part in the player bay by an amount chosen from its department's
		/// damage factor divided by the overall durability factor, so a higher durability factor
		/// means less wear. Wings are worn only in leagues whose chassis has them.
		/// </summary>
		void degrade_chassis( TeamFacility facility, NHostData.DamageReport damage_report, float overall_durability_damage_factor )
		{
			var player_bay_idx = facility.GetPlayerBayIdx();

			var damage_factor = calculate_damage_factor( TeamDepartmentType.TDT_ENGINE, damage_report );
			var durability = facility.GetInstalledCarPart( player_bay_idx, TeamDepartmentType.TDT_ENGINE ).GetDurability();
			facility.DegradePart( player_bay_idx, TeamDepartmentType.TDT_ENGINE, calculate_part_reduction( durability, damage_factor / overall_durability_damage_factor ) );

			damage_factor = calculate_damage_factor( TeamDepartmentType.TDT_CHASSIS, damage_report );
			durability = facility.GetInstalledCarPart( player_bay_idx, TeamDepartmentType.TDT_CHASSIS ).GetDurability();
			facility.DegradePart( player_bay_idx, TeamDepartmentType.TDT_CHASSIS, calculate_part_reduction( durability, damage_factor / overall_durability_damage_factor ) );

			damage_factor = calculate_damage_factor( TeamDepartmentType.TDT_SUSPENSION, damage_report );
			durability = facility.GetInstalledCarPart( player_bay_idx, TeamDepartmentType.TDT_SUSPENSION ).GetDurability();
			facility.DegradePart( player_bay_idx, TeamDepartmentType.TDT_SUSPENSION, calculate_part_reduction( durability, damage_factor / overall_durability_damage_factor ) );

			damage_factor = calculate_damage_factor( TeamDepartmentType.TDT_TIRES, damage_report );
			durability = facility.GetInstalledCarPart( player_bay_idx, TeamDepartmentType.TDT_TIRES ).GetDurability();
			facility.DegradePart( player_bay_idx, TeamDepartmentType.TDT_TIRES, calculate_part_reduction( durability, damage_factor / overall_durability_damage_factor ) );

			LeagueId league = get_current_league();

			if(league_chassis_has_wings( league ))
			{
				damage_factor = calculate_damage_factor( TeamDepartmentType.TDT_WINGS, damage_report );
				durability = facility.GetInstalledCarPart( player_bay_idx, TeamDepartmentType.TDT_WINGS ).GetDurability();
				facility.DegradePart( player_bay_idx, TeamDepartmentType.TDT_WINGS, calculate_part_reduction( durability, damage_factor / overall_durability_damage_factor ) );
			}
		}

		/// <summary>
		/// Piecewise linear mapping from damage factor to condition loss: 0 to 0.25 maps onto 15 to
		/// 20, 0.25 to 1 onto 20 to 40, and from 1 upward the 1 to 5 range maps onto 40 to 60, each
		/// floored. A factor of 0.625 gives 20 + 20 × (0.375 / 0.75) = 30. Even a zero factor costs
		/// 15, so every race wears parts.
		/// </summary>
		int calculate_part_reduction( int part_durability, float damage_factor )
		{
			if(damage_factor <= 0.25f)
			{
				return Mathf.FloorToInt( DORNEMEXMath.Map( 0.0f, 0.25f, 15, 20, damage_factor ) );
			}
			else if(damage_factor <= 1.0f)
			{
				return Mathf.FloorToInt( DORNEMEXMath.Map( 0.25f, 1, 20, 40, damage_factor ) );
			}


			return Mathf.FloorToInt( DORNEMEXMath.Map( 1.0f, 5, 40, 60, damage_factor ) );
		}

		/// <summary>
		/// With damage turned off in track settings every department gets a fixed factor of 1.0, so
		/// parts still wear by the durability-scaled amount. Otherwise the factor weights the four
		/// damage report values by this department's league data.
		/// </summary>
		float calculate_damage_factor( TeamDepartmentType department_type, NHostData.DamageReport damage_report )
		{
			var track_settings = GSProxy.gameState.GetTrackSettingsData();
			var damage_level = track_settings.damage;

			if(damage_level == TrackSettingsConfig.DamageSettings.NO_DAMAGE)
			{
				return 1.0f;
			}

			var damage_factors = TeamDataLibrary.GetDepartmentDamageDataByDepartment( m_league_id, department_type );
			return
				damage_report.damage_aero * damage_factors.GetAeroDamageFactor() +
				damage_report.damage_chassis * damage_factors.GetChassisDamageFactor() +
				damage_report.damage_engine * damage_factors.GetEngineDamageFactor() +
				damage_report.damage_radiator * damage_factors.GetRadiatorDamageFactor();
		}

		/// <summary>
		/// Finalises the event just run in an order that matters: record it for tweets, commit
		/// standings, pay race money, snapshot and wear the player's car, reset facility work,
		/// award showcase sponsors, fill displays, notify the player state, report incidents, then
		/// settle the hot seat, incentive money and fans. The last steps read the displays filled
		/// earlier, so with should_display_results false no hot-seat or incentive payout and no
		/// fans are added here. A null handler marks a simulated race and skips payouts, wear and
		/// sponsors.
		/// </summary>
		void commit_race_results( RaceResultsHandler race_results_handler, bool should_display_results, bool should_enforce_state = true )
		{
			var season_progress = get_current_series_manager().GetSeasonProgress();
			int event_idx = DORNEMEX.Utility.SeasonProgressUtil.GetValidPreviousEventIndex( season_progress );

			ISeasonProgress sps = season_progress;
			var schedule = sps.GetSeasonSchedule();
			var event_for_tweet = schedule[event_idx];
			m_tweet_manager.SetLastEvent( event_for_tweet.eventInfo.id );

			((IStandingsResultsHandler)season_progress).CommitRaceResults( race_results_handler );
			if(!is_intro_season() && race_results_handler != null)
			{
				add_event_and_team_money();
			}

			LeagueId league_id = m_league_id;
			TeamFacility tf = m_team_facility;
			ICareerPlayerStateController ccp = m_career_player_state;
			ICareerPlayerState cps = m_career_player_state;

			// There are 2 Hot Seat Sims that use commit_race_results: sim_to_next_calendar_event, main_race_sequence_impl->fake_race
			// If sim_to_next_calendar_event, assume player is not doing anything
			// If main_race_sequence_impl->fake_race, there's no indication that commit_race_results isn't applied to hot seat events that sim
			var hot_seat = ccp.GetHotSeat();
			// First evaluated against m_league_id to decide whether the car is snapshotted and
			// worn; re-evaluated after the player state is notified, against the next event's
			// league.
			bool in_hot_seat = cps.PlayerIsInHotSeatLeague() && cps.GetHotSeatLeague() == league_id;

			TeamChassis chassis_before_racing = null;
			ChassisDisplay chassis_before_race = null;
			ChassisDisplay chassis_after_race = null;

			// Cleared per race so GetRecentlyEarnedSponsors reports only sponsors unlocked by this
			// event.
			m_recent_sponsors_achieved.Clear();
			if(race_results_handler != null)
			{
				chassis_before_racing = tf.GetTeamChassis( tf.GetPlayerBayIdx() );
				// Chassis snapshots are taken only for a player-owned team outside a hot seat;
				// otherwise both stay null and the race result display skips its per-part data.
				// wingsCurrent is -1 in wingless leagues.
				if(!in_hot_seat && cps.GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague( league_id ).isPlayerOwned)
				{
					chassis_before_race = new ChassisDisplay( chassis_before_racing );
					var player_bay_idx = tf.GetPlayerBayIdx();

					chassis_before_race.chassisCurrent = tf.GetInstalledCarPart( player_bay_idx, TeamDepartmentType.TDT_CHASSIS ).condition;
					chassis_before_race.engineCurrent = tf.GetInstalledCarPart( player_bay_idx, TeamDepartmentType.TDT_ENGINE ).condition;
					chassis_before_race.suspensionCurrent = tf.GetInstalledCarPart( player_bay_idx, TeamDepartmentType.TDT_SUSPENSION ).condition;
					chassis_before_race.tiresCurrent = tf.GetInstalledCarPart( player_bay_idx, TeamDepartmentType.TDT_TIRES ).condition;
					chassis_before_race.wingsCurrent = league_chassis_has_wings( league_id ) ? tf.GetInstalledCarPart( player_bay_idx, TeamDepartmentType.TDT_WINGS ).condition : -1;

					float overall_durability_score = calc_overall_durability( tf.GetAllCarParts( player_bay_idx ), tf.GetWorkPlans( player_bay_idx ), league_id );

					degrade_chassis( tf, race_results_handler.GetPlayerResult().DamageReport, calc_durablity_damage_factor( overall_durability_score ) );
					// The chassis is read again after wear so the after snapshot reflects the
					// degraded parts.
					chassis_before_racing = tf.GetTeamChassis( tf.GetPlayerBayIdx() );

					chassis_after_race = new ChassisDisplay( chassis_before_racing );
					chassis_after_race.chassisCurrent = tf.GetInstalledCarPart( player_bay_idx, TeamDepartmentType.TDT_CHASSIS ).condition;
					chassis_after_race.engineCurrent = tf.GetInstalledCarPart( player_bay_idx, TeamDepartmentType.TDT_ENGINE ).condition;
					chassis_after_race.suspensionCurrent = tf.GetInstalledCarPart( player_bay_idx, TeamDepartmentType.TDT_SUSPENSION ).condition;
					chassis_after_race.tiresCurrent = tf.GetInstalledCarPart( player_bay_idx, TeamDepartmentType.TDT_TIRES ).condition;
					chassis_after_race.wingsCurrent = league_chassis_has_wings( league_id ) ? tf.GetInstalledCarPart( player_bay_idx, TeamDepartmentType.TDT_WINGS ).condition : -1;
				}

				//If facilities has any work that was done, should reset it to false and save progress!
				if(tf.IsConfigured())
				{
					tf.ResetWorkDone();
				}


				// Should not run if we are simming (to avoid updating the facility off screen via skipping, setting it up for another race.
				var currTeamDisplay = cps.GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague( league_id );
				if(tf.IsConfigured() && currTeamDisplay != null && currTeamDisplay.isPlayerOwned)
				{
					tf.RefreshPartsPool();
				}

				// If we are at a showcase event, ask the showcase manager to deal out the new series sponsors
				var event_at_index = schedule[event_idx];

				ShowcaseDisplay current_showcase = null;
				if(event_at_index.showcase != null)
				{
					var event_showcase_id = event_at_index.showcase.id;
					current_showcase = is_intro_season() ?
						m_showcase_manager.GetIntroShowcase( event_showcase_id ) :
						m_showcase_manager.GetShowcaseById( event_showcase_id );
				}

				// A sponsor is recorded as recently earned only when its requirements pass and
				// AddSponsorAvailable reports it as newly added; the && short-circuits, so a
				// sponsor failing its requirements is never added. The intro season uses the intro
				// showcase and passes the intro flag to the requirement check.
				if(current_showcase != null)
				{
					// Check each sponsor that has a logo for the current series
					for(int i = 0; i < current_showcase.currentSeriesSponsors.Count; i++)
					{
						// Evaluate requirements.  If they are met, try to add the sponsor to the player's list. If it doesn't already exist, add it and mark it as earned
						if(m_showcase_manager.EvalCurrentSeriesSponsorReqs(
							current_showcase.id,
							current_showcase.currentSeriesSponsors[i].id,
							race_results_handler,
							is_intro_season())
						&&
						ccp.AddSponsorAvailable( league_id, current_showcase.currentSeriesSponsors[i] )
						)
						{
							m_recent_sponsors_achieved.Add( new RecentlyEarnedSponsor( current_showcase.currentSeriesSponsors[i], league_id ) );
						}
					}
				}
			}

			m_relation_manager.CalcReputation();

			var vm = get_current_series_manager().GetSeasonProgressPlayerViewModel();
			vm.GetFinishPos( event_idx );
			if(should_display_results)
			{
				PlayerRaceResult pr = race_results_handler != null ? race_results_handler.GetPlayerResult() : null;
				fill_result_displays( pr, chassis_before_race, chassis_after_race, season_progress );
			}

			ccp.NotifyCommitRaceResults( race_results_handler, get_current_league() );

			// Need to check player supported league using event_league rather than current_league, following line needs to be after ccp.NotifyCommitRaceResults
			in_hot_seat = cps.PlayerIsInHotSeatLeague() && cps.GetHotSeatLeague() == get_league_type_for_next_event();


			var career_company = m_career_company;

			// Simulate Relationship outcomes after incidents
			if(!is_intro_season())
			{
				m_relation_manager.ReportIncidents( m_incidents_this_race, schedule[event_idx].eventInfo.track.trackType );
			}

			// Teammate relations change only for displayed races outside a hot seat.
			if(!in_hot_seat && should_display_results)
			{
				var team = cps.GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague( league_id );
				m_relation_manager.AdjustTeammateRelations( team );
			}

			m_incidents_this_race.Clear();

			var vm_player = m_career_series_manager.GetSeasonProgressPlayerViewModel();

			// The playoffs award goes to the league manager's current league rather than
			// m_league_id.
			if(vm_player.IsInChase())
			{
				AwardManager.NotifyLeagueAwardCompleted( LeagueAwardCategory.CAREER_PLAYOFFS, LeagueManager.GetCurrentLeagueId() );
			}

			// Hot seat will handle using all the setup tweaks to make sure the player starts where they left off
			// Basically, we need to know if we are currently in a hot seat backwhen doing a save/load operation
			if(cps.GetActiveHotSeat() != null)
			{
				int hot_seat_event_idx = get_previous_event_idx( get_current_series_manager().GetSeasonProgress() );
				var current_series_manager = get_current_series_manager();
				complete_hot_seat( current_series_manager, hot_seat_event_idx );
			}

			ccp.CompleteIncentive( get_current_league() );

			int earned = get_post_race_money_earned();
			if(earned > 0)
			{
				ccp.AddMoney( league_id, TransactionCategory.SPONSORS, earned, "Incentive" );
			}

			ccp.AddFans( get_post_race_fans_earned() );
		}

		LeagueId get_next_league_up( LeagueId league )
		{
			return LeagueManager.NextHarderLeague( league );
		}

		/// <summary>
		/// Returns the league after this one in the manager's order when its index is higher; when
		/// the next valid league has the same or a lower index, the league itself is returned, so
		/// this never moves earlier in the order.
		/// </summary>
		LeagueId get_lower_league( LeagueId league )
		{
			var leagues = LeagueManager.GetOrderedLeagues();
			LeagueId new_league = LeagueManager.NextValidLeague( league );
			int idx = LeagueManager.GetLeagueIndex( league );
			if(LeagueManager.GetLeagueIndex( new_league ) <= idx)
			{
				return league;
			}
			else
			{
				return new_league;
			}
		}

		/// <summary>
		/// Reports success, the event id and the finish position to the player state, then switches
		/// the season's player car back to the career car appearance.
		/// </summary>
		void complete_hot_seat( CareerSeriesManager series_manager, int event_idx )
		{
			ICareerPlayerStateController career_player_state_controller = m_career_player_state;
			ICareerPlayerState career_player_state = m_career_player_state;

			ISeasonProgress season_progress = series_manager.GetSeasonProgress();

			var schedule = season_progress.GetSeasonSchedule();
			EventId final_event_id = schedule[event_idx].eventInfo.id;

			var season_progress_player_view_model = series_manager.GetSeasonProgressPlayerViewModel();
			bool success = hot_seat_succeeded( season_progress_player_view_model, event_idx, career_player_state.GetActiveHotSeat() );
			career_player_state_controller.CompleteHotSeat( success, final_event_id, season_progress_player_view_model.GetFinishPos( event_idx ) );

			season_progress.SetPlayerCarAppearanceId( CarAppearanceId.CAREER_ID );
		}

		/// <summary>
		/// Adds the hot-seat payout on success and the incentive base plus bonus on success; either
		/// display may be null. For a won hot seat paying 5000 and a completed incentive of 2000
		/// with a 200 bonus, it returns 7200.
		/// </summary>
		int get_post_race_money_earned()
		{
			int amount_earned = 0;

			// Hot Seat 
			bool earned_money_from_hot_seat = m_hot_seat_result_display != null ? m_hot_seat_result_display.success : false;
			amount_earned += earned_money_from_hot_seat ? m_hot_seat_result_display.payout : 0;

			// Incentive
			bool earned_money_from_incentive = m_incentive_result_display != null ? m_incentive_result_display.success : false;
			if(earned_money_from_incentive)
			{
				amount_earned += m_incentive_result_display.basePayout + m_incentive_result_display.bonusPayout;
			}

			return amount_earned;
		}

		/// <summary>
		/// Uses the race result display's predicted gain, or 0 when no race result display was
		/// built.
		/// </summary>
		int get_post_race_fans_earned()
		{
			return m_race_result_display != null ? m_race_result_display.fanFinish - m_race_result_display.fanStart : 0;
		}

		/// <summary>
		/// Converts the player chassis into modifier amounts for drag, grip, power and downforce,
		/// with mass fixed at 1.0 and damage set to the durability damage factor.
		/// </summary>
		UpgradeModAmount calc_upgrade_from_chassis( TeamChassis chassis, bool is_player_owned )
		{
			LeagueId league = get_current_league();

			UpgradeModAmount upgrade = new UpgradeModAmount();
			var has_wings = get_current_league_chassis_data().HasWing();

			upgrade.drag = calculate_mod_amount( UpgradeModDepartmentFactors.UpgradeModCategory.DRAG, chassis );
			upgrade.grip = calculate_mod_amount( UpgradeModDepartmentFactors.UpgradeModCategory.GRIP, chassis );
			upgrade.power = calculate_mod_amount( UpgradeModDepartmentFactors.UpgradeModCategory.POWER, chassis );
			upgrade.downforce = calculate_mod_amount( UpgradeModDepartmentFactors.UpgradeModCategory.DOWNFORCE, chassis );
			var player_bay_idx = m_team_facility.GetPlayerBayIdx();
			upgrade.mass = 1.0f;

			var durability_score = calc_overall_durability( m_team_facility.GetAllCarParts( player_bay_idx ), m_team_facility.GetWorkPlans( player_bay_idx ), league );
			upgrade.damage = calc_durablity_damage_factor( durability_score );

			return upgrade;
		}

		/// <summary>
		/// Finds the league's factor set for the category, returning 0 when there is none, and sums
		/// over every department that has a factor the department's stat mapped from the chassis
		/// stat range onto factor down to 0: a stat at the minimum contributes the full factor and
		/// one at the maximum nothing. With a range of 0 to 100 and a factor of 0.2, a stat of 75
		/// adds 0.05.
		/// </summary>
		float calculate_mod_amount( UpgradeModDepartmentFactors.UpgradeModCategory category, TeamChassis chassis )
		{
			var upgrade_mods = new List<UpgradeModDepartmentFactors>( TeamDataLibrary.GetUpgradeModDepartmentFactors( m_league_id ) );
			int idx = upgrade_mods.FindIndex( ( up ) => { return up.GetUpgradeCategory() == category; } );
			if(idx < 0)
			{
				return 0;
			}

			UpgradeModDepartmentFactors factors = upgrade_mods[idx];

			var mod_amount = 0.0f;
			var departmentpairs = new List<TeamDepartmentFactorPairs>( factors.GetDepartmentFactorPairs() );
			for(TeamDepartmentType tdt = TeamDepartmentType.TDT_ENGINE; tdt < TeamDepartmentType.TDT_MAX; tdt++)
			{
				var fpidx = departmentpairs.FindIndex( ( x ) => { return x.GetDepartmentType() == tdt; } );
				if(fpidx >= 0)
				{
					mod_amount += DORNEMEXMath.Map( chassis.GetStatMin(), chassis.GetStatMax(), departmentpairs[fpidx].GetFactor(), 0, chassis.GetStatByDepartment( tdt ) );
				}
			}

			return mod_amount;
		}

		/// <summary>
		/// The result divides both the damage score in the race result display and the wear in
		/// degrade_chassis, and becomes the damage modifier in the upgrades.
		/// </summary>
		float calc_durablity_damage_factor( float durability_score )
		{
			var durability_rank_min = TeamDataLibrary.GetDurabilityRankMin( m_league_id );
			var durability_rank_max = TeamDataLibrary.GetDurabilityRankMax( m_league_id );

			//note: Value for min and max map reversed since lower numbers are better
			return DORNEMEXMath.Map( durability_rank_min, durability_rank_max, 5.0f, 0.8f, durability_score );
		}

		/// <summary>
		/// Averages the durability of every part assigned in a work plan, looking each up by id
		/// among all car parts; wings are skipped in wingless leagues. Three assigned parts with
		/// durability 4, 6 and 8 give 6.
		/// </summary>
		float calc_overall_durability( CarPart[] car_part_list, WorkPlanNode[] work_plans, LeagueId league )
		{
			float durability = 0.0f;
			float count = 0.0f;
			for(int i = 0; i < work_plans.Length; i++)
			{
				if(work_plans[i].isAssigned)
				{
					var cp = Array.Find( car_part_list, ( part ) => { return part.id == work_plans[i].carPartId; } );
					if(cp.GetPartType() != TeamDepartmentType.TDT_WINGS || league_chassis_has_wings( league ))
					{
						durability += cp.GetDurability();
						++count;
					}
				}
			}

			return durability / count;
		}

		/// <summary>
		/// A per-league override on the track replaces its upgrade type, the first matching entry
		/// winning. Each type maps to its class C upgrade id, and a type without a case falls back
		/// to the road upgrade.
		/// </summary>
		UpgradeId get_upgrade_for_event( LeagueId league, IEventInfo event_info )
		{
			var track_type = event_info.track.careerTrackUpgradeType;

			var associated_fallback_track_type_array = event_info.track.careerTrackUpgradeLeagueOverrides;
			if(associated_fallback_track_type_array != null)
			{
				for(int i = 0; i < associated_fallback_track_type_array.Count; ++i)
				{
					if(league == associated_fallback_track_type_array[i].league)
					{
						track_type = associated_fallback_track_type_array[i].upgradeType;
						break;
					}
				}
			}

			switch(track_type)
			{
				case CareerTrackUpgradeType.BANKED:
					return UpgradeId.CAREER_CLASS_C_BANKED_UPGRADE_ID;
				case CareerTrackUpgradeType.FLAT:
					return UpgradeId.CAREER_CLASS_C_FLAT_UPGRADE_ID;
				case CareerTrackUpgradeType.ROAD:
					return UpgradeId.CAREER_CLASS_C_ROAD_UPGRADE_ID;
				case CareerTrackUpgradeType.SHORT:
					return UpgradeId.CAREER_CLASS_C_SHORT_UPGRADE_ID;
				case CareerTrackUpgradeType.SPEEDWAY:
					return UpgradeId.CAREER_CLASS_C_SPEEDWAY_UPGRADE_ID;
				case CareerTrackUpgradeType.SUPER_SPEEDWAY:
					return UpgradeId.CAREER_CLASS_C_SUPER_SPEEDWAY_UPGRADE_ID;
			}

			return UpgradeId.CAREER_CLASS_C_ROAD_UPGRADE_ID;
		}

		/// <summary>
		/// Rebuilds m_upgrades from scratch for the current event: a track-type upgrade carrying
		/// the chassis modifiers, plus the momentum upgrade with no amounts when the player has
		/// momentum.
		/// </summary>
		void update_upgrades()
		{
			var GameDataProvider = GSProxy.gameState.GetGameDataProvider();

			m_upgrades = new UpgradeCollection();

			ICareerPlayerState career_player_state = m_career_player_state;

			IEventInfo current_event_info = get_current_event_info( m_career_series_manager.GetSeasonProgress() );

			var league = get_current_league();
			var upgrade_id = get_upgrade_for_event( league, current_event_info );
			if(upgrade_id != null)
			{
				var chassis = get_race_chassis();
				var is_player_owned = career_player_state.PlayerIsInLeague( league ) && career_player_state.GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague( league ).isPlayerOwned;
				m_upgrades.AddUpgrade( upgrade_id, calc_upgrade_from_chassis( chassis, is_player_owned ) );
			}

			IUpgradeList upgradeList = GameDataProvider.upgradeList;

			if(career_player_state.HasMomentum())
			{
				m_upgrades.AddUpgrade( UpgradeId.MOMENTUM_UPGRADE_ID, null );
			}
		}

		TeamChassis get_race_chassis()
		{
			var team_facility = m_team_facility;
			var player_bay_idx = team_facility.GetPlayerBayIdx();
			return team_facility.GetTeamChassis( player_bay_idx );
		}

		IEventInfo get_current_event_info( ISeasonProgress season_progress )
		{
			int event_idx = (int)season_progress.GetCurrentEventIdx();

			return season_progress.GetSeasonSchedule()[event_idx].eventInfo;
		}

		List<TeamDisplay> convert_team_list_to_team_display_list( ITeamList team_list )
		{
			var ret = new List<TeamDisplay>();
			for(int i = 0; i < team_list.Count; ++i)
			{
				ret.Add( new TeamDisplay( team_list[i], m_sponsor_manager.GetSponsorByTeam( team_list[i] ) ) );
			}

			return ret;
		}

		/// <summary>
		/// Evaluates each team requirement for the player: the position test uses the bracket
		/// position, or 0 when the player is in a league earlier in the ordered list; reputation,
		/// rival and friend tests use the relation manager. isCurrentTeam compares ids and is false
		/// when there is no current team.
		/// </summary>
		TeamStatusDisplay create_team_status_display( ITeamInfo team, ITeamDisplay current_team )
		{
			var season_progress_player_view_model = m_career_series_manager.GetSeasonProgressPlayerViewModel();

			int pos = is_in_higher_league( team.league, m_career_player_state ) ? 0 : season_progress_player_view_model.GetBracketPos();

			int rep = m_relation_manager.CalcReputation();
			int friend_score = m_relation_manager.CalcFriendScore( team.members );
			bool has_rival_on_team = m_relation_manager.HasRivalsInList( team.members );

			var cps = m_career_player_state;

			return new TeamStatusDisplay
			{
				team = new TeamDisplay( team, m_sponsor_manager.GetSponsorByTeam( team ) ),
				metPosReq = m_team_manager.MeetsPosReq( pos, team ),
				metRepReq = m_team_manager.MeetsRepReq( rep, team ),
				metNoRivalsReq = m_team_manager.MeetsNoRivalsReq( has_rival_on_team, team ),
				metInviteReq = m_team_manager.MeetsInviteFriendReq( friend_score, team ),
				isCurrentTeam = current_team != null ? team.id == current_team.id : false
			};
		}

		/// <summary>
		/// Orders hardest first: higher ranking, then higher unlock finish position, then higher
		/// reputation requirement, then teams without the no-rivals requirement ahead of those with
		/// it, and finally team names in reverse alphabetical order.
		/// </summary>
		int sort_by_difficulty( TeamStatusDisplay a, TeamStatusDisplay b )
		{
			if(a.team.ranking != b.team.ranking)
			{
				return b.team.ranking - a.team.ranking;
			}

			if(a.team.unlockFinishPosition != b.team.unlockFinishPosition)
			{
				return b.team.unlockFinishPosition - a.team.unlockFinishPosition;
			}

			if(a.team.reputationReq != b.team.reputationReq)
			{
				return b.team.reputationReq - a.team.reputationReq;
			}

			if(a.team.noRivalsOnTeamReq != b.team.noRivalsOnTeamReq)
			{
				return a.team.noRivalsOnTeamReq ? 1 : -1;
			}

			return b.team.teamName.CompareTo( a.team.teamName );
		}

		/// <summary>
		/// True when the player is in any league that comes before base_league in the ordered list;
		/// base_league itself is not checked.
		/// </summary>
		bool is_in_higher_league( LeagueId base_league, ICareerPlayerState cps )
		{
			var order = LeagueManager.GetOrderedLeagues();
			var curr_idx = LeagueManager.GetLeagueIndex( base_league );
			for(int i = curr_idx - 1; i >= 0; --i)
			{
				if(cps.PlayerIsInLeague( order[i] ))
				{
					return true;
				}
			}

			return false;
		}

		List<TeamStatusDisplay> get_availiable_teams_ignoring_pos( LeagueId league )
		{
			return get_current_available_teams( league, 0 );
		}

		/// <summary>
		/// In POST_SEASON the current team is the one held during the season, otherwise the one for
		/// the coming season. Rivals at anger level 5 and above, the current team and the player's
		/// existing picks for the league are passed to the team manager's search.
		/// </summary>
		List<TeamStatusDisplay> get_current_available_teams( LeagueId league, int pos )
		{
			ICareerPlayerState cps = m_career_player_state;

			var season_progress = m_career_series_manager.GetSeasonProgress();

			var rep = m_relation_manager.CalcReputation();

			var current_team = get_career_progress_state() == CareerProgressState.POST_SEASON ? cps.GetTeamDuringSeasonCompletelyIgnoringPassedInLeague( league ) : cps.GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague( league );

			TeamId current_team_id = current_team != null ? current_team.id : null;

			var ragers_at_level_5_and_above = m_relation_manager.GetRivalsByAngerLevel( 5, season_progress );

			ICareerPlayerStateController cpsc = m_career_player_state;
			List<TeamId> taken_teams = new List<TeamId>();
			taken_teams.AddRange( cpsc.GetTeamPicks( league ) );

			return m_team_manager.FindAvailableTeams( pos, rep, ragers_at_level_5_and_above, current_team_id, taken_teams, m_sponsor_manager );
		}

		/// <summary>
		/// Plain average of the part stats, counting wings only when the current league's chassis
		/// has them.
		/// </summary>
		float get_chassis_rating( TeamChassis chassis )
		{
			if(get_current_league_chassis_data().HasWing())
			{
				return
					(chassis.chassis +
					chassis.engine +
					chassis.suspension +
					chassis.tires +
					chassis.wings) / 5.0f;
			}

			return (chassis.chassis + chassis.engine + chassis.suspension + chassis.tires) / 4.0f;
		}

		/// <summary>
		/// Simulates the race the player hands to a hired sim driver, using the full season
		/// progress and the player chassis rating. Results go through this object's own
		/// IStandingsResultsHandler methods, so the star checks and the displayed commit path run.
		/// Incidents involving the player's persona are stored before the commit reports them.
		/// </summary>
		void fake_race( SimulationDriver simDriver )
		{
			IRosterGenerator roster_generator = new SimpleRosterGenerator();
			var full_season_progress = GSProxy.gameState.GetSeasonProgress();
			var roster = roster_generator.CreateRosterWithPlayers( full_season_progress, full_season_progress.GetCurrentEventInfo() );

			var league_id = LeagueManager.GetCurrentLeagueId();
			TeamChassis player_chassis = get_race_chassis();

			float player_chassis_rating = get_chassis_rating( player_chassis );

			ISimRaceModel fake_race_model = new SimpleSimRaceModel( full_season_progress, roster, player_chassis_rating, simDriver );
			var full_race_results_model = fake_race_model.GetResults();
			((IStandingsResultsHandler)this).SubmitRaceResults( full_race_results_model ); // Equivalent to RaceModel.Run() + FullSeasonProgress.SubmitRaceResults

			var participant_persona_id = full_season_progress.GetParticipantSeasonInfo( full_season_progress.GetPlayerParticipantId() ).personaId;
			m_incidents_this_race = fake_race_model.GetIncidentsWithPersona( participant_persona_id );

			var race_results_handler = fake_race_model.GetRaceResultsHandler();
			((IStandingsResultsHandler)this).CommitRaceResults( race_results_handler ); // Equivalent to FullSeasonProgress.CommitRaceResults
		}

		/// <summary>
		/// Builds an empty results handler for the last event, clamping index -1 to 0 at the start
		/// of the season; the track record is read for the league manager's current league.
		/// </summary>
		RaceResultsHandler create_fake_race_return( ISeasonProgress season_progress )
		{
			int event_idx = get_previous_event_idx( season_progress );
			var current_event_info = season_progress.GetSeasonSchedule()[event_idx < 0 ? 0 : event_idx].eventInfo;
			var track_id = current_event_info.track.id;
			var league_id = LeagueManager.GetCurrentLeagueId();

			var track_record = GSProxy.playerState.GetTrackRecord( league_id, track_id, 0 );
			return new RaceResultsHandler( track_id, current_event_info.id, track_record );
		}

		/// <summary>
		/// Finds the week holding the event's date and checks that its day carries this event's id;
		/// false when no week holds the date.
		/// </summary>
		bool next_event_is_on_calendar( SeasonProgress season_progress, SeasonEvent season_event )
		{
			for(int week_idx = 0; week_idx < m_season_weeks.Count; week_idx++)
			{
				// Find the current week
				var week = m_season_weeks[week_idx];
				if(is_date_between_dates( season_event.date, week.startDate, week.endDate ))
				{
					// Check the day to see if our event is already there
					var day = get_day_of_week( season_event.date, week.startDate, week.endDate );
					return week.days[(int)day].todaysEvent != null && week.days[(int)day].todaysEvent.id == season_event.eventInfo.id;
				}
			}

			return false;
		}

		/// <summary>
		/// Simulates every upcoming race whose event is not on the player's calendar, stopping at
		/// the first one that is or at season end. The event league override is saved, replaced
		/// with this manager's league during the sims, then cleared and restored to its old value,
		/// so callers keep whatever override they had.
		/// </summary>
		void sim_to_next_calendar_event( CareerSeriesManager series_manager )
		{
			var prev_override_league = m_current_event_league_override;
			if(should_override_current_league())
			{
				clear_current_event_league_override();
			}

			override_current_series_manager( series_manager.GetLeague() );

			var season_progress = series_manager.GetSeasonProgress();
			// Each sim_race advances the season's current event, so the condition re-reads the
			// next event on every pass.
			for(var next_event = get_next_event_from_season( season_progress ); next_event != null && !next_event_is_on_calendar( season_progress, next_event ); next_event = get_next_event_from_season( season_progress ))
			{
				sim_race( false, false );
			}

			clear_current_event_league_override();

			if(m_current_event_league_override != prev_override_league)
			{
				override_current_series_manager( prev_override_league );
			}
		}

		/// <summary>
		/// Runs a race without the player, capping performance at the league's high part cap, then
		/// submits and commits with a null results handler, which skips payouts, wear and sponsor
		/// checks.
		/// </summary>
		void sim_race( bool should_display_results, bool should_enforce_state = true )
		{
			IRosterGenerator simple_roster_generator = new SimpleRosterGenerator();
			ISeasonProgress current_season_progress = get_current_series_manager().GetSeasonProgress();
			var roster = simple_roster_generator.CreateRosterWithoutPlayers( current_season_progress, current_season_progress.GetCurrentEventInfo() );
			ISimRaceModel sim_race_model = new SimpleSimRaceModel( current_season_progress, roster, TeamDataLibrary.GetPartPerformanceHighCap( m_league_id ), null );
			var results = sim_race_model.GetResults();
			this.submit_race_results( results, should_enforce_state );

			this.commit_race_results( null, should_display_results, should_enforce_state );
		}

		void clear_last_track_from_tweet_manager()
		{
			m_tweet_manager.SetLastEvent( null );
		}

		/// <summary>
		/// Moves from a finished event to the next one. Result displays are cleared first, then
		/// races the player doesn't run are simulated, the override is cleared, the current league
		/// set, the week moved and a new incentive offer created; only then is the state derived,
		/// so offers are built for the new event and the season completion display only at
		/// END_OF_SEASON.
		/// </summary>
		void notify_event_complete()
		{
			reset_result_displays();
			((ICareerPlayerStateController)m_career_player_state).ClearRecentlyCompletedGoals();

			sim_to_next_calendar_event( get_current_series_manager() );

			clear_current_event_league_override();
			if(get_current_series_manager() != null)
			{
				set_league_for_next_event();
			}

			update_this_week();
			update_incentive_offer();

			var state = get_career_progress_state();
			if(state != CareerProgressState.POST_SEASON && state != CareerProgressState.END_OF_SEASON && state != CareerProgressState.POST_CAREER)
			{
				fill_offer_displays();
			}
			if(state == CareerProgressState.END_OF_SEASON)
			{
				fill_season_completion_display( m_league_id );
			}

			clear_last_track_from_tweet_manager();

			m_relation_manager.ClearIncidents();

			m_special_invite_display = null;
			m_recent_sponsors_achieved.Clear();
		}

		/// <summary>
		/// Marks the hot seat's offer as displayed, which ends its pre-event state in is_pre_event,
		/// and clears the offer displays and the new team pick flag. The hot seat is marked only
		/// when it is the concrete HotSeat type.
		/// </summary>
		void notify_ready_to_race()
		{
			reset_offer_displays();

			ICareerPlayerStateController career_player_state_controller = m_career_player_state;
			var cpsc_hs = career_player_state_controller.GetHotSeat();
			DORNEMEX.HotSeatData.HotSeat hs = cpsc_hs != null ? cpsc_hs as DORNEMEX.HotSeatData.HotSeat : null;

			if(hs != null)
			{
				hs.SetWasOfferDisplayed( true );
			}

			career_player_state_controller.NotifyReadyToRace();


			m_has_new_team_pick = false;
		}

		/// <summary>
		/// Rebuilds the upgrades for the current event; the race chassis is always the player
		/// bay's.
		/// </summary>
		void set_race_chassis( LeagueId league, int bay_idx )
		{
			update_upgrades();
		}

		LeagueId get_league_type_for_next_event()
		{
			init_validation( "LeagueTypeForNextEvent" );

			return get_current_series_manager().GetLeague();
		}

		/// <summary>
		/// Higher score first, then last name, then first name, looked up in the current league's
		/// persona list.
		/// </summary>
		int sort_relations_by_score_then_alpha( RelationDisplay a, RelationDisplay b )
		{
			if(a.score != b.score)
			{
				return b.score - a.score;
			}

			var league_id = LeagueManager.GetCurrentLeagueId();
			var data_provider = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueDataProvider( league_id );

			var driver_a = data_provider.careerPersonaList.GetById( a.personaId );
			var driver_b = data_provider.careerPersonaList.GetById( b.personaId );
			if(driver_a.lastName != driver_b.lastName)
			{
				return driver_a.lastName.CompareTo( driver_b.lastName );
			}
			return driver_a.firstName.CompareTo( driver_b.firstName );
		}

		/// <summary>
		/// Checks from the current event to the end of the schedule against the scheduler for
		/// m_league_id, and gives false once the season is finished; unlike any_hot_seats_remaining
		/// it reads the schedule, not the calendar flags.
		/// </summary>
		bool hot_seats_are_remaining( ISeasonProgress season_progress )
		{
			if(!season_progress.IsSeasonFinished())
			{
				List<SeasonEvent> schedule = season_progress.GetSeasonSchedule();
				for(int i = season_progress.GetCurrentEventIdx(); i < schedule.Count; ++i)
				{
					if(m_hot_seat_scheduler.IsEventHotSeat( schedule[i].eventInfo.id, m_league_id ))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Configures the facility once, from the team's library config, only when the player is in
		/// the league, has a team there and the facility is not yet configured.
		/// </summary>
		void config_team_facility( TeamFacility team_facility, ICareerPlayerState cps, LeagueId league )
		{
			if(cps.PlayerIsInLeague( league ) && !team_facility.IsConfigured())
			{
				var team_display = cps.GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague( league );

				if(team_display == null)
				{
					return;
				}

				var config = TeamDataLibrary.GetFacilityConfigForTeam( team_display );
				team_facility.ConfigureFacility( config );
			}
		}

		TeamFacility create_team_facility( LeagueId league )
		{
			var facility = new TeamFacility( league );
			return facility;
		}

		/// <summary>
		/// Gives every player-owned joined team the shared m_team_facility, so all owned teams
		/// point at one facility object.
		/// </summary>
		void attach_facilities_to_custom_teams( ICareerPlayerState cps, ICareerPlayerStateController cpsc )
		{
			var joined_teams = cps.GetJoinedTeams();
			for(int i = 0; i < joined_teams.Count; ++i)
			{
				if(joined_teams[i].isPlayerOwned)
				{
					cpsc.GetPlayerOwnedTeamForLeague( joined_teams[i].league ).SetFacility( m_team_facility );
				}
			}
		}

		int get_season_count()
		{
			return ((ICareerCompany)m_career_company).GetSeasonCount();
		}

		bool can_player_own_team()
		{
			return true;
		}

		bool does_player_owned_team_exist()
		{
			var team = ((ICareerPlayerStateController)m_career_player_state).GetPlayerOwnedTeamForLeague( m_league_id );
			return team != null;
		}

		/// <summary>
		/// Builds or rebuilds a season in a required order: the save is applied before the series
		/// manager is created from it, managers exist before the hot-seat data that references them
		/// is loaded, and the facility is configured after the player state has its team data. It
		/// then runs first-career setup for the intro league, creates and fills the calendar,
		/// positions it, sims past events not on the calendar, and builds offers or the season
		/// completion display. The sponsor logo hookup is yielded, so this must run as a coroutine.
		/// </summary>
		IEnumerator prepare_season( PrepareSeasonParams prepare_season_params )
		{
			m_current_week_idx = 0;

			// Loading needs both the request and stored save data; without save data the season
			// starts fresh.
			var should_load_from_save = prepare_season_params.shouldLoadFromSave && m_save != null;

			if(m_relation_manager == null)
			{
				m_relation_manager = new RelationManager();
			}

			m_incidents_this_race = new List<IncidentPacket>();
			// The season id increments on every preparation; when loading, load_from_save
			// overwrites it with the saved id.
			m_current_season_id++;

			if(prepare_season_params.shouldCreateTeamManagerAndHotSeatScheduler)
			{
				m_team_facility = create_team_facility( prepare_season_params.careerSeriesDefinition.league );
				m_paused_team_facility = null;
				m_tweet_manager = new TweetManager();
				m_has_new_team_pick = false;
			}

			if(should_load_from_save)
			{
				load_from_save();
			}

			// The old manager is dropped first, so is_activated is false until
			// prepare_season_progress stores the new one.
			m_career_series_manager = null;
			prepare_season_progress(
				prepare_season_params.careerSeriesDefinition.league,
				prepare_season_params.careerSeriesDefinition,
				should_load_from_save,
				prepare_season_params.nextSeasonVehicle
			);

			if(prepare_season_params.shouldCreateTeamManagerAndHotSeatScheduler)
			{
				m_team_manager = new TeamManager( prepare_season_params.careerSeriesDefinition.teamList );
				m_hot_seat_scheduler = new HotSeatScheduler( prepare_season_params.careerSeriesDefinition.hotSeatSchedule, prepare_season_params.careerSeriesDefinition.hotSeatList );
				m_incentive_factory = new IncentiveFactory( prepare_season_params.careerSeriesDefinition.incentiveOfferList, prepare_season_params.careerSeriesDefinition.incentivePayoutSchedule );
				m_team_pick_scheduler = new TeamPickScheduler( prepare_season_params.careerSeriesDefinition.teamPickSchedule );

				ISeasonProgress current_season_progress = m_career_series_manager.GetSeasonProgress();
				m_sponsor_manager = new SponsorManager( prepare_season_params.careerSeriesDefinition.sponsorInfoList, current_season_progress.GetSeasonSchedule() );
				m_event_payout_schedule = prepare_season_params.careerSeriesDefinition.payoutSchedule;

				m_star_manager = new StarManager( prepare_season_params.careerSeriesDefinition.starRequirements, prepare_season_params.careerSeriesDefinition.dlcStarRequirements );

				//Showcase (and Series Sponsor) Managers
				yield return m_sponsor_manager.HookUpSponsorLogos();
				m_showcase_manager = new ShowcaseManager( prepare_season_params.careerSeriesDefinition.showcaseInfoList, m_sponsor_manager );
			}

			// Need to load hot seat data after showcase_manager, but not disconnect it from ICareerPlayerState
			if(should_load_from_save)
			{
				load_hot_seats_from_save(
					m_career_player_state,
					m_hot_seat_scheduler,
					m_team_manager,
					m_incentive_factory,
					prepare_season_params.careerSeriesDefinition.incentiveList,
					m_sponsor_manager,
					m_team_facility
				);
			}

			//Facility optionally depends on team_picks which is created in ICareerPlayerState
			if(prepare_season_params.shouldCreateTeamManagerAndHotSeatScheduler)
			{
				config_team_facility( m_team_facility, m_career_player_state, prepare_season_params.careerSeriesDefinition.league );
			}

			ICareerCompany career_company = m_career_company;
			CareerProgressState current_career_progress_state = get_career_progress_state();

			// On a first career start in the intro league the player gets a player-owned team with
			// the first custom logo and the default sponsor, the career car, and an intro
			// incentive offer that is signed at once. GetIntroIncentiveIdx picks the tier signed:
			// 1 medium, 2 hard, any other value easy.
			if(current_career_progress_state == CareerProgressState.PRE_CAREER && career_company.IsIntroLeague( m_league_id ))
			{
				ICareerPlayerStateController cpsc = m_career_player_state;
				cpsc.DoFirstLeagueStartUpWork( prepare_season_params.careerSeriesDefinition.introLeague );

				var team_name = DORNEMEX.Utility.CareerProgressUtil.GetMiscCareerData().GetCustomTeamLogoList()[0].teamName;
				CustomTeamLogoId team_logo_id = DORNEMEX.Utility.CareerProgressUtil.GetMiscCareerData().GetCustomTeamLogoList()[0].id;
				var league = prepare_season_params.startLeague;
				var sponsor_id = m_sponsor_manager.GetDefaultSponsor().id;
				start_player_owned_team( team_name, team_logo_id, league, sponsor_id, true );
				var series_manager = m_career_series_manager;
				ISeasonProgress current_player_season_progress = series_manager.GetSeasonProgress();
				current_player_season_progress.SetPlayerCarAppearanceId( CarAppearanceId.CAREER_ID );

				var playerViewModel = series_manager.GetSeasonProgressPlayerViewModel();

				var incentivecreationparams = new IncentiveOfferCreationParams();
				incentivecreationparams.standingsPosition = playerViewModel.GetBracketPos();
				incentivecreationparams.incentiveOfferId = DORNEMEX.Utility.CareerProgressUtil.GetMiscCareerData().GetIntroIncentiveOffer().id;
				incentivecreationparams.leagueRank = 3; // Use the following temporarily so the first singles race's pays a full 3x

				IncentiveOffer io = m_incentive_factory.MakeIncentiveOffer( incentivecreationparams );
				cpsc.SetIncentiveOffer( io, league );

				ICareerPlayerState player = m_career_player_state;
				var intro_id_idx = DORNEMEX.Utility.CareerProgressUtil.GetMiscCareerData().GetIntroIncentiveIdx();
				var intro_incentive_id = io.easyIncentive.id;
				if(intro_id_idx == 1)
				{
					intro_incentive_id = io.mediumIncentive.id;
				}
				else if(intro_id_idx == 2)
				{
					intro_incentive_id = io.hardIncentive.id;
				}

				player.AcceptIncentiveContract( intro_incentive_id, league );
			}
			else if(is_intro_season())
			{
				ICareerPlayerState intro_cps = m_career_player_state;
				var joined_teams = intro_cps.GetJoinedTeams();
			}
			else if(is_first_season_of_alternate_series())
			{
				((ICareerPlayerStateController)m_career_player_state).AddSponsorAvailable( m_league_id, m_sponsor_manager.GetDefaultSponsor() );
			}

			create_season_week_schedule();
			create_calendar();

			// The state is sampled once before simming, so a reload into POST_EVENT keeps the
			// calendar on the race just run rather than moving to the next event.
			var ccps = get_career_progress_state();
			if(ccps == CareerProgressState.POST_EVENT || ccps == CareerProgressState.POST_RACE)
			{
				init_calendar_to_prev_event();
			}
			else
			{
				update_this_week();
			}

			// Events not on the calendar ahead of the player's next race are simulated now, with
			// the current league forced to this series.
			var next_event = get_next_event_from_season( m_career_series_manager.GetSeasonProgress() );
			if(next_event != null && !next_event_is_on_calendar( m_career_series_manager.GetSeasonProgress(), next_event ))
			{
				InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.SetCurrentLeague( prepare_season_params.careerSeriesDefinition.league );
				sim_to_next_calendar_event( m_career_series_manager );
			}

			// The week is updated again after simming, since the current event may have moved.
			if(ccps != CareerProgressState.POST_EVENT && ccps != CareerProgressState.POST_RACE)
			{
				update_this_week();
			}

			// Helps close loop holes for saving/loading in hot seats
			if(get_career_progress_state() == CareerProgressState.POST_RACE)
			{
				commit_race_results( null, false, true );
			}

			ICareerPlayerState cps = m_career_player_state;

			// Show offer if hot seat is available or player has no goals.
			if(get_career_progress_state() == CareerProgressState.PRE_EVENT)
			{
				var courrently_league = get_current_league();
				// Outside a hot seat in this league, a new random offer is created only when there
				// is neither a signed incentive nor a pending offer.
				if(!cps.PlayerIsInHotSeatLeague() || cps.GetHotSeatLeague() != courrently_league)
				{
					ICareerPlayerStateController cpsc = m_career_player_state;
					var incentive = cpsc.GetIncentive( courrently_league );
					if(incentive == null)
					{
						var curr_incentive_offer = cpsc.GetIncentiveOffer( courrently_league );
						if(curr_incentive_offer == null)
						{
							update_incentive_offer();
						}
					}
				}

				fill_offer_displays();
			}

			if(get_current_series_manager() != null)
			{
				set_league_for_next_event();

				if(should_load_from_save)
				{
					var league_for_next_event = get_current_series_manager().GetLeague();

					bool isHotSeatLeague = cps.PlayerIsInHotSeatLeague() && cps.GetHotSeatLeague() == league_for_next_event;

					bool doesPlayerOwnTeam = does_player_own_team( league_for_next_event );
				}
			}

			// Fill the season completion display if we are at end of season
			if(get_career_progress_state() == CareerProgressState.END_OF_SEASON)
			{
				var ccp = m_career_series_manager;
				var season_progress = ccp.GetSeasonProgress();

				fill_season_completion_display( m_league_id );
			}
		}

		/// <summary>
		/// Coroutine whose yielded string is the car number: a persona's number when the player
		/// drives another driver's appearance, or the custom car's number otherwise. When the
		/// custom appearance isn't cached as valid, the load operation is yielded first so it
		/// finishes before the appearance is read.
		/// </summary>
		IEnumerator get_player_car_number()
		{
			var league = LeagueManager.GetCurrentLeagueId();
			CarAppearanceId car_appearance_id = get_player_car_appearance( league );
			if(car_appearance_id != CarAppearanceId.CAREER_ID)
			{
				PersonaId driver_persona_id = CarAppearanceManager.GetPersonaForCarAppearance( car_appearance_id );
				var personas = GSProxy.gameState.GetGameDataProvider().personaList;
				var driver_persona = personas.GetById( driver_persona_id );

				yield return driver_persona.carNumberString;
			}
			else
			{
				if(CarAppearanceManager.GetCarAppearanceCachedState( car_appearance_id ) != CarAppearanceCachedState.Valid)
				{
					yield return CarAppearanceManager.LoadCarAppearance( car_appearance_id, CarAppearanceLoader.PitCrewLoadOptions.NONE );
				}
				var carAppearance = CarAppearanceManager.GetCarAppearance( car_appearance_id );
				yield return carAppearance.carNumber;
				yield break;
			}
		}

		void init_validation( string caller )
		{
		}

		/// <summary>
		/// Keeps the facility unless the player had a team during the season and has none for the
		/// next one; then a fresh facility is returned, and if the old team was player-owned its
		/// save data is parked in m_paused_team_facility for NotifyContinuePlayerOwnedTeam.
		/// Work-done flags are reset when the next-season team is player-owned.
		/// </summary>
		TeamFacility update_facilities_for_new_season( TeamFacility facility, LeagueId league )
		{
			ICareerPlayerState ccp = m_career_player_state;
			var team_during_season = ccp.GetTeamDuringSeasonCompletelyIgnoringPassedInLeague( league );
			var team_for_next_season = ccp.GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague( league );

			if(team_for_next_season != null && team_for_next_season.isPlayerOwned)
			{
				facility.ResetWorkDone();
			}

			if(team_during_season != null && team_for_next_season == null)
			{
				if(team_during_season.isPlayerOwned)
				{
					m_paused_team_facility = m_team_facility.GetSaveData();
				}
				return new TeamFacility( league );
			}

			return facility;
		}

		/// <summary>
		/// Returns a fixed label when there is no series manager, otherwise the track of the
		/// current event.
		/// </summary>
		string get_next_track_name()
		{
			var series_manager = get_current_series_manager();
			if(series_manager == null)
			{
				return "Post Season";
			}

			ISeasonProgress season_progress = series_manager.GetSeasonProgress();
			var schedule = season_progress.GetSeasonSchedule();
			var next_track = schedule[season_progress.GetCurrentEventIdx()];
			return next_track.eventInfo.track.trackName;
		}

		/// <summary>
		/// False without a series manager or once the season is finished, so the current index is
		/// read only while it is valid.
		/// </summary>
		bool is_next_race_showcase()
		{
			var series_manager = get_current_series_manager();
			if(series_manager == null)
			{
				return false;
			}

			ISeasonProgress season_progress = series_manager.GetSeasonProgress();
			if(season_progress.IsSeasonFinished())
			{
				return false;
			}
			var event_idx = season_progress.GetCurrentEventIdx();
			var schedule = season_progress.GetSeasonSchedule();

			return schedule[event_idx].showcase != null;
		}

		/// <summary>
		/// Empty pick slots and picks the team manager can't find are skipped, so the list can be
		/// shorter than the picks.
		/// </summary>
		List<TeamContractDisplay> get_team_contracts( LeagueId league )
		{
			ICareerPlayerStateController cpsc = m_career_player_state;
			var team_picks = cpsc.GetTeamPicks( league );

			var team_displays = new List<TeamContractDisplay>();
			for(int i = 0; i < team_picks.Count; ++i)
			{
				if(team_picks[i] == null)
				{
					continue;
				}

				var team = m_team_manager.FindTeamByIdAndLeague( team_picks[i] );
				if(team != null)
				{
					var team_display = new TeamContractDisplay();

					team_display.team = new TeamDisplay( team, m_sponsor_manager.GetSponsorByTeam( team ) );
					team_displays.Add( team_display );
				}
			}

			return team_displays;
		}

		/// <summary>
		/// Sponsor eligibility uses position 999 when the player has no team in the league (the
		/// during-season team in POST_SEASON), 0 when the player is in a league earlier in the
		/// order, and the bracket position otherwise. The signable sponsors are sorted by rank
		/// descending and the first is returned, so at least one must be signable.
		/// </summary>
		SponsorId find_highest_ranked_available_sponsor( LeagueId league )
		{
			var season_progress_player_view_model = m_career_series_manager.GetSeasonProgressPlayerViewModel();

			ICareerPlayerState cps = m_career_player_state;
			bool is_higher = is_in_higher_league( league, cps );
			var curr_pos = get_career_progress_state() == CareerProgressState.POST_SEASON ?
				cps.GetTeamDuringSeasonCompletelyIgnoringPassedInLeague( league ) != null :
				cps.PlayerIsInLeague( league );

			int pos = curr_pos ? season_progress_player_view_model.GetBracketPos() : 999;
			if(is_higher)
			{
				pos = 0;
			}

			int rep = m_relation_manager.CalcReputation();
			int curr_fan_count = cps.GetFans();

			List<ISponsorInfo> all_sponsors = m_sponsor_manager.GetSignableSponsors( pos, curr_fan_count, rep );
			all_sponsors.Sort( ( ISponsorInfo a, ISponsorInfo b ) => { return b.rank - a.rank; } );

			return all_sponsors[0].id;
		}

		/// <summary>
		/// Three cases in priority: post-season uses the next-season team, giving the career car if
		/// it is player-owned, otherwise the chosen next-season car, and null without a team; a hot
		/// seat in this league uses the hot seat's car, null if none is active; otherwise the
		/// season's player car appearance.
		/// </summary>
		CarAppearanceId get_player_car_appearance( LeagueId league )
		{
			ICareerPlayerState cps = m_career_player_state;

			// We are dealing with post season
			if(get_career_progress_state() == CareerProgressState.POST_SEASON)
			{
				var team_display = cps.GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague( league );
				if(team_display != null)
				{
					if(team_display.isPlayerOwned)
					{
						return CarAppearanceId.CAREER_ID;
					}
					return ((ICareerPlayerStateController)m_career_player_state).GetNextSeasonCar( league );
				}
				return null;
			}

			// Dealing with a hot seat
			if(cps.PlayerIsInHotSeatLeague() && cps.GetHotSeatLeague() == league)
			{
				var hot_seat = cps.GetActiveHotSeat();
				if(hot_seat == null)
				{
					return null;
				}
				return hot_seat.carToDrive;
			}

			// Dealing with a normal season
			var car_appearance_id = ((ISeasonProgress)m_career_series_manager.GetSeasonProgress()).GetPlayerCarAppearanceId();
			return car_appearance_id;
		}

		/// <summary>
		/// True only right after an event (POST_EVENT), outside a hot seat in the current league,
		/// when the view model reports the player just made the playoffs.
		/// </summary>
		bool just_made_the_playoffs()
		{
			var series_manager = get_current_series_manager();
			if(series_manager == null)
			{
				return false;
			}

			ICareerPlayerState cps = m_career_player_state;

			if(cps.PlayerIsInHotSeatLeague() && cps.GetHotSeatLeague() == get_current_league())
			{
				return false;
			}

			var csm = series_manager;
			var season_progress_player_view_model = csm.GetSeasonProgressPlayerViewModel();

			var current_state = get_career_progress_state();
			return current_state == CareerProgressState.POST_EVENT &&
				season_progress_player_view_model.JustMadePlayoffs();
		}

		/// <summary>
		/// Creates a player-owned team with its startup sponsor and a freshly configured facility
		/// stocked with either the league's intro race parts or the new-team starting parts, each
		/// bought and installed in the player bay. Outside the intro the signing bonus is credited
		/// and, unless m_league_id is the company's intro league, the start-up cost is removed.
		/// m_team_facility is replaced only at the end, and a new star display is always produced
		/// because check_for_new_star gets null.
		/// </summary>
		void start_player_owned_team( string team_name, CustomTeamLogoId team_logo_id, LeagueId league, SponsorId sponsor_id, bool is_intro )
		{
			ISponsorInfo sponsor = m_sponsor_manager.GetSponsor( sponsor_id );
			SponsorDisplay startup_sponsor = new SponsorDisplay(
				sponsor,
				m_sponsor_manager.GetLogo( sponsor.id )
			);

			PlayerOwnedTeam pot = new PlayerOwnedTeam( team_name, team_logo_id, league, startup_sponsor );
			var facility = m_team_facility;
			facility = new TeamFacility( league );
			facility.ConfigureFacility( TeamFacility.CreatePlayerOwnedConfig( league ) );
			facility.RefreshPartsPool();
			var player_bay_idx = facility.GetPlayerBayIdx();

			if(is_intro)
			{
				CarPartInfo[] intro_race_car_parts = TeamDataLibrary.GetIntroRaceCarParts( m_league_id );
				for(int i = 0; i < intro_race_car_parts.Length; i++)
				{
					facility.PurchasePart( player_bay_idx, intro_race_car_parts[i].id );
					facility.AssignCarPart( player_bay_idx, intro_race_car_parts[i].partType, intro_race_car_parts[i].id );
				}
			}
			else
			{
				foreach(PurchasableCarPart p in TeamFacility.GetNewTeamStartingCarParts( league ))
				{
					var cp = p.carPart;
					facility.PurchasePart( player_bay_idx, cp.id );
					facility.AssignCarPart( player_bay_idx, cp.partType, cp.id );
				}
			}

			pot.SetFacility( facility );

			ICareerPlayerStateController cpsc = m_career_player_state;
			cpsc.SetPlayerOwnedTeamForLeague( pot, league );
			cpsc.ActivatePlayerOwnedTeamForLeague( league );

			var cps = m_career_player_state;
			if(!is_intro)
			{
				cpsc.AddMoney( league, TransactionCategory.SPONSORS, startup_sponsor.signingBonus, "Signing Bonus" );
			}
			var td = TeamDataLibrary.GetStaticDataByLeague( league );

			int team_purchase_cost = get_team_purchase_cost( league );

			ICareerCompany career_company = m_career_company;
			if(!is_intro && !career_company.IsIntroLeague( m_league_id ))
			{
				cpsc.RemoveMoney( league, TransactionCategory.TEAM_COSTS, team_purchase_cost, "Start-up Cost" );
			}

			m_team_facility = facility;

			check_for_new_star( null );
		}

		/// <summary>
		/// Sums either the current or the maximum performance skill of the installed parts,
		/// skipping wings in wingless leagues.
		/// </summary>
		int calculate_performance( LeagueId league, int bay_idx, bool current )
		{
			var installed_parts = m_team_facility.GetInstalledCarParts( bay_idx );
			int performance = 0;
			for(int i = 0; i < installed_parts.Count; ++i)
			{
				if(installed_parts[i].GetPartType() != TeamDepartmentType.TDT_WINGS || league_chassis_has_wings( league ))
				{
					performance += current ? installed_parts[i].GetPerformanceSkill() : installed_parts[i].GetMaxPerformanceSkill();
				}
			}

			return performance;
		}

		/// <summary>
		/// Null when the event is not in the season's schedule or has no showcase.
		/// </summary>
		ShowcaseId get_showcase_id_for_event( EventId event_id )
		{
			ISeasonProgress sps = m_career_series_manager.GetSeasonProgress();
			var schedule = sps.GetSeasonSchedule();
			var see = schedule.Find( ( SeasonEvent s ) => s.eventInfo.id == event_id );
			if(see == null)
			{
				return null;
			}
			else if(see.showcase == null)
			{
				return null;
			}

			return see.showcase.id;
		}

		bool is_event_showcase( LeagueId league, EventId event_id )
		{
			ShowcaseId sc_id = get_showcase_id_for_event( event_id );
			return sc_id != null;
		}

		/// <summary>
		/// Stars are 0 with no star manager, in the intro season, in another series' first season
		/// or with no facility; otherwise the star manager scores the current values against the
		/// standard or DLC requirements.
		/// </summary>
		int calc_current_stars( bool is_standard )
		{
			if(m_star_manager == null)
			{
				return 0;
			}

			if(is_intro_season())
			{
				return 0;
			}
			if(is_first_season_of_alternate_series())
			{
				return 0;
			}
			if(m_team_facility == null)
			{
				return 0;
			}

			return m_star_manager.CalcStars( get_current_star_values( is_standard ), is_standard );
		}

		/// <summary>
		/// Empty values unless a configured facility and a player-owned team in m_league_id exist;
		/// the last argument turns is_standard into the DLC flag.
		/// </summary>
		StarDisplay get_current_star_values( bool is_standard )
		{
			if(m_star_manager == null)
			{
				return new StarDisplay();
			}

			ICareerPlayerState cps = m_career_player_state;
			if(m_team_facility == null || !m_team_facility.IsConfigured() || !does_player_owned_team_exist())
			{
				return new StarDisplay();
			}

			return m_star_manager.GetCurrentValues( m_league_id, m_career_company, cps.GetFans(), m_team_facility, !is_standard );
		}

		/// <summary>
		/// Null instead of a requirement where calc_current_stars gives 0 for the same season
		/// reasons.
		/// </summary>
		StarDisplay find_current_star_requirement( bool is_standard )
		{
			if(m_star_manager == null)
			{
				return null;
			}

			if(is_intro_season())
			{
				return null;
			}
			if(is_first_season_of_alternate_series())
			{
				return null;
			}

			return m_star_manager.FindCurrentStarRequirements( get_current_star_values( is_standard ), is_standard );
		}

		/// <summary>
		/// Compares star counts against a summary taken before an action; a rise in either standard
		/// or DLC stars, or no start summary at all, stores a NewStarAwardedDisplay that
		/// GetNewStarAwardedDisplay hands out once. Reaching the maximum standard stars sends the
		/// five-star award, but only when a start summary exists.
		/// </summary>
		void check_for_new_star( StarSummaryDisplay start_summary )
		{
			var current_stars = calc_current_stars( true );
			var current_dlc_stars = calc_current_stars( false );
			if(start_summary == null || current_stars > start_summary.currentStars || current_dlc_stars > start_summary.currentDLCStars)
			{
				StarSummaryDisplay end_summary = create_star_summary_display();
				m_new_star_display = new NewStarAwardedDisplay( start_summary, end_summary );
			}

			if(start_summary != null && current_stars == start_summary.maxStars)
			{
				AwardManager.NotifyLeagueAwardCompleted( LeagueAwardCategory.CAREER_FIVE_STARS, m_league_id );
			}
		}

		/// <summary>
		/// Snapshot taken before and after actions to detect new stars; m_star_manager must exist
		/// for the maximum counts. hasUnlockedDLC is true when the default schedule holds an
		/// unlocked DLC event.
		/// </summary>
		StarSummaryDisplay create_star_summary_display()
		{
			StarSummaryDisplay summary = new StarSummaryDisplay
			{
				hasUnlockedDLC = check_dlc_tracks( has_unlocked_dlc ),
				currentStars = calc_current_stars( true ),
				currentDLCStars = calc_current_stars( false ),
				currentValues = get_current_star_values( true ),
				currentDLCValues = get_current_star_values( false ),
				leagueId = m_league_id,
				requirements = find_current_star_requirement( true ),
				dlcRequirements = find_current_star_requirement( false ),
				maxStars = m_star_manager.GetMaxStars(),
				maxDLCStars = m_star_manager.GetMaxDLCStars(),
				isLocked = !m_career_started
			};
			return summary;
		}

		/// <summary>
		/// Any event outside the base set counts as DLC.
		/// </summary>
		bool is_dlc( IEventInfo event_info )
		{
			return !EventUtil.IsEventFromBaseSet( event_info );
		}

		bool has_available_dlc( IEventInfo event_info )
		{
			return is_dlc( event_info );
		}


		bool has_unlocked_dlc( IEventInfo event_info )
		{
			return is_dlc( event_info ) && EventUtil.IsEventUnlocked( event_info );
		}

		bool has_locked_dlc( IEventInfo event_info )
		{
			return is_dlc( event_info ) && !EventUtil.IsEventUnlocked( event_info );
		}

		/// <summary>
		/// Applies the check to every event of the league's default season schedule, not the
		/// current season's, returning true on the first match. Returns false before the career
		/// starts or without a series manager or season progress.
		/// </summary>
		bool check_dlc_tracks( Func<IEventInfo, bool> dlc_check )
		{
			if(!m_career_started)
			{
				return false;
			}

			CareerSeriesManager csm = get_current_series_manager();

			if(csm == null)
			{
				return false;
			}

			ISeasonProgress season_progress = csm.GetSeasonProgress();
			if(season_progress == null)
			{
				return false;
			}

			var schedule = season_progress.GetSeasonSchedule();
			var season_info = season_progress.GetSeasonInfo();
			var data_provider = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueDataProvider( season_info.leagueType );
			var default_season_info = CareerProgressUtil.GetDefaultSeasonInfo( m_league_id );
			var schedules = ((ISeasonSchedule)default_season_info).seasonEventList;
			var default_schedule = schedules;
			for(int i = 0; i < default_schedule.Count; i++)
			{
				var ei = default_schedule[i].eventInfo;
				if(dlc_check( ei ))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Snapshot for saves and menus. Performance data is filled only for a configured facility
		/// with a player-owned team, otherwise zeros. The event number is the 1-based current
		/// index, and season stats are added except in POST_SEASON, with finishPosition overwritten
		/// by the bracket position.
		/// </summary>
		CareerProgressSummary create_career_progress_summary()
		{
			var series_manager = get_current_series_manager();
			ISeasonProgress season_progress = series_manager.GetSeasonProgress();
			var curr_season_progress = season_progress.GetSeasonSchedule().Count;
			int bracket_pos = series_manager.GetSeasonProgressPlayerViewModel().GetBracketPos();
			int modified_fan_count = ((ICareerPlayerState)m_career_player_state).GetFans();

			var league = LeagueManager.GetCurrentLeagueId();
			var bay_idx = m_team_facility.GetPlayerBayIdx();

			CarPerformanceDisplayPacket packet = null;

			if(m_team_facility != null && m_team_facility.IsConfigured() && does_player_owned_team_exist())
			{
				int display_performance = m_team_facility != null ? calculate_performance( league, bay_idx, true ) : 0;
				int performance = m_team_facility != null ? calculate_performance( league, bay_idx, false ) : 0;
				int max_performance = m_team_facility != null ? m_team_facility.CalculateMaxPossiblePerformance( league, bay_idx ) : 0;
				int max_purchased_performance = m_team_facility != null ? m_team_facility.CalculateMaxPurchasedPerformance( league, bay_idx ) : 0;

				packet = new CarPerformanceDisplayPacket( display_performance, performance, max_performance, max_purchased_performance );
			}
			else
			{
				packet = new CarPerformanceDisplayPacket( 0, 0, 0, 0 );
			}

			bool hasTeam = does_player_owned_team_exist();

			var summary = new CareerProgressSummary
			(
				m_league_id,
				curr_season_progress,
				season_progress.GetCurrentEventIdx() + 1,
				calc_current_stars( true ),
				find_current_star_requirement( true ),
				calc_current_stars( false ),
				find_current_star_requirement( false ),
				is_post_season(),
				get_next_track_name(),
				bracket_pos,
				modified_fan_count,
				is_next_race_showcase(),
				packet,
				hasTeam
			);

			var career_progress_state = get_career_progress_state();
			summary.recentCareerProgressState = career_progress_state;
			if(career_progress_state != CareerProgressState.POST_SEASON)
			{
				summary.currentSeasonStats = m_career_series_manager.GetSeasonProgress().CalcPlayerSeasonStats();
				summary.currentSeasonStats.finishPosition = bracket_pos;
			}

			return summary;
		}

		void log_career_player_state()
		{
			ICareerPlayerState cps = m_career_player_state;
			string message = "--- Player Rank ---\n";
			LeagueManager.ForAllValidLeagues( ( LeagueId league ) =>
			{
				message += string.Format( "Player is in {0}: {1}, rank: {2}", league, cps.PlayerIsInLeague( league ), cps.GetPlayerRank( league ) );
				message += "\n";
				if(cps.PlayerIsInHotSeatLeague() && cps.GetHotSeatLeague() == league)
				{
					message += string.Format( "   Player is in {0} Hot Seat.\n", league );
					return;
				}
				if(cps.PlayerIsInLeague( league ))
				{
					var team = cps.GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague( league );
					message += string.Format( "   Player is on {0}\n", team == null ? "NULL" : team.teamName );
				}
			} );
		}

		void log_team_picks()
		{
			ICareerPlayerStateController cpsc = m_career_player_state;
			string message = "--- Team Picks ---\n";
			LeagueManager.ForAllValidLeagues( ( LeagueId league ) =>
			{
				List<TeamId> team_picks = cpsc.GetTeamPicks( league );
				if(team_picks == null || team_picks.Count <= 0)
				{
					message += string.Format( "{0}: Has 0 picks.\n", league );
					return;
				}
				message += string.Format( "{0}: Has {1} picks.\n", league, team_picks.Count );
				for(int i = 0; i < team_picks.Count; ++i)
				{
					TeamId team_id = team_picks[i];
					message += string.Format( "   {0}. {1}\n", i, team_id == null ? "EMPTY" : team_id.ToString() );
				}
			} );
		}

		#region ICareerProgress
		/// <summary>
		/// Starts a career session: resets the UI car to the career appearance, stores the company,
		/// activates the player state with the wallet and creates a new manager team, then prepares
		/// the season with loading and full manager creation. The definition's intro league becomes
		/// the start league. Must run to completion as a coroutine before other calls.
		/// </summary>
		public IEnumerator Activate( CareerSeriesDefinition career_series_definition, CareerCompany career_company, IWallet wallet, TutorialManager tutorial_manager )
		{
			//clear the save asset bundle, character is activate before CareerProgress::Activate and CareerProgress::Deactivate for KnockOut and Playoffs Logic that affect the asset bundle
			yield return UICar.SetCarAppearance( CarAppearanceId.CAREER_ID, null );
			m_career_company = career_company;

			m_career_player_state.Activate( wallet );
			m_tutorial_manager = tutorial_manager;

			m_company_manager_team = new CompanyManagerTeam();

			var season_progress_params = new PrepareSeasonParams()
			{
				careerSeriesDefinition = career_series_definition,
				shouldLoadFromSave = true,
				shouldCreateTeamManagerAndHotSeatScheduler = true,
				nextSeasonVehicle = null,

				startLeague = career_series_definition.introLeague
			};

			m_has_seen_series_intro = false;

			m_recent_sponsors_achieved = new List<RecentlyEarnedSponsor>();

			yield return prepare_season( season_progress_params );
		}

		/// <summary>
		/// Drops all session state so the next Activate starts clean: the player state is replaced
		/// by a new instance, the week index goes to -1 and every display and manager reference is
		/// cleared. The sponsor manager is cleaned up before release, so this expects an activated
		/// object.
		/// </summary>
		public void Deactivate()
		{
			var cps_tmp = get_career_progress_state();

			disconnect_view_models();

			m_career_company = null;

			m_career_series_manager = null;

			m_team_manager = null;
			m_hot_seat_scheduler = null;
			m_relation_manager = null;
			reset_offer_displays();
			reset_result_displays();
			m_career_player_state = new CareerPlayerState();
			m_season_weeks = null;
			m_current_week_idx = -1;
			m_incentive_factory = null;
			m_upgrades = null;
			m_sim_result_display = null;
			m_race_result_display = null;
			m_hot_seat_result_display = null;
			m_incentive_result_display = null;
			m_special_invite_display = null;
			m_new_star_display = null;
			m_offer = null;
			m_hot_seat_offer_display = null;
			m_incentive_offer_display = null;
			m_season_completion_display = null;
			m_upgrades = null;
			m_incidents_this_race = null;
			m_team_facility = null;
			m_paused_team_facility = null;
			m_sponsor_manager.CleanUp();
			m_sponsor_manager = null;
			m_tweet_manager = null;
			m_team_pick_scheduler = null;
			m_has_new_team_pick = false;
			m_has_seen_series_intro = false;
			m_recent_sponsors_achieved = null;
			m_star_manager = null;
			m_company_manager_team = null;
		}

		public bool IsActivated()
		{
			return is_activated();
		}

		public LeagueId GetLeague()
		{
			return m_league_id;
		}

		public SeasonProgress GetSeasonProgress()
		{
			return m_career_series_manager.GetSeasonProgress();
		}

		public ISeasonProgress GetCurrentSeasonProgress()
		{
			init_validation( "SeasonProgress" );
			return get_current_series_manager().GetSeasonProgress();
		}

		public ISeasonProgressViewModel GetCurrentSeasonProgressViewModel()
		{
			init_validation( "SeasonProgressViewModel" );
			return get_current_series_manager().GetSeasonProgressViewModel();
		}

		public ISeasonProgressPlayerViewModel GetCurrentSeasonProgressPlayerViewModel()
		{
			init_validation( "SeasonProgressPlayerViewModel" );
			return get_current_series_manager().GetSeasonProgressPlayerViewModel();
		}

		public IUpgradeCollection GetUpgrades()
		{
			return m_upgrades;
		}

		public int GetCurrentSeasonId()
		{
			return m_current_season_id;
		}

		/// <summary>
		/// Career-started gates saving, summaries and DLC checks; NotifyStartNewSeason also sets
		/// it.
		/// </summary>
		public void NotifyCareerStart()
		{
			m_career_started = true;
		}

		/// <summary>
		/// Fixed draft configuration returned for any persona.
		/// </summary>
		public PhysType.DraftBuddyConfiguration GetDraftBuddyConfiguration(PersonaId persona_id )
		{
			return new PhysType.DraftBuddyConfiguration
			{
				vs_player_active_t = 0.0f,
				vs_player_inactive_t = 600.0f
			};
		}

		/// <summary>
		/// Uses the live flag while a season is prepared, otherwise the stored save's flag, or
		/// false without a save.
		/// </summary>
		public bool GetHasSeenIntro()
		{
			if(m_career_series_manager != null)
			return m_has_seen_series_intro;
			if(m_save == null)
				return false;
			return m_save.hasSeenSeriesIntro;
		}

		/// <summary>
		/// In the first counted season (a count of 0 or less) every part of a configured facility
		/// is repaired, wings only in wing leagues, and the intro league's owned team is deleted.
		/// It then clears season displays and the new pick flag, makes sure the league has at least
		/// one sponsor, notifies the player state and forgets the last tweeted track.
		/// </summary>
		public void NotifyStartPostSeason()
		{
			ICareerPlayerStateController cps = m_career_player_state;

			if(get_season_count() <= 0)
			{
				var facility = m_team_facility;
				if(facility != null && facility.IsConfigured())
				{
					int player_bay_idx = facility.GetPlayerBayIdx();
					for(var department_type = TeamDepartmentType.TDT_ENGINE; department_type < TeamDepartmentType.TDT_MAX; department_type++)
					{
						bool chassis_has_wings =
							LeagueManager.GetCurrentLeagueInfo().chassisInfo.GetCareerData().HasWing();
						if(!(department_type == TeamDepartmentType.TDT_WINGS) || chassis_has_wings)
						{
							facility.RepairPart( player_bay_idx, department_type );
						}
					}

					ICareerCompany career_company = m_career_company;
					if(career_company.IsIntroLeague( m_league_id ))
					{
						// Run for single player, but not in career tutorial
						cps.DeletePlayerOwnedTeamForLeague( m_league_id );
					}
				}
			}

			m_special_invite_display = null;
			m_season_completion_display = null;
			m_has_new_team_pick = false;

			add_missing_owned_team_sponsors();

			if(cps.GetSponsorsAvailable( m_league_id ).Count <= 0)
			{
				cps.AddSponsorAvailable( m_league_id, m_sponsor_manager.GetDefaultSponsor() );
			}

			cps.NotifyStartPostSeason();

			clear_last_track_from_tweet_manager();
		}

		public ProductiveCoroutine<string> GetUpdateCarNum()
		{
			return new ProductiveCoroutine<string>( get_player_car_number() );
		}

		public void NotifyStartPlayerOwnedTeam( string team_name, CustomTeamLogoId team_logo_id, LeagueId league, SponsorId sponsor_id )
		{
			start_player_owned_team( team_name, team_logo_id, league, sponsor_id, false );
		}

		/// <summary>
		/// Resumes an owned team: a parked facility from update_facilities_for_new_season is
		/// restored into a new facility and cleared, the team gets that facility and a new sponsor
		/// display named by the player state, and the signing bonus is paid. The player must
		/// already have an owned team in the league.
		/// </summary>
		public void NotifyContinuePlayerOwnedTeam( LeagueId league, SponsorId sponsor_id )
		{
			var paused_team_facility = m_paused_team_facility;
			if(paused_team_facility != null)
			{
				m_team_facility = new TeamFacility( league );
				m_team_facility.NotifyLoad( paused_team_facility );
				m_paused_team_facility = null;
			}

			ICareerPlayerStateController cpsc = m_career_player_state;
			PlayerOwnedTeam pot = cpsc.GetPlayerOwnedTeamForLeague( league );
			pot.SetFacility( m_team_facility );

			SponsorDisplay sd = new SponsorDisplay(
				m_sponsor_manager.GetSponsor( sponsor_id ),
				m_sponsor_manager.GetLogo( sponsor_id )
			);
			sd.name = cpsc.GetSponsorName( league );

			pot.sponsor = sd;
			cpsc.ActivatePlayerOwnedTeamForLeague( league );
			cpsc.AddMoney( league, TransactionCategory.SPONSORS, sd.signingBonus, "Signing Bonus" );

			AwardManager.NotifyLeagueAwardCompleted( LeagueAwardCategory.CAREER_SIGN, pot.league );
		}

		/// <summary>
		/// The team step is offered when the league is unlocked and the player owns a team, the
		/// league is the intro league, or the player can afford the team purchase cost; otherwise
		/// the post-season goes straight to complete.
		/// </summary>
		public PostSeasonStatus CreatePostSeasonStatus( LeagueId league_id )
		{
			var post_season_status = new PostSeasonStatus
			{
				league = league_id
			};

			ICareerPlayerState cps = m_career_player_state;

			bool company_is_intro_league = ((ICareerCompany)m_career_company).IsIntroLeague( league_id );
			bool player_has_enough_money = cps.GetMoney() >= get_team_purchase_cost( league_id );

			var league_manager_instance = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance;
			bool league_is_unlocked = league_manager_instance.LeagueIsUnlocked( league_id );
			bool player_own_team = does_player_owned_team_exist();
			bool can_view_league = league_is_unlocked && ((player_own_team) || (company_is_intro_league || player_has_enough_money));

			post_season_status.state = can_view_league ? PostSeasonState.PSS_TEAM : PostSeasonState.PSS_COMPLETE;

			return post_season_status;
		}

		/// <summary>
		/// Advances to the next season of m_league_id: the facility is updated before the season is
		/// prepared without rebuilding managers, the next-season car defaults to the career car,
		/// and relations are notified only when the facility is configured.
		/// </summary>
		public IEnumerator NotifyStartNewSeason( SeasonId season_id )
		{
			m_career_started = true;

			var current_season_definition = GSProxy.gameState.GetCareerSeriesDefinition( m_league_id, season_id );
			m_team_facility = update_facilities_for_new_season( m_team_facility, current_season_definition.league );

			ICareerPlayerStateController cps = m_career_player_state;
			CarAppearanceId next_season_vehicle_id = cps.GetNextSeasonCar( current_season_definition.league );
			if(next_season_vehicle_id == null)
			{
				next_season_vehicle_id = CarAppearanceId.CAREER_ID;
			}

			cps.NotifyStartNewSeason();

			var season_progress_params = new PrepareSeasonParams()
			{
				careerSeriesDefinition = current_season_definition,
				shouldLoadFromSave = false,
				shouldCreateTeamManagerAndHotSeatScheduler = false,
				nextSeasonVehicle = next_season_vehicle_id
			};
			yield return prepare_season( season_progress_params );

			if(m_team_facility.IsConfigured())
			{
				m_relation_manager.NotifyStartNewSeason( m_career_series_manager.GetSeasonProgress() );
			}
		}

		public StarSummaryDisplay CalcStarSummary()
		{
			StarSummaryDisplay ret = create_star_summary_display();
			return ret;
		}

		/// <summary>
		/// Without a save or before the career starts, returns a placeholder marked as post-season
		/// with empty values. In POST_SEASON it returns the summary stored by the last GetSaveData,
		/// otherwise a live one.
		/// </summary>
		CareerProgressSummary ICareerProgress.GetSummary() 
		{
			if(m_save == null || !m_career_started)
			{

				var summaryy = new CareerProgressSummary
				(
					m_league_id,
					0,
					0,
					0,
					null,
					0,
					null,
					true,
					"",
					0,
					0,
					false,
					null,
					false
				);
				return summaryy;
			}

			CareerProgressState state = get_career_progress_state();
			if(state != CareerProgressState.POST_SEASON)
			{
				return create_career_progress_summary();
			}

			return m_save.summary;
		}

		CareerProgressState ICareerProgress.GetCurrentState()
		{
			return get_career_progress_state();
		}

		bool ICareerProgress.IsCareerInProgress()
		{
			return is_career_in_progress();
		}

		ISeasonProgress ICareerProgress.GetSeasonProgressByLeague( LeagueId league_type )
		{
			init_validation( "SeasonProgress" );
			return m_career_series_manager.GetSeasonProgress();
		}

		ISeasonProgressViewModel ICareerProgress.GetSeasonProgressViewModelByLeague( LeagueId league_type )
		{
			init_validation( "SeasonProgressViewModel" );
			return m_career_series_manager.GetSeasonProgressViewModel();
		}

		ISeasonProgressPlayerViewModel ICareerProgress.GetSeasonProgressPlayerViewModelByLeague( LeagueId league_type )
		{
			init_validation( "SeasonProgressPlayerViewModel" );

			if(m_career_series_manager == null)
			{
				return null;
			}
			return m_career_series_manager.GetSeasonProgressPlayerViewModel();
		}

		int ICareerProgress.CalcEventPayoutBasedOnFinishPosition( SeasonEvent sei, int finish_position, int total_racers )
		{
			return calc_event_payout_based_on_finish_position( m_event_payout_schedule, sei.winningsValue, finish_position, total_racers );
		}

		/// <summary>
		/// Counts seasons for m_league_id; true when exactly one is recorded.
		/// </summary>
		bool ICareerProgress.IsFirstFullSeason( LeagueId league )
		{
			return ((ICareerCompany)m_career_company).GetSeasonCountByLeague( m_league_id ) == 1;
		}

		LeagueId ICareerProgress.GetLeagueTypeForNextEvent()
		{
			return get_league_type_for_next_event();
		}

		/// <summary>
		/// Invalid without a series manager or before the first event, otherwise the season's
		/// league.
		/// </summary>
		LeagueId ICareerProgress.GetLeagueTypeForPreviousEvent()
		{
			var series_manager = get_current_series_manager();
			if(series_manager == null)
			{
				return LeagueId.Invalid;
			}
			if(series_manager.GetSeasonProgress().GetCurrentEventIdx() == 0)
			{
				return LeagueId.Invalid;
			}
			return get_series_manager_for_prev_event().GetSeasonProgress().GetSeasonInfo().leagueType;
		}

		bool ICareerProgress.ArePlayoffsActiveForAnySeason()
		{
			init_validation( "SeasonProgress" );
			return are_playoffs_active_for_season( m_career_series_manager );
		}

		/// <summary>
		/// highestLeague is chosen by league priority among leagues where the player's rank is
		/// positive. The part count comes from the facility when the player is on a team in the
		/// current league; in a hot seat it is 0.
		/// </summary>
		CareerStatusPacket ICareerProgress.GetCareerStatusPacket()
		{
			CareerStatusPacket pack = new CareerStatusPacket();

			ICareerPlayerState cps = m_career_player_state;
			ICareerPlayerStateController cpsc = m_career_player_state;

			pack.currentLeague = LeagueManager.GetCurrentLeagueId();

			var rankList = new LeagueBundle<bool>();
			rankList.SetForEachLeague( ( LeagueId l ) => { return cps.GetPlayerRank( l ) > 0; } );
			pack.highestLeague = rankList.GetLeagueByPriority( ( rl ) => { return rl; } );

			var ccp_tmp = cps.GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague( pack.currentLeague );
			bool is_on_team = ccp_tmp != null;
			bool hotseat_race = cps.PlayerIsInHotSeatLeague() && cps.GetHotSeatLeague() == pack.currentLeague;
			var hotseat = cpsc.GetHotSeat();
			pack.hasGarage = is_on_team && ccp_tmp.isPlayerOwned;
			if(is_on_team)
			{
				pack.numCarParts = m_team_facility.GetAllCarParts( m_team_facility.GetPlayerBayIdx() ).Length;
			}
			else if(hotseat_race)
			{
				pack.numCarParts = hotseat != null ? 0 : 0;
			}

			return pack;
		}

		/// <summary>
		/// Simulates every remaining race without displays under this manager's league override,
		/// then restores the previous override the same way sim_to_next_calendar_event does.
		/// </summary>
		void ICareerProgress.AbandonSeason()
		{
			var prev_override_league = m_current_event_league_override;
			if(should_override_current_league())
			{
				clear_current_event_league_override();
			}

			override_current_series_manager( m_career_series_manager.GetLeague() );
			var season_progress = m_career_series_manager.GetSeasonProgress();

			while(!season_progress.IsSeasonFinished())
			{
				sim_race( false, false );
			}

			clear_current_event_league_override();
			if(m_current_event_league_override != prev_override_league)
			{
				override_current_series_manager( prev_override_league );
			}
		}

		void ICareerProgress.NotifyEventComplete()
		{
			notify_event_complete();
		}



		void ICareerProgress.NotifyReadyToRace()
		{
			notify_ready_to_race();
		}

		void ICareerProgress.NotifyPreSeasonComplete()
		{
			update_incentive_offer();
			fill_offer_displays();
		}

		void ICareerProgress.CheckForPostseasonAchievements()
		{
			check_post_season_awards();
		}

		void ICareerProgress.SimRace()
		{
			sim_race( true, true );
		}

		/// <summary>
		/// True when the player is in m_league_id, or today's calendar day is a hot seat in the
		/// player's hot-seat league. After the season the week has no days, so only league
		/// membership counts.
		/// </summary>
		bool ICareerProgress.IsPlayerInRace()
		{
			ICareerPlayerState cps = m_career_player_state;
			bool player_is_in_league = cps.PlayerIsInLeague( m_league_id );

			bool player_is_in_event = false;
			if(m_current_week.days != null)
			{
				var current_day = m_current_week.days[(int)m_current_day];
				var league_type = current_day.eventsLeague;
				bool player_is_in_hot_seat_league = cps.PlayerIsInHotSeatLeague() ? cps.GetHotSeatLeague() == league_type : false;
				player_is_in_event = current_day.isHotSeat && player_is_in_hot_seat_league;
			}

			return player_is_in_league || player_is_in_event;
		}

		DayOfWeek ICareerProgress.GetCurrentDay()
		{
			return m_current_day;
		}

		/// <summary>
		/// 1-based; gives 0 after the season, when the index is -1.
		/// </summary>
		int ICareerProgress.GetCurrentWeek()
		{
			return m_current_week_idx + 1;
		}

		/// <summary>
		/// Returns a copy of the current week's days, so callers can't change the calendar through
		/// it; empty after the season.
		/// </summary>
		List<CalendarDay> ICareerProgress.GetNextWeeksSchedule()
		{
			if(m_current_week.days == null)
			{
				CareerProgressState current_career_state = get_career_progress_state();
				return new List<CalendarDay>();
			}
			return new List<CalendarDay>( m_current_week.days );
		}

		/// <summary>
		/// The intro plays once per session flag, and only for a league the player races in, as a
		/// member or through a hot seat.
		/// </summary>
		bool ICareerProgress.ShouldStartSeriesIntro( LeagueId league )
		{
			ICareerPlayerState cps = m_career_player_state;
			bool player_is_in_league = cps.PlayerIsInLeague( league );
			bool haventShownIntroVideo = !m_has_seen_series_intro;
			bool hotseat_race = cps.PlayerIsInHotSeatLeague() && cps.GetHotSeatLeague() == league;

			return haventShownIntroVideo && (hotseat_race || player_is_in_league);
		}

		void ICareerProgress.NotifySeriesIntroStarted( LeagueId league )
		{
			m_has_seen_series_intro = true;
		}

		/// <summary>
		/// Collects every calendar day holding an event, in date order.
		/// </summary>
		List<CalendarDay> ICareerProgress.GetAllSeasonEventDays()
		{
			List<CalendarDay> days = new List<CalendarDay>();
			for(int i = 0; i < m_season_weeks.Count; i++)
			{
				var week = m_season_weeks[i];
				for(int x = 0; x < week.days.Length; x++)
				{
					if(week.days[x].todaysEvent != null)
					{
						days.Add( week.days[x] );
					}
				}
			}

			return days;
		}

		/// <summary>
		/// Needs a week with days; after the season m_current_day is LENGTH and days is null.
		/// </summary>
		CalendarDay ICareerProgress.GetCurrentEventDay()
		{
			return m_current_week.days[(int)m_current_day];
		}

		bool is_player_driving_custom_car( LeagueId league )
		{
			var app_id = get_player_car_appearance( league );
			return app_id == CarAppearanceId.CAREER_ID;
		}

		bool ICareerProgress.IsPlayerDrivingCustomCar( LeagueId league )
		{
			return is_player_driving_custom_car( league );
		}

		CarAppearanceId ICareerProgress.GetPlayerCarAppearance( LeagueId league )
		{
			return get_player_car_appearance( league );
		}

		bool ICareerProgress.IsGarageSetupAvailable( LeagueId league )
		{
			return false;
		}

		bool ICareerProgress.HasAvailableDLC()
		{
			return check_dlc_tracks( has_available_dlc );
		}

		bool ICareerProgress.HasUnlockedDLC()
		{
			return check_dlc_tracks( has_unlocked_dlc );
		}

		/// <summary>
		/// True only when the default schedule holds both locked and unlocked DLC events.
		/// </summary>
		bool ICareerProgress.HasMoreDLCAvailable()
		{
			return check_dlc_tracks( has_locked_dlc ) && check_dlc_tracks( has_unlocked_dlc );
		}

		SimResultDisplay ICareerProgress.GetSimResult()
		{
			return m_sim_result_display;
		}

		HotSeatOfferDisplay ICareerProgress.GetHotSeatResult()
		{
			return m_hot_seat_result_display;
		}

		IncentiveResultDisplay ICareerProgress.GetIncentiveResult()
		{
			return m_incentive_result_display;
		}

		RaceResultDisplay ICareerProgress.GetRaceResultDisplay()
		{
			return m_race_result_display;
		}

		SeasonCompletionDisplay ICareerProgress.GetSeasonCompletionDisplay()
		{
			return m_season_completion_display;
		}

		OfferDisplay ICareerProgress.GetOffer()
		{
			return m_offer;
		}

		HotSeatOfferDisplay ICareerProgress.GetHotSeatOffer()
		{
			return m_hot_seat_offer_display;
		}

		IncentiveOfferDisplay ICareerProgress.GetIncentiveOffer()
		{
			return m_incentive_offer_display;
		}

		TeamInviteDisplay ICareerProgress.GetTeamInvite()
		{
			return m_special_invite_display;
		}

		/// <summary>
		/// One-shot: returns a copy and clears the stored display, so each award is shown once.
		/// </summary>
		NewStarAwardedDisplay ICareerProgress.GetNewStarAwardedDisplay()
		{
			if(m_new_star_display != null)
			{
				NewStarAwardedDisplay ret = new NewStarAwardedDisplay( m_new_star_display );
				m_new_star_display = null;
				return ret;
			}
			return null;
		}

		bool ICareerProgress.JustMadeThePlayoffs()
		{
			return just_made_the_playoffs();
		}

		/// <summary>
		/// Same gating as JustMadeThePlayoffs: right after an event and outside a hot seat in the
		/// current league.
		/// </summary>
		bool ICareerProgress.JustMadeBracketX( int participant_count )
		{
			var series_manager = get_current_series_manager();
			if(series_manager == null)
			{
				return false;
			}

			ICareerPlayerState cps = m_career_player_state;
			if(cps.PlayerIsInHotSeatLeague() && cps.GetHotSeatLeague() == get_current_league())
			{
				return false;
			}

			var csm = series_manager;
			var season_progress_player_view_model = csm.GetSeasonProgressPlayerViewModel();

			var current_state = get_career_progress_state();

			return
				current_state == CareerProgressState.POST_EVENT &&
				season_progress_player_view_model.JustMadeBracketX( participant_count );
		}

		/// <summary>
		/// Looks at the event before the current one: the player must be position 0 in its results
		/// and it must be a showcase, right after an event and outside a hot seat in the current
		/// league.
		/// </summary>
		bool ICareerProgress.JustWonShowcase()
		{
			var series_manager = get_current_series_manager();
			if(series_manager == null)
			{
				return false;
			}

			ICareerPlayerState cps = m_career_player_state;
			var current_league = get_current_league();
			if(cps.PlayerIsInHotSeatLeague() && cps.GetHotSeatLeague() == current_league)
			{
				return false;
			}

			ISeasonProgress season_progress = series_manager.GetSeasonProgress();
			var season_progress_view_model = series_manager.GetSeasonProgressViewModel();

			var prev_event_idx = season_progress.GetCurrentEventIdx() - 1;
			bool player_is_first_place = season_progress_view_model.GetResultsForEventAtPosition( prev_event_idx, 0 ).participantId == season_progress.GetPlayerParticipantId();
			bool prev_event_was_showcase = season_progress.GetSeasonSchedule()[prev_event_idx].showcase != null;

			var current_state = get_career_progress_state();

			return current_state == CareerProgressState.POST_EVENT
			&& player_is_first_place
			&& prev_event_was_showcase;
		}

		/// <summary>
		/// Also needs league to be the series manager's league and the company's total wins in
		/// m_league_id to be exactly 1, so it fires only after the race that produced the first
		/// win.
		/// </summary>
		bool ICareerProgress.JustGotFirstWinInSeries( LeagueId league )
		{
			var series_manager = get_current_series_manager();
			if(series_manager == null)
			{
				return false;
			}

			ICareerPlayerState cps = m_career_player_state;
			var current_league = get_current_league();
			if(cps.PlayerIsInHotSeatLeague() && cps.GetHotSeatLeague() == current_league)
			{
				return false;
			}

			ISeasonProgress season_progress = series_manager.GetSeasonProgress();
			var season_progress_view_model = series_manager.GetSeasonProgressViewModel();

			var prev_event_idx = season_progress.GetCurrentEventIdx() - 1;

			var player_is_first_place =
				season_progress_view_model.GetResultsForEventAtPosition( prev_event_idx, 0 ).participantId ==
				season_progress.GetPlayerParticipantId();

			bool is_current_league = league == series_manager.GetLeague();
			bool is_first_win_in_league = ((ICareerCompany)m_career_company).CalcTotalWinsInLeague( m_league_id, false ) == 1;

			var current_state = get_career_progress_state();

			return
				current_state == CareerProgressState.POST_EVENT &&
				player_is_first_place &&
				is_current_league &&
				is_first_win_in_league;
		}

		List<TeamContractDisplay> ICareerProgress.GetTeamContracts( LeagueId league )
		{
			return get_team_contracts( league );
		}

		TeamDisplay ICareerProgress.GetTeamById( TeamId team_id )
		{
			init_validation( "Teams" );
			var team = m_team_manager.FindTeamById( team_id );

			return new TeamDisplay( team, m_sponsor_manager.GetSponsorByTeam( team ) );
		}

		bool ICareerProgress.CanPlayerOwnTeam()
		{
			return can_player_own_team();
		}

		ITeamDisplay ICareerProgress.GetPlayerOwnedTeam( LeagueId league )
		{
			ICareerPlayerStateController cpsc = m_career_player_state;
			return cpsc.GetPlayerOwnedTeamForLeague( league );
		}

		bool ICareerProgress.HasPlayerOwnedTeamInLeague( LeagueId league )
		{
			ICareerPlayerStateController cpsc = m_career_player_state;
			var team = cpsc.GetPlayerOwnedTeamForLeague( league );
			return team != null;
		}

		int ICareerProgress.GetReputationScore()
		{
			return m_relation_manager.CalcReputation();
		}

		/// <summary>
		/// Builds a relation entry for every persona in the game data except the career persona,
		/// sorted by score and then name.
		/// </summary>
		List<RelationDisplay> ICareerProgress.GetCurrentRelations()
		{
			init_validation( "Rivals" );

			var relations = new List<RelationDisplay>();
			foreach(IPersona persona in GSProxy.gameState.GetGameDataProvider().personaList)
			{
				if(persona.id != PersonaId.CAREER_PERSONA_ID)
				{
					relations.Add( create_relation_display( persona ) );
				}
			}

			relations.Sort( sort_relations_by_score_then_alpha );

			return relations;
		}

		RelationDisplay ICareerProgress.GetCurrentRelation( PersonaId requested_driver )
		{
			init_validation( "Rivals" );
			var lm = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance;
			IPersona driver = lm.GetPersonaFromAnyLeagueByPersonaId( requested_driver );

			return create_relation_display( driver );
		}

		private RelationDisplay create_relation_display( IPersona persona )
		{
			return new RelationDisplay()
			{
				personaId = persona.id,
				driverName = persona.driverName,
				driverLastName = persona.lastName,
				carNumber = persona.carNumberString,
				carNumberImg = PersonaAssetWarehouse.GetCarNumberImage( persona ),
				headShot = PersonaAssetWarehouse.GetHeadshot( persona ),
				score = m_relation_manager.GetRelationshipScore( persona.id )
			};
		}

		List<IncidentPacket> ICareerProgress.GetRecentIncidentPacketList()
		{
			init_validation( "Rivals" );
			return m_relation_manager.GetRecentIncidentList();
		}

		List<ResponseDisplay> ICareerProgress.GetRecentIncidentList()
		{
			init_validation( "Rivals" );
			List<IncidentPacket> i_list = m_relation_manager.GetRecentIncidentList();

			return convert_incident_list_to_response_display( i_list );
		}

		List<ResponseDisplay> ICareerProgress.GetRecentPleasantList()
		{
			init_validation( "Rivals" );
			List<IncidentPacket> i_list = m_relation_manager.GetRecentPleasantList();

			return convert_incident_list_to_response_display( i_list );
		}

		List<ResponseDisplay> ICareerProgress.GetRecentFriendsList()
		{
			List<PersonaId> p_list = m_relation_manager.GetRecentFriendsList();

			return convert_persona_list_to_response_display( p_list );
		}

		List<ResponseDisplay> ICareerProgress.GetRecentRivalsList()
		{
			List<PersonaId> p_list = m_relation_manager.GetRecentRivalsList();

			return convert_persona_list_to_response_display( p_list );
		}

		/// <summary>
		/// Positive scores mark friends, negative rivals and zero neutral; the level comes from the
		/// relation manager's conversion of the same score.
		/// </summary>
		private List<ResponseDisplay> convert_persona_list_to_response_display( List<PersonaId> p_list )
		{
			List<ResponseDisplay> ret = new List<ResponseDisplay>();
			for(int i = 0; i < p_list.Count; ++i)
			{
				ResponseDisplay response = new ResponseDisplay();
				response.personaId = p_list[i];

				int score = m_relation_manager.GetRelationshipScore( p_list[i] );
				if(score > 0)
				{
					response.relationshipStatus = ResponseDisplay.Status.FRIEND;
				}
				else if(score < 0)
				{
					response.relationshipStatus = ResponseDisplay.Status.RIVAL;
				}
				else
				{
					response.relationshipStatus = ResponseDisplay.Status.NEUTRAL;
				}

				response.level = m_relation_manager.ConvertScoreToLevel( score );

				ret.Add( response );
			}

			return ret;
		}

		/// <summary>
		/// Keeps one entry per incident, so a persona involved in several incidents appears several
		/// times.
		/// </summary>
		private List<ResponseDisplay> convert_incident_list_to_response_display( List<IncidentPacket> i_list )
		{
			List<PersonaId> p_list = new List<PersonaId>();

			foreach(IncidentPacket i_packet in i_list)
			{
				p_list.Add( i_packet.personaId );
			}

			return convert_persona_list_to_response_display( p_list );
		}

		bool ICareerProgress.IsRival( PersonaId driver )
		{
			return m_relation_manager.IsPersonaRival( driver );
		}

		bool ICareerProgress.IsFriend( PersonaId driver )
		{
			return m_relation_manager.IsPersonaFriend( driver );
		}

		int ICareerProgress.GetRecentIncidentCount()
		{
			return m_relation_manager.GetRecentIncidentCount();
		}

		bool ICareerProgress.HadRecentIncidentofSeverity( PhysType.AIIncidentType severity )
		{
			return m_relation_manager.HadRecentIncidentOfSeverity( severity );
		}

		List<ResponseDisplay> ICareerProgress.GetRivalsByAngerLevel( int anger_level, LeagueId league_type )
		{
			init_validation( "Rivals" );
			ISeasonProgress season_progress = m_career_series_manager.GetSeasonProgress();

			var rivals = m_relation_manager.GetRivalsByAngerLevel( anger_level, season_progress );

			return convert_persona_list_to_response_display( rivals );
		}


		int ICareerProgress.GetRivalCountByAngerLevel( int anger_level, LeagueId league_type )
		{
			init_validation( "Rivals" );
			ISeasonProgress season_progress = m_career_series_manager.GetSeasonProgress();


			return m_relation_manager.GetRivalsByAngerLevel( anger_level, season_progress ).Count;
		}

		int ICareerProgress.GetRivalCountByAngerLevelInAnyLeague( int anger_level )
		{
			init_validation( "Rivals" );
			return m_relation_manager.GetRivalsByAngerLevelInAnyLeague( anger_level ).Count;
		}

		int ICareerProgress.GetRivalCountAtAngerLevel( int anger_level, LeagueId league_type )
		{
			init_validation( "Rivals" );
			ISeasonProgress season_progress = m_career_series_manager.GetSeasonProgress();

			return m_relation_manager.GetRivalsAtAngerLevel( anger_level, season_progress ).Count;
		}

		List<ResponseDisplay> ICareerProgress.GetFriendsByFriendLevel( int friend_level, LeagueId league_type )
		{
			init_validation( "Rivals" );
			ISeasonProgress season_progress = m_career_series_manager.GetSeasonProgress();
			var friends = m_relation_manager.GetFriendsByFriendLevel( friend_level, season_progress );

			List<PersonaId> p_list = new List<PersonaId>();
			foreach(RelationshipPacket r_packet in friends)
			{
				p_list.Add( r_packet.personaId );
			}

			return convert_persona_list_to_response_display( p_list );
		}

		int ICareerProgress.GetFriendCountByFriendLevel( int friend_level, LeagueId league_type )
		{
			init_validation( "Rivals" );
			ISeasonProgress season_progress = m_career_series_manager.GetSeasonProgress();
			var friends = m_relation_manager.GetFriendsByFriendLevel( friend_level, season_progress );

			return friends.Count;
		}

		int ICareerProgress.GetFriendCountByFriendLevelInAnyLeague( int friend_level )
		{
			init_validation( "Rivals" );
			return m_relation_manager.GetFriendsByFriendLevelInAnyLeague( friend_level ).Count;
		}

		int ICareerProgress.GetFriendCountAtFriendLevel( int friend_level, LeagueId league_type )
		{
			init_validation( "Rivals" );
			ISeasonProgress season_progress = m_career_series_manager.GetSeasonProgress();

			return m_relation_manager.GetFriendsAtFriendLevel( friend_level, season_progress ).Count;
		}

		int ICareerProgress.GetRelationshipCountAcrossAllLeaguesAtLevel( bool on_rival_side, int level )
		{
			init_validation( "Rivals" );
			return m_relation_manager.GetDriverCountAtLevelInAllLeagues( on_rival_side, level );
		}

		/// <summary>
		/// Keeps the sender when the relation manager finds them neutral or better. Otherwise the
		/// pool is friends at level 0 plus those at level 1 and above, then, only while the pool is
		/// still empty, rivals at anger levels 1 to 4 in turn. A random member is picked, stepping
		/// forward with wrap-around past excluded personas at most pool-size times, so if all are
		/// excluded the starting member is returned. An empty pool returns the sender.
		/// </summary>
		PersonaId ICareerProgress.ValidateGenericTweetSender( PersonaId sender, LeagueId series, List<PersonaId> exclusion_list )
		{
			init_validation( "Rivals" );

			if(m_relation_manager.IsPersonaNeutralOrBetter( sender ))
			{
				return sender;
			}

			ISeasonProgress season_progress = m_career_series_manager.GetSeasonProgress();

			var competitorsList = m_relation_manager.GetFriendsAtFriendLevel( 0, season_progress );
			competitorsList.AddRange( m_relation_manager.GetFriendsByFriendLevel( 1, season_progress ) );

			for(int anger_level = 1; anger_level < 5 && (competitorsList == null || competitorsList.Count <= 0); anger_level++)
			{
				competitorsList.AddRange( m_relation_manager.GetRivalsAtAngerLevel( anger_level, season_progress ) );
			}

			if(competitorsList == null || competitorsList.Count <= 0)
			{
				return sender;
			}

			int actualIth = UnityEngine.Random.Range( 0, competitorsList.Count );
			int attempts = 0;
			while(exclusion_list != null && exclusion_list.Contains( competitorsList[actualIth].personaId ) && attempts < competitorsList.Count)
			{
				int nextIth = actualIth + 1 >= competitorsList.Count ? 0 : actualIth + 1;
				actualIth = nextIth;
				attempts++;
			}
			return competitorsList[actualIth].personaId;
		}

		PhysType.AIIncidentType ICareerProgress.GetInteractionWith( PersonaId racer )
		{
			return m_relation_manager.GetInteractionWith( racer );
		}

		/// <summary>
		/// Improving adds 25 to the score; worsening subtracts 20 for a minor case and 40
		/// otherwise.
		/// </summary>
		void ICareerProgress.ImproveRelationship( PersonaId racer )
		{
			m_relation_manager.AdjustScore( racer, 25 );
		}

		void ICareerProgress.WorsenRelationship( PersonaId racer, bool isMinor )
		{
			m_relation_manager.AdjustScore( racer, (isMinor ? -20 : -40) );
		}

		ICareerPlayerState ICareerProgress.GetCareerPlayerState()
		{
			return m_career_player_state;
		}

		bool is_player_hot_seat_in_league( ICareerPlayerState cps, LeagueId league )
		{
			return
				cps.PlayerIsInHotSeatLeague() &&
				cps.GetHotSeatLeague() == league;
		}
		void ICareerProgress.SkipToPostSeason()
		{
		}

		/// <summary>
		/// Uses the driver set by SetSimDriver, then forgets it, so each hire covers one race.
		/// </summary>
		void ICareerProgress.FakeRace()
		{
			fake_race( m_sim_driver );
			m_sim_driver = null;
		}

		/// <summary>
		/// The hire price is charged as soon as the driver is set, before any race is run.
		/// </summary>
		void ICareerProgress.SetSimDriver( SimulationDriver simDriver )
		{
			((ICareerPlayerStateController)m_career_player_state).RemoveMoney( m_league_id, TransactionCategory.TEAM_COSTS, simDriver.GetPrice(), "Hired Driver" );
			m_sim_driver = simDriver;
		}

		/// <summary>
		/// Generates five candidates deterministically per event: Unity's generator is seeded from
		/// the event index, season count and pack size, and its previous state is restored
		/// afterward. Unity's int Range excludes its maximum, so driver 0 gets experience pack_size
		/// - 1 and age 10, driver 1 experience in [max/3, 2·pack/3), driver 2 in [0, pack/3),
		/// drivers 3 and 4 in [0, pack). Rating is experience + 2 × age, from 2 to pack_size + 19,
		/// mapped onto the league's sim-driver price range; with a pack of 40, driver 0 rates 59,
		/// the top.
		/// </summary>
		List<SimulationDriver> ICareerProgress.GetSimulationDrivers( LeagueId series )
		{
			var sim_drivers = new List<SimulationDriver>();

			var current_series_manager = m_career_series_manager;

			var season_progress = current_series_manager.GetSeasonProgress();
			var pack_size = DORNEMEXOptionsHub.GetRealPackSizeForEvent( season_progress.GetCurrentEventInfo(), PackSizeRules.EventType.Singleplayer );
			var season_count = ((ICareerCompany)m_career_company).GetSeasonCount();
			var oldState = UnityEngine.Random.state;
			UnityEngine.Random.InitState( season_progress.GetCurrentEventIdx() + ((int)season_count) + pack_size );
			for(int i = 0; i < 5; ++i)
			{
				int max = pack_size;
				int min = 0;
				if(i == 0)
				{
					min = max - 1;
				}
				else if(i == 1)
				{
					max = (max * 2) / 3;
					min = max / 3;
				}
				else if(i == 2)
				{
					max /= 3;
				}

				int experience = UnityEngine.Random.Range( min, max );
				int age = UnityEngine.Random.Range( i == 0 ? 10 : 1, 11 );
				SimulationDriver driver = new SimulationDriver( experience, age, "" );
				int highest_rating = pack_size - 1 + 20;
				const int lowest_rating = 2;
				int rating = experience + age * 2;
				int min_price = TeamDataLibrary.GetStaticDataByLeague( series ).minimumSimDriverPrice;
				int max_price = TeamDataLibrary.GetStaticDataByLeague( series ).maximumSimDriverPrice;
				driver.SetPrice( Mathf.RoundToInt( DORNEMEXMath.Map( highest_rating, lowest_rating, min_price, max_price, rating ) ) );
				sim_drivers.Add( driver );
			}
			UnityEngine.Random.state = oldState;

			return sim_drivers;
		}

		void ICareerProgress.UpdateChassisForRace()
		{
			update_upgrades();
		}

		void ICareerProgress.AutoPickRaceChassis( LeagueId league, int bay_idx )
		{
			set_race_chassis( league, bay_idx );
		}

		int ICareerProgress.GetBayCount( LeagueId league )
		{
			return m_team_facility.GetBayCount();
		}

		int ICareerProgress.GetPlayerBayIndex( LeagueId league )
		{
			return m_team_facility.GetPlayerBayIdx();
		}

		DepartmentDisplay ICareerProgress.GetDepartment( LeagueId league, int bay_idx, TeamDepartmentType department_type )
		{
			return new DepartmentDisplay( m_team_facility.GetDepartment( bay_idx, department_type ) );
		}

		/// <summary>
		/// Null when the player is not in the league.
		/// </summary>
		BayWorkPlanDisplay ICareerProgress.GetCurrentBayWorkPlan( LeagueId league, int bay_idx )
		{
			ICareerPlayerState cps = m_career_player_state;
			if(!cps.PlayerIsInLeague( league ))
			{
				return null;
			}
			return m_team_facility.CreateBayWorkPlanDisplay( bay_idx );
		}

		/// <summary>
		/// Each install re-checks the max-chassis award.
		/// </summary>
		void ICareerProgress.InstallCarPart( LeagueId league, int bay_idx, TeamDepartmentType department, CarPartId car_part_id )
		{
			m_team_facility.AssignCarPart( bay_idx, department, car_part_id );
			check_performance_awards();
		}

		void ICareerProgress.UninstallCarPart( LeagueId league, int bay_idx, CarPartId car_part_id )
		{
			m_team_facility.UninstallCarPart( bay_idx, car_part_id );
		}

		/// <summary>
		/// Always true in a hot seat for this league; otherwise true when any car part in the bay
		/// has completed work.
		/// </summary>
		bool ICareerProgress.HasDoneSomeWork( LeagueId league, int bay_idx )
		{
			//in hot seat league repair failed parts
			ICareerPlayerState cps = m_career_player_state;
			if(cps.PlayerIsInHotSeatLeague() && cps.GetHotSeatLeague() == league)
			{
				return true;
			}

			var installed_parts = m_team_facility.GetAllCarParts( bay_idx );

			for(int i = 0; i < installed_parts.Length; ++i)
			{
				if(m_team_facility.HasCarPartCompletedWork( bay_idx, installed_parts[i].id ))
				{
					return true;
				}
			}

			return false;
		}

		int ICareerProgress.GetCarPartCountMax( LeagueId league, int bay_idx )
		{
			return m_team_facility.GetCarPartCountCap( bay_idx );
		}

		/// <summary>
		/// Lists parts of the department whose work plan isn't done, installed ones first, then by
		/// current skill descending, then maximum skill descending, then name in reverse order.
		/// </summary>
		InstallableCarPart[] ICareerProgress.GetInstallableCarParts( LeagueId league, int bay_idx, TeamDepartmentType department_type )
		{
			var workplans = m_team_facility.GetWorkPlans( bay_idx );
			var ret = new List<InstallableCarPart>();
			for(int i = 0; i < workplans.Length; ++i)
			{
				var workplan = workplans[i];
				if(workplan.workDone)
				{
					continue;
				}

				var part = m_team_facility.FindCarPart( bay_idx, workplan.carPartId, true );
				if(part.GetPartType() == department_type)
				{
					var installable = new InstallableCarPart();
					installable.isInstalled = workplan.isAssigned;
					installable.department = workplan.departmentType;
					installable.carPart = new CarPartDisplay( part );
					ret.Add( installable );
				}
			}

			ret.Sort( ( InstallableCarPart a, InstallableCarPart b ) =>
			{
				if(a.isInstalled != b.isInstalled)
				{
					return (a.isInstalled && !b.isInstalled) ? -1 :
						   (!a.isInstalled && b.isInstalled) ? 1 : 0;
				}

				if(a.carPart.performanceSkill == b.carPart.performanceSkill)
				{
					return a.carPart.performanceSkillMax == b.carPart.performanceSkillMax ? b.carPart.name.CompareTo( a.carPart.name ) : b.carPart.performanceSkillMax - a.carPart.performanceSkillMax;
				}

				return b.carPart.performanceSkill - a.carPart.performanceSkill;
			} );

			return ret.ToArray();
		}

		/// <summary>
		/// Prices use the owned team's sponsor discount and discount brand, so the player must own
		/// a team in the league.
		/// </summary>
		PurchasableCarPart[] ICareerProgress.GetCarPartsToPurchaseByType( LeagueId league, int bay_idx, TeamDepartmentType department_type )
		{
			ICareerPlayerStateController cpsc = m_career_player_state;
			var pot = cpsc.GetPlayerOwnedTeamForLeague( league );
			return m_team_facility.GetPartsToPurchaseByType( bay_idx, department_type, pot.sponsor.partDiscount, pot.sponsor.discountBrand );
		}

		/// <summary>
		/// A star summary is taken before the purchase so check_for_new_star can detect a star it
		/// earns. Nothing happens when the player can't afford the part; money is charged to
		/// m_league_id.
		/// </summary>
		void ICareerProgress.PurchaseCarPart( LeagueId league, int bay_idx, CarPartId car_part_id )
		{
			ICareerPlayerStateController cpsc = m_career_player_state;
			var pot = cpsc.GetPlayerOwnedTeamForLeague( league );
			int part_cost = m_team_facility.CalcCarPartPurchaseCost( bay_idx, car_part_id, pot.sponsor.partDiscount, pot.sponsor.discountBrand );
			ICareerPlayerState cps1 = m_career_player_state;
			StarSummaryDisplay start_sum = create_star_summary_display();
			if(cps1.GetMoney() >= part_cost)
			{
				string partType = CareerProgressUtil.GetTeamDepartmentTypeFriendlyName( m_team_facility.FindCarPart( bay_idx, car_part_id, false ).GetPartType() );
				cpsc.RemoveMoney( m_league_id, TransactionCategory.PARTS, part_cost, partType );
				m_team_facility.PurchasePart( bay_idx, car_part_id );

				AwardManager.NotifyAwardCompleted( AwardType.FIRST_PART_PURCHASE );
				check_for_new_star( start_sum );
			}
		}

		/// <summary>
		/// The facility's discounted repair cost is scaled by the facility manager factor and
		/// rounded, so 1000 at a factor of 0.8 costs 800. The repair happens only when the player
		/// can afford it.
		/// </summary>
		void ICareerProgress.RepairCarPart( LeagueId league, int bay_idx, TeamDepartmentType department )
		{
			ICareerPlayerState cps_tmp = m_career_player_state;

			CarPart part = m_team_facility.GetInstalledCarPart( bay_idx, department );

			ICareerPlayerStateController cpsc = m_career_player_state;
			var pot = cpsc.GetPlayerOwnedTeamForLeague( league );

			int repair_cost = part != null ? m_team_facility.GetRepairCost( bay_idx, part.id, pot.sponsor.partDiscount, pot.sponsor.discountBrand ) : 0;
			repair_cost = Mathf.RoundToInt( (float)repair_cost * get_facility_manager_repair_factor() );
			if(cps_tmp.GetMoney() >= repair_cost)
			{
				m_team_facility.RepairPart( bay_idx, department );
				string partType = DORNEMEX.Utility.CareerProgressUtil.GetTeamDepartmentTypeFriendlyName( part.GetPartType() );
				cpsc.RemoveMoney( m_league_id, TransactionCategory.REPAIR, repair_cost, partType );
			}
		}

		int ICareerProgress.CalcRepairCost( LeagueId league, int bay_idx, CarPartId car_part_id )
		{
			ICareerPlayerStateController cpsc = m_career_player_state;
			var pot = cpsc.GetPlayerOwnedTeamForLeague( league );

			return Mathf.RoundToInt( (float)m_team_facility.GetRepairCost( bay_idx, car_part_id, pot.sponsor.partDiscount, pot.sponsor.discountBrand ) * get_facility_manager_repair_factor() );
		}

		CarPartDisplay ICareerProgress.GetInstalledCarPart( LeagueId league, int bay_idx, TeamDepartmentType department )
		{
			return new CarPartDisplay( m_team_facility.GetInstalledCarPart( bay_idx, department ) );
		}

		CarPartDisplay[] ICareerProgress.GetCarPartsByType( LeagueId league, int bay_idx, TeamDepartmentType department )
		{
			var parts = m_team_facility.GetCarPartsByType( bay_idx, department );
			var ret = new CarPartDisplay[parts.Length];
			for(int i = 0; i < parts.Length; ++i)
			{
				ret[i] = new CarPartDisplay( parts[i] );
			}

			return ret;
		}

		/// <summary>
		/// Keeps the array aligned with the installed parts: wings in a wingless league become null
		/// entries rather than being removed.
		/// </summary>
		CarPartDisplay[] ICareerProgress.GetInstalledCarParts( LeagueId league, int bay_idx )
		{
			var parts = m_team_facility.GetInstalledCarParts( bay_idx );
			var ret = new CarPartDisplay[parts.Count];
			for(int i = 0; i < parts.Count; ++i)
			{
				if(parts[i].GetPartType() == TeamDepartmentType.TDT_WINGS && !league_chassis_has_wings( league ))
				{
					ret[i] = null;
				}
				else
				{
					ret[i] = new CarPartDisplay( parts[i] );
				}
			}

			return ret;
		}

		int ICareerProgress.GetTotalInstalledPerformance( LeagueId league, int bay_idx )
		{
			return calculate_performance( league, bay_idx, true );
		}

		int ICareerProgress.GetMaxInstalledPerformance( LeagueId league, int bay_idx )
		{
			return calculate_performance( league, bay_idx, false );
		}

		int ICareerProgress.GetMaxPossiblePerformance( LeagueId league, int bay_idx )
		{
			return m_team_facility.CalculateMaxPossiblePerformance( league, bay_idx );
		}

		int ICareerProgress.GetMaxPurchasedPerformance( LeagueId league_id, int bay_idx )
		{
			return m_team_facility.CalculateMaxPurchasedPerformance( league_id, bay_idx );
		}

		/// <summary>
		/// The part and its price are read before the sale removes the part.
		/// </summary>
		void ICareerProgress.SellCarPart( LeagueId league, int bay_idx, CarPartId car_part_id )
		{
			CarPart cp = m_team_facility.FindCarPart( bay_idx, car_part_id, true );
			int sell_price = m_team_facility.CalculatePartSellPrice( bay_idx, car_part_id );
			m_team_facility.SellPart( bay_idx, car_part_id );
			((ICareerPlayerStateController)m_career_player_state).AddMoney( m_league_id, TransactionCategory.PARTS, sell_price, DORNEMEX.Utility.CareerProgressUtil.GetTeamDepartmentTypeFriendlyName( cp.GetPartType() ) );
		}

		int ICareerProgress.CalculatePartSellPrice( LeagueId league, int bay_idx, CarPartId car_part_id )
		{
			return m_team_facility.CalculatePartSellPrice( bay_idx, car_part_id );
		}

		int ICareerProgress.GetMaxPartCount()
		{
			return m_team_facility.GetCarPartMaxCount();
		}

		/// <summary>
		/// For each sponsor, checks its requirements and finds the first showcase offering it;
		/// nextRaceCount is the 1-based race of that showcase and stillPossible says whether that
		/// race is at or after the current event. With no showcase, -1 flows through to a race
		/// count of 0 and stillPossible false. Lower-series fields are fixed at -1, -1 and false.
		/// </summary>
		List<SponsorStatusDisplay> ICareerProgress.GetAllSponsors( LeagueId league )
		{
			var sponsors = ((ICareerPlayerStateController)m_career_player_state).GetSponsorsAvailable( league );
			var all_sponsors = m_sponsor_manager.GetAllSponsors();
			List<SponsorStatusDisplay> ret = new List<SponsorStatusDisplay>();

			var series_manager = m_career_series_manager;
			var pos = m_career_series_manager.GetSeasonProgressPlayerViewModel().GetBracketPos();
			var fans = ((ICareerPlayerState)m_career_player_state).GetFans();
			var rep = m_relation_manager.CalcReputation();

			var all_showcases = m_showcase_manager.GetAllShowcases();
			ISeasonProgress season_progress = m_career_series_manager.GetSeasonProgress();
			var current_race = get_current_event_idx( season_progress );
			var schedule = season_progress.GetSeasonSchedule();

			foreach(ISponsorInfo sponsor in all_sponsors)
			{
				const int unavailable_race_number = -1;
				var summary = new SponsorStatusDisplay();
				var sponsor_display = new SponsorDisplay( sponsor, m_sponsor_manager.GetLogo( sponsor.id ) );
				summary.sponsor = sponsor_display;
				summary.metPositionReq = m_sponsor_manager.CheckPos( sponsor, pos );
				summary.metFanCountReq = m_sponsor_manager.CheckFans( sponsor, fans );
				summary.metAlignmentRequirement = m_sponsor_manager.CheckAlignment( sponsor, rep );
				summary.sponsorAvailable = sponsors.Contains( sponsor.id );

				// Showcase Sponsor release logic
				int showcase_idx = all_showcases.FindIndex( ( ShowcaseDisplay sc ) =>
				{
					return sc.currentSeriesSponsors.FindIndex( ( SponsorDisplay s ) => { return s.id == sponsor.id; } ) >= 0;
				} );

				summary.nextCurrentShowcaseIdx = showcase_idx;
				int race_for_showcase = (showcase_idx == unavailable_race_number) ? unavailable_race_number : schedule.FindIndex( ( SeasonEvent se ) => { return se.showcase != null && se.showcase.id == all_showcases[showcase_idx].id; } );
				summary.nextRaceCount = race_for_showcase + 1;
				summary.stillPossible = race_for_showcase >= current_race;

				// Lower-Series Showcase Sponsor release logic
				summary.lowerSeriesShowcaseIdx = -1;
				summary.lowerSeriesRaceCount = -1;
				summary.lowerStillPossible = false;

				ret.Add( summary );
			}

			return ret;
		}

		List<SponsorDisplay> ICareerProgress.GetAvailableSponsors( LeagueId league )
		{
			var sponsors = ((ICareerPlayerStateController)m_career_player_state).GetSponsorsAvailable( league );
			List<SponsorDisplay> sponsors_response = new List<SponsorDisplay>();

			for(int i = 0; i < sponsors.Count; i++)
			{
				var info = m_sponsor_manager.GetSponsor( sponsors[i] );
				var logo = m_sponsor_manager.GetLogo( sponsors[i] );
				sponsors_response.Add( new SponsorDisplay( info, logo ) );
			}

			return sponsors_response;
		}

		/// <summary>
		/// Reads the owned team's sponsor, so the player must own a team in the league.
		/// </summary>
		SponsorStatusDisplay ICareerProgress.GetSponsor( LeagueId league )
		{
			ICareerPlayerStateController cps_tmp = m_career_player_state;
			var sponsors = cps_tmp.GetSponsorsAvailable( league );

			var sponsor = cps_tmp.GetPlayerOwnedTeamForLeague( league ).GetSponsor();
			var sponsor_data = m_sponsor_manager.GetSponsor( sponsor.id );

			var season_progress_player_view_model = m_career_series_manager.GetSeasonProgressPlayerViewModel();
			int pos = season_progress_player_view_model.GetBracketPos();
			int fans = ((ICareerPlayerState)m_career_player_state).GetFans();
			int rep = m_relation_manager.CalcReputation();

			return new SponsorStatusDisplay
			{
				sponsor = new SponsorDisplay( sponsor_data, m_sponsor_manager.GetLogo( sponsor_data.id ) ),
				metPositionReq = m_sponsor_manager.CheckPos( sponsor_data, pos ),
				metFanCountReq = m_sponsor_manager.CheckFans( sponsor_data, fans ),
				metAlignmentRequirement = m_sponsor_manager.CheckAlignment( sponsor_data, rep ),
				sponsorAvailable = sponsors.Contains( sponsor_data.id )
			};
		}

		List<RecentlyEarnedSponsor> ICareerProgress.GetRecentlyEarnedSponsors()
		{
			return m_recent_sponsors_achieved;
		}

		ITweetManager ICareerProgress.GetTweetManager()
		{
			return m_tweet_manager;
		}

		int ICareerProgress.CalcSeasonPoles( ParticipantId participant_id )
		{
			return m_career_series_manager.GetSeasonProgress().CalcSeasonStatsByParticipantId( participant_id ).poleQualifies;
		}

		int ICareerProgress.CalcSeasonTop20s( ParticipantId participant_id )
		{
			return m_career_series_manager.GetSeasonProgress().CalcSeasonStatsByParticipantId( participant_id ).top20s;
		}

		int ICareerProgress.CalcSeasonTop10s( ParticipantId participant_id )
		{
			return m_career_series_manager.GetSeasonProgress().CalcSeasonStatsByParticipantId( participant_id ).top10s;
		}

		int ICareerProgress.CalcSeasonTop5s( ParticipantId participant_id )
		{
			return m_career_series_manager.GetSeasonProgress().CalcSeasonStatsByParticipantId( participant_id ).top5s;
		}

		int ICareerProgress.CalcSeasonWins( ParticipantId participant_id )
		{
			return m_career_series_manager.GetSeasonProgress().CalcSeasonStatsByParticipantId( participant_id ).wins;
		}

		/// <summary>
		/// Integer average, truncated; -1 when there are no races. A finish sum of 47 over 4 races
		/// gives 11.
		/// </summary>
		int ICareerProgress.CalcSeasonAverageFinish( ParticipantId participant_id )
		{
			ParticipantSeasonStats stats = m_career_series_manager.GetSeasonProgress().CalcSeasonStatsByParticipantId( participant_id );
			if(stats.races <= 0)
			{
				return -1;
			}
			else
			{
				return stats.raceFinishSum / stats.races;
			}
		}

		bool ICareerProgress.ShouldShowTutorial( TutorialType tutorial_type )
		{
			return m_tutorial_manager.ShouldShowTutorial( tutorial_type );
		}

		void ICareerProgress.NotifyTutorialShown( TutorialType tutorial_type )
		{
			m_tutorial_manager.NotifyTutorialShown( tutorial_type );
		}

		bool ICareerProgress.IsNextRaceShowcase()
		{
			return is_next_race_showcase();
		}

		bool ICareerProgress.IsEventShowcase( LeagueId league, EventId event_id )
		{
			return is_event_showcase( league, event_id );
		}

		ShowcaseDisplay ICareerProgress.GetShowcaseByEventId( LeagueId league, EventId event_id )
		{
			var showcase_id = get_showcase_id_for_event( event_id );
			return is_intro_season() ? m_showcase_manager.GetIntroShowcase( showcase_id ) : m_showcase_manager.GetShowcaseById( showcase_id );
		}

		ICompanyManagerTeam ICareerProgress.GetCompanyManagerTeam()
		{
			return m_company_manager_team;
		}
		#endregion

		#region IParticipantAngerCoordinator

		/// <summary>
		/// No participant starts a race angry here.
		/// </summary>
		bool IParticipantAngerCoordinator.IsParticipantStartingThisRaceMad( ParticipantId p )
		{
			return false;
		}

		/// <summary>
		/// Records the persona of the participant at fault; commit_race_results reports and then
		/// clears the list.
		/// </summary>
		void IParticipantAngerCoordinator.NotifyIncidentOccurred( ParticipantId p, PhysType.AIIncidentType t )
		{
			// The player (or an anonymous artor) caused trouble
			if(p == ParticipantId.INVALID_ID)
			{
				return;
			}

			// Someone else caused trouble on track... pencil that down
			var season_info = m_career_series_manager.GetSeasonProgress().GetParticipantSeasonInfo( p );
			m_incidents_this_race.Add( new IncidentPacket( season_info.personaId, t ) );
		}

		#endregion // IParticipantAngerCoordinator

		#region IStandingsResultsHandler
		/// <summary>
		/// Outside the intro season a star summary is taken before submitting and compared
		/// afterward, so a star earned by these results produces a new star display.
		/// </summary>
		void IStandingsResultsHandler.SubmitRaceResults( ISPParticipantRaceResults[] race )
		{
			StarSummaryDisplay start_summary = is_intro_season() ? null : create_star_summary_display();

			submit_race_results( race );

			if(!is_intro_season())
			{
				check_for_new_star( start_summary );
			}
		}

		bool IStandingsResultsHandler.HasRecentRaceResultsToRemove( IEventInfo e )
		{
			return ((IStandingsResultsHandler)m_career_series_manager.GetSeasonProgress()).HasRecentRaceResultsToRemove( e );
		}

		/// <summary>
		/// Undoes a submit and clears the override it set, so the state checks return to normal.
		/// </summary>
		void IStandingsResultsHandler.RemoveLastSubmittedRaceResults( IEventInfo e )
		{
			((IStandingsResultsHandler)m_career_series_manager.GetSeasonProgress()).RemoveLastSubmittedRaceResults( e );
			clear_current_event_league_override();
		}

		/// <summary>
		/// Results arriving through the interface are always displayed.
		/// </summary>
		void IStandingsResultsHandler.CommitRaceResults( RaceResultsHandler race_results_handler )
		{
			commit_race_results( race_results_handler, true );
		}
		#endregion // IStandingsResultsHandler

		// Saveable

		#region Saveable
		public object GetSaveData()
		{
			// The save record is created on first use and refreshed only while activated with the
			// career started; otherwise the last stored record, possibly null, is returned
			// unchanged. The summary stored here is what GetSummary returns during post-season.
			if(m_save == null && is_activated() && m_career_started)
			{
				m_save = new CareerProgressSaveable();
			}

			var ret = m_save;
			if(is_activated() && m_career_started)
			{
				var progress_summary = create_career_progress_summary();
				ret.summary = progress_summary;
				ret.careerSeriesManager = m_career_series_manager.GetSaveData();
				ret.careerPlayerState = m_career_player_state.GetSaveData();
				ret.currentDay = m_current_day;
				ret.currentWeekIdx = m_current_week_idx;
				ret.rivalManager = m_relation_manager.GetRelationManagerSaveData();
				if(m_team_facility != null)
				{
					ret.facility = m_team_facility.GetSaveData();
				}
				ret.pausedFacility = m_paused_team_facility;
				ret.tweetManager = m_tweet_manager.GetSaveData();
				ret.companyManagerTeam = m_company_manager_team.GetSaveData();
				ret.hasSeenSeriesIntro = m_has_seen_series_intro;
				ret.hasNewTeamPick = m_has_new_team_pick;
				ret.careerStarted = m_career_started;
				ret.canViewGarageSetups = m_can_view_garage_setups;
				ret.currentSeasonId = m_current_season_id;
				m_save = ret;
			}
			return ret;
		}

		/// <summary>
		/// Only stores the data; prepare_season applies it during Activate, so a load must be
		/// notified before Activate. Null counts as success with nothing to load, and any other
		/// type fails.
		/// </summary>
		public bool NotifyLoad( object data )
		{
			if(data == null)
			{
				return true;
			}
			if(data is CareerProgressSaveable)
			{
				m_save = (CareerProgressSaveable)data;
			}
			else
			{
				return false;
			}
			return true;
		}


		/// <summary>
		/// Save record; sub-system states are opaque objects produced and consumed by their own
		/// save and load methods.
		/// </summary>
		class CareerProgressSaveable
		{
			public CareerProgressSummary summary;
			public object careerSeriesManager;
			public object careerPlayerState;

			public int currentWeekIdx;
			public DayOfWeek currentDay;

			public object rivalManager;
			public object facility;
			public object pausedFacility;
			public object tweetManager;
			public object companyManagerTeam;
			public bool hasSeenSeriesIntro;
			public bool hasNewTeamPick;
			public bool careerStarted;
			public bool canViewGarageSetups;
			public int currentSeasonId;
		}
		#endregion

		#region Structs
		/// <summary>
		/// A seven-day calendar week; days is an array, so copies of a Week still write to the same
		/// days.
		/// </summary>
		struct Week
		{
			public SeasonEvent.Date startDate;
			public SeasonEvent.Date endDate;
			public CalendarDay[] days;

			/// <summary>
			/// Each day starts with no event, the default league and its index as its weekday.
			/// </summary>
			public Week( SeasonEvent.Date start_date, SeasonEvent.Date end_date )
			{
				startDate = start_date;
				endDate = end_date;
				days = new CalendarDay[7];

				LeagueId default_league = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetDefaultLeagueId();
				for(int i = 0; i < 7; ++i)
				{
					days[i].eventsLeague = default_league;
					days[i].dayOfWeek = (DayOfWeek)i;
				}
			}
		}

		struct SeasonEventWithLeague
		{
			public LeagueId leagueType;
			public SeasonEvent seasonEvent;

			public SeasonEventWithLeague( SeasonEvent season_event, LeagueId league_type )
			{
				leagueType = league_type;
				seasonEvent = season_event;
			}
		}

		#endregion // Structs

		private const int MAX_SEASON_COUNT = 10;

		private const float RANK_A_UPGRADE_PCT = 1.0f;
		private const float RANK_B_UPGRADE_PCT = 0.5f;
		private const float RANK_C_UPGRADE_PCT = 0.0f;

		private const float CHANCE_OF_RELATIONSHIP_CHANGE = 0.75f;

		/// <summary>
		/// The league this progress belongs to, fixed at construction.
		/// </summary>
		LeagueId m_league_id = LeagueId.Invalid;
		CareerPlayerState m_career_player_state = new CareerPlayerState();
		CareerCompany m_career_company = null;
		CareerSeriesManager m_career_series_manager = null;
		/// <summary>
		/// Invalid means no override; any other value means results are pending or sims are
		/// running.
		/// </summary>
		LeagueId m_current_event_league_override = LeagueId.Invalid;
		/// <summary>
		/// Last loaded or saved record; NotifyLoad sets it and GetSaveData refreshes it.
		/// </summary>
		CareerProgressSaveable m_save = null;
		/// <summary>
		/// Copy of the current week; a default value with null days after the season.
		/// </summary>
		Week m_current_week;
		List<Week> m_season_weeks;
		/// <summary>
		/// -1 after the season and after Deactivate.
		/// </summary>
		int m_current_week_idx;
		/// <summary>
		/// LENGTH after the season, where no day index is valid.
		/// </summary>
		DayOfWeek m_current_day;
		TeamManager m_team_manager;
		IncentiveFactory m_incentive_factory = null;
		HotSeatScheduler m_hot_seat_scheduler = null;
		SimResultDisplay m_sim_result_display;
		RaceResultDisplay m_race_result_display;
		HotSeatOfferDisplay m_hot_seat_result_display;
		IncentiveResultDisplay m_incentive_result_display;
		TeamInviteDisplay m_special_invite_display;
		NewStarAwardedDisplay m_new_star_display;
		OfferDisplay m_offer;
		HotSeatOfferDisplay m_hot_seat_offer_display;
		IncentiveOfferDisplay m_incentive_offer_display;
		SeasonCompletionDisplay m_season_completion_display;

		/// <summary>
		/// Sponsors unlocked by the last committed race.
		/// </summary>
		List<RecentlyEarnedSponsor> m_recent_sponsors_achieved;

		/// <summary>
		/// -1 until the first prepare_season increments it.
		/// </summary>
		int m_current_season_id = -1;
		UpgradeCollection m_upgrades = null;
		RelationManager m_relation_manager = null;
		/// <summary>
		/// Incidents caused by other participants during the current race.
		/// </summary>
		List<IncidentPacket> m_incidents_this_race;
		TeamFacility m_team_facility = null;
		/// <summary>
		/// Saved state of a paused owned team's facility, kept between seasons until the team
		/// continues.
		/// </summary>
		object m_paused_team_facility = null;
		SponsorManager m_sponsor_manager = null;
		ShowcaseManager m_showcase_manager = null;
		TweetManager m_tweet_manager = null;
		TeamPickScheduler m_team_pick_scheduler = null;
		/// <summary>
		/// Restored from save and cleared by notify_ready_to_race; with a signed incentive it makes
		/// is_pre_event true.
		/// </summary>
		bool m_has_new_team_pick = false;
		bool m_has_seen_series_intro = false;
		TutorialManager m_tutorial_manager;
		bool m_career_started = false;
		bool m_can_view_garage_setups = false;

		/// <summary>
		/// Hired sim driver for the next FakeRace.
		/// </summary>
		SimulationDriver m_sim_driver = null;
		PayoutSchedule m_event_payout_schedule;
		StarManager m_star_manager;

		CompanyManagerTeam m_company_manager_team;

		#region Functor Declarations
		/// <summary>
		/// Filter deciding which schedule events add_events_to_calendar places.
		/// </summary>
		delegate bool EventCalendarFilter( SeasonEvent e, LeagueId league );
		#endregion
	}
}
