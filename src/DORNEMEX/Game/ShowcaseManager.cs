/*
 * Builds, from showcase info records and a sponsor manager, a list of showcase displays whose
 * current-series sponsor ids are resolved into SponsorDisplay objects and sorted, then answers
 * lookups against that list. The constructor fills m_showcases once, and every later lookup, intro
 * merge and requirement check reads that shared list. An intro showcase is a fresh ShowcaseDisplay
 * that keeps the requested id but pools the current-series sponsors of every showcase, with no
 * duplicate ids. EvalCurrentSeriesSponsorReqs finds a sponsor that way and compares the player's
 * recent finish place to the sponsor's standings requirement. Static helpers map a sponsor rank to
 * a position requirement and to a heat requirement.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DORNEMEX.Game
{
    public class ShowcaseManager
    {
        #region CONSTS
        private const int NEXT_SERIES_RANK_3_REQ    = 9;
        private const int NEXT_SERIES_RANK_4_REQ    = 4;
        private const int NEXT_SERIES_RANK_5_REQ    = 0;
        private const int RANK_3 = 3;
        private const int RANK_4 = 4;
        private const int RANK_5 = 5;
        /// <summary>
        /// Number of brand flags the constructor allocates, counting upward from
        /// CarPartBrand.BUDGET.
        /// </summary>
        private const int CAR_PART_BRAND_COUNT = 4;
        #endregion //CONSTS


        #region MEMBERS
        /// <summary>
        /// Filled once in the constructor and shared by every lookup below, including the intro
        /// merge.
        /// </summary>
        private List<GameState.ShowcaseDisplay> m_showcases = null;
        #endregion

        #region METHODS
        /// <summary>
        /// Keeps the order of showcase_info_list and resolves each info's sponsor ids in order
        /// through get_sponsor. It then sorts each showcase's sponsors with
        /// sort_by_rank_and_requirement, so every list starts out in comparator order.
        /// </summary>
        private List<GameState.ShowcaseDisplay> create_showcase_display_list(LeagueId league, IShowcaseInfoList showcase_info_list, SponsorManager sponsor_manager)
        {
            List<GameState.ShowcaseDisplay> showcase_list = new List<GameState.ShowcaseDisplay>();
            for(int i=0; i < showcase_info_list.Count; ++i)
            {
                var showcase = new GameState.ShowcaseDisplay();
                var info     = showcase_info_list[i];
                showcase.id  = info.id;
                showcase.currentSeriesSponsors = new List<GameState.SponsorDisplay>();
                for (int j=0; j < info.currentSeriesSponsorIds.Count; ++j)
                {
                    var sponsor_id = info.currentSeriesSponsorIds[j];
                    showcase.currentSeriesSponsors.Add(get_sponsor(sponsor_manager, sponsor_id));
                }

                showcase.currentSeriesSponsors.Sort(this.sort_by_rank_and_requirement);

                showcase_list.Add(showcase);
            }

            return showcase_list;
        }

        /// <summary>
        /// Orders by rank ascending, then by standings requirement descending, then by discount
        /// brand ascending, then by signing bonus ascending. Returning the difference of the two
        /// values gives the sign that List.Sort expects.
        /// </summary>
        private int sort_by_rank_and_requirement(GameState.SponsorDisplay left, GameState.SponsorDisplay right)
        {
            // Null entries compare equal to anything, so where they end up after sorting is not
            // defined.
            if(left == null || right == null)
                return 0;


            if(left.rank != right.rank)
            {
                return left.rank - right.rank;
            }

            if(left.standingsPosRequirement != right.standingsPosRequirement)
            {
                // The operands are reversed here. For equal ranks, requirements of 9 and 4 give 4
                // - 9 = -5, so the sponsor with requirement 9 sorts first.
                return right.standingsPosRequirement - left.standingsPosRequirement;
            }

            if(left.discountBrand != right.discountBrand)
            {
                return (int)left.discountBrand - (int)right.discountBrand;
            }

            return left.signingBonus - right.signingBonus;
        }

        /// <summary>
        /// Pairs the sponsor manager's info record with that sponsor's logo sprite in one display
        /// object.
        /// </summary>
        private GameState.SponsorDisplay get_sponsor(SponsorManager sponsor_manager, SponsorId sponsor_id)
        {
            ISponsorInfo sponsor_info = sponsor_manager.GetSponsor(sponsor_id);
            Sprite sprite = sponsor_manager.GetLogo(sponsor_id);
            return new GameState.SponsorDisplay(sponsor_info, sprite);
        }

        /// <summary>
        /// is_current_series_sponsor chooses between currentSeriesSponsors and nextSeriesSponsors.
        /// is_intro first replaces the found showcase with the merged intro showcase. Returns null
        /// when the showcase, the chosen list or the sponsor is absent.
        /// </summary>
        private GameState.SponsorDisplay find_sponsor_in_showcases(ShowcaseId showcase_id, 
                                                                                SponsorId sponsor_id, 
                                                                                bool is_current_series_sponsor,
                                                                                bool is_intro
                                                                              )
        {
            GameState.ShowcaseDisplay showcase = m_showcases.Find((s) => s.id == showcase_id);
            if(is_intro && showcase != null)
            {
                showcase = make_intro_showcase(showcase);
            }

            if(is_current_series_sponsor && showcase != null && showcase.currentSeriesSponsors != null)
            {
                return showcase.currentSeriesSponsors.Find((s) => s.id == sponsor_id);
            }
            else if(!is_current_series_sponsor && showcase != null && showcase.nextSeriesSponsors != null)
            {
                return showcase.nextSeriesSponsors.Find((s) => s.id == sponsor_id);
            }

            return null;
        }

        /// <summary>
        /// desired_showcase supplies only the id and must not be null. Returns null when no
        /// showcases were built.
        /// </summary>
        private GameState.ShowcaseDisplay make_intro_showcase(GameState.ShowcaseDisplay desired_showcase)
        {
            if(m_showcases == null || m_showcases.Count <= 0)
                return null;

            GameState.ShowcaseDisplay showcase = new GameState.ShowcaseDisplay();
            showcase.id = desired_showcase.id;
            showcase.currentSeriesSponsors = new List<GameState.SponsorDisplay>();

            for(int i=0; i < m_showcases.Count; ++i)
            {
                var loop_showcase = m_showcases[i];
                for(int j=0; j < loop_showcase.currentSeriesSponsors.Count; ++j)
                {
                    var sponsor_display = loop_showcase.currentSeriesSponsors[j];

                    //first verify if it is already stored
                    bool already_done = false;
                    // A linear check by id keeps the first display of each sponsor met across the
                    // showcases. The cost grows with the square of the total sponsor count.
                    for(int locate=0; locate < showcase.currentSeriesSponsors.Count; ++locate)
                    {
                        if(showcase.currentSeriesSponsors[locate].id == sponsor_display.id)
                        {
                            already_done = true;
                            break;
                        }
                    }

                    //if not, add it
                    if(!already_done)
                    {
                        showcase.currentSeriesSponsors.Add(sponsor_display);
                    }
                    
                }
                
                //resort it
                showcase.currentSeriesSponsors.Sort(this.sort_by_rank_and_requirement);
            }
         
            return showcase;
        }

        //gets position requirements based on rank
        public static int GetPositionRequirement(int rank)
        {
            // Rank 4 returns 4, rank 5 returns 0, and rank 3 or any other value returns 9.
            switch (rank)
            {
                case RANK_3: 
                    return NEXT_SERIES_RANK_3_REQ;

                case RANK_4: 
                    return NEXT_SERIES_RANK_4_REQ;

                case RANK_5: 
                    return NEXT_SERIES_RANK_5_REQ;
            }

            return NEXT_SERIES_RANK_3_REQ;
        }


        //returns the heat requirement, based on rank
        public static ShowcaseHeatRequirement GetHeatRequirement(int rank) {
            // An unknown rank falls back to RACED_IN_B_MAIN, the rank 4 result.
            // GetPositionRequirement instead falls back to the rank 3 value.
            switch( rank ) {
                case RANK_3: 
                    return ShowcaseHeatRequirement.RACED_IN_SHOWCASE;

                case RANK_4: 
                    return ShowcaseHeatRequirement.RACED_IN_B_MAIN;

                case RANK_5: 
                    return ShowcaseHeatRequirement.RACED_IN_A_MAIN;
            }

            return ShowcaseHeatRequirement.RACED_IN_B_MAIN;
        }

        #endregion //METHODS

        #region LOGIC
        
        /// <summary>
        /// Returns false when the sponsor cannot be found in the chosen showcase, or in the intro
        /// merge when is_intro is set.
        /// </summary>
        public bool EvalCurrentSeriesSponsorReqs(ShowcaseId         showcase_id, 
                                                 SponsorId          sponsor_id, 
                                                 RaceResultsHandler race_results_handler,
                                                 bool               is_intro)
        {
            var sponsor_display = find_sponsor_in_showcases(showcase_id, sponsor_id, true, is_intro);
            if(sponsor_display != null)
            {
                // A negative requirement passes without reading any race results.
                if(sponsor_display.standingsPosRequirement < 0)
                {
                    return true; //assume there are no final standings requirements
                }

                // With a requirement of 4, a recent finish place of 3 or 4 passes and a place of 5
                // fails.
                return race_results_handler.GetPlayerResult().RecentFinishPlace <= sponsor_display.standingsPosRequirement;
            }

            return false;
        }
        #endregion //LOGIC


        #region ACCESSORS
        /// <summary>
        /// Returns the manager's own list, not a copy, so changes a caller makes to it are seen by
        /// every lookup.
        /// </summary>
        public List<GameState.ShowcaseDisplay> GetAllShowcases()
        {
            return m_showcases;
        }

        /// <summary>
        /// Returns null when no showcase has that id.
        /// </summary>
        public GameState.ShowcaseDisplay GetShowcaseById(ShowcaseId showcase_id)
        {
            return m_showcases.Find((s) => s.id == showcase_id);
        }

        /// <summary>
        /// An unknown id passes null to make_intro_showcase, which reads that null's id whenever
        /// any showcases exist.
        /// </summary>
        public GameState.ShowcaseDisplay GetIntroShowcase(ShowcaseId showcase_id)
        {
            GameState.ShowcaseDisplay showcase = m_showcases.Find((s) => s.id == showcase_id);
            return make_intro_showcase(showcase);
        }

        #endregion //ACCESSORS

        public ShowcaseManager(IShowcaseInfoList showcase_info_list, SponsorManager sponsor_manager)
        {
            // The league id is read here and passed into the display-list build.
            LeagueId league = LeagueManager.GetCurrentLeagueId();


            m_showcases = create_showcase_display_list(league, showcase_info_list, sponsor_manager);

            // One false flag is added for each brand value from BUDGET while its int stays below
            // CAR_PART_BRAND_COUNT.
            List<bool> has_sponsor_for_brand = new List<bool>();
            for(CarPartBrand loop_brand = CarPartBrand.BUDGET; (int)loop_brand < CAR_PART_BRAND_COUNT; ++loop_brand)
            {
                has_sponsor_for_brand.Add(false);
            }

            //iterate across all showcases - per showcase, iterate across current showcases..., per showcase, set appropriate brand as "has sponsor"
            for(int i=0; i < m_showcases.Count; ++i)
            {
                var sponsor_dispplay_list = m_showcases[i].currentSeriesSponsors;
                for(int j=0; j < sponsor_dispplay_list.Count; ++j)
                {
                    // Each sponsor's discountBrand, cast to int, indexes the flag list, so that
                    // value must be below the number of flags added above or the indexer throws.
                    has_sponsor_for_brand[(int)sponsor_dispplay_list[j].discountBrand] = true;
                }
            }
        }
    }
}
