/*
 * Serializable settings holding the maximum rotation used for cosmetic roll.
 */
using PhysType;
using UnityEngine;

namespace DORNEMEX {
	[System.Serializable]
	public struct CosmeticRollSettings
	{
		public float maxRotation;
	}
}
