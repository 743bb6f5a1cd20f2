/*
 * Keeps one car's speed rating for one track and derives the ratings used for qualifying and
 * racing from it. A base rating comes from the best lap time through PhysDLL, only rises, and is
 * stored only when the game-state policy or an existing rating allows it. The effective rating is
 * that base, or a forced rating taken from track settings data, passed through the game state's
 * speed rating retriever. The constructor and UpdateRatings refresh the effective rating, and
 * CalcRaceRating then lowers it by a race-length and qualifying-position deduction.
 */
using UnityEngine;

public class DORNEMEXTrackRatingController
{
    private const int MAX_RECENT_TIMES = 5;
    public const int MINIMUM_TRACK_RATING = 85;
    public const int MAXIMUM_TRACK_RATING = 105;

    static bool is_verbose ()
    {
        return false;
    }

    /// <summary>
    /// Holds no state of its own; it only computes ratings from game state, the car list and
    /// PhysDLL.
    /// </summary>
    static class DORNEMEXBestLapTrackRatingCalculator
    {
        const int MIN_RAW_TRACK_RATING = 0;
        const int MAX_RAW_TRACK_RATING = 20;
        const int GLOBAL_RATING_ADJUSTMENT = -1;

        /// <summary>
        /// Places the rating on a scale set by the retriever's old ratings for 100 and 92. Each is
        /// raised by 1, because GLOBAL_RATING_ADJUSTMENT is -1 and is subtracted. The result is 0
        /// at the adjusted 100 value and 1 at the adjusted 92 value, and it runs linearly past
        /// both. Example: old values 50 and 40 become 51 and 41, and an unclamped skill of 46 gives
        /// (46-51)/(41-51) = 0.5.
        /// </summary>
        static float get_qualify_fade_factor (DORNEMEX.GameState.ZeroBasedRating effective_rating)
        {
            var srr = DORNEMEX.GameState.GSProxy.gameState.GetSpeedRatingRetriever ();

            int oldRating100 = srr.GetOldRating (100) - GLOBAL_RATING_ADJUSTMENT;
            int oldRating92 = srr.GetOldRating (92) - GLOBAL_RATING_ADJUSTMENT;

            return ((float)effective_rating.GetUnclampedCustomSkill () - oldRating100) / ((float)oldRating92 - (float)oldRating100);
        }

        /// <summary>
        /// Converts a lap time into a custom skill through PhysDLL and wraps it as a rating;
        /// CalcBaseRating adds nothing to this.
        /// </summary>
        static DORNEMEX.GameState.ZeroBasedRating lookup_rating_by_time (float time)
        {
            int r = PhysDLL.AIGetCustomSkillForLapTime (time);
            return DORNEMEX.GameState.ZeroBasedRating.ConstructFromCustomSkill (r);
        }

        public static DORNEMEX.GameState.ZeroBasedRating CalcBaseRating (float time)
        {
            return lookup_rating_by_time (time);
        }

        public static DORNEMEX.GameState.ZeroBasedRating CalcEffectiveRating (DORNEMEX.GameState.ZeroBasedRating rating,
                                      EIsQualifying is_qualifying,
                                      EIsForced is_forced,
                                      EQualifySkillAdjustment qualify_skill_adjustment,
                                      int current_base_rating)
        {
            rating = DORNEMEX.GameState.GSProxy.gameState.GetSpeedRatingRetriever ().GetEffectiveSpeedRating (rating,
                                                                is_qualifying,
                                                                is_forced,
                                                                qualify_skill_adjustment,
                                                                current_base_rating);

            // An unforced rating gets one point on top of the retriever's result, while a forced
            // rating keeps the retriever's value.
            if (is_forced == EIsForced.No) {
                rating.Add (1);
            }

            return rating;
        }

        static bool should_apply_race_length_and_qualify_deductions()
        {
            return true;
        }

        /// <summary>
        /// Deducts a share of the unclamped skill. The share is 1% for race length plus a
        /// qualifying term that DORNEMEXMath.Map spreads over 0..car_count between -1% and 3%, so
        /// the total can fall to 0% or reach 4%.
        /// </summary>
        public static DORNEMEX.GameState.ZeroBasedRating CalcRaceRating (
            DORNEMEX.GameState.ZeroBasedRating rating, int qualify_position)
        {
            // should_apply_race_length_and_qualify_deductions returns true, so the deduction below
            // always runs.
            if ( !should_apply_race_length_and_qualify_deductions() ) {
                return rating;
            }

            const float base_adjust = 0.010f;
            const float starting_qualifying_adjust = -0.010f;
            const float final_qualifying_adjust = 0.030f;

            int car_count = CarList.GetGlobal ().GetRacingCarCount ();

            float qualify_adjust = DORNEMEXMath.Map (0, car_count, starting_qualifying_adjust, final_qualifying_adjust, qualify_position);
            float fade_factor = get_qualify_fade_factor (rating);

            // Keeps the smaller value. A positive, penalising term can shrink when the fade factor
            // is below 1 but never grows, and a negative term grows when the factor is above 1.
            // Example: 0.03 with a fade factor of 0.5 becomes min(0.03, 0.015) = 0.015.
            qualify_adjust = DORNEMEXMath.Min (qualify_adjust, fade_factor * qualify_adjust);

            int raw_rating = rating.GetUnclampedCustomSkill ();

            float total_adjust = base_adjust + qualify_adjust;

            // The deduction is rounded to whole points, and Mathf.RoundToInt rounds halves to
            // even. Example: raw 120 with a total of 0.025 loses 3, and raw 100 loses round(2.5) =
            // 2.
            rating.Add (-Mathf.RoundToInt((float)raw_rating * total_adjust));
            return rating;
        }
    }

