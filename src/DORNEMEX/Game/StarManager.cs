/*
 * Turns per-league star requirement tiers into a star count. A player earns one star for each
 * consecutive tier, starting from the first, whose every threshold they meet. The constructor
 * copies the standard and DLC requirement data into two lists, and the use_standard flag on each
 * query picks which list is read. GetCurrentValues gathers the player's values from the team
 * facility and the career company so they can be compared against those tiers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DORNEMEX.Game
{
    public class StarManager
    {
        #region MEMBERS
        //values needed per league for the car manufacturer overlay

        private List<GameState.StarDisplay> m_star_requirements;
        /// <summary>
        /// Empty rather than null when the constructor gets no DLC data.
        /// </summary>
        private List<GameState.StarDisplay> m_dlc_star_requirements;
        #endregion //MEMBERS

        #region METHODS
        /// <summary>
        /// All four fields must reach their thresholds, and a single shortfall fails the tier.
        /// </summary>
        private bool check_requirements(GameState.StarDisplay current_values, GameState.StarDisplay star_requirements)
        {
            bool car_result =  current_values.carUpgradePercent >= star_requirements.carUpgradePercent;
            bool fan_result =  current_values.fans >= star_requirements.fans;
            bool win_result =  current_values.wins >= star_requirements.wins;
            bool champ_wins = current_values.championshipWins >= star_requirements.championshipWins;

            return (car_result && fan_result && win_result && champ_wins);
        }

        /// <summary>
        /// Stops at the first tier not met, so later tiers never count. Meeting tiers 0 and 1 but
        /// not tier 2 gives 2 stars even if tier 3 is met. An empty list gives 0.
        /// </summary>
        private int calc_stars(GameState.StarDisplay current_values, bool use_standard)
        {
            //we're just gonna do a for loop instead of a binary search, since we have such a small amount of elements
            int found_at = 0;
            var requirement_list = this.get_appropriate_requirement_list(use_standard);

            for(; found_at < requirement_list.Count; ++found_at)
            {
                if(!check_requirements(current_values, requirement_list[found_at]))
                    break;
            }

            return found_at;
        }


        /// <summary>
        /// true selects the standard list and false selects the DLC list.
        /// </summary>
        private List<GameState.StarDisplay> get_appropriate_requirement_list(bool use_standard)
        {
            var to_return = use_standard ? m_star_requirements : m_dlc_star_requirements;
            return to_return;
        }

        /// <summary>
        /// Passes max_purchased to DORNEMEXMath.Map with 0..max_possible as the source range and
        /// 0..1 as the target range.
        /// </summary>
        private static float calc_upgrade_percentage(float max_purchased, float max_possible)
        {
            return DORNEMEXMath.Map(0, max_possible, 0, 1, max_purchased);
        }

        #endregion METHODS

        #region LOGIC
        public int CalcStars(GameState.StarDisplay current_values, bool use_standard)
        {
            return this.calc_stars(current_values, use_standard);
        }

        /// <summary>
        /// The upgrade percent is the player's bay's purchased performance mapped over 0..max
        /// possible into 0..1. Wins and championship wins are counted in the league for the
        /// standard or DLC version.
        /// </summary>
        public GameState.StarDisplay GetCurrentValues(LeagueId league, GameState.ICareerCompany career_company, int fan_count, TeamFacility facility, bool is_dlc_version)
        {
            var values = new GameState.StarDisplay(); 

            int bay_idx = facility.GetPlayerBayIdx();
            // This int value is widened to float when passed to calc_upgrade_percentage.
            int max_possible         = facility.CalculateMaxPossiblePerformance(league, bay_idx);
            float max_purchased       = facility.CalculateMaxPurchasedPerformance(league, bay_idx);
            values.carUpgradePercent = calc_upgrade_percentage(max_purchased, max_possible);
            values.fans              = fan_count;
            values.wins              = career_company.CalcTotalWinsInLeague(league, is_dlc_version);
            values.championshipWins  = career_company.CalcTotalChampionshipWinsInLeague(league, is_dlc_version);

            return values;
        }
        #endregion //LOGIC


        #region ACCESSORS
        /// <summary>
        /// Returns the tier at the current star count, which is the next tier still to be earned.
        /// With 2 stars out of 4 tiers it returns index 2. Returns null with 0 stars or when every
        /// tier is met.
        /// </summary>
        public GameState.StarDisplay FindCurrentStarRequirements(GameState.StarDisplay current_values, bool use_standard)
        {
            int star_count = this.calc_stars(current_values, use_standard);
            var requirement_list = this.get_appropriate_requirement_list(use_standard);
            bool early_exit = (star_count <= 0);
            if( early_exit ) {
                return null;
            }

            bool maxed_out = (star_count >= requirement_list.Count);
            if(maxed_out)
            {
                return null;
            }

            return requirement_list[star_count];
        }

        public int GetMaxStars()
        {
            return m_star_requirements.Count;
        }

        public int GetMaxDLCStars()
        {
            return m_dlc_star_requirements.Count;
        }

        public static float CalcUpgradePercentage(float max_purchased, float max_possible)
        {
            return calc_upgrade_percentage(max_purchased, max_possible);
        }
        #endregion //ACCESSORS

        /// <summary>
        /// The standard data must not be null. Null DLC data leaves the DLC list empty, so
        /// GetMaxDLCStars returns 0.
        /// </summary>
        public StarManager(CareerLeagueData.StarRequirementData[] star_requirement_data, CareerLeagueData.StarRequirementData[] dlc_star_requirement_data)
        {
            m_star_requirements = new List<GameState.StarDisplay>();
            for(int i=0; i < star_requirement_data.Length; ++i)
            {
                m_star_requirements.Add(new GameState.StarDisplay(star_requirement_data[i]));
            }
            m_dlc_star_requirements = new List<GameState.StarDisplay>();
            for(int i=0; dlc_star_requirement_data != null && i < dlc_star_requirement_data.Length; ++i)
            {
                m_dlc_star_requirements.Add(new GameState.StarDisplay(dlc_star_requirement_data[i]));
            }
        }
    }
}
