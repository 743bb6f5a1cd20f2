/*
 * Lightweight rigid frame (origin plus three basis vectors) used to move points, directions and
 * whole frames between world space and a local frame. It can be built from a Unity Transform
 * through an optional axle reflection. It can also be written back to a Transform's local rotation
 * and position.
 */
using UnityEngine;

namespace NextChassis
{

	public class LiteTransform {

		public Vector3		origin;
		public Vector3		basis_x;
		public Vector3		basis_y;
		public Vector3		basis_z;

		public LiteTransform()
		{ }

		/// <summary>
		/// Only logs when a basis vector's length is more than 1% off unit length; nothing is
		/// corrected.
		/// </summary>
		static private void sanity( string what, Vector3 n )
		{
			float err = Mathf.Abs( n.magnitude - 1.0f );
			if ( err > 0.01f )
			{
				Debug.LogFormat( "whoops: {0}={1}", what, n.magnitude );
			}
		}

		/// <summary>
		/// Up and forward are reflected, but x is computed as y × z instead of being reflected, so
		/// the frame's handedness survives mirroring. Unmirrored, up (0,1,0) and forward (0,0,1)
		/// give x = (1,0,0), the transform's right.
		/// </summary>
		public LiteTransform( Transform xf, AxleMate.Xform ax_xf )
		{
			origin = ax_xf.ReflectPosition( xf.position );
			basis_y = ax_xf.ReflectVector( xf.up );
			basis_z = ax_xf.ReflectVector( xf.forward );
			basis_x = Vector3.Cross( basis_y, basis_z );

			sanity( "basis_z", basis_z );
			sanity( "basis_y", basis_y );
			sanity( "basis_x", basis_x );
		}

		/// <summary>
		/// Dot products invert VectorToWorld only while the basis is orthonormal.
		/// </summary>
		public Vector3 VectorToLocal( Vector3 v )
		{
			Vector3 result;
			result.x = Vector3.Dot( v, basis_x );
			result.y = Vector3.Dot( v, basis_y );
			result.z = Vector3.Dot( v, basis_z );
			return result;
		}

		public Vector3 PointToLocal( Vector3 p )
		{
			return VectorToLocal( p - origin );
		}
		public Vector3 VectorToWorld( Vector3 v )
		{
			return v.x * basis_x + v.y * basis_y + v.z * basis_z;
		}

		public Vector3 PointToWorld( Vector3 p )
		{
			return origin + VectorToWorld( p );
		}

		/// <summary>
		/// Re-expresses another frame in this one's coordinates. XFToWorld is its inverse, which
		/// GetWheelXF relies on when moving a frame from one kingpin to another.
		/// </summary>
		public LiteTransform XFToLocal( LiteTransform xf )
		{
			return new LiteTransform { 
				origin = PointToLocal( xf.origin ),
				basis_x = VectorToLocal( xf.basis_x ),
				basis_y = VectorToLocal( xf.basis_y ),
				basis_z = VectorToLocal( xf.basis_z ),
			};
		}

		public LiteTransform XFToWorld( LiteTransform xf )
		{
			return new LiteTransform { 
				origin = PointToWorld( xf.origin ),
				basis_x = VectorToWorld( xf.basis_x ),
				basis_y = VectorToWorld( xf.basis_y ),
				basis_z = VectorToWorld( xf.basis_z ),
			};
		}

		/// <summary>
		/// The rotation comes from the basis columns. The translation column does not affect it,
		/// and the position is set separately as a local position.
		/// </summary>
		public void ApplyToTransform( Transform dst )
		{
			var mat = new Matrix4x4();
			mat.SetColumn( 0, basis_x );
			mat.SetColumn( 1, basis_y );
			mat.SetColumn( 2, basis_z );
			mat.SetColumn( 3, new Vector4( origin.x, origin.y, origin.z, 1.0f ) );

			dst.localRotation = mat.rotation;
			dst.localPosition = origin;
		}

	}
}
