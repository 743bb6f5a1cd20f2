using UnityEngine;

namespace NextChassis
{
	/// <summary>
	/// The four corners of the chassis, left front, right front, left rear, right rear, with the
	/// rear axle type and its optional Panhard bar.
	/// </summary>
	public class Suspension : MonoBehaviour
	{
		private static readonly string[] CORNER_NAMES = { "lf", "rf", "lr", "rr" };

		[SerializeField] public QuarterCar	wheel_lf;
		[SerializeField] public QuarterCar	wheel_rf;
		[SerializeField] public QuarterCar	wheel_lr;
		[SerializeField] public QuarterCar	wheel_rr;
		[SerializeField] public bool		solid_rear_axle;
		[SerializeField] public PanhardBar	Panhard;

		private QuarterCar get_corner( int idx )
		{
			switch ( idx )
			{
				case 0: return wheel_lf;
				case 1: return wheel_rf;
				case 2: return wheel_lr;
				default: return wheel_rr;
			}
		}

		public bool CanExport()
		{
			for ( int i = 0; i < 4; ++i )
			{
				if ( get_corner( i ) == null ) return false;
			}
			return true;
		}

		public NSExport.Error Export( NSExport.Suspension dst )
		{
			for ( int i = 0; i < 4; ++i )
			{
				QuarterCar qc = get_corner( i );
				if ( qc == null )
				{
					return NSExport.MakeError( string.Format( "No {0} corner.", CORNER_NAMES[i] ) );
				}
				var native_qc = new NSExport.QuarterCar();
				NSExport.Error err = qc.Export( native_qc );
				if ( err != null )
				{
					return NSExport.WrapError( CORNER_NAMES[i], err );
				}
				dst.SetQCByIdx( i, native_qc );
			}
			return null;
		}

		/// <summary>
		/// Where each wheel sits at rest, in corner order.
		/// </summary>
		public LiteTransform[] GetRestingPoseWheelXF()
		{
			var xfs = new LiteTransform[4];
			for ( int i = 0; i < 4; ++i )
			{
				QuarterCar qc = get_corner( i );
				xfs[i] = qc != null ? qc.GetRestingPoseWheelXF() : null;
			}
			return xfs;
		}

		/// <summary>
		/// The point under the first corner's wheel where its tire touches the ground.
		/// </summary>
		public Vector3 GetExampleContactPatch( LiteTransform wheel_xf )
		{
			float radius = wheel_lf != null ? wheel_lf.GetWheelRadius() : 0.0f;
			return wheel_xf.origin - wheel_xf.basis_y * radius;
		}
	}
}
