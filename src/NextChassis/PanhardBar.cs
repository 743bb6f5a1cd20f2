/*
 * Describes a Panhard bar by four marker points, two on the chassis and two on the arm. It exports
 * their unmirrored world positions into the native struct.
 */
using UnityEngine;

namespace NextChassis
{
	public class PanhardBar : MonoBehaviour
	{
		[SerializeField] public  ChassisPoint		chassis_low;
		[SerializeField] public  ChassisPoint		chassis_high;

		[SerializeField] public  ArmPoint			arm_low;
		[SerializeField] public  ArmPoint			arm_high;

		[SerializeField] public  QuarterCar			arm_mount;

		/// <summary>
		/// Checks only the four points; `arm_mount` is not required.
		/// </summary>
		public bool CanView()
		{
			return chassis_low != null && chassis_high != null && arm_low != null && arm_high != null;
		}

		/// <summary>
		/// Uses an identity Xform, so positions are exported unmirrored. `present` is set only
		/// after all four points are confirmed non-null.
		/// </summary>
		public NSExport.Error Export( ref NSExport.PanhardBar dst )
		{
			AxleMate.Xform adhoc_xf = new AxleMate.Xform();
			if ( chassis_low == null )
			{
				return NSExport.MakeError( "No chassis_low" );
			}

			if ( chassis_high == null )
			{
				return NSExport.MakeError( "No chassis_high" );
			}

			if ( arm_low == null )
			{
				return NSExport.MakeError( "No arm_low" );
			}

			if ( arm_high == null )
			{
				return NSExport.MakeError( "No arm_high" );
			}

			dst.present = true;
			dst.chassis_low = chassis_low.GetPosition( adhoc_xf );
			dst.chassis_high = chassis_high.GetPosition( adhoc_xf );
			dst.arm_low = arm_low.GetPosition( adhoc_xf );
			dst.arm_high = arm_high.GetPosition( adhoc_xf );

			return null;
		}

	}
}
