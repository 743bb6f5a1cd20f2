/*
 * Serialized asset data giving a skid material and width for each of road, grass and dirt, read by
 * SkidMaster.
 */
using System;
using UnityEngine;

namespace DORNEMEX
{

[Serializable]
public class SkidSurfaceSettings
{
	public Material material;
	public float skidWidth;
}

[CreateAssetMenu(fileName = "New Tire Skid Settings.asset", menuName = "DORNEMEX/Tire Skid Settings")]
public class TireSkidSettings : ScriptableObject
{
	public SkidSurfaceSettings road;
	public SkidSurfaceSettings grass;
	public SkidSurfaceSettings dirt;
}

}
