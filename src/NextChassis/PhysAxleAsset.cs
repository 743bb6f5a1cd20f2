/*
 * Holds one axle's tuning values as an editable asset and converts them both ways with
 * PhysicsObjects.Axle. Export builds an Axle from the fields, and WriteAsset fills a new asset
 * from an Axle and saves it through WriteGenericAsset. WriteGenericAsset is also called by the
 * chassis and engine writers, so those assets share one folder. Export always sets solid_axle to
 * false, and the asset has no field to hold it, so WriteAsset cannot carry it across.
 */
using UnityEngine;

namespace NextChassis
{

	/// <summary>Corresponds to Car_Rules::Physics::Axle]</summary>
	[CreateAssetMenu(fileName = "PhysAxle.asset", menuName = "DORNEMEX/Physics/PhysAxle")]
	public class PhysAxleAsset : ScriptableObject
	{
		/// <summary>
		/// Eight fields are Range values: rate through stagger, plus brake_force. Export turns each
		/// into the physics type with Convert, and WriteAsset wraps the source value in new Range.
		/// Every other field is copied as a plain float.
		/// </summary>
		[SerializeField] private Range rate; // 0
		[SerializeField] private Range sway; // 1
		[SerializeField] private Range bump; // 2
		[SerializeField] private Range rebound; // 3
		/// <summary>
		/// Export still passes camber and ride across even though it marks the axle as not solid.
		/// </summary>
		[SerializeField] private Range camber; // solid only //4
		[SerializeField] private Range ride; // solid only //5
		[SerializeField] private Range stagger; // 6
		[SerializeField] private float rubber_rate; // 7
		[SerializeField] private float rubber_height; // 8
		[SerializeField] private float resistance; // 9
		[SerializeField] private float friction; // 10
		[SerializeField] private float moment; // 11
		[SerializeField] private float ref_width; // 12
		[SerializeField] private float grip_fade_start; // 13
		[SerializeField] private float grip_fade_stop; // 14
		[SerializeField] private float grip_fade; // 15
		[SerializeField] private float magic_b; // 16
		[SerializeField] private float magic_c; // 17
		[SerializeField] private float magic_d; // 18
		[SerializeField] private float magic_e; // 19
		[SerializeField] private float frict_load1; // 20
		[SerializeField] private float frict_k1; // 21
		[SerializeField] private float frict_load2; // 22
		[SerializeField] private float frict_k2; // 23
		[SerializeField] private float stiff_load1; // 24
		[SerializeField] private float stiff_c1; // 25
		[SerializeField] private float stiff_load2; // 26
		[SerializeField] private float stiff_c2; // 27
		[SerializeField] private float camber_stiff; // 28
		[SerializeField] private float camber_grip; // 29
		[SerializeField] private float camber_peak; // 30
		[SerializeField] private float long_stiff; // 31
		[SerializeField] private float long_frict; // 32
		[SerializeField] private Range brake_force; // 33
		[SerializeField] private float asymmetric_temp_wear_min_temp_diff; // 34
		[SerializeField] private float asymmetric_temp_wear_max_temp_diff; // 35
		[SerializeField] private float asymmetric_temp_wear_f; // 36

