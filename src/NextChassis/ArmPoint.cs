/*
 * Returns this marker's world position, mirrored through the given axle reflection when that
 * reflection is set.
 */
using UnityEngine;

namespace NextChassis
{

	public class ArmPoint : MonoBehaviour
	{
		public Vector3 GetPosition( AxleMate.Xform ax_xf )
		{
			return ax_xf.ReflectPosition( this.gameObject.transform.position );
		}
	}

}