    /// <summary>
    /// Best recorded rating; update_ratings only ever raises it.
    /// </summary>
    DORNEMEX.GameState.ZeroBasedRating m_base_rating;
    DORNEMEX.GameState.ZeroBasedRating m_effective_rating;
    /// <summary>
    /// Snapshot of m_base_rating taken at the start of update_ratings once a rating exists;
    /// IsNewBaseRating compares against it.
    /// </summary>
    DORNEMEX.GameState.ZeroBasedRating m_last_base_rating;
    /// <summary>
    /// Used in place of the base rating whenever m_is_forced is Yes.
    /// </summary>
    DORNEMEX.GameState.ZeroBasedRating m_forced_rating;
    /// <summary>
    /// Threshold rating from the latest UpdateRatings, kept even when it did not become the base.
    /// </summary>
    DORNEMEX.GameState.ZeroBasedRating m_recent_rating;

    /// <summary>
    /// Passed to the retriever as current_base_rating; set at construction and again at the end of
    /// each update_ratings.
    /// </summary>
    int                           m_current_track_display_rating;
    /// <summary>
    /// Once true it stays true, and it makes ratings recordable whatever the policy says.
    /// </summary>
    bool                          m_has_rating;

    EIsForced                     m_is_forced;
    EQualifySkillAdjustment       m_qualify_skill_adj;

    /// <summary>
    /// Ratings are stored when the policy allows a first track rating or when one already exists.
    /// </summary>
    private bool is_rating_recordable() {

        if (DORNEMEX.GameState.GSProxy.gameState.GetGameStatePolicy().canRecordFirstTrackRating ||
                m_has_rating) {
            return true;
        }
        return false;
    }

    void update_ratings (float best_lap, bool won_race)
    {
        // The snapshot is taken only for a car that already has a rating. A first recorded race
        // therefore keeps the constructor's m_last_base_rating, and IsNewBaseRating can report
        // that race as new.
        if (m_has_rating) {
            m_last_base_rating = m_base_rating;
        } else {
            if (is_rating_recordable()) {
                m_has_rating = true;
            }
        }

        var r = DORNEMEXBestLapTrackRatingCalculator.CalcBaseRating (best_lap);

        DORNEMEX.GameState.ZeroBasedRating threshold_rating;

        // A win never gives a threshold below the current base, so after a slower winning lap
        // m_recent_rating equals the base. A loss uses the lap's rating as it is.
        if (won_race) {
            threshold_rating = DORNEMEX.GameState.ZeroBasedRating.Max(r, m_base_rating);

        } else {
            threshold_rating = r;
        }

        // The base only rises. An equal or lower threshold leaves it alone, and nothing is stored
        // while ratings are not recordable.
        if (is_rating_recordable() && 
                threshold_rating.IsGreaterThan (m_base_rating)) {
            m_base_rating = threshold_rating;
        }

        m_recent_rating = threshold_rating;

        // The effective rating is recomputed before the display rating changes, so the retriever
        // still sees the previous display rating here.
        update_effective_rating (EIsQualifying.No);

        m_current_track_display_rating = get_base_rating ();
    }

    /// <summary>
    /// Picks the forced rating when forced and the base rating otherwise, and passes along the
    /// stored skill adjustment and display rating.
    /// </summary>
    DORNEMEX.GameState.ZeroBasedRating calc_effective_rating (EIsQualifying is_qualifying)
    {
        return DORNEMEXBestLapTrackRatingCalculator.CalcEffectiveRating (
                        (m_is_forced == EIsForced.Yes) ? m_forced_rating : m_base_rating,
                                                    is_qualifying,
                                                    m_is_forced,
                                                    m_qualify_skill_adj,
                                                    m_current_track_display_rating);
    }

    void update_effective_rating (EIsQualifying is_qualifying)
    {
        m_effective_rating = calc_effective_rating (is_qualifying);
    }

    int get_base_rating ()
    {
        return m_base_rating.GetCustomSkill ();
    }

    /// <summary>
    /// adj is added to the rating value before GetCustomSkill converts it, not to the converted
    /// number.
    /// </summary>
    public int GetEffectiveRatingWithAdjustment (int adj)
    {
        DORNEMEX.GameState.ZeroBasedRating r = m_effective_rating;
        r.Add(adj);
        return r.GetCustomSkill ();
    }

