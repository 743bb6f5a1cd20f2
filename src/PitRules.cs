/*
 * Asset of six pit-stop permission flags covering damage repair, refuel, wedge, left and right
 * tire changes, and tire pressure, each exposed through a read-only property. All six flags
 * default to false, so a newly created asset allows none of them.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Pit Rules.asset", menuName = "DORNEMEX/Rules/Pit Rules")]
public class PitRules : ScriptableObject
{
	[SerializeField]
	private bool m_allowDamageRepair;
	[SerializeField]
	private bool m_allowRefuel;
	[SerializeField]
	private bool m_allowWedge;
	[SerializeField]
	private bool m_allowTireChangeLeft;
	[SerializeField]
	private bool m_allowTireChangeRight;
	[SerializeField]
	private bool m_allowTirePressure;

	public bool allowDamageRepair { get { return m_allowDamageRepair; } }	
	public bool allowRefuel { get { return m_allowRefuel; } }	
	public bool allowWedge { get { return m_allowWedge; } }	
	public bool allowTireChangeLeft { get { return m_allowTireChangeLeft; } }	
	public bool allowTireChangeRight { get { return m_allowTireChangeRight; } }	
	public bool allowTirePressure { get { return m_allowTirePressure; } }	
}
