/*
 * Describes a sponsor keyed by SponsorId: name, description, per-race payout, signing bonus,
 * position, fan and alignment requirements, rank, logo indices, manufacturer, discount brand and
 * part discount.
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
	public interface ISponsorInfo : IIdResourceType<SponsorId>
	{
		string sponsorName { get; }
		string description { get; }
		int perRacePayout { get; }
		int signingBonus { get; }
		int posReq { get; }
		int fanReq { get; }
		int alignReq { get; }
		int rank { get; }
		int[] logoIdxs { get; }
		ManufacturerInfo manufacturer { get; }
		CarPartBrand discountBrand { get; }
		float partDiscount { get; }

		/// <summary>
		/// The only method here that takes a new value. It targets the position requirement that
		/// posReq reports.
		/// </summary>
		void AdjustPositionRequired(int newPos);
	}
}
