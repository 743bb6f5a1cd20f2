/*
 * A scenario pack keyed by ScenarioPackId. It provides display order, icon, name, scenario set and
 * sponsored flag, plus scenario access by index and unlock state per index.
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
	public interface IScenarioPack : IIdResourceType<ScenarioPackId>
	{
		int displayOrder { get; }
		Sprite packIcon { get; }
		string packName { get; }
		ScenarioSet scenarioSet { get; }
		bool isSponsored { get; }

		/// <summary>
		/// The scenario count, access and unlock calls all use the same int index.
		/// </summary>
		int GetNumberOfScenarios();

		DORNEMEXScenario GetScenario(int idx);

		void UnlockScenario(int idx);

		bool IsScenarioUnlocked(int idx);
	}
}
