/*
 * Works out the effective speed rating for an event in two variants that share one base class. The
 * basic variant, unless forced, rebuilds the rating from the player's average across previous
 * tracks and the current track's base rating. It then adds a qualifying boost when qualifying and
 * shifts the result by the player's top-ten finish rate. The career variant ignores the incoming
 * rating, builds one from the AI difficulty setting plus the next event's league adjustment, and
 * applies the same qualifying boost. GetOldRating maps a rating through the shared conversion
 * table.
 */
using System;
using UnityEngine;
using DORNEMEX.Types;
using DORNEMEX.GameData;
using UnityObject = UnityEngine.Object;
using DORNEMEX.Globals;

namespace DORNEMEX.GameState
{
    public abstract class ASpeedRatingRetriever : ISpeedRatingRetriever
    {
        #region Member vars

        //Convertion table for rating based on extensive compilation of random 
        //historical rating and lap time data with associated car and track speeds
        int[] m_rating_conversions = new int[] {
            92, 93, 94, 95, 96, 97, 97, 98, 98, 98,
            99, 99, 99, 100, 101, 102, 103, 103, 104, 104, 105
        };

        #endregion

        //Required by interface + subclasses
        public abstract ZeroBasedRating GetEffectiveSpeedRating(ZeroBasedRating rating, DORNEMEXTrackRatingController.EIsQualifying is_qualifying, DORNEMEXTrackRatingController.EIsForced is_forced, DORNEMEXTrackRatingController.EQualifySkillAdjustment qualify_skill_adjustment, int current_base_rating);

        /// <summary>
        /// Builds a zero-based rating from the custom skill value and uses its val to index the
        /// 21-entry table, so val must be between 0 and 20.
        /// </summary>
        private int convert_rating(int rating)
        {
            ZeroBasedRating zt_rating = ZeroBasedRating.ConstructFromCustomSkill(rating);
            int convert_rating = m_rating_conversions[ zt_rating.val ];
            return convert_rating;
        }

        /// <summary>
        /// Fallback from the player's settings, used when there is no track average yet.
        /// </summary>
        private static int get_default_rating()
        {
            return (GSProxy.playerState.GetSettingsData().defaultRating);
        }

        /// <summary>
        /// Example with an average of 90: a current-track rating of 94 beats the average and is
        /// kept. A rating of 87 becomes (87 + 90) / 2 = 88, because integer division truncates. A
        /// rating of 0 or less counts as none, so 90 is used.
        /// </summary>
        protected static ZeroBasedRating calc_fake_rating_from_previous_track_ratings(DORNEMEXTrackRatingController.EIsQualifying is_qualifying, int rating_for_current_track)
        {
            //Use rating from all previous track across the league as base line
            int average_rating = GSProxy.playerState.GetAverageRatingAtAllTracksAcrossLeagues(0);

            //Handle first event edge case
            if (average_rating == 0)
            {
                average_rating = get_default_rating();
            }

            int fake_rating;
            if (rating_for_current_track > 0)
            {
                if (rating_for_current_track > average_rating)
                {
                    // accidental hot lap performance - means that this is indeed a good rating :D
                    fake_rating = rating_for_current_track;
                }
                else
                {
                    int old_rating_calc = (rating_for_current_track + average_rating) / 2;
                    fake_rating = old_rating_calc;
                }
            }
            else
            {
                fake_rating = average_rating;
            }

            //Return at least as big as rating for this track if qualifying
            if (is_qualifying == DORNEMEXTrackRatingController.EIsQualifying.Yes)
            {
                fake_rating = DORNEMEXMath.iMax(fake_rating, rating_for_current_track);
            }

            return ZeroBasedRating.ConstructFromCustomSkill(fake_rating);
        }

        /// <summary>
        /// Range(0, 100) on ints yields 0 to 99, so this returns 1 with a 10% chance, 2 with 30%
        /// and 3 with 60%.
        /// </summary>
        private static int random_increase()
        {
            int val = UnityEngine.Random.Range(0, 100);

            if (val < 10)
            {
                return 1;
            }
            if (val < 40)
            {
                return 2;
            }
            return 3;
        }

        /// <summary>
        /// Maps the adjustment to a step count; Random draws from random_increase, and any value
        /// not listed adds 0.
        /// </summary>
        private static int calc_qualify_skill_increase(DORNEMEXTrackRatingController.EQualifySkillAdjustment qualify_skill_adjustment)
        {
            switch (qualify_skill_adjustment)
            {
                case DORNEMEXTrackRatingController.EQualifySkillAdjustment.Random:
                    return random_increase();
                case DORNEMEXTrackRatingController.EQualifySkillAdjustment.None:
                    return 0;
                case DORNEMEXTrackRatingController.EQualifySkillAdjustment.PlusOne:
                    return 1;
                case DORNEMEXTrackRatingController.EQualifySkillAdjustment.PlusTwo:
                    return 2;
                case DORNEMEXTrackRatingController.EQualifySkillAdjustment.PlusThree:
                    return 3;
                case DORNEMEXTrackRatingController.EQualifySkillAdjustment.PlusFour:
                    return 4;
            }

            return 0;
        }

