/*
 * Holds a chassis's mass, aerodynamic and spoiler values as an editable asset and converts them
 * both ways with PhysicsObjects.Chassis. Export builds a Chassis from the fields. WriteAsset fills
 * a fresh asset from a Chassis and saves it through PhysAxleAsset.WriteGenericAsset, so chassis
 * assets land in the same folder as axles. Range fields pass through Convert on the way out and
 * new Range on the way in. Vector3 spoiler positions become CalmeNo.Point3D on the way out and are
 * turned back with Convert on the way in.
 */
using UnityEngine;

namespace NextChassis
{

	/// <summary>Corresponds to Car_Rules::Physics::Chassis]</summary>
	[CreateAssetMenu(fileName = "PhysChassis.asset", menuName = "DORNEMEX/Physics/PhysChassis")]
	public class PhysChassisAsset : ScriptableObject
	{
		[SerializeField] private float mass; // 0
		[SerializeField] private float mx; // 1
		[SerializeField] private float my; // 2
		[SerializeField] private float mz; // 3
		[SerializeField] private float cm_height; // 4
		[SerializeField] private float netcar_cm_height_adjust; // 5
		[SerializeField] private Range wheel_lock; // 7
		[SerializeField] private float fuel_capacity; // 8
		[SerializeField] private float frontal_area; // 9
		[SerializeField] private float drag; // 10
		[SerializeField] private float lat_drag; // 11
		[SerializeField] private float vert_drag; // 12
		[SerializeField] private float front_lift; // 13
		[SerializeField] private float rear_lift; // 14
		/// <summary>
		/// Stored as Unity vectors so they can be edited in the inspector; both directions convert
		/// them at the boundary.
		/// </summary>
		[SerializeField] private Vector3 fspoiler_pos; // 15
		[SerializeField] private Vector3 rspoiler_pos; // 16
		[SerializeField] private Range fspoiler_lift; // 17
		[SerializeField] private Range fspoiler_drag; // 18
		[SerializeField] private Range rspoiler_lift; // 19
		[SerializeField] private Range rspoiler_drag; // 20
		[SerializeField] private float rspoiler_sideways_drag; // 21
		[SerializeField] private float fspoiler_sideways_drag; // 22

		/// <summary>
		/// max_cosmetic_steer, which is declared at the end of the class, is exported along with
		/// the other fields.
		/// </summary>
		public PhysicsObjects.Chassis Export()
		{
			return new PhysicsObjects.Chassis {
				mass = mass,
				mx = mx,
				my = my,
				mz = mz,
				cm_height = cm_height,
				netcar_cm_height_adjust = netcar_cm_height_adjust,
				max_cosmetic_steer = max_cosmetic_steer,
				wheel_lock = wheel_lock.Convert(),
				fuel_capacity = fuel_capacity,
				frontal_area = frontal_area,
				drag = drag,
				lat_drag = lat_drag,
				vert_drag = vert_drag,
				front_lift = front_lift,
				rear_lift = rear_lift,
				fspoiler_pos = new CalmeNo.Point3D(fspoiler_pos),
				rspoiler_pos = new CalmeNo.Point3D(rspoiler_pos),
				fspoiler_lift = fspoiler_lift.Convert(),
				fspoiler_drag = fspoiler_drag.Convert(),
				rspoiler_lift = rspoiler_lift.Convert(),
				rspoiler_drag = rspoiler_drag.Convert(),
				rspoiler_sideways_drag = rspoiler_sideways_drag,
				fspoiler_sideways_drag = fspoiler_sideways_drag,
			};
		}

		/// <summary>
		/// Every field, including max_cosmetic_steer, is overwritten from src, so the 35 default
		/// matters only for assets made from the editor menu.
		/// </summary>
		public static void WriteAsset(string name, PhysicsObjects.Chassis src)
		{
			var asset = CreateInstance<PhysChassisAsset>();
			asset.mass = src.mass;
			asset.mx = src.mx;
			asset.my = src.my;
			asset.mz = src.mz;
			asset.cm_height = src.cm_height;
			asset.netcar_cm_height_adjust = src.netcar_cm_height_adjust;
			asset.max_cosmetic_steer = src.max_cosmetic_steer;
			asset.wheel_lock = new Range(src.wheel_lock);
			asset.fuel_capacity = src.fuel_capacity;
			asset.frontal_area = src.frontal_area;
			asset.drag = src.drag;
			asset.lat_drag = src.lat_drag;
			asset.vert_drag = src.vert_drag;
			asset.front_lift = src.front_lift;
			asset.rear_lift = src.rear_lift;
			asset.fspoiler_pos = src.fspoiler_pos.Convert();
			asset.rspoiler_pos = src.rspoiler_pos.Convert();
			asset.fspoiler_lift = new Range(src.fspoiler_lift);
			asset.fspoiler_drag = new Range(src.fspoiler_drag);
			asset.rspoiler_lift = new Range(src.rspoiler_lift);
			asset.rspoiler_drag = new Range(src.rspoiler_drag);
			asset.rspoiler_sideways_drag = src.rspoiler_sideways_drag;
			asset.fspoiler_sideways_drag = src.fspoiler_sideways_drag;
			// Reuses the axle writer's path and replace logic rather than keeping its own.
			PhysAxleAsset.WriteGenericAsset(name, asset);
		}

		// default steering
		[SerializeField]
		private float max_cosmetic_steer = 35.0f;
	}

}
