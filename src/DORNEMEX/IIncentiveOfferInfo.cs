/*
 * Describes an incentive offer keyed by IncentiveOfferId: its class and race count, and three
 * IncentiveInfo tiers named easy, medium and hard.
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
	public interface IIncentiveOfferInfo : IIdResourceType<IncentiveOfferId>
	{
		IncentiveOfferClass offerClass { get; }
		int raceCount { get; }
		IncentiveInfo easyIncentive { get; }
		IncentiveInfo mediumIncentive { get; }
		IncentiveInfo hardIncentive { get; }
	}
}
