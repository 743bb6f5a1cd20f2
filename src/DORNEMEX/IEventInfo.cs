/*
 * Describes one race event: its track, sort value, signage index, time of day and lighting, lap
 * and stage-lap counts, and separate qualify rules for the classic and modern formats.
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
	/// <summary>
	/// Adds DLC unlock behaviour, and keys the event by EventId.
	/// </summary>
	public interface IEventInfo : IDLCUnlockable, IIdResourceType<EventId>
	{
		string resourceId { get; }
		ITrackInfo track { get; }
		int sortValue { get; }
		int eventSignageIdx { get; }
		EventData.TimeOfDay timeOfDay { get; }
		EventLightingInfo lightingInfo { get; }
		EventLaps eventLaps { get; }
		EventStageLaps stageLaps { get; }
		QualifyRules classicQualifyRules { get; }
		QualifyRules modernQualifyRules { get; }
		Sprite eventLogo { get; }
		/// <summary>
		/// Also provides the trophy, the victory-lane info and the league rule overrides for this
		/// event.
		/// </summary>
		ITrophyInfo trophy { get; }
		IVictoryLaneInfo victoryLaneInfo { get; }
		LeagueRulesOverrides rulesOverrides { get; }
		string unlockKey { get; }
		bool isHiddenFromEventChoosers { get; }
		/// <summary>
		/// Tests whether this event belongs to the given CustomMultiplayerEventSet.
		/// </summary>
		bool IsPresentInCustomMultiplayerEventSet(CustomMultiplayerEventSet set);
	}
}
