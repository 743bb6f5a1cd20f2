/*
 * Holds drivetrain values for gears, inertia, clutch and automatic shifting as an editable asset
 * and builds a PhysicsObjects.Transmission from them. This asset converts only one way; it has no
 * method that writes an asset from a Transmission.
 */
using UnityEngine;

namespace NextChassis
{

	/// <summary>Corresponds to Car_Rules::Physics::Transmission]</summary>
	[CreateAssetMenu(fileName = "PhysTransmission.asset", menuName = "DORNEMEX/Physics/PhysTransmission")]
	public class PhysTransmissionAsset : ScriptableObject
	{
		[SerializeField]
		private int num_gears; // 0
		[SerializeField]
		private float inertia; // 1
		[SerializeField]
		private float drag; // 2
		[SerializeField]
		private float torque_balance; // 3
		[SerializeField]
		private float fstiff; // 4
		[SerializeField]
		private float rstiff; // 5
		[SerializeField]
		private float cstiff; // 6
		[SerializeField]
		private float clutch_torque; // 7
		[SerializeField]
		private float clutch_rpm; // 8
		/// <summary>
		/// Default used for a newly created asset when no other value is set.
		/// </summary>
		[SerializeField]
		private float clutch_max_torque = 1600f;
		[SerializeField]
		private float autotrans_max_shift_rpm; //17
		[SerializeField]
		private float autotrans_downshift_bias_rpm; // 18
		[SerializeField]
		private float autotrans_downshift_bias_throttle_rpm; // 19
		[SerializeField]
		private float autotrans_tweak_rpm; // 20

		/// <summary>
		/// Defaults to 0.85 for a newly created asset. Export passes it along with the clutch
		/// values.
		/// </summary>
		[SerializeField]
		private float clutch_torque_smoothing = 0.85f;

		/// <summary>
		/// Each field is copied unchanged into a new Transmission.
		/// </summary>
		public PhysicsObjects.Transmission Export()
		{
			return new PhysicsObjects.Transmission {
				num_gears = num_gears,
				inertia = inertia,
				drag = drag,
				torque_balance = torque_balance,
				fstiff = fstiff,
				rstiff = rstiff,
				cstiff = cstiff,
				clutch_torque = clutch_torque,
				clutch_rpm = clutch_rpm,
				clutch_max_torque = clutch_max_torque,
				clutch_torque_smoothing = clutch_torque_smoothing,
				autotrans_max_shift_rpm = autotrans_max_shift_rpm,
				autotrans_downshift_bias_rpm = autotrans_downshift_bias_rpm,
				autotrans_downshift_bias_throttle_rpm = autotrans_downshift_bias_throttle_rpm,
				autotrans_tweak_rpm = autotrans_tweak_rpm
			};
		}
	}

}
