/*
 * Serializable wheel mesh with a material array that starts with two null slots.
 */
using System;
using UnityEngine;

[Serializable]
public class WheelGraphicsData
{
	public Mesh mesh;

	public Material[] mats = new Material[2];
}
