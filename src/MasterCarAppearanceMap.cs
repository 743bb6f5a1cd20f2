/*
 * Asset mapping personas to appearance containers. In GetById, a persona id that is not in the map
 * makes FindIndex return -1, and indexing with it throws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MasterCarAppearanceMap : ScriptableObject
{
	[SerializeField]
	private List<CarAppearanceMappingContainer> m_map;

	public List<CarAppearanceMappingContainer> map {
		get {
			return m_map;
		}
	}

	public CarAppearanceMappingContainer GetById(PersonaId id) {
		int idx = 0;
		idx = m_map.FindIndex(x => x.personaId == id);
		return m_map [idx];
	}
}
