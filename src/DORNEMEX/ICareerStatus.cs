/*
 * Exposes a career's race status and money: whether career progress or a sponsor payout exists,
 * the team and merchandise payouts, and the finish and goal positions.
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
	namespace GameState
	{
		public interface ICareerStatus
		{
			bool HasCareerProgress();

			bool HasSponsorPayout();

			TeamPayout GetTeamPayout();

			TeamPayout GetMerchPayout();

			int GetFinishPosition();

			int GetMoney();

			int GetGoalPos();

			int GetPracticeQualifyGoalPos();

			/// <summary>
			/// The practice payout is calculated, read, awarded or cancelled through separate
			/// calls.
			/// </summary>
			void AwardPracticePayout();

			void CancelPracticePayout();

			int CalcPracticePayout();

			int GetPracticeAwardMoney();

			/// <summary>
			/// The payout depends on the event, the finish position and the total number of racers
			/// in the field.
			/// </summary>
			int CalcEventPayoutBasedOnPosition(IEventInfo ei, int finishPosition, int totalRacers);

			bool IsIntroRace();
		}
	}
}
