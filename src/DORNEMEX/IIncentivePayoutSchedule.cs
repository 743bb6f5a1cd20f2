/*
 * Computes an incentive payout from the race count, offer class, difficulty and standings
 * position, and gives the next standings position tied to a payout increase.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using WebAPI;
using PhysType;
using Object = UnityEngine.Object;
using UnityEngine.Video;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DORNEMEX
{
	public interface IIncentivePayoutSchedule
	{
		int CalcPayout(int races, IncentiveOfferClass offer_class, IncentiveDifficulty difficulty,
			int standings_position);

		int GetNextPayoutIncreasePos(int standings_position);
	}
}