		/// <summary>
		/// Builds a new Axle from the asset's current field values and leaves the asset itself
		/// unchanged.
		/// </summary>
		public PhysicsObjects.Axle Export()
		{
			// solid_axle is hard-coded rather than read from the asset, so every exported axle
			// reports false.
			return new PhysicsObjects.Axle {
				solid_axle = false,
				rate = rate.Convert(),
				sway = sway.Convert(),
				bump = bump.Convert(),
				rebound = rebound.Convert(),
				camber = camber.Convert(),
				ride = ride.Convert(),
				stagger = stagger.Convert(),
				rubber_rate = rubber_rate,
				rubber_height = rubber_height,
				resistance = resistance,
				friction = friction,
				moment = moment,
				ref_width = ref_width,
				grip_fade_start = grip_fade_start,
				grip_fade_stop = grip_fade_stop,
				grip_fade = grip_fade,
				magic_b = magic_b,
				magic_c = magic_c,
				magic_d = magic_d,
				magic_e = magic_e,
				frict_load1 = frict_load1,
				frict_k1 = frict_k1,
				frict_load2 = frict_load2,
				frict_k2 = frict_k2,
				stiff_load1 = stiff_load1,
				stiff_c1 = stiff_c1,
				stiff_load2 = stiff_load2,
				stiff_c2 = stiff_c2,
				camber_stiff = camber_stiff,
				camber_grip = camber_grip,
				camber_peak = camber_peak,
				long_stiff = long_stiff,
				long_frict = long_frict,
				brake_force = brake_force.Convert(),
				asymmetric_temp_wear_min_temp_diff = asymmetric_temp_wear_min_temp_diff,
				asymmetric_temp_wear_max_temp_diff = asymmetric_temp_wear_max_temp_diff,
				asymmetric_temp_wear_f = asymmetric_temp_wear_f,
			};
		}

		/// <summary>
		/// Shared by the chassis and engine writers, so every asset type lands in one folder. For
		/// example, name "gt_front" gives "Assets/DORNEMEX/Data/GameData/Chassis/gt_front.asset".
		/// CarDataProvider handles creating the file or replacing an existing one at that path.
		/// </summary>
		public static void WriteGenericAsset(string name, Object asset)
		{
			// Only name varies here; the folder is fixed in the format arguments, and ".asset" is
			// appended whatever name holds.
			string path = string.Format("{0}/{1}.asset", "Assets/DORNEMEX/Data/GameData/Chassis", name);
			CarDataProvider.CreateOrReplaceAsset(asset, path); 
		}

		/// <summary>
		/// Reverses Export. CreateInstance makes a fresh in-memory asset, each field is copied from
		/// src, and the asset is saved under name only at the end.
		/// </summary>
		public static void WriteAsset(string name, PhysicsObjects.Axle src)
		{
			var asset = CreateInstance<PhysAxleAsset>();
			// Each Range is built from the source value so that Export's Convert can turn it back
			// into the same physics type.
			asset.rate = new Range(src.rate);
			asset.sway = new Range(src.sway);
			asset.bump = new Range(src.bump);
			asset.rebound = new Range(src.rebound);
			asset.camber = new Range(src.camber);
			asset.ride = new Range(src.ride);
			asset.stagger = new Range(src.stagger);
			asset.rubber_rate = src.rubber_rate;
			asset.rubber_height = src.rubber_height;
			asset.resistance = src.resistance;
			asset.friction = src.friction;
			asset.moment = src.moment;
			asset.ref_width = src.ref_width;
			asset.grip_fade_start = src.grip_fade_start;
			asset.grip_fade_stop = src.grip_fade_stop;
			asset.grip_fade = src.grip_fade;
			asset.magic_b = src.magic_b;
			asset.magic_c = src.magic_c;
			asset.magic_d = src.magic_d;
			asset.magic_e = src.magic_e;
			asset.frict_load1 = src.frict_load1;
			asset.frict_k1 = src.frict_k1;
			asset.frict_load2 = src.frict_load2;
			asset.frict_k2 = src.frict_k2;
			asset.stiff_load1 = src.stiff_load1;
			asset.stiff_c1 = src.stiff_c1;
			asset.stiff_load2 = src.stiff_load2;
			asset.stiff_c2 = src.stiff_c2;
			asset.camber_stiff = src.camber_stiff;
			asset.camber_grip = src.camber_grip;
			asset.camber_peak = src.camber_peak;
			asset.long_stiff = src.long_stiff;
			asset.long_frict = src.long_frict;
			asset.brake_force = new Range(src.brake_force);
			asset.asymmetric_temp_wear_min_temp_diff = src.asymmetric_temp_wear_min_temp_diff;
			asset.asymmetric_temp_wear_max_temp_diff = src.asymmetric_temp_wear_max_temp_diff;
			asset.asymmetric_temp_wear_f = src.asymmetric_temp_wear_f;
			// The save runs after every field is set, so the stored asset holds the full copy.
			WriteGenericAsset(name, asset);
		}
	}

}
