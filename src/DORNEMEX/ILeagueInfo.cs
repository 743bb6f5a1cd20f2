/*
 * Describes a league: full and short names and an acronym, logo and color, data-store scene,
 * official flag, resource id, chassis, misc and career data, rules, and an unlock key.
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
	/// The base interface is named with its full namespace, although the same namespace encloses
	/// it.
	/// </summary>
	public interface ILeagueInfo : DORNEMEX.IDLCUnlockable
	{
		LeagueId id { get; }
		string fullName { get; }
		string shortName { get; }
		string acronym { get; }
		Sprite logo { get; }
		Color32 leagueColor { get; }
		string dataStoreScene { get; }
		bool isOfficialLeague { get; }
		string resourceId { get; }
		IChassisInfo chassisInfo { get; }
		MiscLeagueData miscData { get; }
		CareerLeagueData careerData { get; }
		LeagueRules rules { get; }
		string unlockKey { get; }
	}
}
