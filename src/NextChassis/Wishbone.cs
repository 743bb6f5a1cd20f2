using UnityEngine;

namespace NextChassis
{
	/// <summary>
	/// A suspension arm: two pivots on the chassis and a mount at the wheel end. An arm may
	/// also carry the spring, from a chassis point to a point on the arm.
	/// </summary>
	public class Wishbone : MonoBehaviour, ISpringGeometry
	{
		[SerializeField] public ChassisPoint	chassis_a;
		[SerializeField] public ChassisPoint	chassis_b;
		[SerializeField] public WheelMount		wheel_mount;

		[SerializeField] public ChassisPoint	spring_chassis;
		[SerializeField] public ArmPoint		spring_arm;
		[SerializeField] public float			spring_min_length;
		[SerializeField] public float			spring_max_length;

		public bool HasWheelMount()
		{
			return wheel_mount != null;
		}

		public bool HasSpring()
		{
			return spring_chassis != null && spring_arm != null;
		}

		bool ISpringGeometry.IsValid()
		{
			return HasSpring() && spring_max_length > spring_min_length;
		}

		float ISpringGeometry.GetMinLength()
		{
			return spring_min_length;
		}

		float ISpringGeometry.GetMaxLength()
		{
			return spring_max_length;
		}

		/// <summary>
		/// Positions are mirrored through ax_xf, so one arm serves both sides of an axle.
		/// </summary>
		public NSExport.Error Export( ref NSExport.Wishbone dst, AxleMate.Xform ax_xf )
		{
			if ( chassis_a == null || chassis_b == null )
			{
				return NSExport.MakeError( "No chassis points." );
			}
			if ( !HasWheelMount() )
			{
				return NSExport.MakeError( "No wheel mount." );
			}
			dst.chassis_a = chassis_a.GetPosition( ax_xf );
			dst.chassis_b = chassis_b.GetPosition( ax_xf );
			dst.wheel = wheel_mount.GetPosition( ax_xf );
			dst.has_spring = HasSpring();
			if ( dst.has_spring )
			{
				if ( !( (ISpringGeometry)this ).IsValid() )
				{
					return NSExport.MakeError( "Spring max length must exceed its min length." );
				}
				dst.spring.chassis = spring_chassis.GetPosition( ax_xf );
				dst.spring.arm = spring_arm.GetPosition( ax_xf );
				dst.spring.min_length = spring_min_length;
				dst.spring.max_length = spring_max_length;
			}
			return null;
		}
	}
}
