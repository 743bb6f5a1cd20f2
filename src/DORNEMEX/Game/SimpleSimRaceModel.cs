/*
 * Produces a finished race without driving it. The constructor sorts entrants by AI skill rank for
 * the track, then runs qualifying, the optional stages and the final. Each session reshuffles one
 * shared list of car indexes, so it starts from the order the previous session ended in. The
 * player's shuffle range is narrowed by the chassis rating and by an optional simulation driver,
 * and only the player's final entry receives incidents. The interface methods read the stored
 * entries, where car means an index into the sorted entrant order.
 */
using System.Collections.Generic;
using static DORNEMEX.GameState.SeasonProgress;
using UnityEngine;
using DORNEMEX.GameState;

namespace DORNEMEX.Game
{
	public class SimpleSimRaceModel : ISimRaceModel, IRaceRecordSupplier, ICarPassportListSupplier
	{
		/// <summary>
		/// Built in sorted entrant order. Every supplier method's car argument and each value in
		/// the positions list is an index into this list.
		/// </summary>
		private List<ParticipantRaceResult> m_participant_race_results;
		private IEventInfo m_event_info;
		/// <summary>
		/// Stays -1 when no entrant carries the player's participant id.
		/// </summary>
		private int m_player_idx;

		private enum SessionType
		{
			ST_RACE_FINAL = 0,
			ST_RACE_STAGE = 1,
			ST_QUALIFY = 2
		}

		/// <summary>
		/// startPos and endPos are zero-based slots in the session order, so endPos 0 is the
		/// winner.
		/// </summary>
		private class ParticipantSessionEntry
		{
			public int startPos;
			public int endPos;
			public List<IncidentPacket> incidents;
			public float fastestLap;
			public float totalRaceTime;
			public int lapsLed;
			public int lapsCompleted;
			public int lapsDown;
			public int speedRating;

		}

		private class ParticipantRaceResult
		{
			public CarEntry carEntry;
			public ParticipantSessionEntry qualifyEntry;
			public List<ParticipantSessionEntry> raceStageEntries;
			public ParticipantSessionEntry raceFinalEntry;

			/// <summary>
			/// stage_idx is needed only for stages. An index outside the stored stage entries
			/// throws from the List indexer.
			/// </summary>
			public ParticipantSessionEntry GetEntryForSessionType(SessionType type, int stage_idx = -1)
			{
				switch (type)
				{
					case SessionType.ST_QUALIFY:
						return qualifyEntry;
					case SessionType.ST_RACE_STAGE:
						return raceStageEntries[stage_idx];
					case SessionType.ST_RACE_FINAL:
						return raceFinalEntry;
				}
				return raceFinalEntry;

			}

			/// <summary>
			/// For stages, an index equal to the current count appends a new entry and any other
			/// index overwrites. do_session passes the current count, so each stage session adds
			/// one entry.
			/// </summary>
			public void SetEntryForSessionType(ParticipantSessionEntry entry, SessionType type, int stage_idx = -1)
			{
				switch (type)
				{
					case SessionType.ST_QUALIFY:
						qualifyEntry = entry;
						break;
					case SessionType.ST_RACE_STAGE:
						if (stage_idx == raceStageEntries.Count)
						{
							raceStageEntries.Add(entry);
						}
						else
						{
							raceStageEntries[stage_idx] = entry;
						}
						break;
					case SessionType.ST_RACE_FINAL:
						raceFinalEntry = entry;
						break;
				}
			}

			public ParticipantRaceResult(CarEntry car_entry)
			{
				this.carEntry = car_entry;
				this.raceStageEntries = new List<ParticipantSessionEntry>();
			}

		}

