using UnityEngine;

namespace NextChassis
{

	/// <summary>Corresponds to Car_Rules::ChaseCam]</summary>
	[CreateAssetMenu(fileName = "PhysChaseCamera.asset", menuName = "DORNEMEX/Physics/PhysChaseCamera")]
	internal class PhysChaseCameraAsset : ScriptableObject
	{
		/// <summary>In chase camera, put camera behind-under by this amount</summary>
		[SerializeField]
		public float rear_dy;
		/// <summary>In chase camera, make camera look at point this high above the car</summary>
		[SerializeField]
		public float look_height;
		/// <summary>Distance away camera tries to maintain from the car</summary>
		[SerializeField]
		public float dist;
		/// <summary>Minimum height above terrain to keep camera</summary>
		[SerializeField]
		public float min_height;
		/// <summary>Extra height to add to chase camera</summary>
		[SerializeField]
		public float extra_height;
		/// <summary>
		/// Copied unchanged into ChaseCameraConfig along with the other fields. The asset is read
		/// again on every export.
		/// </summary>
		[SerializeField]
		public float fov;
		[SerializeField]
		public bool world_up;
	}

}
