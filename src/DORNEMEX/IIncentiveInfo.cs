/*
 * Describes an incentive keyed by IncentiveId as a number of races plus a list of IncentiveGoal
 * entries to meet.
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
	public interface IIncentiveInfo : IIdResourceType<IncentiveId>
	{
		int races { get; }
		List<IncentiveGoal> goals { get; }
	}
}
