namespace DORNEMEX
{
    /// <summary>
    /// An incentive offer: three contracts of rising difficulty, of which the player signs one.
    /// </summary>
    public class IncentiveOffer
    {
        private IncentiveOfferId m_id;
        private int m_standings_position_at_creation;
        private Incentive m_easy;
        private Incentive m_medium;
        private Incentive m_hard;

        public IncentiveOfferId id { get { return m_id; } }
        /// <summary>
        /// The standing the payouts were worked out for; a saved offer is rebuilt from it.
        /// </summary>
        public int standingsPositionAtCreation { get { return m_standings_position_at_creation; } }
        public Incentive easyIncentive { get { return m_easy; } }
        public Incentive mediumIncentive { get { return m_medium; } }
        public Incentive hardIncentive { get { return m_hard; } }

        public IncentiveOffer(IncentiveOfferId id, int standings_position, Incentive easy, Incentive medium, Incentive hard)
        {
            m_id = id;
            m_standings_position_at_creation = standings_position;
            m_easy = easy;
            m_medium = medium;
            m_hard = hard;
        }

        /// <summary>
        /// The offered contract with that id, or null.
        /// </summary>
        public Incentive FindIncentive(IncentiveId incentive_id)
        {
            if (m_easy != null && m_easy.id == incentive_id) { return m_easy; }
            if (m_medium != null && m_medium.id == incentive_id) { return m_medium; }
            if (m_hard != null && m_hard.id == incentive_id) { return m_hard; }
            return null;
        }
    }
}
