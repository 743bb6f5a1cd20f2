/*
 * Holds the tuning data for one career league as a designer-created asset: star requirements,
 * team, driver and part costs, part performance caps, damage and upgrade tables, merchandise and
 * fan-earning parameters, momentum thresholds and a few start-up values. Nested serializable
 * classes group related settings so they show as foldouts in the inspector. Every value is set in
 * the inspector and returned as is by a getter, so arrays and nested objects are handed out by
 * reference. A caller that writes into them changes the data every other reader sees. No getter
 * validates, clamps or copies anything.
 */
using UnityEngine;

namespace DORNEMEX
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "New Career League Data.asset", menuName = "DORNEMEX/Leagues/Career League Data")]
    public class CareerLeagueData : ScriptableObject
    {
        /// <summary>
        /// One star's thresholds: car upgrade percentage, fan count, wins and championship wins.
        /// All default to zero and are read-only from code.
        /// </summary>
        [System.Serializable]
        public class StarRequirementData
        {
            [SerializeField]
            private float m_car_upgrade_percent = 0.0f;
            [SerializeField]
            private int m_fan_count = 0;
            [SerializeField]
            private int m_wins = 0;
            [SerializeField]
            private int m_championship_wins = 0;

            public float carUpgradePercent { get { return m_car_upgrade_percent; } }
            public int fanCount { get { return m_fan_count; } }
            public int wins { get { return m_wins; } }
            public int championshipWins { get { return m_championship_wins; } }
        }

        [HeaderAttribute("Stars")]
        [SerializeField]
        private StarRequirementData[] m_star_requirements;

        [SerializeField]
        private StarRequirementData[] m_dlc_star_requirements;

        [HeaderAttribute("Costs")]
        [SerializeField]
        private int m_teamCosts;
        [SerializeField]
        private int m_simDriverMinimumCost;
        [SerializeField]
        private int m_simDriverMaximumCost;
        /// <summary>
        /// Premium and budget part adjustments are plain floats exposed by their own getters;
        /// nothing here applies them to a price.
        /// </summary>
        [SerializeField]
        private float m_premiumCostAdjustment;
        [SerializeField]
        private float m_budgetCostAdjustment;
        /// <summary>
        /// Returned whole by GetRepairAdjustmentFactorTable. Its length is whatever the asset sets,
        /// and no getter checks an index against it.
        /// </summary>
        [SerializeField]
        private float[] m_repairAdjustmentByRankFactor;
        /// <summary>
        /// One pricing asset per department. There is no lookup by department here, so a caller
        /// must scan this array and test each entry with CarPartPricingData.DoesDepartmentMatch.
        /// </summary>
        [SerializeField]
        private CarPartPricingData[] m_carPartPrices;

        [HeaderAttribute("Parts")]
        [SerializeField]
        private int m_partPerformanceHighCap = 30;
        [SerializeField]
        private int m_partPerformanceMidCap = 20;
        [SerializeField]
        private int m_partPerformanceLowCap = 10;
        [SerializeField]
        private int m_partPerformanceMinimum;

        [SerializeField]
        private TeamDepartmentDamageData[] m_departmentDamageData;

        [SerializeField]
        private CarPartData[] m_partData;

        [SerializeField]
        private CarPartData[] m_introRaceCarParts;

        [SerializeField]
        private UpgradeModDepartmentFactors[] m_upgradeModDepartmentFactors;

        [HeaderAttribute("CareerSpeedRatingRetriever")]
        [SerializeField]
        private int m_speedRatingAdjustment;

        [HeaderAttribute("MerchandiseCalculator")]
        [SerializeField]
        private int m_merchandiseMaxPayout;
        [SerializeField]
        private float m_merchandiseMinPerFanPayout;
        [SerializeField]
        private float m_merchandiseMaxPerFanPayout;

        /// <summary>
        /// Fan-earning bounds and modifiers. The showcase multiplier defaults to 1.0, the neutral
        /// value for a multiplier, while every other field defaults to zero.
        /// </summary>
        [System.Serializable]
        public class EarnedFansParams
        {
            public int minimum_earned { get { return _minimum_earned; } }
            public int maximum_earned { get { return _maximum_earned; } }
            public int random_range { get { return _random_range; } }
            public float showcase_multiplier { get { return _showcase_multiplier; } }
            public int series_fan_limit { get { return _series_fan_limit; } }

            [SerializeField]
            private int _minimum_earned;

            [SerializeField]
            private int _maximum_earned;

            [SerializeField]
            private int _random_range;

            [SerializeField]
            private float _showcase_multiplier = 1.0f;

            [SerializeField]
            private int _series_fan_limit;
        }

        [HeaderAttribute("EventUtil")]
        [SerializeField]
        private EarnedFansParams m_earnedFansParams;

        [HeaderAttribute("CareerPlayerState")]
        [SerializeField]
        private int m_defaultTeamRanking;

        /// <summary>
        /// Momentum thresholds as a list of increase/decrease position pairs.
        /// </summary>
        [System.Serializable]
        public class MomentumParams
        {
            [System.Serializable]
            public class PosValPair
            {
                public int increase_pos { get { return _increasePos; } }
                public int decrease_pos { get { return _decreasePos; } }

                [SerializeField]
                private int _increasePos;

                [SerializeField]
                private int _decreasePos;
            }

            public PosValPair[] posVals { get { return _posVals; } }

            /// <summary>
            /// Starts as three null slots in code; the serialized data for the asset supplies the
            /// actual entries.
            /// </summary>
            [SerializeField]
            private PosValPair[] _posVals = new PosValPair[3];
        }

        [HeaderAttribute("MomentumCalculator")]
        [SerializeField]
        private MomentumParams m_momentumParams;

        [HeaderAttribute("Career_CustomStartSelectHandler")]
        [SerializeField]
        private int m_customStartSelectHeaderScreenshotIndex;

        /// <summary>
        /// Backed by m_teamCosts; the getter name and field name differ, so search for both when
        /// tracing team cost.
        /// </summary>
        public int GetTeamStartingCost()
        {
            return m_teamCosts;
        }

        public int GetSimDriverMaxCost()
        {
            return m_simDriverMaximumCost;
        }

        public int GetSimDriverMinCost()
        {
            return m_simDriverMinimumCost;
        }

        public float GetPremiumPartCostAdjustment()
        {
            return m_premiumCostAdjustment;
        }

        public float GetBudgetPartCostAdjustment()
        {
            return m_budgetCostAdjustment;
        }

        public CarPartPricingData[] GetCarPartPricingData()
        {
            return m_carPartPrices;
        }

        public int GetPartPerformanceHighCap()
        {
            return m_partPerformanceHighCap;
        }

        public int GetPartPerformanceMidCap()
        {
            return m_partPerformanceMidCap;
        }

        public int GetPartPerformanceLowCap()
        {
            return m_partPerformanceLowCap;
        }

        public int GetPartPerformanceMinimum()
        {
            return m_partPerformanceMinimum;
        }

        public TeamDepartmentDamageData[] GetDepartmentDamageData()
        {
            return m_departmentDamageData;
        }

        public CarPartData[] GetCarPartData()
        {
            return m_partData;
        }

        public CarPartData[] GetIntroRaceCarParts()
        {
            return m_introRaceCarParts;
        }

        public UpgradeModDepartmentFactors[] GetUpgradeModDepartmentFactors()
        {
            return m_upgradeModDepartmentFactors;
        }

        public int GetSpeedRatingAdjustment()
        {
            return m_speedRatingAdjustment;
        }

        public int GetMerchandiseMaxPayout()
        {
            return m_merchandiseMaxPayout;
        }

        public float GetMerchandiseMinPerFanPayout()
        {
            return m_merchandiseMinPerFanPayout;
        }

        public float GetMerchandiseMaxPerFanPayout()
        {
            return m_merchandiseMaxPerFanPayout;
        }

        public float[] GetRepairAdjustmentFactorTable()
        {
            return m_repairAdjustmentByRankFactor;
        }

        public EarnedFansParams GetEarnedFansParams()
        {
            return m_earnedFansParams;
        }

        public int GetDefaultTeamRanking()
        {
            return m_defaultTeamRanking;
        }

        public MomentumParams GetMomentumParams()
        {
            return m_momentumParams;
        }

        public int GetCustomStartSelectHeaderScreenshotIndex()
        {
            return m_customStartSelectHeaderScreenshotIndex;
        }

        /// <summary>
        /// Base-game star thresholds; see GetDLCStarRequirementData for the DLC set.
        /// </summary>
        public StarRequirementData[] GetStarRequirementData()
        {
            return m_star_requirements;
        }

        public StarRequirementData[] GetDLCStarRequirementData()
        {
            return m_dlc_star_requirements;
        }
    }
}