    public int GetEffectiveRating ()
    {
        return m_effective_rating.GetCustomSkill ();
    }

    /// <summary>
    /// Returns what the base speed rating should be in the next race
    /// 
    /// Caller is expected to clamp this value to the legal running limits ([85 - 105])
    /// </summary>
    public int CalcQualifyRating ()
    {
        // Computes a qualifying-mode effective rating without storing it, so m_effective_rating
        // keeps its last value.
        return calc_effective_rating (EIsQualifying.Yes).GetUnclampedCustomSkill ();
    }

    /// <summary>
    /// Returns what the current track speed should be in a race,
    /// given the car's recent qualifying
    /// 
    /// Caller is expected to clamp this value to the legal running limits ([85 - 105])
    /// </summary>
    public int CalcRaceRating (int qualify_pos)
    {
        // Works from the stored effective rating, so UpdateEffectiveRating or UpdateRatings must
        // run first for the result to be current.
        return DORNEMEXBestLapTrackRatingCalculator.CalcRaceRating (m_effective_rating, qualify_pos).GetCustomSkill();
    }

    public int GetReturnRating () 
    {
        // Returns 0 instead of a rating while nothing is recordable.
        if (is_rating_recordable()) {
            return m_base_rating.GetCustomSkill ();
        } else {
            return 0;
        }
    }

    public bool IsNewBaseRating ()
    {
        // True only when race results are recordable, a rating is recordable, and the base differs
        // from the last snapshot or from the constructor's starting value.
        return DORNEMEX.Game.RaceResultsHandler.IsRecordable () && is_rating_recordable() && m_base_rating.IsEqualTo (m_last_base_rating) == false;
    }

    public int GetRecentSpeedRating()
    {
        // Unclamped threshold from the last UpdateRatings, or the constructor's zero rating if
        // none has run yet.
        return m_recent_rating.GetUnclampedCustomSkill ();
    }

    public void UpdateRatings (float best_lap, bool won_race)
    {
        update_ratings (best_lap, won_race);
    }

    public void SetForcedRating (int forced_rating)
    {
        // Only replaces the value. It matters only while m_is_forced is Yes, which only the
        // constructor sets, and only after the effective rating is next recomputed.
        m_forced_rating = DORNEMEX.GameState.ZeroBasedRating.ConstructFromCustomSkill (forced_rating);
    }

    public bool IsClamped ()
    {
        return false;
    }

    public void UpdateEffectiveRating (EIsQualifying is_qualifying)
    {
        update_effective_rating (is_qualifying);
    }

    public DORNEMEXTrackRatingController (int current_display_track_rating, EQualifySkillAdjustment qualify_skill_adj)
    {
        m_current_track_display_rating      = current_display_track_rating;
        m_base_rating                       = new DORNEMEX.GameState.ZeroBasedRating (0);
        m_effective_rating                  = new DORNEMEX.GameState.ZeroBasedRating (0);
        // The snapshot starts from -1 while the base starts from 0, so the two differ until a
        // snapshot or a positive display rating makes them equal.
        m_last_base_rating                  = new DORNEMEX.GameState.ZeroBasedRating (-1);
        m_forced_rating                     = new DORNEMEX.GameState.ZeroBasedRating (0);
        m_recent_rating                     = new DORNEMEX.GameState.ZeroBasedRating (0);

        m_has_rating                        = false;
        m_is_forced                         = EIsForced.No;
        m_qualify_skill_adj                 = qualify_skill_adj;

        // A positive display rating seeds both the base and the snapshot, so the rating counts as
        // existing and IsNewBaseRating starts out false.
        if (current_display_track_rating > 0) {
            var r                   = DORNEMEX.GameState.ZeroBasedRating.ConstructFromCustomSkill (current_display_track_rating);
            this.m_base_rating      = r;
            this.m_last_base_rating = r;
            this.m_has_rating       = true;
        }

        var ts_data = DORNEMEX.GameState.GSProxy.gameState.GetTrackSettingsData ();

        // Any track settings data forces the rating to its custom_ai value for the life of this
        // controller.
        if (ts_data != null) {
            m_is_forced             = EIsForced.Yes;
            m_forced_rating         = DORNEMEX.GameState.ZeroBasedRating.ConstructFromCustomSkill (ts_data.custom_ai);
        }

        // Sets the first non-qualifying effective rating so the getters have a value before any
        // race.
        update_effective_rating (EIsQualifying.No);
    }

    public enum EIsForced {
        Yes,
        No
    }

    public enum EIsQualifying {
        Yes,
        No
    }

    /// <summary>
    /// Passed unchanged to the retriever, which decides what each value does.
    /// </summary>
    public enum EQualifySkillAdjustment {
        Random,
        None,
        PlusOne,
        PlusTwo,
        PlusThree,
        PlusFour
    }
}
