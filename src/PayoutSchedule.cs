/*
 * Career payout asset that exposes a top position count, a top percentage and a last-place
 * percentage read-only; the class does no payout calculation.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "New Payout Schedule.asset", menuName = "DORNEMEX/Career/Payout Schedule")]
[Serializable]
public class PayoutSchedule : ScriptableObject
{
	[SerializeField] private int m_final_top_position;
	[SerializeField] private float m_final_top_percentage;
	[SerializeField] private float m_last_place_percentage;

	public int finalTopPosition { get { return m_final_top_position; } }
	public float finalTopPercentage { get { return m_final_top_percentage; } }
	public float lastPlacePercentage { get { return m_last_place_percentage; } }
}
