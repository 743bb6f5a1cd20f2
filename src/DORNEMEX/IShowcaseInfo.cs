/*
 * A showcase entry keyed by ShowcaseId that holds two lists of sponsor ids, one for the current
 * series and one for the next.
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
	public interface IShowcaseInfo : IIdResourceType<ShowcaseId>
	{
		List<SponsorId> currentSeriesSponsorIds { get; }
		List<SponsorId> nextSeriesSponsorIds { get; }
	}
}
