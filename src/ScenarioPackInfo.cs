/*
 * Declares a string-based pack id type and an asset holding a scenario pack's serialized metadata,
 * exposed through read-only properties. scenarioPaths hands back the serialized list itself, so
 * changes made by a caller alter this asset's list.
 */
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX;

[System.Serializable]
public class ScenarioPackId : BaseIdType<string, ScenarioPackId>
{
}

[System.Serializable]
public class ScenarioPackInfo : ScriptableObject, IScenarioPackInfo, IIdResourceType<ScenarioPackId>
{
	[SerializeField] ScenarioPackId m_id;
	[SerializeField] int            m_display_order;
	[SerializeField] string         m_name;
	[SerializeField] Sprite         m_icon;
	[SerializeField] bool           m_is_sponsored;
	[SerializeField] List<string>   m_scenario_path;

	public int          displayOrder    { get { return m_display_order;} }
	public string       packName        { get { return m_name; } }
	public Sprite       icon            { get { return m_icon; } }
	public bool         isSponsored     { get { return m_is_sponsored; } }
	public List<string> scenarioPaths   { get { return m_scenario_path;} }
	public ScenarioPackId       id      { get { return m_id; } }
	
}
