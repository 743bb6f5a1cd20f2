using System.Runtime.InteropServices;
using DORNEMEX;

namespace PhysType
{
    /// <summary>
    /// Where the race is split into stages: stage i ends when the leader completes end_lap[i];
    /// the last stage ends with the race, so it has no entry.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct StageConfiguration
    {
        public const int MAX_STAGES = 9;

        public int stage_cnt;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_STAGES)]
        public int[] end_lap;

        public static StageConfiguration CreateEmpty()
        {
            var cfg = new StageConfiguration();
            cfg.stage_cnt = 0;
            cfg.end_lap = new int[MAX_STAGES];
            return cfg;
        }

        /// <summary>
        /// Three even stages over race_laps, for runs without event data.
        /// </summary>
        public static StageConfiguration CreateBogus(int race_laps)
        {
            var cfg = CreateEmpty();
            cfg.stage_cnt = 3;
            cfg.end_lap[0] = race_laps / 3;
            cfg.end_lap[1] = 2 * race_laps / 3;
            return cfg;
        }

        /// <summary>
        /// The event's stage breaks, scaled from its full lap count to lap_count.
        /// </summary>
        public static StageConfiguration CreateFromEventInfo(IEventInfo event_info, int lap_count)
        {
            var cfg = CreateEmpty();
            EventStageLaps stages = event_info.stageLaps;
            int cnt = stages == null ? 0 : System.Math.Min(stages.GetStageCount(), MAX_STAGES);
            int full_laps = event_info.eventLaps == null ? 0 : event_info.eventLaps.mainEvent;
            if (cnt <= 1 || full_laps <= 0) {
                return cfg;
            }
            cfg.stage_cnt = cnt;
            for (int i = 0; i < cnt - 1; ++i) {
                cfg.end_lap[i] = (int)System.Math.Round((double)stages.GetStageEndLap(i) * lap_count / full_laps);
            }
            return cfg;
        }

        public bool IsEnabled()
        {
            return stage_cnt > 1;
        }

        /// <summary>
        /// The count is in range and every stage but the last ends after the one before it.
        /// </summary>
        public bool IsValid()
        {
            if (stage_cnt < 0 || stage_cnt > MAX_STAGES) return false;
            if (stage_cnt <= 1) return true;
            if (end_lap == null || end_lap.Length < stage_cnt - 1) return false;
            for (int i = 1; i < stage_cnt - 1; ++i) {
                if (end_lap[i] <= end_lap[i - 1]) return false;
            }
            return true;
        }
    }

    public enum StageState
    {
        StageYellow = 1
    }

    [StructLayout(LayoutKind.Sequential)]
    public class StageStatus
    {
        public StageConfiguration cfg = StageConfiguration.CreateEmpty();
        public StageState state;
        public int cur_stage;
        public int cur_stage_start_lap;
        public int cur_stage_end_lap;
    }
}
