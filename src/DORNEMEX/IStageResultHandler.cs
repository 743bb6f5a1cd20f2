/*
 * Handles stage results. It is reset with a new RaceMode, receives a StageCarID array for each
 * completed stage, and is queried for stage wins and accrued stage points.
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
	public interface IStageResultHandler
	{
		void NotifyRestartNewRaceMode(RaceMode rm);

		void NotifyStageComplete(StageCarID[] r);

		bool DidCarWinAnyStages(int car_idx);

		int FindTotalAccruedStagePoints(ParticipantId p);

		int FindTotalStageWins(ParticipantId p);
	}
}
