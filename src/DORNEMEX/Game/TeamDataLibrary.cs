/*
 * Builds, once for each league, a catalogue of car parts with prices and the limits on part rank,
 * durability and repair rate, then serves it through static accessors. The constructor has
 * LeagueBundle run make_static_team_facility_config for every league. That step turns the league's
 * CarPartData into CarPartInfo entries whose id equals their index and tracks the extreme values.
 * It then prices each part in generate_car_part_series_info_pool. Some static getters read this
 * cached bundle through the singleton instance, and others read the league's careerData directly
 * on each call. TeamFacilityConfig is a plain holder of a part array, five start values and a
 * league.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DORNEMEX;
using DORNEMEX.GameState;
using DORNEMEX.Types;
using TMPro;

namespace DORNEMEX.Game
{
    public class TeamDataLibrary : Singleton<TeamDataLibrary>
    {
        /// <summary>
        /// One StaticTeamFacilityData per league, filled by the constructor; every
        /// Get...ByLeague-style accessor that uses the pool reads from here.
        /// </summary>
        LeagueBundle<StaticTeamFacilityData> m_league_static_data;

        CarPartSeriesInfo[] generate_car_part_series_info_pool(CarPartInfo[] carPartInfos, LeagueId league)
        {
            // Parts whose department matches no pricing entry keep a null slot, which is why
            // generate_car_parts and GetIntroRaceCarParts skip nulls.
            CarPartSeriesInfo[] result = new CarPartSeriesInfo[carPartInfos.Length];
            int pricing = 1;
            int initialCost = 1;

            CareerLeagueData careerData = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(league).careerData;
            CarPartPricingData[] carPartPricing = careerData.GetCarPartPricingData();
            for (int i = 0; i < carPartInfos.Length; i++)
            {

                for(int j = 0; j < carPartPricing.Length; j++)
                {
                    if (carPartPricing[j].DoesDepartmentMatch(carPartInfos[i].partType))
                    {
                        // Rank is 1-based, so rank 1 reads pricing entry 0.
                        pricing = carPartPricing[j].GetPricing()[carPartInfos[i].rank - 1];
                        // All integer math. Example: performance 40, durability 25, rank 2 gives
                        // 25/10 = 2, then 2*3/2 = 3, so 40+3+20 = 63. With a pricing of 3 this
                        // becomes 189.
                        initialCost = carPartInfos[i].performanceValues[0] + ((carPartInfos[i].durability / 10) * 3 / 2) + (20 * (carPartInfos[i].rank - 1));
                        initialCost *= pricing;

                        if (carPartInfos[i].brand == CarPartBrand.PREMIUM)
                        {
                            // Premium and budget parts are scaled by the league's adjustment and
                            // rounded. With 1.2, the 189 above becomes 226.8, which rounds to 227;
                            // other brands are not scaled.
                            initialCost = Mathf.RoundToInt(initialCost * careerData.GetPremiumPartCostAdjustment());
                        }

                        else if (carPartInfos[i].brand == CarPartBrand.BUDGET)
                        {
                            initialCost = Mathf.RoundToInt(initialCost * careerData.GetBudgetPartCostAdjustment());
                        }

                        // Rounds to the nearest multiple of 5: 189/5 = 37.8, rounded to 38, gives
                        // 190. Mathf.RoundToInt sends exact halves to the even integer, so 212.5
                        // would round to 42 and give 210.
                        initialCost = Mathf.RoundToInt(initialCost / 5f) * 5;
                        result[i] = new CarPartSeriesInfo(carPartInfos[i], initialCost);

                        // The first pricing entry whose department matches wins, and later matches
                        // are ignored.
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds new CarPart instances from the series ids on every call, so callers never share
        /// parts with the pool. Empty slots of the pool are left out.
        /// </summary>
        CarPart[] generate_car_parts(CarPartSeriesInfo[] carPartInfos)
        {
            List<CarPart> result = new List<CarPart>(carPartInfos.Length);
            for (int i = 0; i < carPartInfos.Length; i++)
                if (carPartInfos[i] != null)
                    result.Add(new CarPart(carPartInfos[i].info.id));
            return result.ToArray();
        }

        StaticTeamFacilityData make_static_team_facility_config(LeagueId league)
        {
            List<CarPartData> carPartData = new List<CarPartData>(InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(league).careerData.GetCarPartData());
            CarPartInfo[] carParts = new CarPartInfo[carPartData.Count];

            int maxRank = 0;
            // Minimums start at 99 and maximums at 0, and the extremes cover every part, including
            // those left unpriced. For example, durability ranks 2, 5 and 3 give a minimum of 2
            // and a maximum of 5.
            int minRepairRate = 99;
            int maxRepairRate = 0;
            int minDurability = 99;
            int maxDurability = 0;

            for (int i = 0; i < carPartData.Count; i++)
            {
                // The id is the part's position in the league data, so a part's id is also its
                // index in the series pool built below.
                carParts[i] = new CarPartInfo(new CarPartId(i), carPartData[i].GetName(), carPartData[i].GetRank(),
                    carPartData[i].GetDepartmentType(), carPartData[i].GetPerformanceValues(),
                    carPartData[i].GetConditionMax(), carPartData[i].GetDurabilityRank(),
                    carPartData[i].GetRepairRateRank(), carPartData[i].GetCarPartBrand());

                maxRank = DORNEMEXMath.iMax(maxRank, carPartData[i].GetRank());

                minRepairRate = DORNEMEXMath.iMin(minRepairRate, carPartData[i].GetRepairRateRank());
                maxRepairRate = DORNEMEXMath.iMax(maxRepairRate, carPartData[i].GetRepairRateRank());
                minDurability = DORNEMEXMath.iMin(minDurability, carPartData[i].GetDurabilityRank());
                maxDurability = DORNEMEXMath.iMax(maxDurability, carPartData[i].GetDurabilityRank());
            }

            // Priced from the same array, so the pool's length and order match carParts.
            CarPartSeriesInfo[] generated_series = generate_car_part_series_info_pool(carParts, league);

            ILeagueInfo leagueInfo = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(league);

            return new StaticTeamFacilityData(leagueInfo.careerData.GetTeamStartingCost(), generated_series, leagueInfo.careerData.GetSimDriverMinCost(), leagueInfo.careerData.GetSimDriverMaxCost(), maxRank,
                                                minDurability, maxDurability, minRepairRate, maxRepairRate);
        }

        /// <summary>
        /// Only the first performance value is compared, so parts that differ in later values still
        /// count as equal.
        /// </summary>
        bool are_car_parts_equal(CarPartData cpd, CarPartInfo cpi)
        {
            return cpd.GetName() == cpi.name &&
                cpd.GetDepartmentType() == cpi.partType &&
                cpd.GetRank() == cpi.rank &&
                cpd.GetCarPartBrand() == cpi.brand &&
                cpd.GetConditionMax() == cpi.conditionMax &&
                cpd.GetPerformanceValues()[0] == cpi.performanceValues[0] &&
                cpd.GetRepairRateRank() == cpi.repairRate &&
                cpd.GetDurabilityRank() == cpi.durability;
        }

        public static StaticTeamFacilityData GetStaticDataByLeague(LeagueId league)
        {
            return BaseSingleton<TeamDataLibrary>.Instance.m_league_static_data.GetByLeague(league);
        }

        /// <summary>
        /// Does not read the league data: the config holds a single default CarPart and zeros for
        /// every start value, with the league copied from the team.
        /// </summary>
        public static TeamFacilityConfig GetFacilityConfigForTeam(ITeamDisplay team)
        {
            return new TeamFacilityConfig(new CarPart[]{new CarPart()}, 0, 0, 0, 0, 0, team.league);
        }

        public static CarPartSeriesInfo[] GetCarPartSeriesInfos(LeagueId league)
        {
            return BaseSingleton<TeamDataLibrary>.Instance.m_league_static_data.GetByLeague(league).carPartSeriesPool;
        }

        public static CarPart[] GetCarPartPool(LeagueId league)
        {
            return BaseSingleton<TeamDataLibrary>.Instance.generate_car_parts(BaseSingleton<TeamDataLibrary>.Instance.m_league_static_data.GetByLeague(league).carPartSeriesPool);
        }

        public static int GetMaxCarPartCount(LeagueId league)
        {
            // This is the pool length, so null slots for unpriced parts are counted too.
            return BaseSingleton<TeamDataLibrary>.Instance.m_league_static_data.GetByLeague(league).carPartSeriesPool.Length;
        }

        /// <summary>
        /// MAX and any value outside the four brands get null, so callers must handle a missing
        /// sprite.
        /// </summary>
        public static Sprite GetBrandLogo(CarPartBrand brand)
        {
            switch (brand)
            {
                case CarPartBrand.BUDGET:
                    return MachStyleSupplier.carBudgetBrandSprite;
                case CarPartBrand.DURABILITY:
                    return MachStyleSupplier.carDurabilityBrandSprite;
                case CarPartBrand.PERFORMANCE:
                    return MachStyleSupplier.carPerformanceBrandSprite;
                case CarPartBrand.PREMIUM:
                    return MachStyleSupplier.carPremiumBrandSprite;
                case CarPartBrand.MAX:
                default:
                    return null;
            }
        }

        public static CarPartInfo[] GetIntroRaceCarParts(LeagueId league)
        {
            CarPartData[] _IntroCarParts = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(league).careerData.GetIntroRaceCarParts();

            // For each intro part in turn, every non-null pool entry equal to it is added, so the
            // output follows intro order. An intro part with no match is dropped, and one that
            // matches several pool entries appears once for each match.
            List<CarPartSeriesInfo> PartsSeriesPool = new List<CarPartSeriesInfo>(BaseSingleton<TeamDataLibrary>.Instance.m_league_static_data.GetByLeague(league).carPartSeriesPool);
            List<CarPartInfo> partsList = new List<CarPartInfo>();

            for(int i = 0; i < _IntroCarParts.Length; i++)
            {
                for(int j = 0; j < PartsSeriesPool.Count; j++)
                {
                    if(PartsSeriesPool[j] != null && BaseSingleton<TeamDataLibrary>.Instance.are_car_parts_equal(_IntroCarParts[i], PartsSeriesPool[j].info))
                    {
                        partsList.Add(PartsSeriesPool[j].info);
                    }
                }
            }

            return partsList.ToArray();
        }

        /// <summary>
        /// Reads the league data on every call. The first record for the department wins; with no
        /// record, all four factors are 0.25.
        /// </summary>
        public static DepartmentDamageFactors GetDepartmentDamageDataByDepartment(LeagueId league, TeamDepartmentType dept)
        {
            TeamDepartmentDamageData[] deptDamageData = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(league).careerData.GetDepartmentDamageData();

            for (int i = 0; i < deptDamageData.Length; i++)
            {
                if (deptDamageData[i].GetDepartmentType() == dept)
                {
                    return new DepartmentDamageFactors(deptDamageData[i]);
                }
            }

            return new DepartmentDamageFactors(dept, 0.25f, 0.25f, 0.25f, 0.25f);
        }

        public static UpgradeModDepartmentFactors[] GetUpgradeModDepartmentFactors(LeagueId league)
        {
            return InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(league).careerData.GetUpgradeModDepartmentFactors();
        }

        public static float GetBudgetCostAdjustment(LeagueId league)
        {
            return InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(league).careerData.GetBudgetPartCostAdjustment();
        }

        public static float GetPremiumCostAdjustment(LeagueId league)
        {
            return InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(league).careerData.GetPremiumPartCostAdjustment();
        }

        public static float[] GetRepairAdjustmentTable(LeagueId league)
        {
            return InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(league).careerData.GetRepairAdjustmentFactorTable();
        }

        public static int GetPartPerformanceHighCap(LeagueId league)
        {
            return InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(league).careerData.GetPartPerformanceHighCap();
        }

        public static int GetPartPerformanceMidCap(LeagueId league)
        {
            return InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(league).careerData.GetPartPerformanceMidCap();
        }

        public static int GetPartPerformanceLowCap(LeagueId league)
        {
            return InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(league).careerData.GetPartPerformanceLowCap();
        }

        public static int GetPartPerformanceMinimum(LeagueId league)
        {
            return InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(league).careerData.GetPartPerformanceMinimum();
        }

        /// <summary>
        /// These limits were computed over all league parts when the library was built and do not
        /// change afterwards.
        /// </summary>
        public static int GetDurabilityRankMin(LeagueId league)
        {
            return BaseSingleton<TeamDataLibrary>.Instance.m_league_static_data.GetByLeague(league).minDurabilityRank;
        }

        public static int GetDurabilityRankMax(LeagueId league)
        {
            return BaseSingleton<TeamDataLibrary>.Instance.m_league_static_data.GetByLeague(league).maxDurabilityRank;
        }

        public static int GetRepairRankMin(LeagueId league)
        {
            return BaseSingleton<TeamDataLibrary>.Instance.m_league_static_data.GetByLeague(league).minRepairRank;
        }

        public static int GetRepairRankMax(LeagueId league)
        {
            return BaseSingleton<TeamDataLibrary>.Instance.m_league_static_data.GetByLeague(league).maxRepairRank;
        }

        public static int GetPartRankMax(LeagueId league)
        {
            return BaseSingleton<TeamDataLibrary>.Instance.m_league_static_data.GetByLeague(league).maxPartRank;
        }

        /// <summary>
        /// Builds every league's data eagerly here and reads the LeagueManager singleton to do it,
        /// so league info must be available when this singleton is created.
        /// </summary>
        public TeamDataLibrary()
        {
            this.m_league_static_data = new LeagueBundle<StaticTeamFacilityData>();
            this.m_league_static_data.SetForEachLeague((LeagueId lg) => { return make_static_team_facility_config(lg); });
        }
    }

    public class TeamFacilityConfig
    {
        public CarPart[] carParts;

        public int engineChassisStart;
        public int chassisChassisStart;
        public int suspensionChassisStart;

        public int tiresChassisStart;
        public int wingsChassisStart;
        public LeagueId league;

        public TeamFacilityConfig()
        {
        }

        /// <summary>
        /// The second int argument, aerodynamics_chassis_start, is stored in chassisChassisStart,
        /// and the values are kept without checks.
        /// </summary>
        public TeamFacilityConfig(CarPart[] car_parts, int engine_chassis_start, int aerodynamics_chassis_start,
            int suspension_chassis_start, int tires_chassis_start, int wings_chassis_start, LeagueId league_type)
        {
            carParts = car_parts;
            engineChassisStart = engine_chassis_start;
            chassisChassisStart = aerodynamics_chassis_start;
            suspensionChassisStart = suspension_chassis_start;
            tiresChassisStart = tires_chassis_start;
            wingsChassisStart = wings_chassis_start;
            league = league_type;
        }
    }
}
