/*
 * A season schedule consists only of its SeasonEvent entries, exposed as a List that callers can
 * modify.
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
	public interface ISeasonSchedule
	{
		List<SeasonEvent> seasonEventList { get; }
	}
}
