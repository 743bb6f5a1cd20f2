/*
 * Holds per-corner tire compound, grip, heat and stiffness values, plus wear and pressure
 * settings, as an editable asset. Export turns them into a PhysicsObjects.Wheel for one track. The
 * optional TrackPhysicsAsset supplies the grass and dirt factors and scales the overall grip. The
 * tire wear curve is stored as an enum and sent as its integer value.
 */
using UnityEngine;

namespace NextChassis
{

	/// <summary>Corresponds to Car_Rules::Physics::Wheel]</summary>
	[CreateAssetMenu(fileName = "PhysWheel.asset", menuName = "DORNEMEX/Physics/PhysWheel")]
	public class PhysWheelAsset : ScriptableObject
	{
		[SerializeField] private float compound_lf; // 0
		[SerializeField] private float compound_lr; // 1
		[SerializeField] private float compound_rf; // 2
		[SerializeField] private float compound_rr; // 3
		[SerializeField] private float racetrack_fluct_factor; // 4 (fluct = fluctuation)
		[SerializeField] private float grip_factor; // 5
		// dirt_fluct_factor // filled in Export(track)
		// dirt_grip_factor
		// grass_drag_factor
		// grass_fluct_factor
		// grass_grip_factor
		[SerializeField] private float grip_lf; // 6
		[SerializeField] private float grip_lr; // 7
		[SerializeField] private float grip_rf; // 8
		[SerializeField] private float grip_rr; // 9
		[SerializeField] private float heat_lf; // 10
		[SerializeField] private float heat_lr; // 11
		[SerializeField] private float heat_rf; // 12
		[SerializeField] private float heat_rr; // 13
		[SerializeField] private float max_tirewear_drag; // 14
		[SerializeField] private float min_wear_grip; // 15
		[SerializeField] private float normal_tire_pressure_l; // 16
		[SerializeField] private float normal_tire_pressure_r; // 17
		[SerializeField] private float static_camber_grip_falloff_f; // 18
		[SerializeField] private float static_camber_grip_falloff_start; // 19
		[SerializeField] private float static_camber_grip_falloff_stop; // 20
		[SerializeField] private float stiff_lf; // 21
		[SerializeField] private float stiff_lr; // 22
		[SerializeField] private float stiff_rf; // 23
		[SerializeField] private float stiff_rr; // 24
		[SerializeField] private float tire_stretch_factor; // 25
		[SerializeField] private float tirewear_average_blend_f; // 26
		/// <summary>
		/// Edited as an enum in the inspector; Export casts it to int.
		/// </summary>
		[SerializeField] private PhysicsObjects.TireWearCurve tirewear_curve;
		[SerializeField] private float wear_factor; // 28
		[SerializeField] private float lcamber;
		[SerializeField] private float rcamber;

		/// <summary>
		/// Default for a newly created asset; Export passes it on unchanged.
		/// </summary>
		[SerializeField] private float force_limit = 10000;

		/// <summary>
		/// track_phys may be null. The car-specific values are copied either way.
		/// </summary>
		public PhysicsObjects.Wheel Export(TrackPhysicsAsset track_phys)
		{
			var w = new PhysicsObjects.Wheel();
			w.racetrack_fluct_factor = racetrack_fluct_factor;
			w.grip_factor = grip_factor;
			// With no track, the grass and dirt factors are not set here and keep whatever a new
			// Wheel starts with, and grip_factor stays the asset's own value.
			if (track_phys != null) {
				w.grass_drag_factor = track_phys.grass.drag;
				w.grass_fluct_factor = track_phys.grass.fluct;
				w.grass_grip_factor = track_phys.grass.grip;
				w.dirt_drag_factor = track_phys.dirt.drag;
				w.dirt_fluct_factor = track_phys.dirt.fluct;
				w.dirt_grip_factor = track_phys.dirt.grip;
				// The track scales the asset's grip rather than replacing it. For example, an
				// asset grip_factor of 1.2 on a track with 0.9 gives 1.08.
				w.grip_factor *= track_phys.grip_factor;
			}
			w.force_limit = force_limit;
			w.compound_lf = compound_lf;
			w.compound_lr = compound_lr;
			w.compound_rf = compound_rf;
			w.compound_rr = compound_rr;
			w.grip_lf = grip_lf;
			w.grip_lr = grip_lr;
			w.grip_rf = grip_rf;
			w.grip_rr = grip_rr;
			w.heat_lf = heat_lf;
			w.heat_lr = heat_lr;
			w.heat_rf = heat_rf;
			w.heat_rr = heat_rr;
			w.max_tirewear_drag = max_tirewear_drag;
			w.min_wear_grip = min_wear_grip;
			w.normal_tire_pressure_l = normal_tire_pressure_l;
			w.normal_tire_pressure_r = normal_tire_pressure_r;
			w.static_camber_grip_falloff_f = static_camber_grip_falloff_f;
			w.static_camber_grip_falloff_start = static_camber_grip_falloff_start;
			w.static_camber_grip_falloff_stop = static_camber_grip_falloff_stop;
			w.stiff_lf = stiff_lf;
			w.stiff_lr = stiff_lr;
			w.stiff_rf = stiff_rf;
			w.stiff_rr = stiff_rr;
			w.tire_stretch_factor = tire_stretch_factor;
			w.tirewear_average_blend_f = tirewear_average_blend_f;
			// The cast sends the enum's underlying integer, so renumbering the enum changes what
			// is exported.
			w.tirewear_curve = (int)tirewear_curve;
			w.wear_factor = wear_factor;
			w.lcamber = lcamber;
			w.rcamber = rcamber;
			return w;
		}

	}

}
