/*
 * Serializable min/max pair that converts to and from a Point2D, with min stored as x and max as
 * y.
 */
using System;
using CalmeNo;
using UnityEngine;

namespace NextChassis
{
	[Serializable]
	public struct Range
	{
		[SerializeField] public float	min;
		[SerializeField] public float	max;

		public Point2D Convert()
		{
			return new Point2D( min, max );
		}

		public Range( Point2D p )
		{
			min = p.x;
			max = p.y;
		}
	}

}
