/*
 * Computes the 32-bit FNV-1a hash of a string's UTF-16 characters, and returns 0 for a null
 * string.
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
	internal sealed class DORNEMEXHash
	{
		internal static uint ComputeStringHash(string s)
		{
			uint num = 0U;
			if (s != null)
			{
				// This is the FNV-1a offset basis, so an empty string returns this value
				// unchanged.
				num = 2166136261U;
				for (int i = 0; i < s.Length; i++)
				{
					// Each character is XORed into the hash and then multiplied by the FNV prime,
					// keeping the low 32 bits. For "a" (97) the result is 3826002220.
					num = ((uint)s[i] ^ num) * 16777619U;
				}
			}
			return num;
		}
	}
}
