/*
 * Defines what each corner of the car must provide for export, resting wheel pose and radius.
 */
using UnityEngine;

namespace NextChassis
{

	public abstract class QuarterCar : MonoBehaviour
	{

		public abstract NSExport.Error Export(NSExport.QuarterCar dst);
		public abstract LiteTransform GetRestingPoseWheelXF();
		public abstract float GetWheelRadius();

	}

}
