/*
 * Holds engine power, torque, rpm, fuel, temperature and oil pressure values as an editable asset
 * and converts them both ways with PhysicsObjects.Engine. Export builds an Engine from the fields.
 * WriteAsset fills a fresh asset from an Engine and saves it through
 * PhysAxleAsset.WriteGenericAsset. The three oil pressure fields map onto one vector in the
 * physics type.
 */
using UnityEngine;

namespace NextChassis
{

	/// <summary>Corresponds to Car_Rules::Physics::Engine]</summary>
	[CreateAssetMenu(fileName = "PhysEngine.asset", menuName = "DORNEMEX/Physics/PhysEngine")]
	public class PhysEngineAsset : ScriptableObject
	{
		[SerializeField]
		public float power_max; // 0
		[SerializeField]
		public float power_rpm; // 1
		[SerializeField]
		public float torque_max; // 2
		[SerializeField]
		public float torque_rpm; // 3
		[SerializeField]
		public float redline; // 5
		[SerializeField]
		public float idle_speed; // 6
		[SerializeField]
		public float cold_idle_speed;
		[SerializeField]
		public float inertia; // 7
		[SerializeField]
		public float drag; // 8
		[SerializeField]
		public float powercurve_drag;
		[SerializeField]
		public float fuel_consumption; // 9
		[SerializeField]
		public float engine_temp; // 10

		/// <summary>
		/// The three oil pressure values are kept as separate fields here but travel as one vector
		/// in PhysicsObjects.Engine.
		/// </summary>
		[SerializeField]
		public float oil_pressure_hot_idle; // 11
		[SerializeField]
		public float oil_pressure_psi_per_1krpm; // 12
		[SerializeField]
		public float oil_pressure_max; // 13

		[SerializeField]
		public float ui_damage_redline; // 14

		/// <summary>
		/// Copies the plain fields in the initializer and fills the oil pressure vector afterwards,
		/// component by component.
		/// </summary>
		public PhysicsObjects.Engine Export()
		{
			var e = new PhysicsObjects.Engine {
				power_max = power_max,
				power_rpm = power_rpm,
				torque_max = torque_max,
				torque_rpm = torque_rpm,
				redline = redline,
				idle_speed = idle_speed,
				inertia = inertia,
				drag = drag,
				powercurve_drag = powercurve_drag,
				fuel_consumption = fuel_consumption,
				cold_idle_speed = cold_idle_speed,
				engine_temp = engine_temp
			};
			// x holds hot idle pressure, y the pressure added per 1000 rpm and z the maximum.
			// WriteAsset unpacks them in the same order, so the two methods must change together.
			e.oil_pressure.x = oil_pressure_hot_idle;
			e.oil_pressure.y = oil_pressure_psi_per_1krpm;
			e.oil_pressure.z = oil_pressure_max;
			e.ui_damage_redline = ui_damage_redline;
			return e;
		}

		/// <summary>
		/// Fresh asset built with CreateInstance, filled from src and saved under name in the
		/// shared folder.
		/// </summary>
		public static void WriteAsset(string name, PhysicsObjects.Engine src)
		{
			var asset = CreateInstance<PhysEngineAsset>();
			asset.power_max = src.power_max;
			asset.power_rpm = src.power_rpm;
			asset.torque_max = src.torque_max;
			asset.torque_rpm = src.torque_rpm;
			asset.redline = src.redline;
			asset.idle_speed = src.idle_speed;
			asset.cold_idle_speed = src.cold_idle_speed;
			asset.inertia = src.inertia;
			asset.drag = src.drag;
			asset.powercurve_drag = src.powercurve_drag;
			asset.fuel_consumption = src.fuel_consumption;
			asset.engine_temp = src.engine_temp;
			asset.oil_pressure_hot_idle = src.oil_pressure.x;
			asset.oil_pressure_psi_per_1krpm = src.oil_pressure.y;
			asset.oil_pressure_max = src.oil_pressure.z;
			asset.ui_damage_redline = src.ui_damage_redline;
			PhysAxleAsset.WriteGenericAsset(name, asset);
		}
	}

}
