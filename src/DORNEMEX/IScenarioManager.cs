/*
 * Tracks the current scenario pack and scenario index, and records completion per pack and index.
 * It also prepares launches, handles the return, and builds the participant CarEntry list.
 */
using System;
using System.Collections.Generic;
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
	public interface IScenarioManager
	{
		void SetCurrentPack(IScenarioPack pack);

		IScenarioPack GetCurrentPack();

		/// <summary>
		/// Scenarios are addressed by an int index within the current pack.
		/// </summary>
		void SetCurrentScenario(int scenario_idx);

		DORNEMEXScenario GetCurrentScenario();

		int GetCurrentScenarioIdx();

		void SetCurrentScenarioCompleted();

		bool IsCurrentScenarioComplete();

		bool IsScenarioCompleted(ScenarioPackId pack_id, int scenario_idx);

		int GetCompletedScenarioCount(ScenarioPackId pack_id);

		void PrepareToLaunchScenario();

		/// <summary>
		/// A testing path that launches a given scenario directly, without the pack and index
		/// selection.
		/// </summary>
		void PrepareToLaunchScenarioForTesting(DORNEMEXScenario s);

		void NotifyReturnedFromScenario();

		List<CarEntry> MakeParticipantList();
	}
}
