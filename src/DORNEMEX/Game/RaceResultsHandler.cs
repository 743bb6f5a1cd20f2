/*
 * Records a finished race in two forms: a per-place result list covering all racing cars, and
 * running statistics for the player's car. PlayerRaceResult starts from a TrackRecord snapshot and
 * keeps those starting values, so the Get...Increase methods report the change since it was built.
 * RaceResultsHandler owns one PlayerRaceResult. Its NotifyRaceFinished updates the player stats
 * first and then rebuilds the result list from the same suppliers; the WithoutUpdatingPlayerStats
 * variant rebuilds only the list. Places are zero-based, so place 0 is a win, and -1 stands for no
 * recorded place.
 */
using System.Collections.Generic;

using DORNEMEX.GameState;

namespace DORNEMEX.Game
{
    public class PlayerRaceResult
    {
        /// <summary>
        /// Per-race inputs the suppliers do not carry: which car is the player's, the new track
        /// rating, the lap length used to turn laps into distance, and which heats the player ran.
        /// </summary>
        public class PRInput
        {
            public int car;
            public int track_rating;
            public int total_lap_count;
            public float track_length;
            public bool raced_in_qualify_dash;
            public bool raced_in_a_main;
            public bool raced_in_b_main;
            public bool raced_in_c_main;
        }

        /// <summary>
        /// Starting values, left unchanged after the constructor; the Get...Increase methods
        /// subtract them from the running totals.
        /// </summary>
        int m_initial_races;
        int m_initial_track_rating;
        int m_initial_wins;

        public int BestFinishPlace { get; private set; }
        public int RecentFinishPlace { get; private set; }
        public int RecentQualifyPlace { get; private set; }
        public bool RecentLedALap { get; private set; }
        public bool RecentLedTheMostLaps { get; private set; }

        public int TrackRating { get; private set; }
        public TrackId TrackId { get; private set; }
        public EventId EventId { get; private set; }

        public int Races { get; private set; }
        public int Wins { get; private set; }
        public bool JustBeatChallenge { get; private set; }
        public bool JustBeatPracticeGoal { get; private set; }
        public bool JustBeatQualifyGoal { get; private set; }
        public float DistanceRaced { get; private set; }
        public float PosUpRaceTimeDelta { get; private set; }
        public float PosDownRaceTimeDelta { get; private set; }
        public NHostData.DamageReport DamageReport { get; private set; }

        public bool RacedInQualifyDash { get; private set; }
        public bool RacedInAMain { get; private set; }
        public bool RacedInBMain { get; private set; }
        public bool RacedInCMain { get; private set; }
        public int CarsInEvent { get; private set; }

        public PlayerRaceResult(TrackRecord initial_tr)
        {
            m_initial_races = initial_tr.races;
            m_initial_track_rating = initial_tr.rating;
            m_initial_wins = initial_tr.wins;
            Races = initial_tr.races;
            TrackRating = initial_tr.rating;
            Wins = initial_tr.wins;
            // -1 means no finish recorded yet, so GetWonLastRace stays false until a race or
            // SetFakeRaceFinishPos sets a place.
            BestFinishPlace = -1;
            RecentFinishPlace = -1;
            RecentQualifyPlace = -1;
            RecentLedALap = false;
            RecentLedTheMostLaps = false;
            JustBeatChallenge = false;
            JustBeatPracticeGoal = false;
            JustBeatQualifyGoal = false;
            DistanceRaced = 0f;
            CarsInEvent = 0;
        }

        public int GetRatingIncrease()
        {
            return TrackRating - m_initial_track_rating;
        }

        public int GetRacesIncrease()
        {
            return Races - m_initial_races;
        }

        public int GetWinsIncrease()
        {
            return Wins - m_initial_wins;
        }

        public bool GetWonLastRace()
        {
            return RecentFinishPlace == 0;
        }

        public void NotifyCompletedScenario()
        {
            JustBeatChallenge = true;
        }