		private void do_race(ISeasonProgress season_progress, List<CarEntry> car_entries, float chassis_rating, 
			SimulationDriver sim_driver)
		{
			var schedule = season_progress.GetSeasonSchedule();
			m_event_info = schedule[season_progress.GetCurrentEventIdx()].eventInfo;

			TrackData.DriverRankingCategory driver_ranking_set = m_event_info.track.driverRankingCategory;

			// Lower rank values sort first, so index 0 is the best-ranked AI for this track
			// category. A null entry compares equal to everything. The caller's list is reordered
			// in place.
			car_entries.Sort(delegate (CarEntry a, CarEntry b)
			{
				if (a == null || b == null)
					return 0;

				int num1 = a.persona.aiSkill.GetRank(driver_ranking_set);
				int num2 = b.persona.aiSkill.GetRank(driver_ranking_set);

				return num1 - num2;
			});

			List<int> participant_positions = new List<int>();
			ParticipantId player_id = season_progress.GetPlayerParticipantId();
			m_player_idx = -1;

			m_participant_race_results = new List<ParticipantRaceResult>();

			// Ends as the last sorted index whose AI rank is at or better than the simulation
			// driver's rank. It stays -1 without a driver or when no entrant qualifies, and then
			// both player range offsets stay 0.
			float sim_driver_idx = -1f;
			int qualify_idxRng_min = 0;
			int qualify_idxRng_max = 0;

			float driver_incident_factor = 1.0f;

			if (sim_driver != null)
			{
				driver_incident_factor = sim_driver.GetIncidentFactor();
			}

			for (int i = 0; i < car_entries.Count; i++)
			{
				participant_positions.Add(i);
				if (car_entries[i].passport.participant_id == player_id)
				{
					m_player_idx = i;
				}
				if (sim_driver != null && car_entries[i].persona.aiSkill.GetRank(driver_ranking_set) <= sim_driver.GetRank(driver_ranking_set))
				{
					sim_driver_idx = i;
				}
				m_participant_race_results.Add(new ParticipantRaceResult(car_entries[i]));
			}

			const float min_skill_diff = 1f;
			const float max_skill_diff = 10f;
			const float min_qualify_diff = 0f;
			const float max_qualify_diff = 3f;
			const float quallify_skill_diff = 10;
			const float race_skill_diff = 30;

			if (sim_driver_idx > -1f)
			{
				// Turns aggression 1–10 into a shift of 0–3 places.
				float qualify_diff  = DORNEMEXMath.Map(min_skill_diff, max_skill_diff, min_qualify_diff, max_qualify_diff, sim_driver.GetAggressionLevel());
				// Maps the driver's place in the field onto two offsets. With 40 cars, driver
				// index 10 and shift 3, the worst offset is 13 + 20 × 10/40 = 18 and the best
				// offset is round(-3 + 15 × 10/40) = round(0.75) = 1.
				qualify_idxRng_min = Mathf.RoundToInt(DORNEMEXMath.Map(0f, car_entries.Count, quallify_skill_diff + qualify_diff, race_skill_diff + qualify_diff, sim_driver_idx));
				qualify_idxRng_max = Mathf.RoundToInt(DORNEMEXMath.Map(0f, car_entries.Count, 0f - qualify_diff, 15 - qualify_diff, sim_driver_idx));
			}

			// qualify_idxRng_max is passed as the best-place offset and qualify_idxRng_min as the
			// worst-place offset.
			do_session(SessionType.ST_QUALIFY, season_progress, m_participant_race_results, participant_positions,
				m_player_idx, chassis_rating, qualify_idxRng_max, qualify_idxRng_min, driver_incident_factor);

			if (GSProxy.gameState.GetTrackSettingsData().enableStages == TrackSettingsConfig.EnableStagesType.ENABLED)
			{
				int schedule_idx = season_progress.GetCurrentEventIdx();
				schedule = season_progress.GetSeasonSchedule();
				SeasonEvent se = schedule[schedule_idx];

				// The final counts as the last stage, so 4 stages mean 3 stage sessions before it
				// and otherwise 2.
				int num_stages = has_four_stages(se.eventInfo) ? 4 : 3;
				for (int i = 0; i < (num_stages - 1); i++)
				{
					do_session(SessionType.ST_RACE_STAGE, season_progress, m_participant_race_results, participant_positions,
						m_player_idx, chassis_rating, qualify_idxRng_max, qualify_idxRng_min, driver_incident_factor);
				}
			}
			do_session(SessionType.ST_RACE_FINAL, season_progress, m_participant_race_results, participant_positions,
				m_player_idx, chassis_rating, qualify_idxRng_max, qualify_idxRng_min, driver_incident_factor);
		}

