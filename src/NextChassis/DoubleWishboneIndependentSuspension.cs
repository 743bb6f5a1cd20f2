/*
 * Models one double-wishbone corner from an upper and a lower Wishbone whose wheel mounts define
 * the kingpin. The resting pose is the world positions of the two wheel mounts. Both can be
 * mirrored through an AxleMate.Xform so another corner can reuse them. The wheel's transform for
 * any pose comes from the kingpin frames: it is expressed relative to the resting kingpin and
 * re-placed on the posed kingpin. Export first checks the required parts. It then writes the upper
 * arm, lower arm, wheel, bump shock and optional spring-rate data into a FrameworkDWBConfig,
 * stopping at the first error.
 */
using UnityEngine;

namespace NextChassis
{
	/// <summary>
	/// World-space positions of the upper and lower wheel mounts, the two ends of the kingpin.
	/// </summary>
	public struct DoubleWishbonePose
	{
		public Vector3 upper;
		public Vector3 lower;

		/// <summary>
		/// The axis passes through the lower mount and points toward the upper one, unnormalized.
		/// </summary>
		public RotationAxis GetSteerAxis()
		{
			return new RotationAxis( lower, upper - lower );
		}
	}

	public class DoubleWishboneIndependentSuspension : QuarterCar
	{
		/// <summary>
		/// Steering lock, passed on to the wheel's export.
		/// </summary>
		[SerializeField] public float				m_wheel_lock = 35.0f;

		[SerializeField] public Wishbone			m_upper;
		[SerializeField] public Wishbone			m_lower;

		[SerializeField] public ThreeStageShockConfig	m_bump_shock;
		[SerializeField] public DualRateSpring			m_spring_rate;
		[SerializeField] public bool					m_autoset_springrate_from_ride_height = false;

		public float GetWheelLock()
		{
			return m_wheel_lock;
		}

		public bool HasSpring()
		{
			return m_lower != null && m_lower.HasSpring();
		}

		/// <summary>
		/// Checked with an identity Xform. The mounts must also be more than 1 cm apart, the same
		/// threshold MakeKingpinTransform uses to reject a collapsed kingpin.
		/// </summary>
		public bool HasWheelMounts()
		{
			AxleMate.Xform adhoc_xf = new AxleMate.Xform();
			return m_upper != null && m_lower != null && m_upper.HasWheelMount() && m_lower.HasWheelMount() && Vector3.Distance( m_upper.wheel_mount.GetPosition(adhoc_xf), m_lower.wheel_mount.GetPosition( adhoc_xf ) ) > 0.01f;
		}

		/// <summary>
		/// Performs no null checks. Callers are expected to have checked HasWheelMounts, as
		/// GetRestingKingpinTransform does.
		/// </summary>
		public DoubleWishbonePose GetRestingPose( AxleMate.Xform ax_xf ) 
		{
			DoubleWishbonePose pose;
			pose.upper = m_upper.wheel_mount.GetPosition( ax_xf );
			pose.lower = m_lower.wheel_mount.GetPosition( ax_xf );
			return pose;
		}

		/// <summary>
		/// Always measured unmirrored; reflection preserves distances, so mirrored corners share
		/// the value.
		/// </summary>
		public float GetKingpinLength()
		{
			if ( !HasWheelMounts() )
			{
				return 0.0f;
			}

			AxleMate.Xform adhoc_xf = new AxleMate.Xform();
			return Vector3.Distance( m_upper.wheel_mount.GetPosition( adhoc_xf ), m_lower.wheel_mount.GetPosition( adhoc_xf ) );
		}

		/// <summary>
		/// Builds a frame with y along the kingpin (lower to upper). x is y crossed with the
		/// reflected chassis forward, and z is x crossed with y. Example: kingpin (0,1,0) and
		/// forward (0,0,1) give x = (1,0,0) and z = (0,0,1). Returns null when the mounts are under
		/// 1 cm apart.
		/// </summary>
		public LiteTransform MakeKingpinTransform( DoubleWishbonePose pose, AxleMate.Xform ax_xf )
		{
			if ( Vector3.Distance( pose.lower, pose.upper ) < 0.01f )
			{
				return null;
			}

			Vector3 reference_right_vector = ax_xf.ReflectVector( this.gameObject.transform.forward );
			LiteTransform kingpin = new LiteTransform();
			kingpin.origin = pose.lower;
			kingpin.basis_y = (pose.upper - pose.lower).normalized;
			kingpin.basis_x = Vector3.Cross( kingpin.basis_y, reference_right_vector ).normalized;
			kingpin.basis_z = Vector3.Cross( kingpin.basis_x, kingpin.basis_y );

			return kingpin;
		}

		public LiteTransform GetRestingKingpinTransform( AxleMate.Xform ax_xf )
		{
			if ( !HasWheelMounts() )
			{
				return null;
			}
			return MakeKingpinTransform( GetRestingPose( ax_xf ), ax_xf );
		}