        public void NotifyCompletedPracticeGoal()
        {
            JustBeatPracticeGoal = true;
        }

        public void NotifyCompletedQualifyGoal()
        {
            JustBeatQualifyGoal = true;
        }

        /// <summary>
        /// Counts every synthesized race as a win, so races = 3 raises both Races and Wins by 3.
        /// The track rating is replaced, not added to.
        /// </summary>
        public void SynthesizeFakeRaces(int races, int track_rating)
        {
            Races += races;
            Wins += races;
            TrackRating = track_rating;
        }

        /// <summary>
        /// Sets only the recent place; BestFinishPlace, Races and Wins are left as they are.
        /// </summary>
        public void SetFakeRaceFinishPos(int finish_pos)
        {
            RecentFinishPlace = finish_pos;
        }

        public void NotifyRaceFinished(ICarPassportListSupplier cpls, IRaceRecordSupplier rrs, PlayerRaceResult.PRInput pi,
            NHostData.DamageReport dr)
        {
            int laps_led = rrs.GetLapsLedByCar(pi.car);
            RecentLedALap = laps_led > 0;
            // Uses equality with the field's maximum, so every car tied on the most laps counts as
            // having led the most. If no car led a lap, the maximum is 0 and this is true as well.
            RecentLedTheMostLaps = (rrs.GetMostLedLaps() == laps_led);
            TrackRating = pi.track_rating;
            ++Races;
            // A negative place leaves the best place alone. Otherwise a lower place is better: a
            // best of 4 followed by a place of 2 gives 2, and the first valid place always
            // replaces -1.
            if (rrs.GetPlaceByCar(pi.car) >= 0)
            {
                if (BestFinishPlace < 0 || (rrs.GetPlaceByCar(pi.car) < BestFinishPlace))
                {
                    BestFinishPlace = rrs.GetPlaceByCar(pi.car);
                }
            }

            // Copied even when negative, and only place 0 counts as a win.
            RecentFinishPlace = rrs.GetPlaceByCar(pi.car);
            if (RecentFinishPlace == 0)
            {
                ++Wins;
            }
            // Distance adds up across races as laps times lap length; for example, 50 laps on a
            // 0.5 track adds 25.
            DistanceRaced += rrs.GetLapsAccruedByCar(pi.car) * pi.track_length;
            float player_car_race_time = rrs.GetRaceTimeByCar(pi.car);
            // Looks at the cars one place ahead and one place behind. With the player in place 1
            // at 100 s and the leader at 98 s, PosUpRaceTimeDelta is 2. Each delta is -1 when
            // there is no car in that slot: above the leader, or below the last racing car.
            int pos_up = RecentFinishPlace - 1;
            int pos_down = RecentFinishPlace + 1;
            PosUpRaceTimeDelta = pos_up >= 0 ? player_car_race_time - rrs.GetRaceTimeByCar(rrs.GetCarByPlace(pos_up)) : -1f;
            PosDownRaceTimeDelta = pos_down < cpls.GetRacingCarCount() ? rrs.GetRaceTimeByCar(rrs.GetCarByPlace(pos_down)) - player_car_race_time : -1f;
            DamageReport = dr;

            RacedInQualifyDash = pi.raced_in_qualify_dash;
            RacedInAMain = pi.raced_in_a_main;
            RacedInBMain = pi.raced_in_b_main;
            RacedInCMain = pi.raced_in_c_main;

            // Taken from the passport supplier's racing-car count, the same count that bounds
            // pos_down and the result list.
            CarsInEvent = cpls.GetRacingCarCount();
        }
    }

    public class RaceResultsHandler
    {
        /// <summary>
        /// One row per finishing place, filled by update_result_list.
        /// </summary>
        public class RaceFinishResult
        {
            public CarPassport passport;
            public bool led_a_lap;
            public bool led_the_most_laps;
            public float race_time;
            public int laps_completed;
            public int laps_down;
            public int pos;
            public int car;
        }

