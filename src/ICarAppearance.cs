/*
 * The visual look of a car keyed by CarAppearanceId: chassis and manufacturer ids, textures for
 * the war wagon, uniform, helmet, paint and the material, combined and normal maps, spoiler color,
 * display name, car number and number sprite.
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

public interface ICarAppearance
{
	CarAppearanceId id { get; }
	ChassisId chassis { get; }
	ManufacturerId manufacturer { get; }
	Texture warWagonPrimary { get; }
	Texture warWagonLogo { get; }
	Texture uniform { get; }
	Texture helmet { get; }
	Texture paintjob { get; }
	Texture matmap { get; }
	Texture combinedmap { get; }
	Texture normalmap { get; }
	Color spoilerColor { get; }
	string displayName { get; }
	string carNumber { get; }
	Sprite car_number_sprite { get; }
}
