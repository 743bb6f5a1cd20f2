/*
 * Exposes an editor-assigned DrivingAid reference to other components through a getter.
 */
using UnityEngine;
using DORNEMEX;

internal class DrivingAidTag : MonoBehaviour
{
	[SerializeField]
	private DrivingAid m_driving_aid;

	public DrivingAid GetDrivingAid()
	{
		return m_driving_aid;
	}
}