		private void do_session(SessionType session_type, ISeasonProgress season_progress, List<ParticipantRaceResult> results,
			List<int> positions, int player_idx, float chassis_rating, int sim_driver_best_factor, int sim_driver_worst_factor, float sim_driver_incident)
		{
			// Stage entries are numbered by how many results[0] already holds, which relies on
			// every car having the same number of stage entries.
			int num_session_stages = -1;

			if (session_type == SessionType.ST_RACE_STAGE)
			{
				if (results[0].raceStageEntries != null)
				{
					num_session_stages = results[0].raceStageEntries.Count;
				}
			}

			// Each car's entry is created at the slot it currently occupies, which is its start
			// place for this session.
			for (int i = 0; i < positions.Count; i++)
			{
				var r = new ParticipantSessionEntry();
				r.startPos = i;

				var idx = positions[i];
				results[idx].SetEntryForSessionType(r, session_type, num_session_stages);
			}

			int part_perf_high_cap = TeamDataLibrary.GetPartPerformanceHighCap(LeagueManager.GetCurrentLeagueId());
			// A higher chassis rating moves the player's range toward the front. With a cap of
			// 100, 40 cars and rating 75, the best factor is floor(40 × 0.25) = 10. The worst
			// factor is ceil(8 + 42 × 0.25) = ceil(18.5) = 19, before the driver offsets are
			// added.
			int basic_best_factor = Mathf.FloorToInt(DORNEMEXMath.Map(part_perf_high_cap, 0, 0, results.Count, chassis_rating));
			int basic_worst_factor = Mathf.CeilToInt(DORNEMEXMath.Map(part_perf_high_cap, 0, (0.2f * results.Count), results.Count + 10, chassis_rating));

			// With 40 cars the thirds end at slots 13 and 26, since 40 × 0.66 = 26.4 rounds to 26.
			int top_third_idx_factor = Mathf.RoundToInt(results.Count * 0.33f);
			int bottom_third_idx_factor = Mathf.RoundToInt(results.Count * 0.66f);

			// Walks the slots in order and swaps each with a random slot from itself up to the end
			// of its third, the integer maximum being exclusive. Cars therefore mostly reshuffle
			// within their third.
			for (int i = 0; i < positions.Count; i++)
			{
				int run_maximum = positions.Count;
				int run_minimum = i;

				if (i < top_third_idx_factor)
				{
					run_maximum = top_third_idx_factor;
				}
				else if (i < bottom_third_idx_factor)
				{
					run_maximum = bottom_third_idx_factor;
				}

				// The player's own turn uses its bounded best and worst slots instead, which may
				// lie ahead of its current slot.
				if (positions[i] == player_idx)
				{
					run_minimum = DORNEMEXMath.iBound(basic_best_factor + sim_driver_best_factor, 0, results.Count - 1);
					run_maximum = DORNEMEXMath.iBound(basic_worst_factor + sim_driver_worst_factor, 0, results.Count - 1);
				}

				int temp = positions[i];

				int move_to_idx = UnityEngine.Random.Range(run_minimum, run_maximum);

				// Another car's turn never swaps with the player's slot, so the player only moves
				// on its own turn.
				if (positions[move_to_idx] != player_idx)
				{
					positions[i] = positions[move_to_idx];
					positions[move_to_idx] = temp;
				}
			}

			// FindIndex gives -1 when the player is absent, which the player_idx checks below keep
			// from being used.
			int player_pos_idx = positions.FindIndex(car => car == player_idx);
			if (player_idx >= 0 && should_player_finish_first())
			{
				int swap_this_one = positions[0];
				positions[0] = positions[player_pos_idx];
				positions[player_pos_idx] = swap_this_one;
			}
			if (player_idx >= 0 && this.should_player_finish_last())
			{
				int swap_that_one = positions.Count - 1;
				int temp = positions[swap_that_one];
				positions[swap_that_one] = positions[player_pos_idx];
				positions[player_pos_idx] = temp;
			}

			// Qualifying counts as one lap. Stage and final laps come from the track settings.
			int laps_for_session = 1;
			if (session_type == SessionType.ST_RACE_STAGE)
			{
				laps_for_session = this.get_stage_laps();
			}
			if (session_type == SessionType.ST_RACE_FINAL)
			{
				laps_for_session = this.get_final_race_laps();
			}

			FakeIncidentCreator ic = new FakeIncidentCreator();

			for (int i = 0; i < positions.Count; i++)
			{
				var shuffled_position = positions[i];
				var entry = results[shuffled_position].GetEntryForSessionType(session_type, num_session_stages);

				entry.endPos = i;
				entry.fastestLap = 999f;
				entry.totalRaceTime = 499500f;
				// Non-player entries and non-final sessions get an empty list, so readers can
				// iterate incidents without a null check.
				entry.incidents = (positions[i] == player_idx && session_type == SessionType.ST_RACE_FINAL) ? ic.CreateIncidents(season_progress, (float)laps_for_session, sim_driver_incident) : new List<IncidentPacket>();
				entry.lapsCompleted = laps_for_session;
				// The session winner is credited with every lap led, and all other cars with none.
				entry.lapsLed = (i == 0) ? laps_for_session : 0;
				entry.lapsDown = 0;
				entry.speedRating = 85;
			}
		}

