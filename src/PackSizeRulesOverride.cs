/*
 * Asset holding one car count, limited to 1 through 100 in the Inspector, which GetCarCount
 * returns unchanged.
 */
using UnityEngine;
using System;

// DORNEMEX
using DORNEMEX;

[CreateAssetMenu(fileName = "New Pack Size Rules Override.asset", menuName = "DORNEMEX/Rules/Pack Size Rules Override")]
public class PackSizeRulesOverride : ScriptableObject
{
	[Range(1, 100)]
	[SerializeField] private int carCount;

	public int GetCarCount()
	{
		return carCount;
	}
}