        protected ZeroBasedRating calc_qualify_rating(DORNEMEXTrackRatingController.EQualifySkillAdjustment qualify_skill_adjustment, ZeroBasedRating zt_rating)
        {
            //Need to boost 91 rating so it doesn't take forever to get to # 1 slot
            if (zt_rating.GetUnclampedCustomSkill() <= convert_rating(91))
            {
                // This replaces whatever adjustment was passed, including Random or PlusFour, so a
                // rating whose unclamped custom skill is at or below the table entry for 91 gets
                // exactly one step.
                qualify_skill_adjustment = DORNEMEXTrackRatingController.EQualifySkillAdjustment.PlusOne;
            }

            // The step is added to the zero-based val, not to the custom skill.
            return new ZeroBasedRating(zt_rating.val + calc_qualify_skill_increase(qualify_skill_adjustment));
        }

        /// <summary>
        /// Returns 0 below five races. The top-ten rate uses float division, and the thresholds are
        /// strict, so exactly 0.8 gives 0. For example, 7 top tens in 10 races is 0.7 and gives 0,
        /// while 3 in 10 is 0.3 and gives -4.
        /// </summary>
        protected int calc_recent_finish_adjustment()
        {
            int total_events = GSProxy.playerState.GetPlayerTotalRacesAcrossLeagues(0);
            if (total_events < 5)
                return 0;

            float topten_rate = GSProxy.playerState.GetPlayerTotalTopTensAcrossLeagues(0) / (float)total_events;

            if (topten_rate > 0.8f)
            {
                return 1;
            }
            if (topten_rate > 0.6f)
            {
                return 0;
            }
            if (topten_rate > 0.4f)
            {
                return -2;
            }
            if (topten_rate > 0.2f)
            {
                return -4;
            }
            return -6;
        }

        /// <summary>
        /// The input goes through ConstructFromCustomSkill before it indexes the table.
        /// </summary>
        int ISpeedRatingRetriever.GetOldRating(int new_rating)
        {
            return this.convert_rating(new_rating);
        }
    }

    /// <summary>
    /// For basic behaviour 
    /// </summary>
    public class BasicSpeedRatingRetriever : ASpeedRatingRetriever, ISpeedRatingRetriever
    {
        /// <summary>
        /// The steps run in order: the fake rating replaces the passed rating, the qualify boost
        /// applies to that, and the finish-rate shift is added last. When forced, the passed rating
        /// is kept and only the qualify boost can change it.
        /// </summary>
        public override ZeroBasedRating GetEffectiveSpeedRating(ZeroBasedRating rating, DORNEMEXTrackRatingController.EIsQualifying is_qualifying, DORNEMEXTrackRatingController.EIsForced is_forced, DORNEMEXTrackRatingController.EQualifySkillAdjustment qualify_skill_adjustment, int current_base_rating)
        {
            if (is_forced == DORNEMEXTrackRatingController.EIsForced.No)
            {
                rating = calc_fake_rating_from_previous_track_ratings(is_qualifying, current_base_rating);
            }

            if (is_qualifying == DORNEMEXTrackRatingController.EIsQualifying.Yes)
            {
                rating = calc_qualify_rating(qualify_skill_adjustment, rating);
            }

            if (is_forced == DORNEMEXTrackRatingController.EIsForced.No)
            {
                rating.Add(calc_recent_finish_adjustment());
            }

            return rating;
        }
    }

    /// <summary>
    /// For Careers .. rating from career difficulty plus league adjustment
    /// </summary>
    public class CareerSpeedRatingRetriever : ASpeedRatingRetriever, ISpeedRatingRetriever
    {
        /// <summary>
        /// Reads the league of the career's next event and returns the speed rating adjustment from
        /// that league's career data.
        /// </summary>
        private static int get_league_speed_adjustment()
        {
            LeagueId league_id = GSProxy.gameState.GetCareerProgress().GetLeagueTypeForNextEvent();
            return InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(league_id).careerData.GetSpeedRatingAdjustment();
        }

        /// <summary>
        /// For example, HARD gives 97, and an AI factor not listed here gives 100.
        /// </summary>
        private static int get_career_difficulty()
        {
            switch (GSProxy.gameState.GetTrackSettingsData().aiFactor)
            {
                case TrackSettingsConfig.AIFactorType.EASY:
                    return 89;
                case TrackSettingsConfig.AIFactorType.NORMAL:
                    return 93;
                case TrackSettingsConfig.AIFactorType.HARD:
                    return 97;
                case TrackSettingsConfig.AIFactorType.EXPERT:
                    return 101;
                case TrackSettingsConfig.AIFactorType.LEGEND:
                    return 107;
            }

            return 100;
        }

        public override ZeroBasedRating GetEffectiveSpeedRating(ZeroBasedRating rating, DORNEMEXTrackRatingController.EIsQualifying is_qualifying, DORNEMEXTrackRatingController.EIsForced is_forced, DORNEMEXTrackRatingController.EQualifySkillAdjustment qualify_skill_adjustment, int current_base_rating)
        {
            // The passed rating, is_forced and current_base_rating are all ignored. For example,
            // NORMAL with a league adjustment of 2 gives custom skill 95 before any qualify boost.
            rating = ZeroBasedRating.ConstructFromCustomSkill(get_career_difficulty() + get_league_speed_adjustment());

            if (is_qualifying == DORNEMEXTrackRatingController.EIsQualifying.Yes)
            {
                rating = calc_qualify_rating(qualify_skill_adjustment, rating);
            }

            return rating;
        }
    }
}
