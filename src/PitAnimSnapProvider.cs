/*
 * Exposes Transforms set in the Inspector: one car snap point, plus old and new tire snap points
 * for each wheel corner. Callers pick a tire snap by snap type and corner.
 */
using UnityEngine;

public class PitAnimSnapProvider : MonoBehaviour
{
	/// <summary>
	/// The numeric values run back-left, back-right, front-left, front-right, which differs from
	/// the order the fields are declared in.
	/// </summary>
	public enum TireLocation
	{
		BACK_LEFT = 0,
		BACK_RIGHT = 1,
		FRONT_LEFT = 2,
		FRONT_RIGHT = 3
	}

	public enum TireSnapType{
		OLD = 0,
		NEW = 1
	}

  [SerializeField] private Transform m_car_snap = null;

  [SerializeField] private Transform m_old_tire_front_left = null;
  [SerializeField] private Transform m_old_tire_front_right = null;
  [SerializeField] private Transform m_old_tire_back_left = null;
  [SerializeField] private Transform m_old_tire_back_right = null;

  [SerializeField] private Transform m_new_tire_front_left = null;
  [SerializeField] private Transform m_new_tire_front_right = null;
  [SerializeField] private Transform m_new_tire_back_left = null;
  [SerializeField] private Transform m_new_tire_back_right = null;

  public Transform GetCarSnap()
	{
		return m_car_snap;
	}

	/// <summary>
	/// Maps the corner and snap type to one of eight fields. Any corner value outside the four
	/// cases returns null, as does a field left unassigned in the Inspector.
	/// </summary>
	public Transform GetTireSnap(TireSnapType type, TireLocation tire)
	{
		Transform snap = null;

		switch(tire)
		{
			case TireLocation.BACK_LEFT:
				snap = type == TireSnapType.OLD ? m_old_tire_back_left : m_new_tire_back_left;
				break;
			case TireLocation.BACK_RIGHT:
				snap = type == TireSnapType.OLD ? m_old_tire_back_right : m_new_tire_back_right;
				break;
			case TireLocation.FRONT_LEFT:
				snap = type == TireSnapType.OLD ? m_old_tire_front_left : m_new_tire_front_left;
				break;
			case TireLocation.FRONT_RIGHT:
				snap = type == TireSnapType.OLD ? m_old_tire_front_right : m_new_tire_front_right;
				break;
		}

		return snap;
	}
}
