/*
 * Computes fans earned from a race and answers event unlock, purchase and visibility checks. An
 * event whose unlockKey is null or empty counts as base set, so it is always unlocked and
 * available. Any other key is checked with DLCUnlockManager under the "Event" category. The
 * EventId overloads look up the event info through EventListUtil first.
 */
using DORNEMEX.GameState;
using DORNEMEX.Types;

namespace DORNEMEX.Utility
{
	public static class EventUtil
	{
		const string EVENT_UNLOCK_CATEGORY = "Event";

		/// <summary>
		/// Calculates how many fans the player should earn from a race.
		/// </summary>
		/// <param name="league">The league the race takes place in.</param>
		/// <param name="place">Which position the player finished in</param>
		/// <param name="max_racers">The number of racers in the race</param>
		/// <param name="is_showcase">Whether the race is a showcase</param>
		/// <returns>How many fans the player gained</returns>
		public static int CalculateFansEarned(LeagueId league, int place, int max_racers, bool is_showcase)
		{
			CareerLeagueData.EarnedFansParams earned_fans_params = LeagueManager.Instance.GetLeagueInfo(league).careerData.GetEarnedFansParams();
			var career_player_state = GSProxy.gameState.GetCareerProgress().GetCareerPlayerState();

			int earned_min_fans = earned_fans_params.minimum_earned;
			// After the showcase multiplier is applied, the minimum is floored and the maximum
			// ceilinged, which keeps both bounds whole numbers.
			earned_min_fans = (int)UnityEngine.Mathf.Floor(earned_min_fans * (is_showcase ? earned_fans_params.showcase_multiplier : 1.0f));

			int earned_max_fans = earned_fans_params.maximum_earned;
			earned_max_fans = (int)UnityEngine.Mathf.Ceil(earned_max_fans * (is_showcase ? earned_fans_params.showcase_multiplier : 1.0f));

			int random_variance = UnityEngine.Random.Range(-2, 10);
			// The int Random.Range excludes its upper bound, so the variance falls in -1 to
			// random_range - 1.
			random_variance = UnityEngine.Random.Range(-1, earned_fans_params.random_range);

			// Once the player's fans reach the series limit, finish position stops mattering and
			// the race pays the minimum plus variance.
			if(career_player_state.GetFans() >= earned_fans_params.series_fan_limit)
			{
				return DORNEMEXMath.iMax(1,random_variance + earned_min_fans);
			}

			// Interpolates by 1 - place/max_racers, and Lerp clamps that fraction to 0..1. For
			// example, 1st of 10 with a 100 to 200 range gives 190 before variance. The total is
			// never below 1.
			return DORNEMEXMath.iMax(1, random_variance +
		                    UnityEngine.Mathf.RoundToInt(
		                        UnityEngine.Mathf.Lerp((float)earned_min_fans, (float)earned_max_fans,
		                                       1.0f - ((float)place / (float)max_racers))));



		}

		public static bool IsEventUnlocked(IEventInfo ei)
		{
			string unlock_key = ei.unlockKey;
			if(unlock_key == null || unlock_key == "")
			{
				// Base set, it's unlocked. 
				return true;
			}

			return DLCUnlockManager.Instance.IsUnlocked(EVENT_UNLOCK_CATEGORY, unlock_key);

		}

		public static bool IsEventUnlocked(EventId id)
		{
			return IsEventUnlocked(EventListUtil.GetEventInfo(id));
		}

		public static bool IsEventVisibleInEventChoosers(IEventInfo ei)
		{
			return !ei.isHiddenFromEventChoosers;
		}

		public static bool IsEventVisibleInEventChoosers(EventId id)
		{
			return IsEventVisibleInEventChoosers(EventListUtil.GetEventInfo(id));
		}

		/// <summary>
		/// Uses DLCUnlockManager.IsAvailable, while IsEventUnlocked uses IsUnlocked; base-set
		/// events pass both.
		/// </summary>
		public static bool IsEventAvailableToPurchase(IEventInfo ei)
		{
			string unlock_key = ei.unlockKey;
			if(unlock_key == null || unlock_key == "")
			{
				// Base set, it's unlocked. 
				return true;
			}

			return DLCUnlockManager.Instance.IsAvailable(EVENT_UNLOCK_CATEGORY, unlock_key);

		}

		public static bool IsEventAvailableToPurchase(EventId id)
		{
			return IsEventAvailableToPurchase(EventListUtil.GetEventInfo(id));
		}

		/// <summary>
		/// Uses the same null-or-empty key test as the unlock and purchase checks.
		/// </summary>
		public static bool IsEventFromBaseSet(IEventInfo ei)
		{
			string unlock_key = ei.unlockKey;
			return (unlock_key == null || unlock_key == "");
		}
	}
}
