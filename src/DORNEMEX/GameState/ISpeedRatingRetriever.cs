/*
 * Maps a zero-based speed rating to its effective value under qualifying, forcing and
 * skill-adjustment flags and the current base rating, and maps a new integer rating back to an old
 * one.
 */
using DORNEMEX;

namespace DORNEMEX.GameState
{
	public interface ISpeedRatingRetriever
	{
		ZeroBasedRating GetEffectiveSpeedRating(ZeroBasedRating rating, DORNEMEXTrackRatingController.EIsQualifying is_qualifying, DORNEMEXTrackRatingController.EIsForced is_forced, DORNEMEXTrackRatingController.EQualifySkillAdjustment qualify_skill_adjustment, int current_base_rating);
		int GetOldRating(int new_rating);
	}
}
