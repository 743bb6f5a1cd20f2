/*
 * A custom team logo keyed by CustomTeamLogoId that pairs a team name with its Sprite.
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

public interface ICustomTeamLogo : IIdResourceType<CustomTeamLogoId>
{
	string teamName { get; }
	Sprite sprite { get; }
}
