/*
 * Lets one corner of the car reuse another corner's suspension by mirroring it. The other corner
 * is held in `buddy`, and the mirror plane passes through this object's position with its right
 * axis as the normal. Resting pose, wheel transform, wheel radius and export are each forwarded to
 * the buddy with an Xform built from this transform. This happens only when the buddy is a
 * DoubleWishboneIndependentSuspension. Any other buddy type gives a default pose, null, 0 or an
 * error. An Xform with no transform acts as the identity, so the same geometry code also serves
 * unmirrored corners.
 */
using UnityEngine;

namespace NextChassis
{

	public class AxleMate : QuarterCar
	{
		/// <summary>
		/// Mirror operator; a null `xf` means no reflection, and every method then returns its
		/// input unchanged.
		/// </summary>
		public class Xform
		{
			public Transform	xf;

			public Xform( Transform _xf )
			{
				xf = _xf;
			}

			public Xform()
			{
				xf = null;
			}

			public bool IsReflected()
			{
				return xf != null;
			}

			/// <summary>
			/// Reflects a direction across the plane whose normal is xf.right, as v - 2(v·n)n,
			/// ignoring the plane's position. Example: with n = (1,0,0), v = (3,2,0) becomes
			/// (-3,2,0).
			/// </summary>
			public Vector3 ReflectVector( Vector3 v )
			{
				if ( xf == null )
				{
					return v;
				}

				Vector3 reflected_cross_vector = xf.right;

				// 2 * v dot n
				Vector3 v_minus_n = v - reflected_cross_vector * 2 * (Vector3.Dot( v, reflected_cross_vector ));
				return v_minus_n;
			}

			/// <summary>
			/// Like ReflectVector, but measures the distance from the plane through xf.position.
			/// Example: plane origin (1,0,0), n = (1,0,0), p = (3,5,0) gives (p-o)·n = 2, so p - 4n
			/// = (-1,5,0).
			/// </summary>
			public Vector3 ReflectPosition( Vector3 p )
			{
				if ( xf == null )
				{
					return p;
				}

				Vector3 reflected_cross_vector = xf.right;

				// reflect around the plane created by our transform's position and forward
				// dst - (2 * (v dot u)) , 2 * (dst_point dot n) * n
				Vector3 p_minus_n = p - reflected_cross_vector * 2 * (Vector3.Dot( p - xf.position, reflected_cross_vector ));
				return p_minus_n;
			}
		}

		/// <summary>
		/// Corner being mirrored; only a DoubleWishboneIndependentSuspension buddy produces real
		/// results.
		/// </summary>
		[SerializeField] public QuarterCar	buddy;

		public Xform GetReflectionXF()
		{
			return new Xform( this.gameObject.transform );
		}

		public DoubleWishbonePose GetRestingPose()
		{
			if ( buddy is DoubleWishboneIndependentSuspension )
			{
				return ( buddy as DoubleWishboneIndependentSuspension ).GetRestingPose( GetReflectionXF() );
			}

			return new DoubleWishbonePose();
		}

		/// <summary>
		/// A fresh FrameworkDWBConfig is allocated before the buddy fills it. The mirrored export
		/// therefore never shares its config object with the buddy's own export.
		/// </summary>
		public override NSExport.Error Export( NSExport.QuarterCar dst )
		{
			if ( buddy == null )
			{
				return NSExport.MakeError( "No buddy" );
			}

			if ( buddy is DoubleWishboneIndependentSuspension )
			{
				dst.dwb = new NSExport.FrameworkDWBConfig();
				return ( buddy as DoubleWishboneIndependentSuspension ).Export( ref dst.dwb, GetReflectionXF() );
			}

			return NSExport.MakeError( "Unknown buddy type" );

		}

		public override LiteTransform GetRestingPoseWheelXF()
		{
			if ( buddy is DoubleWishboneIndependentSuspension )
			{
				return ( buddy as DoubleWishboneIndependentSuspension ).GetRestingPoseWheelXF( GetReflectionXF() );
			}
			return null;
		}

		public override float GetWheelRadius()
		{
			if ( buddy == null )
			{
				return 0.0f;
			}

			if ( buddy is DoubleWishboneIndependentSuspension )
			{
				return ( buddy as DoubleWishboneIndependentSuspension ).GetWheelRadius();
			}

			return 0.0f;
		}

	}


}
