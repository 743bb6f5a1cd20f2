/*
 * Describes one car chassis: its ChassisId, resource ids for the chassis, tires and car loader,
 * its display name, physics and UI assets, filth settings, and the manufacturers available on it.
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
	public interface IChassisInfo
	{
		ChassisId id { get; }
		string resourceId { get; }
		string tiresResourceId { get; }
		string carloaderResourceId { get; }
		string displayName { get; }
		NextChassis.Chassis chassis { get; }
		Vector3[] shadowImposterScales { get; }
		/// <summary>
		/// Career data, misc data and the driving-aids asset are each exposed both as a property
		/// and as a Get method.
		/// </summary>
		CareerChassisData careerData { get; }
		MiscChassisData miscData { get; }
		UIDrivingAidsAsset uiDrivingAids { get; }
		LitePhysicsAsset litePhysics { get; }
		FilthSettings filthSettings { get; }
		List<ManufacturerInfo> manufacturers { get; }
		/// <summary>
		/// Looks up one ManufacturerInfo by its id. The default manufacturer is obtained
		/// separately.
		/// </summary>
		ManufacturerInfo GetManufacturer(ManufacturerId id);
		ManufacturerInfo GetDefaultManufacturer();
		CareerChassisData GetCareerData();
		MiscChassisData GetMiscData();
		UIDrivingAidsAsset GetUIDrivingAidsAsset();
	}
}
