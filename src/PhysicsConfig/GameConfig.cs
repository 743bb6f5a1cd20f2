/*
 * Builds per-event game settings from track config data, filth settings, cosmetic roll settings
 * and the player's saved settings. Make sets the qualify start from a preset, then copies the
 * restart, flag, pit and practice values. It then adjusts the practice car count by the
 * AI-cars-in-practice setting. When there is no net game model, it also scales restart_intercar by
 * the AI starting grid spread. Instances come only from Make.
 */
namespace PhysicsConfig
{
    using static RaceTrackData;

    public class GameConfig
    {
        public enum QualifyStartType
        {
            LINE_TIGHT,
            FAST,
            SLOW
        }

        public bool is_road_course;
        public bool first_qualify_lapcross_is_ignored;
        public float qualify_start_lat;
        public float qualify_start_normalized_lon;
        public float qualify_start_speed_f;
        public float restart_intercar;
        public float restart_leader_lane_lat;
        public float restart_other_lane_lat;
        public float restart_other_lane_lon_offset;
        public float yellow_flag_speed;
        public float pit_speed;
        public int practice_mode_car_cnt;
        public float filth_min_speed;
        public float filth_max_speed;
        public float filth_min_time;
        public float filth_max_time;
        public float cosmetic_roll_max_rotation;

        /// <summary>
        /// Every preset ignores the first qualify lap crossing and starts at lateral 0. Presets
        /// differ only in start speed factor and normalized longitudinal position, and SLOW and any
        /// unknown value share 0.50 and 0.950.
        /// </summary>
        void set_qualify_start(QualifyStartType t)
        {
            first_qualify_lapcross_is_ignored = true;
            qualify_start_lat = 0.0f;

            switch (t)
            {
                case QualifyStartType.LINE_TIGHT:
                    qualify_start_speed_f = 0.60f;
                    qualify_start_normalized_lon = 0.975f;
                    break;
                case QualifyStartType.FAST:
                    qualify_start_speed_f = 0.70f;
                    qualify_start_normalized_lon = 0.930f;
                    break;
                case QualifyStartType.SLOW:
                    qualify_start_speed_f = 0.50f;
                    qualify_start_normalized_lon = 0.950f;
                    break;
                default:
                    qualify_start_speed_f = 0.50f;
                    qualify_start_normalized_lon = 0.950f;
                    break;
            }
        }

        private GameConfig() {}

        public static GameConfig Make(GameConfigData gcd, FilthSettings filth, DORNEMEX.CosmeticRollSettings cosmetic_roll)
        {
            GameConfig gc = new GameConfig();
            gc.set_qualify_start(gcd.qualify_start_type);
            gc.is_road_course = gcd.is_road_course;
            gc.restart_intercar = gcd.restart_intercar;
            gc.restart_leader_lane_lat = gcd.restart_leader_lane_lat;
            gc.restart_other_lane_lat = gcd.restart_other_lane_lat;
            gc.restart_other_lane_lon_offset = gcd.restart_other_lane_lon_offset;
            gc.yellow_flag_speed = gcd.yellow_flag_speed;
            gc.pit_speed = gcd.pit_speed;
            gc.practice_mode_car_cnt = gcd.practice_mode_car_cnt;
            var asis = DORNEMEX.GameState.GSProxy.playerState.GetSettingsAddenda().GetSettingsAddendum1Data();
            // NONE removes the practice AI cars. FEW halves the track's count with integer
            // division, so 5 becomes 2. Any other setting keeps the count.
            switch (asis.aiCarsInPractice)
            {
                case DORNEMEX.GameState.Settings.AICarsInPracticeSetting.NONE:
                    gc.practice_mode_car_cnt = 0;
                    break;
                case DORNEMEX.GameState.Settings.AICarsInPracticeSetting.FEW:
                    gc.practice_mode_car_cnt /= 2;
                    break;
            }

            gc.filth_min_speed = filth.minMPH;
            gc.filth_max_speed = filth.maxMPH;
            gc.filth_min_time = filth.secondsAtMinSpeed;
            gc.filth_max_time = filth.secondsAtMaxSpeed;

            gc.cosmetic_roll_max_rotation = cosmetic_roll.maxRotation;

            // The grid spread setting applies only when there is no net game model.
            if (DORNEMEX.GameState.GSProxy.gameState.GetNetGameModel() == null)
            {
                PhysType.AIStartingGridSpread raw_spread = DORNEMEX.GameState.GSProxy.playerState.GetSettingsData().aiStartingGridSpread;
                if (raw_spread == PhysType.AIStartingGridSpread.High)
                {
                    // An expanded (High) spread widens restart gaps by half, so 10 becomes 15.
                    gc.restart_intercar *= 1.5f;
                }
                else if (raw_spread == PhysType.AIStartingGridSpread.Low)
                {
                    // Low shrinks the gap to a quarter: 1.5/6 is 0.25, so 10 becomes 2.5. Any
                    // other spread leaves the track's value as it is.
                    gc.restart_intercar *= (1.5f / 6.0f);
                }
            }

            return gc;
        }

        public bool IsRoadCourse()
        {
            return is_road_course;
        }
    }
}