        List<RaceFinishResult> m_results;
        PlayerRaceResult m_player_result;

        public TrackId TrackId { get; private set; }
        public EventId EventId { get; private set; }

        /// <summary>
        /// Rebuilds from scratch on each call: the list is cleared, then places 0..count-1 are
        /// walked in order, so a row's index always equals its pos. As with the player stats, every
        /// car tied on the most laps led is flagged as having led the most.
        /// </summary>
        void update_result_list(ICarPassportListSupplier cpls, IRaceRecordSupplier rrs)
        {
            int num_cars = cpls.GetRacingCarCount();
            int most_laps_led = rrs.GetMostLedLaps();

            m_results.Clear();
            for (int i = 0; i < num_cars; ++i)
            {
                int car = rrs.GetCarByPlace(i);
                int laps_led = rrs.GetLapsLedByCar(car);
                RaceFinishResult result = new RaceFinishResult();
                result.led_a_lap = laps_led > 0;
                result.led_the_most_laps = laps_led == most_laps_led;
                result.passport = cpls.GetPassport(car);
                result.race_time = rrs.GetRaceTimeByCar(car);
                result.laps_completed = rrs.GetLapsAccruedByCar(car);
                result.laps_down = rrs.GetLapsDownByCar(car);
                result.pos = i;
                result.car = car;
                m_results.Add(result);
            }
        }

        public int GetResultCount()
        {
            return m_results.Count;
        }

        public RaceFinishResult GetResult(int idx)
        {
            return m_results[idx];
        }

        /// <summary>
        /// List.Find returns the first row whose passport matches, or null when no row does.
        /// </summary>
        public RaceFinishResult GetResultByParticipantId(ParticipantId participant_id)
        {
            return m_results.Find((RaceFinishResult r) => { return r.passport.participant_id == participant_id; });
        }

        /// <summary>
        /// The player stats are updated first, then the list is rebuilt; both read the same
        /// supplier state.
        /// </summary>
        public void NotifyRaceFinished(ICarPassportListSupplier cpls, IRaceRecordSupplier rrs, PlayerRaceResult.PRInput pri,
            NHostData.DamageReport dr)
        {
            m_player_result.NotifyRaceFinished(cpls, rrs, pri, dr);
            update_result_list(cpls, rrs);
        }

        public void NotifyRaceFinishedWithoutUpdatingPlayerStats(ICarPassportListSupplier cpls, IRaceRecordSupplier rrs, PlayerRaceResult.PRInput pri,
            NHostData.DamageReport dr)
        {
            update_result_list(cpls, rrs);
        }
        
        public void NotifyCompletedScenario()
        {
            m_player_result.NotifyCompletedScenario();
        }

        public void NotifyCompletedPracticeGoal()
        {
            m_player_result.NotifyCompletedPracticeGoal();
        }

        public void NotifyCompletedQualifyGoal()
        {
            m_player_result.NotifyCompletedQualifyGoal();
        }

        public PlayerRaceResult GetPlayerResult()
        {
            return m_player_result;
        }

        /// <summary>
        /// Static, so it depends only on the global game-state policy and not on any handler
        /// instance.
        /// </summary>
        public static bool IsRecordable()
        {
            return GSProxy.gameState.GetGameStatePolicy().shouldSaveRaceResults;
        }

        public RaceResultsHandler(TrackId track_id, EventId event_id, TrackRecord initial_tr)
        {
            TrackId = track_id;
            EventId = event_id;
            m_player_result = new PlayerRaceResult(initial_tr);
            m_results = new List<RaceFinishResult>();
        }

        /// <summary>
        /// Starts from a default TrackRecord and leaves TrackId and EventId at their default
        /// values.
        /// </summary>
        public RaceResultsHandler()
        {
            m_player_result = new PlayerRaceResult(new TrackRecord());
            m_results = new List<RaceFinishResult>();
        }
    }
}
