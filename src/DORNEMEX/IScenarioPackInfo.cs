/*
 * Static description of a scenario pack with the same id, order, name and sponsored flag as
 * IScenarioPack. Unlike the pack, it lists its scenarios as string paths.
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
	public interface IScenarioPackInfo : IIdResourceType<ScenarioPackId>
	{
		int displayOrder { get; }
		string packName { get; }
		Sprite icon { get; }
		bool isSponsored { get; }
		List<string> scenarioPaths { get; }
	}
}
