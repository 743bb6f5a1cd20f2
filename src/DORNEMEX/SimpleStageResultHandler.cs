using System.Collections.Generic;
using PhysType;

namespace DORNEMEX
{
    /// <summary>
    /// Keeps the finishing order of each stage of the current race: who won a stage, and the
    /// stage points each participant has earned (StagePointsHelper, by place). A new session
    /// starts with no stages; the transitional race modes keep them.
    /// </summary>
    public class SimpleStageResultHandler : IStageResultHandler
    {
        private readonly List<StageCarID[]> m_stages = new List<StageCarID[]>();

        void IStageResultHandler.NotifyRestartNewRaceMode(RaceMode rm)
        {
            switch (rm) {
            case RaceMode.RM_PRACTICE:
            case RaceMode.RM_QUALIFY:
            case RaceMode.RM_RACE:
                m_stages.Clear();
                break;
            }
        }

        /// <summary>
        /// r is in finishing order: entry 0 won the stage.
        /// </summary>
        void IStageResultHandler.NotifyStageComplete(StageCarID[] r)
        {
            if (r != null) {
                m_stages.Add((StageCarID[])r.Clone());
            }
        }

        bool IStageResultHandler.DidCarWinAnyStages(int car_idx)
        {
            for (int s = 0; s < m_stages.Count; ++s) {
                if (m_stages[s].Length > 0 && m_stages[s][0].car == car_idx) return true;
            }
            return false;
        }

        int IStageResultHandler.FindTotalAccruedStagePoints(ParticipantId p)
        {
            int points = 0;
            for (int s = 0; s < m_stages.Count; ++s) {
                for (int i = 0; i < m_stages[s].Length; ++i) {
                    if (m_stages[s][i].participant_id == p) {
                        points += StagePointsHelper.GetPointsForPlace(i);
                        break;
                    }
                }
            }
            return points;
        }

        int IStageResultHandler.FindTotalStageWins(ParticipantId p)
        {
            int wins = 0;
            for (int s = 0; s < m_stages.Count; ++s) {
                if (m_stages[s].Length > 0 && m_stages[s][0].participant_id == p) ++wins;
            }
            return wins;
        }
    }
}
