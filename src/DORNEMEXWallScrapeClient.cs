/*
 * Reports wall scrapes for one car to a sibling DORNEMEXWallScrapeController that Start creates
 * under the car's parent. Every collision enter and stay event goes through handle_collision. It
 * accepts only bodies without a rigidbody while the car moves fast enough, and forwards the first
 * side-on contact.
 */
using UnityEngine;

public class DORNEMEXWallScrapeClient : MonoBehaviour
{
	private DORNEMEXWallScrapeController m_sc;

	private Rigidbody m_rbody;

	private int m_car_idx = -1;

	private string noWallSkidsTag = "NoWallSkids";

	private void Start()
	{
		m_sc = DORNEMEXPhysicsPrefabWarehouse.GetGlobal().InstantiateWallScrapeController();
		m_sc.name = "wallscrape_ctrl";
		m_sc.transform.parent = base.transform.parent;
		m_rbody = GetComponent<Rigidbody>();
	}

	private static bool is_wall(Collision c)
	{
		// Any collider without a rigidbody counts as a wall.
		return c.rigidbody == null;
	}

	private static bool is_normal_a_plausible_wall_collision(Vector3 n)
	{
		return DORNEMEXMath.Abs(n.y) < 0.7f;
	}

	private void handle_collision(Collision c)
	{
		if (m_sc == null)
		{
			return;
		}
		if (!is_wall(c))
		{
			return;
		}
		// Skips when the squared velocity is below 100, that is, a speed under 10.
		if (DORNEMEXPhysXProvider.GetGlobal().GetCarPacket(m_car_idx).velocity.Convert().sqrMagnitude < 100f)
		{
			return;
		}
		for (int i = 0; i < c.contacts.Length; i++)
		{
			ContactPoint contactPoint = c.contacts[i];
			// Rejects tagged colliders, normals whose y magnitude is 0.7 or more, and normals
			// whose dot with the car's right axis is under 0.8 in magnitude, so only side-on hits
			// pass.
			if (contactPoint.otherCollider.CompareTag(noWallSkidsTag) || contactPoint.thisCollider.CompareTag(noWallSkidsTag) || !is_normal_a_plausible_wall_collision(contactPoint.normal) || Mathf.Abs(Vector3.Dot(base.transform.right, contactPoint.normal)) < 0.8f)
			{
				continue;
			}
			// Offsets the contact point along the unit normal by the negated separation.
			Vector3 p = contactPoint.point + contactPoint.normal.normalized * (0f - contactPoint.separation);
			m_sc.NotifyWallScrape(p, contactPoint.normal);
			break;
		}
	}

	private void OnCollisionEnter(Collision c)
	{
		handle_collision(c);
	}

	private void OnCollisionStay(Collision c)
	{
		handle_collision(c);
	}

	public void SetCarIdx(int car_idx)
	{
		m_car_idx = car_idx;
	}

	public string GetNoWallSkidTagName()
	{
		return noWallSkidsTag;
	}
}
