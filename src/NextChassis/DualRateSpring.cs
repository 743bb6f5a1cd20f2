/*
 * Holds spring-rate settings, a rubber section plus upper and lower rate ranges joined at a
 * crossover point, and copies them into the native export struct.
 */
using System;
using UnityEngine;
using CalmeNo;

namespace NextChassis
{
	public class DualRateSpring : MonoBehaviour
	{
		public Wishbone		spring;
		[Range(1.0f,3.0f)] public float				rubber_len;
		[Range(0.0f,1000.0f)] public float			rubber_rate;
		public Range			upper_rate;
		public Range			lower_rate;
		public float			upper_len;
		public float			lower_len;
		[Range(0.0f,1.0f)] public float				crossover_t;

		/// <summary>
		/// Travel of the linked spring, max length minus min length. Example: 0.5 and 0.3 give 0.2.
		/// Returns 0 with no spring linked.
		/// </summary>
		public float GetSpringAssemblyLength()
		{
			if ( spring == null )
			{
				return 0.0f;
			}
			ISpringGeometry spring_geom = spring;
			return spring_geom.GetMaxLength() - spring_geom.GetMinLength();
		}

		/// <summary>
		/// Copies each field directly without validation and always returns null.
		/// </summary>
		public NSExport.Error Export( ref NSExport.SpringRateConfig dst )
		{
			dst.rubber_len = rubber_len;
			dst.rubber_rate = rubber_rate;
			dst.upper_rate = upper_rate;
			dst.lower_rate = lower_rate;
			dst.upper_len = upper_len;
			dst.lower_len = lower_len;
			dst.crossover_t = crossover_t;
			return null;
		}

	}
}