		private bool has_four_stages(IEventInfo e)
		{
			return get_num_stages() == 4;
		}

		/// <summary>
		/// True only for qualifying.
		/// </summary>
		private bool should_sort_by_track_skill(SessionType type)
		{
			bool should = false;
			switch (type)
			{
				case SessionType.ST_QUALIFY:
					should = true;
					break;
				default:
					should = false;
					break;
			}
			return should;
		}

		private bool should_player_finish_last()
		{
			return false;
		}

		private bool should_player_finish_first()
		{
			return false;
		}

		/// <summary>
		/// Calculates how many laps the AI should be programmed for during a stage.
		/// </summary>
		private int get_stage_laps()
		{
			TrackSettings.Data track_settings = GSProxy.gameState.GetTrackSettingsData();
			if (track_settings.enableStages == TrackSettingsConfig.EnableStagesType.DISABLED) return 0;

			int total_laps = TrackSettingsConfig.GetRaceLengthInfo(track_settings.raceLength).GetLapCountForEvent(this.m_event_info.id).GetMainEventLaps();
			// Floors the share of laps per stage; for example, 200 laps over 3 stages gives 66
			// laps a stage.
			return Mathf.FloorToInt((float)total_laps / (float)this.get_num_stages());
		}

		/// <summary>
		/// Calculates how many laps the AI should be programmed for during the final race.
		/// </summary>
		private int get_final_race_laps()
		{
			TrackSettings.Data track_settings = GSProxy.gameState.GetTrackSettingsData();
			int total_laps = TrackSettingsConfig.GetRaceLengthInfo(track_settings.raceLength).GetLapCountForEvent(this.m_event_info.id).GetMainEventLaps();

			// If stages are not enabled, only give total_laps for final race
			if (track_settings.enableStages == TrackSettingsConfig.EnableStagesType.DISABLED) return total_laps;

			int num_stages = get_num_stages() - 1; // Minus 1 because last stage is automatically the final race           

			// The remainder goes to the final. For 200 laps over 3 stages that is 200 - 66 × 2 =
			// 68.
			return total_laps - (get_stage_laps() * num_stages);
		}

		private int get_num_stages()
		{
			return this.m_event_info.stageLaps.GetStageCount();
		}

		/// <summary>
		/// Adds the final's laps led to those of every stage. Qualifying is not counted.
		/// </summary>
		private int get_laps_led_by_car(int car)
		{
			int retval = 0;
			var r = this.m_participant_race_results[car];

			retval += r.raceFinalEntry.lapsLed;
			for (int i = 0; i < r.raceStageEntries.Count; i++)
			{
				retval += r.raceStageEntries[i].lapsLed;
			}
			return retval;
		}

		CarPassport ICarPassportListSupplier.GetPassport(int car)
		{
			return m_participant_race_results[car].carEntry.passport;
		}

		int ICarPassportListSupplier.GetRacingCarCount()
		{
			return m_participant_race_results.Count;
		}

		int IRaceRecordSupplier.GetLapsLedByCar(int car)
		{
			return get_laps_led_by_car(car);
		}

		/// <summary>
		/// Returns 0 when there are no cars.
		/// </summary>
		int IRaceRecordSupplier.GetMostLedLaps()
		{
			int most = 0;

			for (int i = 0; i < m_participant_race_results.Count; i++)
			{
				int these_laps = get_laps_led_by_car(i);
				if (most < these_laps)
				{
					most = these_laps;
				}
			}

			return most;

		}
		/// <summary>
		/// The zero-based finishing slot of the final.
		/// </summary>
		int IRaceRecordSupplier.GetPlaceByCar(int car)
		{
			return m_participant_race_results[car].raceFinalEntry.endPos;
		}

