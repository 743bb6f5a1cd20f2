/*
 * Describes a hot-seat offer keyed by HotSeatId: the required finish position, payout and ranking,
 * the persona to replace, the team and its chassis, and whether the offer was displayed.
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
	public interface IHotSeat : IIdResourceType<HotSeatId>
	{
		int finishPosRequired { get; }
		int payout { get; }
		int ranking { get; }
		IPersona personaToReplace { get; }
		ITeamInfo team { get; }
		TeamChassis allChassis { get; }
		bool wasOfferDisplayed { get; }
	}
}
