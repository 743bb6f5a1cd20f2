using UnityEngine;

namespace NextChassis
{
	/// <summary>
	/// A wheel of the chassis, placed where it sits at rest.
	/// </summary>
	public class Wheel : MonoBehaviour
	{
		[SerializeField] public float	radius;
		[SerializeField] public float	width;
		[SerializeField] public float	mass;

		/// <summary>
		/// wheel_lock is the steering lock in degrees, the same either way.
		/// </summary>
		public NSExport.Error Export( ref NSExport.Wheel dst, AxleMate.Xform ax_xf, float wheel_lock )
		{
			if ( radius <= 0.0f )
			{
				return NSExport.MakeError( "Wheel radius must be positive." );
			}
			dst.transform.origin = ax_xf.ReflectPosition( transform.position );
			dst.transform.basis_x = ax_xf.ReflectVector( transform.right );
			dst.radius = radius;
			dst.width = width;
			dst.mass = mass;
			dst.min_steer_angle = -wheel_lock;
			dst.max_steer_angle = wheel_lock;
			return null;
		}
	}
}