		/// <summary>
		/// The lower and upper mounts must point at the same non-null wheel object.
		/// </summary>
		public bool HasValidWheel()
		{
			if ( !HasWheelMounts() )
			{
				return false;
			}

			if ( m_lower.wheel_mount.wheel != m_upper.wheel_mount.wheel )
			{
				return false;
			}

			if ( m_lower.wheel_mount.wheel == null )
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Checks the upper and lower arms, lower spring, wheel and bump shock before writing
		/// anything. It then exports the upper arm, lower arm, wheel, bump shock and spring rate in
		/// that order. The first error comes back wrapped, e.g. "upper:[...]". If `m_spring_rate`
		/// is null, dst.spring_rate keeps its existing value.
		/// </summary>
		public NSExport.Error Export( ref NSExport.FrameworkDWBConfig dst, AxleMate.Xform ax_xf )
		{
			if ( m_upper == null )
			{
				return NSExport.MakeError( "No upper wishbone." );
			}

			if ( m_lower == null )
			{
				return NSExport.MakeError( "No lower wishbone." );
			}

			if ( !m_lower.HasSpring() )
			{
				return NSExport.MakeError( "No lower spring." );
			}

			if ( !HasValidWheel() )
			{
				return NSExport.MakeError( "No wheel." );
			}

			if ( m_bump_shock == null )
			{
				return NSExport.MakeError( "No bump shock." );
			}

			NSExport.Error adv_error = m_upper.Export( ref dst.dwb.upper, ax_xf );
			if ( adv_error != null )
			{
				return NSExport.WrapError( "upper", adv_error );
			}

			adv_error = m_lower.Export( ref dst.dwb.lower, ax_xf );
			if ( adv_error != null )
			{
				return NSExport.WrapError( "lower", adv_error );
			}

			adv_error = m_lower.wheel_mount.wheel.Export( ref dst.wheel, ax_xf, m_wheel_lock );
			if ( adv_error != null )
			{
				return NSExport.WrapError( "wheel", adv_error );
			}

			adv_error = m_bump_shock.Export( ref dst.bump_shock );
			if ( adv_error != null )
			{
				return NSExport.WrapError( "bump shock", adv_error );
			}

			if ( m_spring_rate != null )
			{
				adv_error = m_spring_rate.Export( ref dst.spring_rate );
				if ( adv_error != null )
				{
					return NSExport.WrapError( "spring rate", adv_error );
				}
			}
			dst.autoset_springrate_from_ride_height = m_autoset_springrate_from_ride_height;

			return null;
		}

		/// <summary>
		/// Unmirrored export that allocates a fresh config for `dst`.
		/// </summary>
		public override NSExport.Error Export( NSExport.QuarterCar dst )
		{
			dst.dwb = new NSExport.FrameworkDWBConfig();
			return Export( ref dst.dwb, new AxleMate.Xform() );
		}

		/// <summary>
		/// Expresses the wheel's world transform in the resting kingpin frame, then carries it into
		/// the posed kingpin frame, so the wheel moves rigidly with the kingpin. For the resting
		/// pose the two frames match and the wheel's own transform comes back. Returns null if
		/// either kingpin collapses or no wheel is set.
		/// </summary>
		public LiteTransform GetWheelXF( DoubleWishbonePose pose, AxleMate.Xform ax_xf )
		{
			LiteTransform resting_kingpin_xf = GetRestingKingpinTransform( ax_xf );
			if ( resting_kingpin_xf == null )
			{
				return null;
			}

			LiteTransform posed_kingpin_xf = MakeKingpinTransform( pose, ax_xf );
			if ( posed_kingpin_xf == null )
			{
				return null;
			}

			if ( m_lower.wheel_mount.wheel == null )
			{
				return null;
			}

			LiteTransform wheel_xf_wrt_world = new LiteTransform( m_lower.wheel_mount.wheel.gameObject.transform, ax_xf );
			LiteTransform wheel_xf_wrt_kingpin = resting_kingpin_xf.XFToLocal( wheel_xf_wrt_world );
			LiteTransform posed_wheel_xf_wrt_world = posed_kingpin_xf.XFToWorld( wheel_xf_wrt_kingpin );

			return posed_wheel_xf_wrt_world;
		}

		public LiteTransform GetRestingPoseWheelXF( AxleMate.Xform ax_xf )
		{
			return GetWheelXF( GetRestingPose( ax_xf ), ax_xf );
		}
		public override LiteTransform GetRestingPoseWheelXF()
		{
			AxleMate.Xform adhoc_xf = new AxleMate.Xform();
			return GetRestingPoseWheelXF( adhoc_xf );
		}
		/// <summary>
		/// Returns 0 unless both mounts share a non-null wheel.
		/// </summary>
		public override float GetWheelRadius()
		{
			if ( HasValidWheel() == false ) {
				return 0.0f;
			}
			return m_lower.wheel_mount.wheel.radius;
		}
	}
}
