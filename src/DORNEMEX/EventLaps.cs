using System;

namespace DORNEMEX
{
    /// <summary>
    /// Full-length lap counts of an event's sessions, before the race-length setting scales them.
    /// </summary>
    [Serializable]
    public class EventLaps
    {
        public int heat;
        public int bMain;
        public int mainEvent;
    }

    /// <summary>
    /// Where the full-length main event breaks into stages: the lap on which each stage but the
    /// last ends. No entries means a single stage.
    /// </summary>
    [Serializable]
    public class EventStageLaps
    {
        public int[] stageEndLaps;

        /// <summary>
        /// The number of stages, the final one included.
        /// </summary>
        public int GetStageCount()
        {
            return (stageEndLaps == null ? 0 : stageEndLaps.Length) + 1;
        }

        public int GetStageEndLap(int stage)
        {
            return stageEndLaps[stage];
        }
    }
}
