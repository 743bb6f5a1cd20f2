/*
 * Describes a driver persona keyed by PersonaId: name parts, social handle, verified flag,
 * hometown, car number text, star-driver asset name, character preset and AI skill.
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
	public interface IPersona : IDLCUnlockable, IIdResourceType<PersonaId>
	{
		string driverName { get; }
		string firstName { get; }
		string lastName { get; }
		string twitterHandle { get; }
		bool isVerifiedPlayer { get; }
		string homeTown { get; }
		string carNumberString { get; }
		string starDriverAssetName { get; }
		TextAsset characterPreset { get; }
		AISkill aiSkill { get; }
		/// <summary>
		/// A second PersonaId, besides id. The persona also reports whether the player can select
		/// it, and its unlock key.
		/// </summary>
		PersonaId assetId { get; }
		bool playerSelectable { get; }
		string unlockKey { get; }
	}
}