		int IRaceRecordSupplier.GetLapsAccruedByCar(int car)
		{
			int retval = 0;
			var r = this.m_participant_race_results[car];
			
			retval += r.raceFinalEntry.lapsCompleted;
			for (int i = 0; i < r.raceStageEntries.Count; i++)
			{
				retval += r.raceStageEntries[i].lapsCompleted;
			}
			return retval;
		}

		int IRaceRecordSupplier.GetLapsDownByCar(int car)
		{
			// This is a pretty arbitrary value, so we'll just calculate laps down the same way laps accrued is calculated
			int retval = 0;
			var r = this.m_participant_race_results[car];
			
			retval += r.raceFinalEntry.lapsCompleted;
			for (int i = 0; i < r.raceStageEntries.Count; i++)
			{
				retval += r.raceStageEntries[i].lapsCompleted;
			}
			return retval;
		}

		/// <summary>
		/// Adds the final's time to every stage's time, leaving qualifying out.
		/// </summary>
		float IRaceRecordSupplier.GetRaceTimeByCar(int car)
		{
			float retval = 0;
			var r = this.m_participant_race_results[car];
			
			retval += r.raceFinalEntry.totalRaceTime;
			for (int i = 0; i < r.raceStageEntries.Count; i++)
			{
				retval += r.raceStageEntries[i].totalRaceTime;
			}
			return retval;
		}

		/// <summary>
		/// Returns -1 when no car finished the final in that slot.
		/// </summary>
		int IRaceRecordSupplier.GetCarByPlace(int place)
		{
			return m_participant_race_results.FindIndex(r => r.raceFinalEntry.endPos == place);
		}
		

		/// <summary>
		/// Builds one summary per car. It sums stage points by stage finishing place, counts stage
		/// wins as endPos 0, and adds stage laps led to the final's. main_race_pts is 0 for a final
		/// place below 25, or below 20 at a showcase event, and 1 otherwise.
		/// </summary>
		ISPParticipantRaceResults[] ISimRaceModel.GetResults()
		{
			List<ISPParticipantRaceResults> ret_results = new List<ISPParticipantRaceResults>();

			for (int i = 0; i < m_participant_race_results.Count; i++)
			{
				var rp = m_participant_race_results[i];
				var participant_id = rp.carEntry.passport.participant_id;
				var persona_id = rp.carEntry.passport.persona_id;


				int hard_chargers_time = 0;
				int hard_chargers = 0;

				int laps_led = rp.raceFinalEntry.lapsLed;
				float fastest_lap = rp.raceFinalEntry.fastestLap;
				int speed_rating = rp.raceFinalEntry.speedRating;

				int hard_chargers_max = 25;

				// Without career progress the showcase check is skipped and 25 is kept.
				var seasonProgress = GSProxy.gameState.GetCareerProgress();

				if (seasonProgress != null)
				{
					var leagueId = LeagueManager.GetCurrentLeagueId();

					if (seasonProgress.IsEventShowcase(leagueId, m_event_info.id))
					{
						hard_chargers_max = 20;
					}
				}


				int main_race_pts = rp.raceFinalEntry.endPos < hard_chargers_max ? 0 : 1;

				for (int s = 0; s < rp.raceStageEntries.Count; s++)
				{
					hard_chargers_time += StagePointsHelper.GetPointsForPlace(rp.raceStageEntries[s].endPos);
					
					if (rp.raceStageEntries[s].endPos == 0)
					{
						hard_chargers += 1;
					}

					laps_led += rp.raceStageEntries[s].lapsLed;

					if (fastest_lap > rp.raceStageEntries[s].fastestLap)
					{
						fastest_lap = rp.raceStageEntries[s].fastestLap;

					}
					if (speed_rating < rp.raceStageEntries[s].speedRating)
					{
						fastest_lap = rp.raceStageEntries[s].speedRating;

					}
					
				}

				ret_results.Add(new SPParticipantRaceResults(
					participant_id, 
					persona_id, 
					hard_chargers_time, 
					hard_chargers,
					laps_led,
					0, 
					rp.raceFinalEntry.endPos, 
					rp.qualifyEntry.endPos, 
					fastest_lap, 
					speed_rating, 
					main_race_pts));
			}

			return ret_results.ToArray();
		}


