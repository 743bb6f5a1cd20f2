/*
 * Serializable set of float tuning values for one car upgrade. Private fields marked
 * SerializeField make the values editable and saved by Unity, and ICarUpgradeDeltas exposes them
 * through read-write properties. The class does no math, clamping or checking, so any float,
 * negative or zero, is stored as given. Meaning comes only from the code that reads these values.
 */
using System;
using UnityEngine;

namespace DORNEMEX.UpgradeData
{
	/// <summary>
	/// Lets Unity serialize an instance inline inside another serialized object, such as a
	/// component or asset that holds upgrade data.
	/// </summary>
	[Serializable]
	public class CarUpgradeDeltas : ICarUpgradeDeltas
	{
		/// <summary>
		/// Unity saves serialized fields by field name, so renaming any of these drops the values
		/// already stored in existing assets unless the old name is mapped.
		/// </summary>
		[SerializeField]
		float m_power_factor;

		[SerializeField]
		float m_redline_factor;

		[SerializeField]
		float m_torque_peak_rpm_factor;

		[SerializeField]
		float m_power_peak_rpm_factor;

		[SerializeField]
		float m_mass_factor;

		[SerializeField]
		float m_drag_factor;

		[SerializeField]
		float m_front_grip;

		[SerializeField]
		float m_rear_grip;

		[SerializeField]
		float m_front_downforce;

		[SerializeField]
		float m_rear_downforce;

		[SerializeField]
		float m_front_compliance;

		[SerializeField]
		float m_rear_compliance;

		[SerializeField]
		float m_brake_force;

		[SerializeField]
		float m_damage_factor;

		[SerializeField]
		float m_breakdown_factor;

		[SerializeField]
		float m_pitcrew_speed;

		[SerializeField]
		float m_pitcrew_accuracy;

		/// <summary>
		/// The ss_ and dirt_ groups below are separate values from the plain power, drag and grip
		/// fields above; nothing here links them.
		/// </summary>
		[SerializeField]
		float m_ss_drag_factor;

		[SerializeField]
		float m_ss_power_factor;

		[SerializeField]
		float m_dirt_power_factor;

		[SerializeField]
		float m_dirt_front_grip;

		[SerializeField]
		float m_dirt_rear_grip;

		/// <summary>
		/// Each property reads and writes its backing field directly. Setting a value at runtime
		/// changes this instance, and every holder of the same reference sees the change.
		/// </summary>
		public float power_factor { get { return m_power_factor; } set { m_power_factor = value; } }
		public float redline_factor { get { return m_redline_factor; } set { m_redline_factor = value; } }
		public float torque_peak_rpm_factor { get { return m_torque_peak_rpm_factor; } set { m_torque_peak_rpm_factor = value; } }
		public float power_peak_rpm_factor { get { return m_power_peak_rpm_factor; } set { m_power_peak_rpm_factor = value; } }

		public float mass_factor { get { return m_mass_factor; } set { m_mass_factor = value; } }
		public float drag_factor { get { return m_drag_factor; } set { m_drag_factor = value; } }

		public float front_grip { get { return m_front_grip; } set { m_front_grip = value; } }
		public float rear_grip { get { return m_rear_grip; } set { m_rear_grip = value; } }
		public float front_downforce { get { return m_front_downforce; } set { m_front_downforce = value; } }
		public float rear_downforce { get { return m_rear_downforce; } set { m_rear_downforce = value; } }
		public float front_compliance { get { return m_front_compliance; } set { m_front_compliance = value; } }
		public float rear_compliance { get { return m_rear_compliance; } set { m_rear_compliance = value; } }

		public float brake_force { get { return m_brake_force; } set { m_brake_force = value; } }

		/// <summary>
		/// Damage and breakdown values are stored as given like the rest; nothing here keeps them
		/// in a range.
		/// </summary>
		public float damage_factor { get { return m_damage_factor;} set { m_damage_factor = value; } }
		public float breakdown_factor { get { return m_breakdown_factor;} set { m_breakdown_factor = value; } }

		public float pitcrew_speed { get { return m_pitcrew_speed; } set { m_pitcrew_speed = value; } }
		public float pitcrew_accuracy { get { return m_pitcrew_accuracy; } set { m_pitcrew_accuracy = value; } }
		public float ss_drag_factor { get { return m_ss_drag_factor; } set { m_ss_drag_factor = value; } }
		public float ss_power_factor { get { return m_ss_power_factor; } set { m_ss_power_factor = value; } }
		public float dirt_power_factor { get { return m_dirt_power_factor; } set { m_dirt_power_factor = value; } }
		public float dirt_front_grip { get { return m_dirt_front_grip; } set { m_dirt_front_grip = value; } }
		public float dirt_rear_grip { get { return m_dirt_rear_grip; } set { m_dirt_rear_grip = value; } }
	}
}