		List<IncidentPacket> ISimRaceModel.GetIncidentsWithPersona(PersonaId persona_id)
		{
			// Gather all incidents with persona id
			var result = m_participant_race_results.Find(r => r.carEntry.persona.id == persona_id);
			List<IncidentPacket> filtered_incidents = new List<IncidentPacket>();
				for (int s = 0; s < result.raceStageEntries.Count; s++)
				{
					for (int i = 0; i < result.raceStageEntries[s].incidents.Count; i++)
					{
						var index = filtered_incidents.FindIndex(x => x.personaId == result.raceStageEntries[s].incidents[i].personaId);
						
						if (index < 0)
						{
							filtered_incidents.Add(result.raceStageEntries[s].incidents[i]);
						}
						else if (filtered_incidents[index].incidentType < result.raceStageEntries[s].incidents[i].incidentType)
						{
							filtered_incidents[index] = result.raceStageEntries[s].incidents[i];
						}
					}
				}
				for (int i = 0; i < result.raceFinalEntry.incidents.Count; i++)
				{
					var index = filtered_incidents.FindIndex(x => x.personaId == result.raceFinalEntry.incidents[i].personaId);
						
					if (index < 0)
					{
						filtered_incidents.Add(result.raceFinalEntry.incidents[i]);
					}
					else if (filtered_incidents[index].incidentType < result.raceFinalEntry.incidents[i].incidentType)
					{
						filtered_incidents[index] = result.raceFinalEntry.incidents[i];
					}
				}
			return filtered_incidents;
		}


		RaceResultsHandler ISimRaceModel.GetRaceResultsHandler()
		{
			
			TrackId track_id = m_event_info.track.id;

			LeagueId league_id = LeagueManager.GetCurrentLeagueId();
			
			// The player record supplies the track rating and is passed to the handler. The 0
			// argument is used as given.
			TrackRecord player_record = GSProxy.playerState.GetTrackRecord(league_id, track_id, 0);

			// Needs track_id & event_id
			
			RaceResultsHandler return_val = new RaceResultsHandler(track_id,m_event_info.id, player_record);

			
			PlayerRaceResult.PRInput input = new PlayerRaceResult.PRInput();
			
			input.car = m_player_idx;

			input.track_rating = player_record.rating;
			input.track_length = m_event_info.track.trackLength;
			// Requires a player car among the entrants, since its final incidents decide the
			// damage.
			ParticipantRaceResult final_race_result = m_participant_race_results.Find(r => r.carEntry.IsPlayerCar());

			float total_damage = 0f;

			for (int i = 0; i < final_race_result.raceFinalEntry.incidents.Count; i++)
			{
				var attachment_fails = final_race_result.raceFinalEntry.incidents[i].incidentType;

				switch (attachment_fails)
				{
					case PhysType.AIIncidentType.None:
					case PhysType.AIIncidentType.PleasantInteraction:
						total_damage += 0f;
						break;
					case PhysType.AIIncidentType.Mild:
						total_damage += 0.02f;
						break;
					case PhysType.AIIncidentType.Moderate:
						total_damage += 0.2f;
						break;
					case PhysType.AIIncidentType.Severe:
						total_damage += 0.4f;
						break;
					default:
						break;
				}
			}

			// Mild adds 0.02, Moderate 0.2 and Severe 0.4, capped at 1. One severe and two
			// moderate incidents give 0.8, and three severe incidents give 1.2, clamped to 1.0.
			total_damage = DORNEMEXMath.Bound(total_damage, 0.0f, 1.0f);

			NHostData.DamageReport damage_report = new NHostData.DamageReport()
			{
				damage_aero = UnityEngine.Random.Range(0.0f, total_damage),
				damage_chassis = UnityEngine.Random.Range(0.0f, total_damage),
				damage_engine = UnityEngine.Random.Range(0.0f, total_damage),
				damage_radiator = UnityEngine.Random.Range(0.0f, total_damage)
			};

			// This model is passed as both the race record supplier and the passport list
			// supplier.
			return_val.NotifyRaceFinished(this, this, input, damage_report);

			return return_val;

		}

		/// <summary>
		/// The whole race is simulated here, so every getter has data as soon as the object exists.
		/// </summary>
		public SimpleSimRaceModel(ISeasonProgress season_progress, List<CarEntry> car_entries, float chassis_rating, SimulationDriver sim_driver = null)
		{
			do_race(season_progress, car_entries, chassis_rating, sim_driver);
		}

	}
}
